using System.Collections.Generic;

namespace SelneTro.Communication
{
    /// <summary>
    /// Hardware decoders the engine reports.
    /// </summary>
    public class DecodeAccelInfo
    {
        public List<HardwareDecoder> HwList { get; set; } = new List<HardwareDecoder>();
    }

    /// <summary>
    /// One hardware decoder and whether it can be used.
    /// </summary>
    public class HardwareDecoder
    {
        public string Name { get; set; }
        public bool IsEnable { get; set; }
    }
}

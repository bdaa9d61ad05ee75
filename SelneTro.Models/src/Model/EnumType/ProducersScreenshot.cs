using System.Collections.Generic;

namespace SelneTro.Models.Model.EnumType
{
    /// <summary>
    /// Screenshots of producers (one per element) at a position, written to OutPath.
    /// </summary>
    public class ProducersScreenshot
    {
        public List<object> Producers { get; } = new List<object>();
        public string OutPath { get; set; }
        public int Position { get; set; }
    }
}

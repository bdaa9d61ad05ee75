using System.Collections.Generic;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.KeyFrameModel;

namespace SelneTro.Models.PropertyEffects
{
    /// <summary>
    /// A media clip to add to a track.
    /// </summary>
    public class AddMediaEntity
    {
        public int? Out { get; set; }
        public int? In { get; set; }
        public MaterialModel Material { get; set; }
        public EffectAttributeModel AttributeInfo { get; set; }
        public int BeginTime { get; set; }
        public float Brightness { get; set; }
        public float Contrast { get; set; }
        public List<AddFilterContent> EffectIds { get; set; }
        public string LUT3D { get; set; }
        public bool Reverse { get; set; }
        public float Saturation { get; set; }
        public double Speed { get; set; }
        public string Type { get; set; }
        public string TrackId { get; set; }
        public int Index { get; set; }
        public int SourceSpeedTotalFrames { get; set; }
        public List<KeyFrameBaseEntity> KeyFrameBaseEntities { get; set; }
    }
}

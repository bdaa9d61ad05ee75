using SelneTro.Models.Model.EnumType;

namespace SelneTro.Models.Ext
{
    /// <summary>
    /// Maps a material kind to the kind of timeline element it makes.
    /// </summary>
    public static class MaterialTypeExtension
    {
        public static TimeLineItemType ToTimeLineItemType(this MaterialType materialType)
        {
            switch (materialType)
            {
                case MaterialType.Animation:
                case MaterialType.ANIMATION:
                case MaterialType.Element:
                    return TimeLineItemType.Animation;
                case MaterialType.Text:
                case MaterialType.Title:
                case MaterialType.Caption:
                    return TimeLineItemType.Text;
                case MaterialType.Filter:
                    return TimeLineItemType.Filter;
                case MaterialType.Effect:
                    return TimeLineItemType.Effect;
                case MaterialType.Motion:
                    return TimeLineItemType.Motion;
                case MaterialType.Transition:
                    return TimeLineItemType.Transition;
                case MaterialType.Video:
                case MaterialType.Image:
                case MaterialType.GIF:
                    return TimeLineItemType.Media;
                case MaterialType.Audio:
                case MaterialType.AudioRecord:
                case MaterialType.RecordVoice:
                case MaterialType.Recording:
                case MaterialType.SoundEffect:
                    return TimeLineItemType.Audio;
                default:
                    return TimeLineItemType.Unknown;
            }
        }
    }
}

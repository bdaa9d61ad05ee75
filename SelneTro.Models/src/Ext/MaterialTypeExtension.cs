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
                case MaterialType.TEXT:
                case MaterialType.Title:
                case MaterialType.Caption:
                    return TimeLineItemType.Text;
                case MaterialType.Filter:
                case MaterialType.FILTER:
                case MaterialType.Filters:
                    return TimeLineItemType.Filter;
                case MaterialType.Effect:
                case MaterialType.Effects:
                case MaterialType.EFFECT:
                    return TimeLineItemType.Effect;
                case MaterialType.Motion:
                case MaterialType.MOTION:
                    return TimeLineItemType.Motion;
                case MaterialType.Transition:
                    return TimeLineItemType.Transition;
                case MaterialType.Video:
                case MaterialType.VIDEO:
                case MaterialType.Media:
                case MaterialType.Image:
                case MaterialType.Picture:
                case MaterialType.GIF:
                    return TimeLineItemType.Media;
                case MaterialType.Audio:
                case MaterialType.Music:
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

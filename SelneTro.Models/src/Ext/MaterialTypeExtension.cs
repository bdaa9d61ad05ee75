using SelneTro.Models.Model.EnumType;
using System.Linq;
using System.Reflection;

namespace SelneTro.Models.Ext
{
    /// <summary>
    /// The declared name of a material kind, and the kind of timeline element it makes.
    /// </summary>
    public static class MaterialTypeExtension
    {
        /// <summary>
        /// The name a kind is declared under (the first of its names). A kind has several names
        /// (Local, Media, ... are Video), and ToString gives any one of them.
        /// </summary>
        public static string Name(this MaterialType materialType)
        {
            return typeof(MaterialType).GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => (MaterialType)f.GetValue(null) == materialType)?.Name ?? materialType.ToString();
        }

        public static TimeLineItemType ToTimeLineItemType(this MaterialType materialType)
        {
            switch (materialType)
            {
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

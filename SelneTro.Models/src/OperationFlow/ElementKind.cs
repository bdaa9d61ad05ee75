/*
 * Sorts a timeline content into the element kind used by the selection or by the property editor.
 * OfPropertyEdit decides from the content's class and then from its raw material type. OfSelection
 * takes that result and folds it into the upper-case selection kinds. A content it cannot place
 * gives Unknown.
 */
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// The element kind of a timeline content, as the selection and the property editor name it.
    /// </summary>
    internal static class ElementKind
    {
        /// <summary>
        /// Selection kind: VIDEO, PICTURE (images and texts), ANIMATION, AUDIO, FILTER, EFFECT,
        /// MOTION or TRANSITION.
        /// </summary>
        public static TimeLineItemType OfSelection(ContentBase element)
        {
            switch (OfPropertyEdit(element))
            {
                case TimeLineItemType.Video:
                    // A media content is PICTURE when its raw category is Pictures and VIDEO
                    // otherwise. Here element is never null, because a null element already gave
                    // Unknown.
                    return element.RawModel?.Category == MediaType.Pictures ? TimeLineItemType.PICTURE : TimeLineItemType.VIDEO;
                case TimeLineItemType.Text:
                    // Texts and titles share the PICTURE selection kind with images.
                    return TimeLineItemType.PICTURE;
                case TimeLineItemType.Animation:
                    return TimeLineItemType.ANIMATION;
                case TimeLineItemType.Audio:
                    return TimeLineItemType.AUDIO;
                case TimeLineItemType.Filter:
                    return TimeLineItemType.FILTER;
                case TimeLineItemType.Motion:
                    return TimeLineItemType.MOTION;
                case TimeLineItemType.Effect:
                    return TimeLineItemType.EFFECT;
                case TimeLineItemType.Transition:
                    return TimeLineItemType.TRANSITION;
                default:
                    return TimeLineItemType.Unknown;
            }
        }

        /// <summary>
        /// Property editor kind: Video (media), Animation, Text, Audio, Filter, Motion, Effect or
        /// Transition.
        /// </summary>
        public static TimeLineItemType OfPropertyEdit(ContentBase element)
        {
            // Transitions are checked before RawModel is read, so a transition with no raw model
            // still gives Transition.
            if (element is TransitionContent)
            {
                return TimeLineItemType.Transition;
            }
            var type = element?.RawModel?._Type;
            // Every filter content is one of three kinds: a Filter or Motion material type keeps
            // that kind, and any other type, null included, gives Effect.
            if (element is AddFilterContent)
            {
                return type == MaterialType.Filter ? TimeLineItemType.Filter
                    : type == MaterialType.Motion ? TimeLineItemType.Motion
                    : TimeLineItemType.Effect;
            }
            switch (type)
            {
                case MaterialType.Text:
                case MaterialType.Title:
                    return TimeLineItemType.Text;
                case MaterialType.Element:
                    return TimeLineItemType.Animation;
                case MaterialType.Audio:
                case MaterialType.AudioRecord:
                case MaterialType.RecordVoice:
                case MaterialType.Recording:
                case MaterialType.SoundEffect:
                    return TimeLineItemType.Audio;
                // A null element or a missing raw model or type gives Unknown.
                case null:
                    return TimeLineItemType.Unknown;
                default:
                    // Every type not listed above, pictures included, is treated as media.
                    return TimeLineItemType.Video;
            }
        }
    }
}

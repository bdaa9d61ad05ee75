/*
 * Maps a material's _Type to the preview builder that creates its player command, returning a new
 * instance on every call. Media and RecordVoice share MediaMaterialPreview, while Transition,
 * Effect, Title, Motion and Element each get their own class. Any other type returns null, which
 * PreviewContext.Display checks before using the result.
 */
using SelneTro.Models;
using SelneTro.Models.Model.EnumType;

namespace SelneTro.PlayerModule.PreviewModule
{
    class MateialPreviewFactory
    {
        public static IMaterialPreview Build(MaterialModel materialModel)
        {
            IMaterialPreview mp = null;
            // Types with no case, such as help videos or stickers of other kinds, leave mp null
            // and the caller shows nothing.
            switch (materialModel._Type)
            {
                // Recorded voice goes through the same single-clip path as media files.
                case MaterialType.Media:
                case MaterialType.RecordVoice:
                    mp = new MediaMaterialPreview();
                    break;
                 case MaterialType.Transition: 
                    mp = new TransitionMaterialPreview();
                    break;
                case MaterialType.Effect:
                    mp = new EffectMaterialPreview();
                    break;
                case MaterialType.Title:
                    mp = new TextMaterialPreview();
                    break;
                case MaterialType.Motion:
                    mp = new MotionMaterialPreview();
                    break;
                case MaterialType.Element:
                    mp = new ElementMaterialPreview();
                    break;
            }
            return mp;
        }

    }
}

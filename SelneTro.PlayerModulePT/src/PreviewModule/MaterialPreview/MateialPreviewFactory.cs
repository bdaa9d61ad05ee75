/*
 * Picks the preview class to build from the material's _Type. Media and picture share
 * MediaMaterialPreview, and video and audio effects share EffectMaterialPreview. Transition, text,
 * motion and element each get their own preview class.
 */
using SelneTro.Models;
using SelneTro.PlayerModulePT.PreviewModule.MaterialPreview.PreivewCommand;

namespace SelneTro.PlayerModulePT.PreviewModule.MaterialPreview
{
    class MateialPreviewFactory
    {
        public static IMaterialPreview Build(MaterialModel materialModel)
        {
            IMaterialPreview materialPreview = null;
            switch (materialModel._Type)
            {
                case MaterialType.media:
                case MaterialType.picture:
                    materialPreview = new MediaMaterialPreview();
                    break;

                case MaterialType.transition:
                    materialPreview = new TransitionMaterialPreview();
                    break;

                case MaterialType.videoEffect:
                case MaterialType.audioEffect:
                    materialPreview = new EffectMaterialPreview();
                    break;

                case MaterialType.text:
                    materialPreview = new TextMaterialPreview();
                    break;

                case MaterialType.motion:
                    materialPreview = new MotionMaterialPreview();
                    break;

                case MaterialType.element:
                    materialPreview = new ElementMaterialPreview();
                    break;
            }

            // A type with no case here leaves materialPreview unset, so the method returns null
            // and callers must handle a null preview.
            return materialPreview;
        }
    }
}

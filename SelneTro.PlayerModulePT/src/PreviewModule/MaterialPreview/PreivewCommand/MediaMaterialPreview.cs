/*
 * Builds the simplest preview command. The material's own preview file is placed on Track1 from
 * frame 0 to its last frame (FpsLength - 1), with the service chosen by IsImage and no filter. It
 * is preceded by a Track0 placeholder of the same length.
 */
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Communication;

namespace SelneTro.PlayerModulePT.PreviewModule.MaterialPreview.PreivewCommand
{
    /// <summary>
    /// 媒体素材预览
    /// </summary>
    internal class MediaMaterialPreview : MaterialPreviewBase
    {
        /// <summary>
        /// 创建命令
        /// </summary>
        /// <param name="materialModel">素材模型</param>
        /// <returns>命令模型</returns>
        protected override CommandModel CreateCommand(MaterialModel materialModel)
        {
            string resource = materialModel.PreviewPath;

            string mltService = GetMLTService(materialModel);

            int clipIn = 0;
            int clipOut = GetOut(materialModel);
            const string trackID = "Track1";
            string title = materialModel.EffectName;
            const int index = 0;

            AddClipContent addClipModel = CreateClipContent(trackID, title, clipIn, clipOut, index, mltService, resource, materialModel);

            CommandModel result = new CommandModel();
            // The placeholder length clipOut - clipIn + 1 equals FpsLength, so both tracks cover
            // the same frames.
            result.Combine(AddPlaceholder(clipOut - clipIn + 1), true);
            result.Add(MovieCommand.AddClip, addClipModel);            
            return result;
        }
    }
}

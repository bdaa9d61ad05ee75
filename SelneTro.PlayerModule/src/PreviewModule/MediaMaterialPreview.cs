/*
 * Builds the command for a single-clip preview. The material's PreviewPath is added on Track0 at
 * index 0, spanning frames 0 to FpsLength - 1, with the image or video service chosen by
 * GetMLTService. It needs no attach track, so the base default of false applies.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.Contants;
using SelneTro.Models.JsonModels;

namespace SelneTro.PlayerModule.PreviewModule
{
    class MediaMaterialPreview : MaterialPreviewBase
    {
        protected override CommandModel CreateCommand(MaterialModel materialModel)
        {
            string resource = materialModel.PreviewPath;
            string mltService = GetMLTService(materialModel);
            int clipIn = 0;
            int clipOut = GetOut(materialModel);
            string trackID = "Track0";
            string title = materialModel.EffectName;
            AddClipContent clipContent = CreateClipContent(trackID, title, clipIn, clipOut, 0, mltService, resource, materialModel);
            CommandModel command = new CommandModel();
            command.Add(MovieCommand.AddClip, clipContent);
            return command;
        }
    }
}

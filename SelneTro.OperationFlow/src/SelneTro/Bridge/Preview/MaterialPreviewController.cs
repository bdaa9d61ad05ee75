/*
 * Shows a single material in the preview player. It clears the player's project, builds one clip
 * covering the material from frame 0 to its length, and sends an AddClip command through the IPC
 * container on the given port. The PreviewManager is shared with the owning PreviewController, so
 * this replaces whatever that controller had loaded.
 */
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using SelneTro.PreviewService;
using System.ComponentModel;
using System.Windows;

namespace SelneTro.Bridge.Preview
{
    internal class MaterialPreviewController
    {
        private PreviewManager _previewManager;
        private EPort _ePort;
        private IPCContainer _ipcContainer;

        public MaterialPreviewController(PreviewManager previewManager, EPort ePort)
        {
            _previewManager = previewManager;
            _ePort = ePort;
            _ipcContainer = Application.Current.GetService<IPCContainer>();
        }

        public void PreviewMaterial(MaterialModel material)
        {
            // Clears the shared player before adding the clip, so the single-clip preview replaces
            // whatever the player showed. The audio-track argument is false here.
            _previewManager.ClearProject(false, 1, "", "", true);
            // avformat is the default service. Only a material typed Video whose category is
            // Pictures switches to freeimage.
            string service = "avformat";
            if (material._Type == MaterialType.Video)
            {
                if (material.Category == MediaType.Pictures)
                {
                    service = "freeimage";
                }
            }
            // Track0, in point 0 and index 0 place the clip at the start of the first track. The
            // out point comes from TimeConverter applied to the material's frame length.
            var content = this.CreateClipContent("Track0", material.DisplayName, 0, TimeConverter.GetOut(material.FpsLength), 0, service, material.SourceFileAddress, material);
            var cmd = new CommandModel();
            cmd.Add(MovieCommand.AddClip, content);
            // 60000 is the timeout argument passed to Send along with the port and command.
            _ipcContainer.Send(_ePort, cmd, 60000);
        }

        private AddClipContent CreateClipContent(string trackId, string title, int clipIn, int clipOut, int index, string mltService, string resource, MaterialModel materialModel)
        {
            // In and Out are sent as strings and BlankLength is fixed at "0". Type is always the
            // Video clip type, whatever the material is.
            return new AddClipContent()
            {
                In = $"{clipIn}",
                Out = $"{clipOut}",
                Index = index,
                MltService = mltService,
                RawModel = materialModel,  // 素材
                Resource = resource,//素材地址
                BlankLength = "0",
                Title = title,  // 显示的名称
                Type = ClipType.Video.ToString(), //类型 与  MltService 一起判断 图片、视频、文由、音频
                TrackID = trackId
            };
        }
    }
}

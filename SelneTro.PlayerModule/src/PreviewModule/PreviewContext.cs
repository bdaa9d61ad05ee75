/*
 * Owns one preview player on MoviePreviewPort and turns materials into playback. OpenMovie runs
 * first: it creates the preview ID, opens the player in the given window handle, sizes it and
 * binds progress events, which are re-raised through PlayProgress. Display then asks
 * MateialPreviewFactory for a builder, clears and prepares the project, sends the builder's
 * command over IPC and starts play. Two sizes are kept: the window size, used for resizing and
 * PrePlay, and a ratio size derived from it through ApiClient.ConverterRect, which builders
 * receive for fitting.
 */
using SelneTro.Common.Utls;
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Models;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.RatioModel;
using System.Windows;

using AppEx = SelneTro.DependencyInjection.ApplicationServiceExtensions;
namespace SelneTro.PlayerModule.PreviewModule
{
    public class PreviewContext : IPreviewContext
    {
        public delegate void PlayProgressDelegate(Models.Model.PlayProgressInfo playProgress);
        public event PlayProgressDelegate PlayProgress;

        private IFileOpration _FileOpration;
        private IPCContainer _IPCContainer;
        private EPort _EPort;
        private string _PlayID;
        private int _DisplayWidth;
        private int _DisplayHeight;

        int _RatioWidth;
        int _RatioHeight;
        public PreviewContext()
        {
            // Both services are resolved from the running WPF application.
            this._FileOpration = AppEx.GetService<IFileOpration>(Application.Current);
            _IPCContainer = AppEx.GetService<IPCContainer>(Application.Current);
            _EPort = EPort.MoviePreviewPort;
        }

        public void OpenMovie(int playHandle, int width, int height)
        {
            // SetSize runs while the stored size is still 0 from construction, so any non-zero
            // size counts as a change and the ratio size is computed here.
            SetSize(width, height);
            _PlayID = ApiClient.CreatePreview(_EPort);
            _DisplayWidth = width;
            _DisplayHeight = height;
            ApiClient.OpenMovie(_PlayID, playHandle, new System.Drawing.Size(width, height), new System.Drawing.Size(0, 0), "atsc_450p_25");
            ApiClient.ResizeWin(_PlayID, _DisplayWidth, _DisplayHeight, true);
            // BIND PLAY EVENT
            ApiClient.AddPreviewPlayerEvent(_PlayID,
                PlayManager_OnPlayStatusChanged,
                PlayManager_OnPlayProgressChanged,
                null,
                "PreviewPlayerMain"
                );
        }

        public void Display(MaterialModel materialModel)
        {
            var mp = MateialPreviewFactory.Build(materialModel);
            // Unsupported material types return before anything is cleared, so whatever the player
            // holds stays as it is.
            if (mp == null)
            {
                return;
            }
            mp.SetFileOperation(this._FileOpration);
            // Builders get the ratio size, not the window size.
            mp.SetDisplay(_RatioWidth, _RatioHeight);
            // Builders that need an attach track get one with centre/middle alignment; all others
            // are cleared with none.
            if (mp.CreateAttachTrack())
            {
                ApiClient.ClearProject(_PlayID, false, 1, "centre", "middle");
            }
            else
            {
                ApiClient.ClearProject(_PlayID, false, 0, string.Empty, string.Empty);
            }

            // The project is cleared and prepared before the command is sent, and Play is called
            // only after Send returns.
            ApiClient.PrePlay(_PlayID, _DisplayWidth, _DisplayHeight, false);
            CommandModel command = mp.GetCommand(materialModel);
            _IPCContainer.Send(_EPort, command, 60000);
            ApiClient.Play(_PlayID);
        }

        public void Display(string resource, string display)
        {
            // Materials built here are always Media/Videos, so they play as one avformat clip
            // through MediaMaterialPreview.
            MaterialModel materialModel = CreateMaterial(resource, display);
            if (materialModel == null)
            {
                return;
            }
            Display(materialModel);
        }

        public void Resize(int width, int height)
        {
            // Odd widths are made even, for example 641 becomes 640; height is passed on
            // unchanged.
            if(width%2 != 0)
            {
                width -= 1;
            }
            // ResizeWin is called only when the size really changed, and that same check refreshes
            // the ratio size.
            if(SetSize(width, height))
            {
                ApiClient.ResizeWin(_PlayID, width, height, false);
            }
        }

        private void PlayManager_OnPlayStatusChanged(PlayStatus e)
        {
        }

        /// <summary>
        /// Forwards each progress report from the player to PlayProgress subscribers, if there are
        /// any.
        /// </summary>
        private void PlayManager_OnPlayProgressChanged(PlayProgressInfo e)
        {
            if(this.PlayProgress != null)
            {
                this.PlayProgress(e);
            }
        }

        public void Stop()
        {
            ApiClient.PreReset(_PlayID);
        }

        private MaterialModel CreateMaterial(string resource, string display)
        {
            MaterialModel materialModel = null;
            PropertiesInfo property = _FileOpration.GetVideoProperties(resource, string.Empty, 0);
            // Returns null when the file can't be probed or has no video stream, and
            // Display(string, string) then shows nothing.
            if (property == null || property.Video == null)
            {
                return null;
            }
            materialModel = new MaterialModel
            {
                EffectName = display,
                SourceFileAddress = resource,
                PreviewPath = resource,
                _Type = MaterialType.Media,
                Category = MediaType.Videos,
                FpsLength = property.Video.Length,
                Fps = property.Video.FrameRate,
                Duration = property.Video.Time,
                Width = property.Video.Width,
                Height = property.Video.Height
            };

            return materialModel;
        }

        bool SetSize(int width, int height)
        {
            // Returns whether the size differs from the stored one. The stored size and the ratio
            // size are updated only on a change.
            bool isResized = _DisplayWidth != width || _DisplayHeight != height;
            if (isResized)
            {
                _DisplayWidth = width;
                _DisplayHeight = height;

                int ratioWidth, ratioHeight;
                CalculateSize(width, height, out ratioWidth, out ratioHeight);
                _RatioWidth = ratioWidth;
                _RatioHeight = ratioHeight;
            }
            return isResized;
        }
        private void CalculateSize(int width, int height, out int ratioWidth, out int ratioHeight)
        {
            AspectRatioModel ratioModel = AspectRatioModel.Empty;
            // The ratio size is whatever ConverterRect returns for the window size and the
            // AspectRatioModel.Empty ratio, truncated to int.
            Size newSize = ApiClient.ConverterRect(new Size(width, height), new Size(ratioModel.RatioX, ratioModel.RatioY));
            ratioWidth = (int)newSize.Width;
            ratioHeight = (int)newSize.Height;
        }
    }
}

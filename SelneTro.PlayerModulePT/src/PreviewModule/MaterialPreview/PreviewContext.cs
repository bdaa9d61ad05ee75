/*
 * Drives the material preview player. OpenMovie creates a preview session on a fixed port, opens a
 * movie on the given window handle and registers progress callbacks. It must run before Display,
 * Resize or Stop, since they all use the play ID it stores. Display picks a preview from
 * MateialPreviewFactory, gives it the file-operation service and the aspect-fitted size, resets
 * the player, sends the built command over the IPC container and starts playback. The display size
 * and its fitted ratio size are shared state kept in step by SetSize, and player progress is
 * re-raised through PlayProgress.
 */
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Models;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.RatioModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;

namespace SelneTro.PlayerModulePT.PreviewModule.MaterialPreview
{
    /// <summary>
    /// 素材预览上下文
    /// </summary>
    public class PreviewContext : IPreviewContext
    {
        /// <summary>
        /// 文件操作
        /// </summary>
        private IFileOpration _FileOpration;

        /// <summary>
        /// 交互容器
        /// </summary>
        private IPCContainer _IPCContainer;

        /// <summary>
        /// 端口
        /// </summary>
        private EPort _EPort;

        /// <summary>
        /// 播放ID
        /// </summary>
        private string _PlayID;

        /// <summary>
        /// 显示宽度
        /// </summary>
        private int _DisplayWidth;

        /// <summary>
        /// 显示高度
        /// </summary>
        private int _DisplayHeight;

        /// <summary>
        /// 比例宽度
        /// </summary>
        private int _RatioWidth;

        /// <summary>
        /// 比例高度
        /// </summary>
        private int _RatioHeight;

        /// <summary>
        /// 播放器预览窗口名称
        /// </summary>
        private readonly string _playerPreviewName;

        /// <summary>
        /// 构造函数
        /// </summary>
        public PreviewContext()
        {
            // Both services are looked up through Application.Current when the context is built,
            // and the rest of the class uses them without null checks.
            _FileOpration = Application.Current.GetService<IFileOpration>();
            _IPCContainer = Application.Current.GetService<IPCContainer>();
            _EPort = EPort.ePreviewMaterial1;
            // The window name is derived from the port, and the port is the same for every context
            // built here, so they all share one name.
            _playerPreviewName = string.Format("PreviewMaterial{0}", _EPort);
        }

        /// <summary>
        /// 打开影片
        /// </summary>
        /// <param name="playHandle">播放句柄</param>
        /// <param name="width">播放显示宽度</param>
        /// <param name="height">播放显示高度</param>
        public void OpenMovie(int playHandle, int width, int height)
        {
            // SetSize recomputes the ratio size only when width or height differs from the stored
            // values; the two assignments below set the display size either way.
            SetSize(width, height);

            _PlayID = ApiClient.CreatePreview(_EPort);
            _DisplayWidth = width;
            _DisplayHeight = height;

            // The movie is opened at the given window size, with a 0x0 second size and a fixed
            // profile string. Then the window is resized and event callbacks are attached, all
            // keyed by the new play ID.
            ApiClient.OpenMovie(_PlayID, playHandle, new System.Drawing.Size(width, height), new System.Drawing.Size(0, 0), "atsc_450p_25");

            ApiClient.ResizeWin(_PlayID, _DisplayWidth, _DisplayHeight, true);

            ApiClient.AddPreviewPlayerEvent(_PlayID, PlayManager_OnPlayStatusChanged, PlayManager_OnPlayProgressChanged, _playerPreviewName, null);
        }

        /// <summary>
        /// 显示材料
        /// </summary>
        /// <param name="materialModel">素材模型</param>
        public void Display(MaterialModel materialModel)
        {
            // When the factory has no preview for this material, Display returns without touching
            // the player.
            IMaterialPreview materialPreview = MateialPreviewFactory.Build(materialModel);
            if (materialPreview == null)
            {
                return;
            }
            materialPreview.SetFileOperation(_FileOpration);
            // The preview receives the aspect-fitted ratio size, not the raw window size, and
            // ElementMaterialPreview fits its image against it.
            materialPreview.SetDisplay(_RatioWidth, _RatioHeight);

            // The previous project is cleared and the player prepared before the new command is
            // sent, and Play is issued only after the command has been passed to Send with its
            // 60000 timeout argument.
            ApiClient.ClearProject(_PlayID, false, 1, "", "");

            ApiClient.PrePlay(_PlayID, _DisplayWidth, _DisplayHeight, false);

            CommandModel command = materialPreview.GetCommand(materialModel);
            _IPCContainer.Send(_EPort, command, 60000);

            ApiClient.Play(_PlayID);
        }

        /// <summary>
        /// 显示资源
        /// </summary>
        /// <param name="resource">资源</param>
        /// <param name="display">显示名称</param>
        public void Display(string resource, string display)
        {
            // CreateMaterial returns null when the file has no readable video information, and
            // then nothing is shown.
            MaterialModel materialModel = CreateMaterial(resource, display);
            if (materialModel != null)
            {
                Display(materialModel);
            }
        }

        /// <summary>
        /// 重新改变预览大小
        /// </summary>
        /// <param name="width">预览宽度</param>
        /// <param name="height">预览高度</param>
        public void Resize(int width, int height)
        {
            // Odd widths are made even before the comparison, so 641 becomes 640; the height is
            // passed unchanged.
            if (width % 2 != 0)
            {
                width = width - 1;
            }

            // The player window is resized only when the size actually changed, so repeated calls
            // with the same size do nothing.
            if (SetSize(width, height))
            {
                ApiClient.ResizeWin(_PlayID, width, height, false);
            }
        }

        /// <summary>
        /// 播放状态变化
        /// </summary>
        /// <param name="playStatus">播放状态</param>
        private void PlayManager_OnPlayStatusChanged(PlayStatus playStatus)
        {
        }

        /// <summary>
        /// 播放进度发生变化
        /// </summary>
        /// <param name="playProgress">播放进度</param>
        private void PlayManager_OnPlayProgressChanged(PlayProgressInfo playProgress)
        {
            // Progress from the player is forwarded to PlayProgress subscribers; with none
            // attached it is dropped.
            if (PlayProgress != null)
            {
                PlayProgress.Invoke(playProgress);
            }
        }

        /// <summary>
        /// 停止播放
        /// </summary>
        public void Stop()
        {
            ApiClient.PreReset(_PlayID);
        }

        /// <summary>
        /// 创建材料
        /// </summary>
        /// <param name="resource">资源</param>
        /// <param name="display">显示名称</param>
        /// <returns>素材模型</returns>
        private MaterialModel CreateMaterial(string resource, string display)
        {
            MaterialModel materialModel = null;

            PropertiesInfo materialInfo = _FileOpration.GetVideoProperties(resource, "", 0);
            if (materialInfo != null && materialInfo.Video != null)
            {
                // Built as a rigid video, so IsImage is false and the video service is used;
                // FpsLength gives the clip its full frame length.
                materialModel = new MaterialModel()
                {
                    EffectName = display,
                    SourceFileAddress = resource,
                    PreviewPath = resource,
                    _Type = MaterialType.Rigid,
                    Category = MediaType.Videos,
                    FpsLength = materialInfo.Video.Length,
                    Fps = materialInfo.Video.FrameRate,
                    Duration = materialInfo.Video.Time,
                    Width = materialInfo.Video.Width,
                    Height = materialInfo.Video.Height
                };
            }

            return materialModel;
        }

        /// <summary>
        /// 设置UI显示大小
        /// </summary>
        /// <param name="width">显示宽度</param>
        /// <param name="height">显示高度</param>
        /// <returns>bool</returns>
        private bool SetSize(int width, int height)
        {
            // Returns true only on a change, and Resize uses this to decide whether to resize the
            // player window.
            bool result = ((_DisplayWidth != width) || (_DisplayHeight != height));
            if (result)
            {
                _DisplayWidth = width;
                _DisplayHeight = height;

                CalculateSize(width, height, out int ratioWidth, out int ratioHeight);
                _RatioWidth = ratioWidth;
                _RatioHeight = ratioHeight;
            }

            return result;
        }

        /// <summary>
        /// 根据容器的宽和高计算比例显示大小
        /// </summary>
        /// <param name="width">容器宽度</param>
        /// <param name="height">容器高度</param>
        /// <param name="ratioWidth">比例宽度</param>
        /// <param name="ratioHeight">比例高度</param>
        private void CalculateSize(int width, int height, out int ratioWidth, out int ratioHeight)
        {
            // The container size is fitted to the ratio held by AspectRatioModel.Empty via
            // ApiClient.ConverterRect, and the int casts truncate the result to whole pixels.
            AspectRatioModel aspectRatioModel = AspectRatioModel.Empty;

            System.Windows.Size result = ApiClient.ConverterRect(new System.Windows.Size(width, height), new System.Windows.Size(aspectRatioModel.RatioX, aspectRatioModel.RatioY));
            ratioWidth = (int)result.Width;
            ratioHeight = (int)result.Height;
        }

        /// <summary>
        /// 播放进度事件
        /// </summary>
        public event PlayProgressDelegate PlayProgress;

        /// <summary>
        /// 播放进度事件
        /// </summary>
        /// <param name="playProgress">播放进度模型</param>
        public delegate void PlayProgressDelegate(PlayProgressInfo playProgress);
    }
}

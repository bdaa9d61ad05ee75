/*
 * Wraps one PreviewManager bound to a port, giving the UI a single object for the player. It
 * covers opening the player in a window, loading and saving projects, building tracks, playback,
 * seeking, frame stepping, volume, full screen and screenshots. The manager is created with the
 * controller and shared with a MaterialPreviewController, so a material preview clears and reuses
 * the same player state as the project preview. Listeners register under a source key through
 * AddPreviewEvent and are removed by that key. Dispose disposes the manager.
 */
using SelneTro.Bridge.Preview;
using SelneTro.Communication;
using SelneTro.DependencyInjection;
using SelneTro.GAService.ITF;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using SelneTro.PreviewService;
using System;
using System.Drawing;
using System.Windows;

namespace SelneTro.Bridge.Preview
{
    /// <summary>
    /// 预览播放声音。
    /// </summary>
    public class PreviewController : IDisposable
    {
        /// <summary>
        /// 播放管理器
        /// </summary>
        private PreviewManager _previewManager;
        /// <summary>
        /// 监听端口
        /// </summary>
        private EPort _ePort;
        /// <summary>
        /// GA服务
        /// </summary>
        private IGAService _gAService;

        /// <summary>
        /// 素材预览控制器
        /// </summary>
        private MaterialPreviewController _materialPreview;

        /// <summary>
        /// 播放状态
        /// </summary>
        public PlayStatus Status => _previewManager.Status;

        #region 构造方法

        /// <summary>
        /// The same port goes to the manager and to the material preview's IPC sends, so both
        /// address one player.
        /// </summary>
        public PreviewController(EPort ePort)
        {
            _ePort = ePort;
            _gAService = Application.Current.GetService<IGAService>();
            _previewManager = new PreviewManager(_ePort, false);
            // Built after the manager and handed that same instance, so the manager must already
            // exist at this point.
            _materialPreview = new MaterialPreviewController(_previewManager, _ePort);
        }
        #endregion

        #region  接口

        public int GetCurrentFrame()
        {
            return _previewManager.GetCurrentFrame();
        }

        public int GetCppCurrentFrame()
        {
            return _previewManager.GetCppCurrentFrame();
        }

        /// <summary>
        /// wndHanle is the host window handle as an int. The profile string shown is used when
        /// callers pass none.
        /// </summary>
        public bool OpenMovie(int wndHanle, System.Drawing.Size playSize, System.Drawing.Size fullScreenBound, string profile = "atsc_450p_25")
        {
            return _previewManager.OpenMovie(wndHanle, playSize, fullScreenBound, profile);
        }

        /// <summary>
        /// 设置预览比例
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="ratioX"></param>
        public bool SetAspectRatio(int width, int height, int ratioX, int ratioY)
        {
            // The ratio arrives as two separate integers, ratioX and ratioY, next to the pixel
            // width and height. All four are forwarded unchanged.
            return _previewManager.SetAspectRatio(width, height, ratioX, ratioY);
        }

        /// <summary>
        /// 清空轨道
        /// </summary>
        /// <param name="audioTrack">是否有声轨</param>
        /// <param name="attachTrackCount">添加数据</param>
        /// <param name="halign">水平位置</param>
        /// <param name="valign">垂直位置</param>
        /// <param name="replay">是否Replay（false是为了防止切换模版时的速度、饱和度增加）</param>
        /// <returns></returns>
        public bool ClearProject(bool audioTrack, int attachTrackCount = 9, string halign = "", string valign = "", bool replay = true)
        {
            // By default this attaches nine tracks, uses empty alignments and replays. Material
            // preview calls it instead with one track, no audio track and replay on.
            return _previewManager.ClearProject(audioTrack, attachTrackCount, halign, valign, replay);
        }

        public bool PrePlay(int width, int height, int position = 0, bool autoPlay = false)
        {
            // position defaults to 0 and autoPlay to false. Both are forwarded unchanged with the
            // size.
            return _previewManager.PrePlay(width, height, position, autoPlay);
        }

        /// <summary>
        /// 创建轨道
        /// </summary>
        /// <param name="onlyPrimaryTrack"></param>
        public void CreateTrack(bool onlyPrimaryTrack = false)
        {
            // Uses the same nine attached tracks and empty alignments as the ClearProject
            // defaults. Only onlyPrimaryTrack comes from the caller.
            _previewManager.CreateEmptyTrack(onlyPrimaryTrack, 9, "", "");
        }

        /// <summary>
        /// 重置
        /// </summary>
        /// <returns></returns>
        public bool PreReset()
        {
            return _previewManager.PreReset();
        }

        /// <summary>
        /// 加载xml
        /// </summary>
        /// <param name="projectFile"></param>
        public bool LoadProject(string projectFile)
        {
            return _previewManager.LoadProject(projectFile);
        }

        /// <summary>
        /// 保存xml
        /// </summary>
        /// <param name="projectFile"></param>
        public bool SaveProject(string projectFile)
        {
            return _previewManager.SaveProject(projectFile);
        }

        /// <summary>
        /// 更改预览窗口大小
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public bool ResizeWin(int width, int height, bool forcRefresh = false)
        {
            // forcRefresh defaults to false and is passed through with the new size.
            return _previewManager.ResizeWin(width, height, forcRefresh);
        }

        /// <summary>
        /// 设置底层全屏区域
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public bool SendFullScreenBound(int width, int height)
        {
            return _previewManager.SendFullScreenBound(width, height);
        }

        /// <summary>
        /// Seek
        /// </summary>
        /// <param name="position"></param>
        public void Seek(SeekModel seekModel)
        {
            // The seek target and options travel together inside SeekModel rather than as separate
            // arguments.
            _previewManager.Seek(seekModel);
        }

        /// <summary>
        /// 得到maxFrame
        /// </summary>
        /// <returns></returns>
        public int GetTotalFrame()
        {
            return _previewManager.GetTotalFrame();
        }

        /// <summary>
        /// 播放
        /// </summary>
        public void Play()
        {
            _previewManager.Play();
        }

        /// <summary>
        /// 暂停 
        /// </summary>
        public bool Pause(bool notifyStatus = true, Action execFinish = null)
        {
            // notifyStatus defaults to true. execFinish, when given, is handed to the manager
            // together with it.
            return _previewManager.Pause(notifyStatus, execFinish);
        }

        /// <summary>
        /// 拖动 
        /// </summary>
        public void DragStart()
        {
            _previewManager.DragStart();
        }

        /// <summary>
        /// 停止 
        /// </summary>
        public bool Stop(Action execFinish = null)
        {
            // Stop, UpFrame and NextFrame share one pattern: an optional completion action is
            // forwarded and the manager's success flag is returned.
            return _previewManager.Stop(execFinish);
        }

        /// <summary>
        /// 上一帧q
        /// </summary>
        public bool UpFrame(Action execFinish = null)
        {
            return _previewManager.UpFrame(execFinish);
        }

        /// <summary>
        /// 下一帧 
        /// </summary>
        public bool NextFrame(Action execFinish = null)
        {
            return _previewManager.NextFrame(execFinish);
        }

        /// <summary>
        /// 切换 全屏
        /// </summary>
        public bool SwitchFullScreen(int playHandle, int width, int height, int frame)
        {
            // Takes the player handle and the current frame along with the size, so the manager
            // can resume at that frame.
            return _previewManager.SwitchFullScreen(playHandle, width, height, frame);
        }

        /// <summary>
        /// 设置音量
        /// </summary>
        /// <param name="volume"></param>
        public bool SetVolume(double volume)
        {
            return _previewManager.SetVolume(volume);
        }

        /// <summary>
        /// 添加预览事件 
        /// </summary>
        /// <param name="source">事件来源</param>
        /// <param name="playStatusChange">预览状态变化</param>
        /// <param name="playProgressChange">预览进度变化</param>
        public void AddPreviewEvent(string source, Action<PlayStatus> playStatusChange, Action<PlayProgressInfo> playProgressChange, Action commandCompleted)
        {
            // The source string is the key that RemovePreviewEvent uses later, so pass the same
            // value to both.
            _previewManager.AddPreviewEvent(source, playStatusChange, playProgressChange, commandCompleted);
        }

        /// <summary>
        /// 删除预览事件
        /// </summary>
        /// <param name="source"></param>
        public void RemovePreviewEvent(string source)
        {
            _previewManager.RemovePreviewEvent(source);
        }

        /// <summary>
        /// 更新进度
        /// </summary>
        /// <param name="seekFrame"></param>
        /// <param name="tag"></param>
        public void UpdateTotalFrame(int seekFrame, object tag = null)
        {
            // tag defaults to null and is forwarded with the seek frame.
            _previewManager.UpdateTotalFrame(seekFrame, tag);
        }

        /// <summary>
        /// 判断命令是否执行完成
        /// </summary>
        /// <returns></returns>
        public bool IsCommandComplete()
        {
            return _previewManager.IsCommandComplete();
        }

        /// <summary>
        /// 逐帧导出 
        /// </summary>
        /// <param name="screenshot"></param>
        /// <returns></returns>
        public bool Screenshot(ProducersScreenshot screenshot)
        {
            return _previewManager.Screenshot(screenshot);
        }

        /// <summary>
        /// 预览播放区取图
        /// </summary>
        /// <param name="screenshot"></param>
        /// <returns></returns>
        public bool TakePalyerViewImage(PalyerViewScreenshot screenshot)
        {
            return _previewManager.TakePalyerViewImage(screenshot);
        }


        /// <summary>
        /// 素材预览
        /// </summary>
        /// <param name="material"></param>
        public void PreviewMaterial(MaterialModel material)
        {
            // Replaces the current project in the shared manager with a single clip of the
            // material.
            _materialPreview.PreviewMaterial(material);
        }
        #endregion

        public void Dispose()
        {
            // Disposes the manager, which the material preview also uses.
            _previewManager?.Dispose();
        }
    }
}

/*
 * Bridges update checking and downloading to the UI. A CheckingUpdateLogic is created with the
 * given logger, and its progress, error and completion events are forwarded to whichever
 * UpdateRequestEntity is registered. Register replaces the current entity and Ungister clears it,
 * so events raised while none is registered are dropped. CheckUpdate runs the version check and
 * copies the logic's state into a response. Dispose detaches the three handlers added in the
 * constructor.
 */
using SelneTro.LogFactory.ITF;
using SelneTro.Models.OperationFlow;
using SelneTro.UpdateService;
using System;
using System.Windows;

namespace SelneTro.OperationFlow.Update
{
    public class UpdateController : IDisposable
    {
        #region 属性字段

        private CheckingUpdateLogic _UpdateLogic;
        /// <summary>
        /// Holds one entity at a time, so a later Register call replaces the previous one.
        /// </summary>
        private UpdateRequestEntity _RequestEntity;

        #endregion

        #region 构造方法

        public UpdateController(ILog logger)
        {
            _UpdateLogic = new CheckingUpdateLogic(logger);
            _UpdateLogic.ReportProcess += _UpdateLogic_ReportProcess;
            _UpdateLogic.DownLoadError += _UpdateLogic_DownLoadError;
            _UpdateLogic.FullyDownloaded += _UpdateLogic_FullyDownloaded;
        }

        #endregion

        #region UpdateLogic Event

        /// <summary>
        /// 下载完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _UpdateLogic_FullyDownloaded(object sender, EventArgs e)
        {
            // Only the entity is null-checked, not its action. A registered entity must therefore
            // set DownloadCompleteAction.
            _RequestEntity?.DownloadCompleteAction.Invoke(sender, e);
        }

        /// <summary>
        /// 下载失败事件
        /// </summary>
        /// <param name="exception"></param>
        private void _UpdateLogic_DownLoadError(Exception exception)
        {
            // As above: a registered entity must set DownloadErrorAction, since only the entity is
            // null-checked.
            _RequestEntity?.DownloadErrorAction.Invoke(exception);
        }

        /// <summary>
        /// 下载进度百分比事件
        /// </summary>
        /// <param name="percentage"></param>
        private void _UpdateLogic_ReportProcess(int percentage)
        {
            // As above: a registered entity must set UpdateProgressAction. The percentage is
            // passed as an int.
            _RequestEntity?.UpdateProgressAction.Invoke(percentage);
        }

        #endregion

        #region Pubilc Method

        /// <summary>
        /// 注册
        /// </summary>
        /// <param name="requestEntity"></param>
        public void Register(UpdateRequestEntity requestEntity)
        {
            _RequestEntity = requestEntity;
        }

        /// <summary>
        /// 取消注册
        /// </summary>
        public void Ungister()
        {
            _RequestEntity = null;
        }

        /// <summary>
        /// 检查升级
        /// </summary>
        /// <param name="currentVertion"></param>
        /// <returns></returns>
        public UpdateResponseEntity CheckUpdate(Version currentVertion)
        {
            // Runs first, so the properties copied below reflect this check.
            bool isHasUpdate = _UpdateLogic.IsCheckUpdate(currentVertion);

            // The snapshot includes IsDownLoading, so callers can tell whether a download is
            // already running before calling StartDownload.
            return new UpdateResponseEntity()
            {
                CheckUpdate = isHasUpdate,
                CurrentVersion = _UpdateLogic.CurrentVersion,
                UpdateVersionDisPlayStr = _UpdateLogic.UpdateVersionDisPlayStr,
                UpdateDescription = _UpdateLogic.UpdateDescription,
                FullyDownLoadPath = _UpdateLogic.FullyDownLoadPath,
                IsDownLoading = _UpdateLogic.IsDownLoading,
                UpdateInfo = _UpdateLogic.UpdateInfo,
                UpgradeInfos = _UpdateLogic.UpgradeInfos
            };
        }

        /// <summary>
        /// 下载更新
        /// </summary>
        public void StartDownload()
        {
            _UpdateLogic.HttpDownLoadFile();
        }

        /// <summary>
        /// 取消下载
        /// </summary>
        public void CancelDownload()
        {
            _UpdateLogic.CancelDownLoad();
        }

        /// <summary>
        /// 清空下载目录
        /// </summary>
        public void ClearUp()
        {
            _UpdateLogic.CleanUp();
        }

        public void Dispose()
        {
            // Removes the same three handlers added in the constructor. The logic object itself is
            // not otherwise released here.
            _UpdateLogic.ReportProcess -= _UpdateLogic_ReportProcess;
            _UpdateLogic.DownLoadError -= _UpdateLogic_DownLoadError;
            _UpdateLogic.FullyDownloaded -= _UpdateLogic_FullyDownloaded;
        }

        #endregion
    }
}

/*
 * Wraps ApiClient's version check and download events behind update windows. It caches the last
 * check response, shares it between the manual and startup paths, and forwards download events to
 * the single set of registered callbacks.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using SelneTro.Models.OperationFlow;
using SelneTro.ProfessionalTrack.Views;

namespace SelneTro.ProfessionalTrack.Services.Impl
{
    class ApplicationUpdateService : 
        ITF.IApplicationUpdateService
    {
        private Action<int> _ReportProcess;

        private Action<object, EventArgs> _FullyDownloaded;

        private Action<Exception> _DownLoadError;

        private UpdateResponseEntity _UpdateReponseEntity;

        public ApplicationUpdateService()
        {
            // Subscribes once per instance. The callbacks the caller supplies later are reached
            // through the private forwarding handlers below.
            ApiClient.AddUpdateVersionEvent(Instance_ReportProcess,Instance_FullyDownloaded,Instance_DownLoadError);
        }

        /// <summary>
        /// Each call replaces the previous callbacks rather than adding to them, so only the latest
        /// caller is notified.
        /// </summary>
        public void AddUpdateVersionEvent(Action<int> reportProcess, Action<object, EventArgs> fullyDownloaded, Action<Exception> downLoadError)
        {
            this._ReportProcess = reportProcess;
            this._FullyDownloaded = fullyDownloaded;
            this._DownLoadError = downLoadError;
        }

        public void ShowCheckUpdateWindow(Window owner = null)
        {
            // The manual path always queries again. It shows the window for any non-null response,
            // whether or not CheckUpdate is set.
            _UpdateReponseEntity = ApiClient.CheckVersion();
            if (_UpdateReponseEntity != null)
            {
                CheckUpdate(owner, showTaskbar: false);
            }
        }

        public void CheckUpdateOnStartup(Window owner = null, bool autoStart = false, bool showTaskbar = false)
        {
            // The startup path reuses a cached response if one exists. It shows the window only
            // when that response's CheckUpdate flag is true.
            if (_UpdateReponseEntity == null)
            {
                _UpdateReponseEntity = ApiClient.CheckVersion();
            }
            if (_UpdateReponseEntity != null && _UpdateReponseEntity.CheckUpdate)
            {
                CheckUpdate(owner, autoStart, showTaskbar);
            }
        }

        private void CheckUpdate(Window owner = null, bool autoStart = false, bool showTaskbar = false)
        {
            CheckUpdateWindow checkUpdateWindow = new CheckUpdateWindow(_UpdateReponseEntity, autoStart, showTaskbar);
            checkUpdateWindow.ShowDialog();
            // A confirmed update window is followed by the error window. Confirming that window
            // reopens this one with autoStart set, and the cycle repeats until a dialog is not
            // confirmed.
            if (checkUpdateWindow.DialogResult.GetValueOrDefault())
            {
                ShowUpdateErrorWin(owner, showTaskbar);
            }
        }

        private void ShowUpdateErrorWin(Window owner = null, bool showTaskbar = false)
        {
            UpdateErrorWin updateErrorWin = new UpdateErrorWin();
            if (owner != null)
            {
                updateErrorWin.Owner = owner;
            }
            updateErrorWin.ShowInTaskbar = showTaskbar;
            bool? flag = updateErrorWin.ShowDialog();
            if (flag.HasValue && flag.Value)
            {
                CheckUpdate(owner, autoStart: true, showTaskbar);
            }
        }

        private void Instance_ReportProcess(int Percentage)
        {
            this._ReportProcess?.Invoke(Percentage);
        }

        private void Instance_FullyDownloaded(object sender, EventArgs e)
        {
            // The cached response is dropped so the next startup check queries ApiClient again.
            this._UpdateReponseEntity = null;
            this._FullyDownloaded?.Invoke(sender, e);
        }

        private void Instance_DownLoadError(Exception exception)
        {
            this._DownLoadError?.Invoke(exception);
            // The caller is notified first, then ApiClient's update state is cleared.
            ApiClient.ClearUpdateVersion();
        }
    }
}

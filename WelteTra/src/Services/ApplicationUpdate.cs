/*
 * Shared update checker that asks ApiClient for version info, shows the update dialog and relays
 * download events. The constructor hooks its own handlers into ApiClient once. Those handlers
 * forward progress, completion and errors to the callbacks most recently stored by
 * AddUpdateVersionEvent, and drop the events while none are stored. The version response is cached
 * between calls and cleared when a download finishes.
 */
using WelteTra.Modules.MenuModule.Views;
using SelneTro.Common.Base;
using SelneTro.Models.OperationFlow;
using System;
using System.Windows;
using MVVMLight.Messaging;
using SelneTro.Common;
using SelneTro.Models.Model.EnumType;
using SelneTro.UICommon;
using SelneTro.Common.Utls;

namespace WelteTra.Services
{
    class ApplicationUpdate : SingletonBase<ApplicationUpdate>
    {
        Action<int> _ReportProcess;
        Action<object, EventArgs> _FullyDownloaded;
        Action<Exception> _DownLoadError;
        /// <summary>
        /// Cached CheckVersion result: CheckUpdateOnStartup reuses it, ShowCheckUpdateWindow always
        /// refreshes it, and a finished download sets it to null.
        /// </summary>
        UpdateResponseEntity _UpdateReponseEntity;
        public ApplicationUpdate()
        {
            ApiClient.AddUpdateVersionEvent(Instance_ReportProcess, Instance_FullyDownloaded, Instance_DownLoadError);
        }
       
        /// <summary>
        /// Each call replaces all three callbacks, so only the latest subscriber hears update
        /// events.
        /// </summary>
        internal void AddUpdateVersionEvent(Action<int> reportProcess, Action<object,EventArgs>fullyDownloaded,Action<Exception>downLoadError)
        {
            _ReportProcess = reportProcess;
            _FullyDownloaded = fullyDownloaded;
            _DownLoadError = downLoadError;
        }

        internal void ShowCheckUpdateWindow(Window owner=null)
        {
            _UpdateReponseEntity= ApiClient.CheckVersion();
            if (_UpdateReponseEntity != null)
            {
                CheckUpdate(owner);
            }
            
        }

        internal void CheckUpdateOnStartup(Window owner = null, bool autoStart = false, bool showTaskbar = false)
        {
            if (_UpdateReponseEntity == null)
            {
                _UpdateReponseEntity = ApiClient.CheckVersion();
            }
            // At startup the dialog appears only when the response's CheckUpdate flag asks for it;
            // the manual path ignores that flag.
            if (_UpdateReponseEntity != null&&_UpdateReponseEntity.CheckUpdate)
            {
                CheckUpdate(owner,autoStart, showTaskbar);
            }
        }



        private void CheckUpdate(Window owner = null, bool autoStart = false, bool showTaskbar = false)
        {
           
            Window checkUpdate = new CheckUpdateWindowxaml(_UpdateReponseEntity, autoStart, showTaskbar);
            checkUpdate.ShowDialog();
            // A true result from the update window leads to the error window, and a true result
            // there reopens the update window with autoStart set; this repeats for as long as both
            // dialogs keep returning true.
            if (checkUpdate.DialogResult == true)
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
            var dialgResult = updateErrorWin.ShowDialog();
            if (dialgResult.HasValue && dialgResult.Value)
            {
                CheckUpdate(owner, true, showTaskbar);
            }
        }

        private void Instance_ReportProcess(int Percentage)
        {
            if (_ReportProcess != null)
            {
                _ReportProcess(Percentage);
            }
           
        }

        private void Instance_FullyDownloaded(object sender,EventArgs e)
        {
            _UpdateReponseEntity = null;
            if (_FullyDownloaded != null)
            {
                _FullyDownloaded(sender, e);
            }
        }



        private void Instance_DownLoadError(Exception exception)
        {
            if (_DownLoadError != null)
            {
                _DownLoadError(exception);
            }

            // Version state in ApiClient is cleared after the callback runs, even when no callback
            // is stored.
            ApiClient.ClearUpdateVersion();
        }
    }
}

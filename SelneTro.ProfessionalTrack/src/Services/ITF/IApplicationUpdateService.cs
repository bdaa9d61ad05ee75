/*
 * Declares the application-update contract: register progress, completion and error callbacks, and
 * show the update window on demand or at startup.
 */
using System;
using System.Windows;

namespace SelneTro.ProfessionalTrack.Services.ITF
{
    public interface IApplicationUpdateService
    {
        void AddUpdateVersionEvent(Action<int> reportProcess, Action<object, EventArgs> fullyDownloaded, Action<Exception> downLoadError);

        void ShowCheckUpdateWindow(Window owner=null);

        void CheckUpdateOnStartup(Window owner = null, bool autoStart=false, bool showTaskbar=false);

    }
}

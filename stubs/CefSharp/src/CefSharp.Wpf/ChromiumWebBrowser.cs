// Stand-in for CefSharp.Wpf's ChromiumWebBrowser: there is no Chromium here, so it shows nothing and runs
// no script; loading an address only raises FrameLoadEnd, and every evaluation answers "not run".
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using CefSharp;

namespace CefSharp.Wpf
{
    /// <summary>
    /// The browser control.
    /// </summary>
    public class ChromiumWebBrowser : ContentControl
    {
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public JavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();

        /// <summary>
        /// Loads <paramref name="url"/>; FrameLoadEnd follows later, as with a real page load.
        /// </summary>
        public void Load(string url)
        {
            Dispatcher.BeginInvoke(new Action(() => FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs())));
        }

        /// <summary>
        /// Runs a script without waiting for it.
        /// </summary>
        public void ExecuteScriptAsync(string script)
        {
        }

        /// <summary>
        /// Runs a script and returns its value.
        /// </summary>
        public Task<JavascriptResponse> EvaluateScriptAsync(string script)
        {
            return Task.FromResult(new JavascriptResponse { Success = false });
        }
    }
}

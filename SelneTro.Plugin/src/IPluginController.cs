using System;
using SelneTro.Plugin.Plugins.ChromiumWebPlugin;

namespace SelneTro.Plugin
{
    /// <summary>
    /// Owns the plugins of one window (the browser); disposing it releases them.
    /// </summary>
    public interface IPluginController : IDisposable
    {
        /// <summary>
        /// The browser plugin; its view exists after <see cref="ChromiumWebBrowserPlugin.CreateView"/>.
        /// </summary>
        ChromiumWebBrowserPlugin BrowserPlugin { get; }
    }
}

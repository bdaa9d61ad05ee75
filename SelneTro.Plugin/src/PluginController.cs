/*
 * Creates one browser plugin per window, handing it the logger, and disposes that plugin when the
 * controller itself is disposed.
 */
using SelneTro.LogFactory.ITF;
using SelneTro.Plugin.Plugins.ChromiumWebPlugin;

namespace SelneTro.Plugin
{
    /// <summary>
    /// The plugins of one window.
    /// </summary>
    public class PluginController : IPluginController
    {
        #region Constructor
        public PluginController(ILog logger)
        {
            // The plugin only keeps the logger here. Its browser view is created later, by
            // CreateView or InitBrowser.
            BrowserPlugin = new ChromiumWebBrowserPlugin(logger);
        }
        #endregion

        public ChromiumWebBrowserPlugin BrowserPlugin { get; }

        public void Dispose()
        {
            BrowserPlugin.Dispose();
        }
    }
}

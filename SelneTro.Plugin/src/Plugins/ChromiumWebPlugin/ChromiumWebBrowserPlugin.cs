using System;
using System.Windows;
using CefSharp.Wpf;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;

namespace SelneTro.Plugin.Plugins.ChromiumWebPlugin
{
    /// <summary>
    /// A browser view the windows host: the ad page of the project chooser and the html editor page
    /// of the preview.
    /// </summary>
    public class ChromiumWebBrowserPlugin : IDisposable
    {
        #region Fields
        private readonly ILog _logger;
        #endregion

        #region Constructor
        public ChromiumWebBrowserPlugin(ILog logger)
        {
            _logger = logger;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The browser; null until <see cref="CreateView"/>.
        /// </summary>
        public ChromiumWebBrowser ChromiumWebBrowser { get; private set; }

        /// <summary>
        /// The element a window shows; null until <see cref="CreateView"/>.
        /// </summary>
        public FrameworkElement View => ChromiumWebBrowser;
        #endregion

        #region Methods
        /// <summary>
        /// Creates the browser; a second call keeps the first one.
        /// </summary>
        public void CreateView()
        {
            if (ChromiumWebBrowser == null)
            {
                ChromiumWebBrowser = new ChromiumWebBrowser();
            }
        }

        /// <summary>
        /// Loads the page the view starts with, creating the view when missing.
        /// </summary>
        public void InitBrowser(string url)
        {
            CreateView();
            _logger?.Log(LogType.Info, "browser init: " + url);
            ChromiumWebBrowser.Load(url);
        }

        /// <summary>
        /// Shows another page in the view; nothing happens before <see cref="CreateView"/>.
        /// </summary>
        public void RefreshView(string url)
        {
            ChromiumWebBrowser?.Load(url);
        }

        public void Dispose()
        {
            ChromiumWebBrowser = null;
        }
        #endregion
    }
}

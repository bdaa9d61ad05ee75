using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.TemplateModulePT.Views;
using SelneTro.UICommon.Infrastructure;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace SelneTro.TemplateModule
{
    /// <summary>
    /// The "movie template" entry of the project chooser and the player: asks for a *.template file
    /// and edits it in <see cref="TemplateEditView"/>. The window itself is invisible; it closes when
    /// the choice is cancelled or the editor closes, and its result is the editor's.
    /// </summary>
    public class TemplateMainWindow : Window, IModalWindow
    {
        #region Fields
        private bool? _result;
        #endregion

        #region Constructor
        public TemplateMainWindow(bool showInTaskbar)
        {
            ShowInTaskbar = showInTaskbar;
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            Width = 0;
            Height = 0;
            // ContentRendered is raised only for a window with content.
            Content = new System.Windows.Controls.Grid();
            ContentRendered += TemplateMainWindow_ContentRendered;
        }
        #endregion

        #region IModalWindow
        public bool? Result => _result;
        #endregion

        #region Events
        private void TemplateMainWindow_ContentRendered(object sender, EventArgs e)
        {
            ContentRendered -= TemplateMainWindow_ContentRendered;
            List<string> files = Application.Current.GetService<IFileOpration>().GetFilesByCommDialog("(file)|*.template", false);
            // Exactly one non-empty path opens the editor, as the menu's Open Template does.
            if (files != null && files.Count == 1 && !string.IsNullOrEmpty(files[0]))
            {
                var view = new TemplateEditView(files[0]) { Owner = this };
                view.Closing += (s, a) => view.Dispose();
                _result = view.ShowDialog();
            }
            Close();
        }
        #endregion
    }
}

using System.Windows;
using SelneTro.Translation;

namespace SelneTro.MaterialModule.ViewModels
{
    /// <summary>
    /// One tab of the material library: its header word ("Media", "Audio", ...) and its list view,
    /// whose DataContext is the tab's <see cref="MaterialListVM"/>.
    /// </summary>
    public class MaterialItem
    {
        public MaterialItem(string materialHeader, MaterialListVM listVM, FrameworkElement materialContent)
        {
            MaterialHeader = materialHeader;
            ListVM = listVM;
            MaterialContent = materialContent;
            MaterialContent.DataContext = listVM;
        }

        public string MaterialHeader { get; }

        public string DisplayHeader => LanguageExtend._T($"MaterialModule_{MaterialHeader}_Header");

        public MaterialListVM ListVM { get; }

        public FrameworkElement MaterialContent { get; }

        /// <summary>
        /// The categories are asked for the first time the tab is shown.
        /// </summary>
        public bool IsLoaded { get; set; }
    }
}

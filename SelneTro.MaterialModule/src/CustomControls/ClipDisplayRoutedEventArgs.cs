using System.Windows;
using SelneTro.Models.CustomerListBoxModel;

namespace SelneTro.MaterialModule.CustomControls
{
    /// <summary>
    /// A play/pause/delete request of a material item control for the material it shows.
    /// </summary>
    public class ClipDisplayRoutedEventArgs : RoutedEventArgs
    {
        public ClipDisplayRoutedEventArgs(RoutedEvent routedEvent, MaterialModelProxy currentModel)
            : base(routedEvent)
        {
            CurrentModel = currentModel;
        }

        public MaterialModelProxy CurrentModel { get; }
    }
}

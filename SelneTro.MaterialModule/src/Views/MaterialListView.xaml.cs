using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MVVMLight.Messaging;
using SelneTro.Models;
using SelneTro.Models.CustomerListBoxModel;
using SelneTro.Models.Model.EnumType;

namespace SelneTro.MaterialModule.Views
{
    /// <summary>
    /// The categories and items of one material kind; its DataContext is a <see cref="ViewModels.MaterialListVM"/>.
    /// </summary>
    public partial class MaterialListView : UserControl
    {
        public MaterialListView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Dragging a downloaded item carries its material to the timeline, which takes a List&lt;MaterialModel&gt;.
        /// </summary>
        private void ListBox_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed || !(DataContext is MaterialListBoxViewModelBase vm)
                || !(listBox.SelectedItem is MaterialModelProxy item) || !vm.CmdMouseMove.CanExecute(item))
                return;
            var data = new DataObject(typeof(List<MaterialModel>), new List<MaterialModel> { item.RealData });
            DragDrop.DoDragDrop(listBox, data, DragDropEffects.Copy);
        }

        /// <summary>
        /// Hovering an item shows its preview (the player's PreviewPlayer) beside the item, at a
        /// screen point.
        /// </summary>
        private void MediaItemContent_MouseEnter(object sender, MouseEventArgs e)
        {
            var element = (FrameworkElement)sender;
            // The popup's offsets are device-independent units; PointToScreen gives pixels.
            var point = element.PointToScreen(new Point(element.ActualWidth, 0));
            SendPreview(element, PresentationSource.FromVisual(element).CompositionTarget.TransformFromDevice.Transform(point), Visibility.Visible);
        }

        private void MediaItemContent_MouseLeave(object sender, MouseEventArgs e)
        {
            SendPreview((FrameworkElement)sender, new Point(), Visibility.Collapsed);
        }

        private static void SendPreview(FrameworkElement element, Point point, Visibility visibility)
        {
            if (element.DataContext is MaterialModelProxy item)
                Messenger.Default.Send(Tuple.Create(point, item.RealData, visibility), MessageTokenType.PreviewMaterial);
        }
    }
}

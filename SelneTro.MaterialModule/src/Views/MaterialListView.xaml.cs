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
        /// <summary>
        /// The list item the left button was pressed on (null off the items, e.g. on the scroll
        /// bar), and where.
        /// </summary>
        private ListBoxItem _pressedItem;
        private Point _pressPoint;

        public MaterialListView()
        {
            InitializeComponent();
        }

        private void ListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _pressedItem = ItemsControl.ContainerFromElement(listBox, (DependencyObject)e.OriginalSource) as ListBoxItem;
            _pressPoint = e.GetPosition(listBox);
        }

        /// <summary>
        /// Dragging a downloaded item carries its material to the timeline, which takes a List&lt;MaterialModel&gt;.
        /// The drag starts from a press on an item once the mouse has moved past the system's drag
        /// distance, so a click on an item's button keeps its click.
        /// </summary>
        private void ListBox_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var moved = e.GetPosition(listBox) - _pressPoint;
            if (e.LeftButton != MouseButtonState.Pressed || _pressedItem == null
                || (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                || !(DataContext is MaterialListBoxViewModelBase vm)
                || !(_pressedItem.DataContext is MaterialModelProxy item) || !vm.CmdMouseMove.CanExecute(item))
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

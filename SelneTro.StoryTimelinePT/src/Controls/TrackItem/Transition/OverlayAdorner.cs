/*
 * Covers a transition item with a transparent layer that holds a drag thumb and an edit/delete
 * context menu. The constructor takes the transition item from the adorned element's templated
 * parent, its model and the enclosing material track, then builds the thumb, which forwards drag
 * events to that track, and the menu. The menu stays shut while the track under the mouse is
 * locked.
 */
namespace SelneTro.StoryTimelinePT.Controls.TrackItem.Transition
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;

    using SelneTro.Common.Utls;
    using SelneTro.StoryTimelinePT.Controls.Track;
    using SelneTro.StoryTimelinePT.Models.Track;
    using SelneTro.StoryTimelinePT.Models.TrackItem;
    using SelneTro.StoryTimelinePT.UiHelper;
    using SelneTro.StoryTimelinePT.ViewModels;

    public class OverlayAdorner : Adorner
    {
        private TransitionTrackItem _transitionTrackItem;

        private TrackItemBaseModel _trackItemBaseModel;

        private TransitionDragDropThumb _transitionDragDropThumb;

        private VisualCollection _visualCollection;

        private MaterialTrack _materialTrack;

        public OverlayAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            FrameworkElement element = adornedElement as FrameworkElement;
            // The adorned element must be a FrameworkElement inside a TransitionTrackItem's
            // template, since the next line reads that item's DataContext directly.
            this._transitionTrackItem = element.TemplatedParent as TransitionTrackItem;
            this._trackItemBaseModel = this._transitionTrackItem.DataContext as TrackItemBaseModel;
            this._materialTrack = VisualTreeUtils.GetParent<MaterialTrack>(element);
            this.AddDragDropThumb();
            this.AddContextMenu();
        }

        private void AddDragDropThumb()
        {
            // The visual collection holds one child, the root grid; VisualChildrenCount,
            // GetVisualChild and ArrangeOverride all rely on it.
            this._visualCollection = new VisualCollection(this);

            // A transparent rather than null background makes the whole grid hit-testable, so the
            // overlay receives mouse input.
            Grid rootGrid = new Grid
            {
                Background = new SolidColorBrush(Colors.Transparent)
            };

            this._visualCollection.Add(rootGrid);

            this._transitionDragDropThumb = new TransitionDragDropThumb(this._materialTrack);
            // TargetElement is the transition item itself, so the thumb's drag handling reads the
            // item's model and position, not the overlay's.
            this._transitionDragDropThumb.TargetElement = this._transitionTrackItem;
            this._transitionDragDropThumb.DataContext = this._trackItemBaseModel;
            rootGrid.Children.Add(this._transitionDragDropThumb);
        }

        private void AddContextMenu()
        {
            // Setting the adorner's DataContext lets the menu header bindings resolve Edit_Name
            // and Delete_Name on the item model.
            this.DataContext = this._trackItemBaseModel;
            this.ContextMenu = new ContextMenu();

            // edit menu item
            MenuItem editMenuItem = new MenuItem();
            editMenuItem.SetBinding(MenuItem.HeaderProperty, new System.Windows.Data.Binding("Edit_Name"));
            editMenuItem.Visibility = Visibility.Collapsed;
            editMenuItem.Focusable = false;
            editMenuItem.Command = this._trackItemBaseModel.EditCmd;

            // delete menu item
            MenuItem deleteMenuItem = new MenuItem();
            deleteMenuItem.SetBinding(MenuItem.HeaderProperty, new System.Windows.Data.Binding("Delete_Name"));
            deleteMenuItem.Focusable = false;
            deleteMenuItem.Command = this._trackItemBaseModel.DeleteCmd;

            this.ContextMenu.Items.Add(editMenuItem);
            this.ContextMenu.Items.Add(deleteMenuItem);
            this.ContextMenuOpening += this.OverlayAdorner_ContextMenuOpening;
        }

        private void OverlayAdorner_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Marking the event handled cancels opening, so a locked track offers no edit or
            // delete.
            TrackBaseModel destTrack = this.GetDestTrack(this._transitionTrackItem);
            if (destTrack != null && destTrack.IsLocked)
            {
                e.Handled = true;
            }
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return this._visualCollection.Count;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            return this._visualCollection[index];
        }

        /// <summary>
        /// Arranges the root grid over the full final size so the thumb covers the whole transition
        /// item.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            (this._visualCollection[0] as Grid).Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));
            return base.ArrangeOverride(finalSize);
        }
        
        /// <summary>
        /// Hit-tests the nearest TrackPanel ancestor at the current mouse position and returns the
        /// data context of the TrackItemControl above the hit, so it reports the track under the
        /// pointer; null at any missing step.
        /// </summary>
        private TrackBaseModel GetDestTrack(DependencyObject dependencyObject)
        {
            TrackPanel trackPanel = VisualHelper.FindVisualParent<TrackPanel>(dependencyObject);
            if (trackPanel == null)
            {
                return null;
            }

            Point mousePosition = Mouse.GetPosition(trackPanel);
            HitTestResult hit = System.Windows.Media.VisualTreeHelper.HitTest(trackPanel, mousePosition);
            if (hit == null)
            {
                return null;
            }

            TrackBaseModel destMaterialTrack = (VisualHelper.FindVisualParent<TrackItemControl>(hit.VisualHit))?.DataContext as TrackBaseModel;
            if (destMaterialTrack == null)
            {
                return null;
            }

            return destMaterialTrack;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace SelneTro.Controls
{
    /// <summary>
    /// The preview's edit layer: a canvas of <see cref="CanvasItem"/>s, one of which can be selected.
    /// </summary>
    public class DiagramCanvas : Canvas
    {
        #region Fields
        private CanvasItem _selectedItem;
        #endregion

        #region Events
        /// <summary>
        /// Raised when <see cref="SelectedItem"/> changes.
        /// </summary>
        public event Action<object, SelneTro.Controls.SelectionChangedEventArgs> SelectionChanged;
        #endregion

        #region Properties
        /// <summary>
        /// The selected item; setting it moves the selection frame and raises <see cref="SelectionChanged"/>.
        /// </summary>
        public CanvasItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (_selectedItem == value)
                {
                    return;
                }
                if (_selectedItem != null)
                {
                    _selectedItem.IsSelected = false;
                }
                _selectedItem = value;
                if (value != null)
                {
                    value.IsSelected = true;
                }
                SelectionChanged?.Invoke(this, new SelneTro.Controls.SelectionChangedEventArgs(value));
            }
        }
        #endregion

        #region Items
        /// <summary>
        /// Selects <paramref name="item"/>.
        /// </summary>
        public void SetSelectedItem(CanvasItem item)
        {
            SelectedItem = item;
        }

        /// <summary>
        /// Puts <paramref name="item"/> on the canvas.
        /// </summary>
        public void AddItem(CanvasItem item)
        {
            Children.Add(item);
        }

        /// <summary>
        /// Puts <paramref name="items"/> on the canvas from position <paramref name="index"/> on.
        /// </summary>
        public void InsertRange(int index, IEnumerable<CanvasItem> items)
        {
            foreach (var item in items)
            {
                Children.Insert(index++, item);
            }
        }

        /// <summary>
        /// Takes <paramref name="item"/> off the canvas, clearing the selection when it was selected.
        /// </summary>
        public void Remove(CanvasItem item)
        {
            if (item == _selectedItem)
            {
                SelectedItem = null;
            }
            Children.Remove(item);
        }

        /// <summary>
        /// Lays every item out again for the canvas's current size.
        /// </summary>
        public void UpdateItemLayOut()
        {
            foreach (var item in Children.OfType<CanvasItem>().ToList())
            {
                item.UpdateLayoutLocation();
            }
        }
        #endregion

        #region Bounds and host
        /// <summary>
        /// Sizes the canvas to the preview picture and lays the items out again.
        /// </summary>
        public virtual void SetBounds(double width, double height)
        {
            Width = width;
            Height = height;
            UpdateItemLayOut();
        }

        /// <summary>
        /// A live picture of this canvas, for a WPF layer that cannot host the canvas itself.
        /// </summary>
        public FrameworkElement GetVirualDiagramCanvas()
        {
            var picture = new Rectangle
            {
                IsHitTestVisible = false,
                Fill = new VisualBrush(this) { Stretch = Stretch.None, AlignmentX = AlignmentX.Left, AlignmentY = AlignmentY.Top }
            };
            picture.SetBinding(WidthProperty, new Binding(nameof(ActualWidth)) { Source = this });
            picture.SetBinding(HeightProperty, new Binding(nameof(ActualHeight)) { Source = this });
            return picture;
        }

        /// <summary>
        /// Hands the canvas the player control it lies over; the base keeps none.
        /// </summary>
        public virtual void SetPlayControl(object sender)
        {
        }

        /// <summary>
        /// Sets the player control's background; the base has no player control.
        /// </summary>
        public virtual void SetPlayControlBackGround()
        {
        }

        /// <summary>
        /// Passes the UI language to a hosted web view; the base hosts none.
        /// </summary>
        public virtual void SetWebviewLanguage()
        {
        }
        #endregion

        #region Mouse
        /// <summary>
        /// A click on the empty canvas clears the selection.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.OriginalSource == this)
            {
                SelectedItem = null;
            }
        }
        #endregion
    }
}

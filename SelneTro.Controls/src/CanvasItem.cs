using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace SelneTro.Controls
{
    /// <summary>
    /// An item on a <see cref="DiagramCanvas"/>: selected by a click, moved by dragging it (or its
    /// frame when the content takes input), resized by the corner handle and rotated by the top
    /// handle. Each finished change is reported through <see cref="ChangedCompleted"/>.
    /// </summary>
    public class CanvasItem : ContentControl, IDisposable
    {
        #region Fields
        private const string ContentBoxName = "PART_ContentBox";
        private const string ResizeName = "PART_Resize";
        private const string RotateName = "PART_Rotate";

        private readonly SkewTransform _skewTransform = new SkewTransform();
        private readonly RotateTransform _rotateTransform = new RotateTransform();
        private Point? _dragStart;
        private bool _moved;
        #endregion

        #region Dependency properties
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(CanvasItem), new PropertyMetadata(false));

        public static readonly DependencyProperty EditableProperty = DependencyProperty.Register(nameof(Editable), typeof(bool), typeof(CanvasItem), new PropertyMetadata(true));

        /// <summary>
        /// Whether the item shows its selection frame and handles.
        /// </summary>
        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            internal set => SetValue(IsSelectedProperty, value);
        }

        /// <summary>
        /// Whether the content takes mouse and keyboard input (text); otherwise a drag anywhere moves the item.
        /// </summary>
        public bool Editable
        {
            get => (bool)GetValue(EditableProperty);
            set => SetValue(EditableProperty, value);
        }
        #endregion

        #region Constructors
        public CanvasItem()
        {
            Background = Brushes.Transparent;
            RenderTransformOrigin = new Point(0.5, 0.5);
            var transforms = new TransformGroup();
            transforms.Children.Add(_skewTransform);
            transforms.Children.Add(_rotateTransform);
            RenderTransform = transforms;
            Template = CreateTemplate();
            ApplyTemplate();
            AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(OnThumbDragDelta));
            AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(OnThumbDragCompleted));
        }
        #endregion

        #region Events and properties
        /// <summary>
        /// Raised when a move, resize, rotation or content edit is finished.
        /// </summary>
        public event EventHandler ChangedCompleted;

        /// <summary>
        /// The rotation in degrees, applied by <see cref="SetRotate"/>.
        /// </summary>
        public double Rotate { get; set; }

        /// <summary>
        /// Whether a click selects the item (and so whether it can be moved).
        /// </summary>
        public bool SelectEnable { get; set; } = true;

        /// <summary>
        /// The element that presents the content.
        /// </summary>
        public FrameworkElement ContentBox => GetTemplateChild(ContentBoxName) as FrameworkElement;
        #endregion

        #region Layout
        /// <summary>
        /// Lays the item out on its canvas; the base only applies the rotation.
        /// </summary>
        public virtual void UpdateLayoutLocation()
        {
            SetRotate(Rotate);
        }

        /// <summary>
        /// Turns the item by <paramref name="angle"/> degrees around its centre.
        /// </summary>
        public void SetRotate(double angle)
        {
            _rotateTransform.Angle = angle;
        }

        /// <summary>
        /// The skew part of the item's transform.
        /// </summary>
        public SkewTransform GetSkewTransform() => _skewTransform;

        /// <summary>
        /// Whether resizing keeps the width to height ratio.
        /// </summary>
        public virtual bool SupportGeometricScaling() => false;

        /// <summary>
        /// Widens the item by <paramref name="delta"/> along its rotated x axis, keeping its rotated left edge in place.
        /// </summary>
        public void SetWidthWithRotate(double delta)
        {
            var radians = Rotate * Math.PI / 180;
            Canvas.SetLeft(this, Left + delta / 2 * (Math.Cos(radians) - 1));
            Canvas.SetTop(this, Top + delta / 2 * Math.Sin(radians));
            Width = Math.Max(1, ActualOrSetWidth + delta);
        }

        /// <summary>
        /// Heightens the item by <paramref name="delta"/> along its rotated y axis, keeping its rotated top edge in place.
        /// </summary>
        public void SetHeightWithRotate(double delta)
        {
            var radians = Rotate * Math.PI / 180;
            Canvas.SetLeft(this, Left - delta / 2 * Math.Sin(radians));
            Canvas.SetTop(this, Top + delta / 2 * (Math.Cos(radians) - 1));
            Height = Math.Max(1, ActualOrSetHeight + delta);
        }

        /// <summary>
        /// The nearest ancestor of type <typeparamref name="T"/>, or null.
        /// </summary>
        public T GetParent<T>() where T : DependencyObject
        {
            DependencyObject current = this;
            while ((current = VisualTreeHelper.GetParent(current) ?? LogicalTreeHelper.GetParent(current)) != null)
            {
                if (current is T match)
                {
                    return match;
                }
            }
            return null;
        }

        private double Left => double.IsNaN(Canvas.GetLeft(this)) ? 0 : Canvas.GetLeft(this);
        private double Top => double.IsNaN(Canvas.GetTop(this)) ? 0 : Canvas.GetTop(this);
        private double ActualOrSetWidth => double.IsNaN(Width) ? ActualWidth : Width;
        private double ActualOrSetHeight => double.IsNaN(Height) ? ActualHeight : Height;
        #endregion

        #region Completion
        /// <summary>
        /// Called when a move is finished.
        /// </summary>
        public virtual void OnMoveCompleted() => UpdateCompleted();

        /// <summary>
        /// Called when a resize is finished.
        /// </summary>
        public virtual void OnSizeCompleted() => UpdateCompleted();

        /// <summary>
        /// Reports a finished change through <see cref="ChangedCompleted"/>.
        /// </summary>
        public void UpdateCompleted()
        {
            ChangedCompleted?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region Mouse
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            if (SelectEnable && GetParent<DiagramCanvas>() is DiagramCanvas canvas)
            {
                canvas.SelectedItem = this;
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (!SelectEnable || e.OriginalSource is Thumb || !(Parent is IInputElement parent))
            {
                return;
            }
            _dragStart = e.GetPosition(parent);
            _moved = false;
            CaptureMouse();
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_dragStart == null || !(Parent is IInputElement parent))
            {
                return;
            }
            var position = e.GetPosition(parent);
            Canvas.SetLeft(this, Left + position.X - _dragStart.Value.X);
            Canvas.SetTop(this, Top + position.Y - _dragStart.Value.Y);
            _dragStart = position;
            _moved = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (_dragStart == null)
            {
                return;
            }
            _dragStart = null;
            ReleaseMouseCapture();
            if (_moved)
            {
                OnMoveCompleted();
            }
        }

        private void OnThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            var name = (e.OriginalSource as FrameworkElement)?.Name;
            if (name == ResizeName)
            {
                var dx = e.HorizontalChange;
                var dy = SupportGeometricScaling() && ActualOrSetWidth > 0 ? dx * ActualOrSetHeight / ActualOrSetWidth : e.VerticalChange;
                SetWidthWithRotate(dx);
                SetHeightWithRotate(dy);
            }
            else if (name == RotateName && Parent is IInputElement parent)
            {
                var mouse = Mouse.GetPosition(parent);
                var centre = new Point(Left + ActualOrSetWidth / 2, Top + ActualOrSetHeight / 2);
                Rotate = Math.Round(Math.Atan2(mouse.Y - centre.Y, mouse.X - centre.X) * 180 / Math.PI + 90);
                SetRotate(Rotate);
            }
            e.Handled = true;
        }

        private void OnThumbDragCompleted(object sender, DragCompletedEventArgs e)
        {
            var name = (e.OriginalSource as FrameworkElement)?.Name;
            if (name == ResizeName)
            {
                OnSizeCompleted();
            }
            else if (name == RotateName)
            {
                UpdateCompleted();
            }
            e.Handled = true;
        }
        #endregion

        #region Template
        /// <summary>
        /// Content, with the selection frame, resize handle and rotate handle over it while selected.
        /// </summary>
        private static ControlTemplate CreateTemplate()
        {
            var selected = new Binding(nameof(IsSelected)) { RelativeSource = RelativeSource.TemplatedParent, Converter = new BooleanToVisibilityConverter() };

            var root = new FrameworkElementFactory(typeof(Grid));
            root.SetValue(Panel.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));

            var content = new FrameworkElementFactory(typeof(ContentPresenter), ContentBoxName);
            content.SetBinding(UIElement.IsHitTestVisibleProperty, new Binding(nameof(Editable)) { RelativeSource = RelativeSource.TemplatedParent });
            root.AppendChild(content);

            var frame = new FrameworkElementFactory(typeof(Border));
            frame.SetValue(Border.BorderBrushProperty, Brushes.DeepSkyBlue);
            frame.SetValue(Border.BorderThicknessProperty, new Thickness(2));
            frame.SetBinding(UIElement.VisibilityProperty, selected);
            root.AppendChild(frame);

            root.AppendChild(CreateHandle(ResizeName, HorizontalAlignment.Right, VerticalAlignment.Bottom, new Thickness(0, 0, -5, -5), selected));
            root.AppendChild(CreateHandle(RotateName, HorizontalAlignment.Center, VerticalAlignment.Top, new Thickness(0, -24, 0, 0), selected));
            return new ControlTemplate(typeof(CanvasItem)) { VisualTree = root };
        }

        private static FrameworkElementFactory CreateHandle(string name, HorizontalAlignment horizontal, VerticalAlignment vertical, Thickness margin, Binding visibility)
        {
            var handle = new FrameworkElementFactory(typeof(Thumb), name);
            handle.SetValue(WidthProperty, 10.0);
            handle.SetValue(HeightProperty, 10.0);
            handle.SetValue(HorizontalAlignmentProperty, horizontal);
            handle.SetValue(VerticalAlignmentProperty, vertical);
            handle.SetValue(MarginProperty, margin);
            handle.SetValue(FrameworkElement.CursorProperty, name == ResizeName ? Cursors.SizeNWSE : Cursors.Hand);
            handle.SetBinding(UIElement.VisibilityProperty, visibility);
            return handle;
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Releases the item.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Drops the change listeners and the content; derived items release theirs.
        /// </summary>
        protected virtual void Dispose(bool dispose)
        {
            if (dispose)
            {
                ChangedCompleted = null;
                Content = null;
            }
        }
        #endregion
    }
}

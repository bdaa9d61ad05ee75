using System.Windows;
using System.Windows.Media;

namespace SelneTro.Themes
{
    /// <summary>
    /// An icon drawn from a geometry, filled with <see cref="Fill"/>.
    /// </summary>
    public class PathIcon : FrameworkElement
    {
        #region Dependency properties
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(nameof(Data), typeof(Geometry), typeof(PathIcon),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(nameof(Fill), typeof(Brush), typeof(PathIcon),
            new FrameworkPropertyMetadata(Brushes.White, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The icon's shape.
        /// </summary>
        public Geometry Data
        {
            get => (Geometry)GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }

        /// <summary>
        /// The icon's colour.
        /// </summary>
        public Brush Fill
        {
            get => (Brush)GetValue(FillProperty);
            set => SetValue(FillProperty, value);
        }
        #endregion

        #region Layout and rendering
        protected override Size MeasureOverride(Size availableSize)
        {
            return Data == null || Data.Bounds.IsEmpty ? new Size() : Data.Bounds.Size;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (Data != null)
            {
                drawingContext.DrawGeometry(Fill, null, Data);
            }
        }
        #endregion
    }
}

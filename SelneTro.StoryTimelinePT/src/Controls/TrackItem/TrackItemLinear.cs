/*
 * A ContentControl that adds a single LineBrush dependency property for templates and bindings to
 * use.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SelneTro.StoryTimelinePT.Controls.TrackItem
{
    public class TrackItemLinear : ContentControl
    {
        /// <summary>
        /// Defaults to a transparent brush until a brush is set.
        /// </summary>
        public static readonly DependencyProperty LineBrushProperty =
            DependencyProperty.Register(
                name: "LineBrush",
                propertyType: typeof(Brush),
                ownerType: typeof(TrackItemLinear),
                typeMetadata: new PropertyMetadata(Brushes.Transparent));

        public Brush LineBrush
        {
            get => (Brush)GetValue(LineBrushProperty);
            set => SetValue(LineBrushProperty, value);
        }
    }
}

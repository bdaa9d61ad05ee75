using SelneTro.GuideService.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace SelneTro.GuideService.Controls
{
    /// <summary>
    /// Guide overlay: dims everything except its MouseElements, which stay visible and clickable.
    /// The tip content (arrows, texts, close button) is the control's content.
    /// </summary>
    public class GuideInfo : ContentControl
    {
        /// <summary>Brush of the dimmed area.</summary>
        private static readonly Brush MaskBrush = new SolidColorBrush(Color.FromArgb(0x99, 0, 0, 0));

        public GuideInfo()
        {
            IsVisibleChanged += (s, e) => InvalidateVisual();
        }

        /// <summary>Elements left open in the overlay.</summary>
        public List<MouseRectInfo> MouseElements { get; } = new List<MouseRectInfo>();

        /// <summary>The close cross of a guide tip: a white X of 16 by 16.</summary>
        public static ImageSource CloseImage { get; } =
            new DrawingImage(new GeometryDrawing(null, new Pen(Brushes.White, 2), Geometry.Parse("M0,0 L16,16 M16,0 L0,16")));

        /// <summary>
        /// Shows the overlay only while <paramref name="step"/> is the guide's current step. Each
        /// time it shows, the holes are cleared and <paramref name="calcLocation"/> registers them
        /// again and returns the point, in the window's coordinates, where the tip content goes.
        /// It is placed once the layout has run, so a view that the step brings up is measured;
        /// while calcLocation finds nothing to open (a list whose items are still loading), it is
        /// placed again after the next layout.
        /// </summary>
        public void Follow(IGuideService guideService, int step, Func<Window, FrameworkElement, Point> calcLocation)
        {
            void Update()
            {
                Visibility = Visibility.Collapsed;
                if (guideService.CurrentStep == step)
                {
                    Dispatcher.BeginInvoke(new Action(Show), DispatcherPriority.Loaded);
                }
            }
            void Show()
            {
                if (guideService.CurrentStep != step)
                {
                    return;
                }
                var window = Window.GetWindow(this);
                MouseElements.Clear();
                var point = window.TranslatePoint(calcLocation(window, this), this);
                if (Content is FrameworkElement content)
                {
                    content.Margin = new Thickness(point.X, point.Y, 0, 0);
                }
                Visibility = Visibility.Visible;
                if (MouseElements.Count == 0)
                {
                    EventHandler retry = null;
                    retry = (s, e) =>
                    {
                        LayoutUpdated -= retry;
                        Dispatcher.BeginInvoke(new Action(Show), DispatcherPriority.Loaded);
                    };
                    LayoutUpdated += retry;
                }
                else
                {
                    // The holes are drawn again where calcLocation has just put them.
                    InvalidateVisual();
                }
            }
            Update();
            guideService.StepChanged += (s, e) => Update();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Geometry mask = new RectangleGeometry(new Rect(RenderSize));
            foreach (var info in MouseElements.Where(t => t.MouseElement != null && t.MouseElement.IsVisible && IsAncestorOf(t.MouseElement)))
            {
                var element = info.MouseElement;
                var bounds = element.TransformToAncestor(this).TransformBounds(new Rect(element.RenderSize));
                Geometry hole = info.RectType == MouseRectType.Ellipse
                    ? new EllipseGeometry(bounds)
                    : (Geometry)new RectangleGeometry(bounds);
                mask = Geometry.Combine(mask, hole, GeometryCombineMode.Exclude, null);
            }
            drawingContext.DrawGeometry(MaskBrush, null, mask);
        }
    }
}

/*
 * Drags a button vertically inside its TrackTimeTick by changing its top margin, and tells a click
 * from a drag. Drag start caches the time tick and the button's path and image children and swaps
 * which one is visible. Each delta adds the pointer's vertical offset to the stored top margin and
 * clamps it to the time tick's height. Drag end restores the visuals and runs the button's command
 * only when the pointer never moved more than 2 px vertically.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;
using SelneTro.StoryTimelinePT.Controls.Common;
using SelneTro.StoryTimelinePT.UiHelper;

namespace SelneTro.StoryTimelinePT.Controls.Track
{
    /// <summary>
    /// 游标拖动
    /// </summary>
    internal class PlayScissorsDragThumb : DragThumb
    {
        public PlayScissorsDragThumb()
        {
            Cursor = Cursors.Hand;
        }

        private double _marginTop;
        private Point _startPosition;
        private bool _isButtonClik;
        private Path _borderPath;
        private Image _borderImage;
        private TrackTimeTick _trackTimeTick;

        protected override bool CanDragDrop(UIElement element)
        {
            return true;
        }

        /// <summary>
        /// Restores the path-visible, image-hidden state set at drag start, then runs the command
        /// with the button itself as the parameter.
        /// </summary>
        protected override void OnDragCompletedHandler(object sender, DragCompletedEventArgs e)
        {
            if (_borderPath != null)
                _borderPath.Visibility = Visibility.Visible;  
            if (_borderImage != null)
                _borderImage.Visibility = Visibility.Collapsed;

            var targetControl = TargetElement as Button;
            if (targetControl != null&&_isButtonClik)
            {
                targetControl.Command?.Execute(targetControl);
            }
        }

        /// <summary>
        /// Offset is measured from the grab point relative to the button; any step over 2 px turns
        /// the gesture into a drag for the rest of it.
        /// </summary>
        protected override void OnDragDeltaHandler(object sender, DragDeltaEventArgs e)
        {
            Point curentPosition = Mouse.GetPosition(TargetElement);
            double marginTop = curentPosition.Y - _startPosition.Y;

            if (System.Math.Abs(marginTop) > 2.0d)
            {
                _isButtonClik = false;
            }

            if (TargetElement is Button)
            {
                _marginTop += marginTop;

                FixBtnSplitMarginTop();
            }
        }

        /// <summary>
        /// Every drag starts as a click candidate.
        /// </summary>
        protected override void OnDragStartedHandler(object sender, DragStartedEventArgs e)
        {
            _isButtonClik = true;
            _startPosition =  Mouse.GetPosition(TargetElement);

            // The time tick is found and its SizeChanged subscribed only once, so resizing
            // re-clamps the margin even between drags.
            if (_trackTimeTick == null)
            {
                _trackTimeTick = VisualHelper.FindVisualParent<TrackTimeTick>(TargetElement);
                _trackTimeTick.SizeChanged += TrackTimeTick_SizeChanged;
            }

            if (_borderPath == null)
                _borderPath = VisualHelper.FindVisualChild<Path>(TargetElement).FirstOrDefault();

            if (_borderImage == null)
                _borderImage = VisualHelper.FindVisualChild<Image>(TargetElement).FirstOrDefault();


            if (_borderPath != null)
                _borderPath.Visibility = Visibility.Collapsed;

            if (_borderImage != null)
                _borderImage.Visibility = Visibility.Visible;
        }

        private void TrackTimeTick_SizeChanged(object sender, SizeChangedEventArgs e)
        {
           
            FixBtnSplitMarginTop();
        }

        /// <summary>
        /// Clamps the top margin to plus or minus the tick height minus the button height minus 14:
        /// with heights 100 and 20 the limit is 66, so 80 becomes 66 and -70 becomes -66.
        /// </summary>
        private void FixBtnSplitMarginTop()
        {
            var button = TargetElement as Button;

            if (button != null)
            {
                var thickness = button.Margin;
               
                if (_marginTop > _trackTimeTick.ActualHeight - button.ActualHeight - 14)
                {
                    _marginTop = _trackTimeTick.ActualHeight - button.ActualHeight - 14;
                }
                else if (_marginTop < 0 && System.Math.Abs(_marginTop) > _trackTimeTick.ActualHeight - button.ActualHeight - 14)
                {
                    _marginTop = -(_trackTimeTick.ActualHeight - button.ActualHeight - 14);
                }

                thickness.Top = _marginTop;
                button.Margin = thickness;
            }
            
        }
    }
}

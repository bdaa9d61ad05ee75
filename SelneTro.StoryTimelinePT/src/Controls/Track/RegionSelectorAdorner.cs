/*
 * A rubber-band selection drawn over the timeline view. The start corner is fixed when the adorner
 * is created. Each mouse move clamps the pointer to non-negative coordinates, stores it as the end
 * corner, updates the selection and redraws a dashed, lightly filled rectangle. Selection is live:
 * track items whose bounds meet the rectangle are selected, and items that leave it are
 * unselected, with locked tracks skipped. Releasing the left button removes the adorner from its
 * layer and notifies the selection service.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using SelneTro.Common.Base;
using SelneTro.Models.Interfaces.ProfessionalTrack;
using SelneTro.StoryTimelinePT.Controls.TrackItem;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using SelneTro.StoryTimelinePT.Service;
using SelneTro.StoryTimelinePT.UiHelper;
using SelneTro.StoryTimelinePT.Views;

namespace SelneTro.StoryTimelinePT.Controls.Track
{
    public class RegionSelectorAdorner : Adorner
    {
        /// <summary>
        /// The fixed corner. When it is null, nothing is drawn or selected.
        /// </summary>
        private readonly Point? _startPoint;
        private Point? _endPoint;
        private readonly Pen _pen;

        public RegionSelectorAdorner(UIElement adornedElement, Point? startPoint)
            : base(adornedElement)
        {
            _startPoint = startPoint;
            _pen = new Pen(Brushes.LightSlateGray, 1d);
            // The dash array {2} is in pen-thickness units, with a dash offset of 1.
            _pen.DashStyle = new DashStyle(new double[] { 2 }, 1);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            var endPoint = e.GetPosition(AdornedElement);
            // Clamps the point. Dragging above or left of the element pins that corner to the
            // edge, so the rectangle never reaches negative coordinates.
            if (endPoint.Y < 0d)
            {
                endPoint.Y = 0d;
            }

            if (endPoint.X < 0d)
            {
                endPoint.X = 0d;
            }

            _endPoint = endPoint;
            UpdateSelection();

            this.InvalidateVisual();
            e.Handled = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Detaching itself ends the gesture, so later mouse moves no longer reach this
            // adorner.
            AdornerLayer parent = AdornerLayer.GetAdornerLayer(this.AdornedElement);
            parent?.Remove(this);

            SingletonBase<ServiceFactory>.Instance.SelectionService.NotifySelected();
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            if (_startPoint == null || _endPoint == null)
            {
                return;
            }

            // A new brush at 10% opacity is built on each render.
            var rectBackground = new SolidColorBrush(Colors.LightBlue)
            {
                Opacity = 0.1
            };

            // Rect(Point, Point) orders the corners, so a drag in any direction gives a positive
            // size. For example, (50,40) to (10,10) gives x 10, y 10, width 40, height 30.
            dc.DrawRectangle(rectBackground, _pen,
                new Rect(_startPoint.Value, _endPoint.Value));
        }

        private void UpdateSelection()
        {
            // Selection only works when the adorned element is a TimeLineView. That view is also
            // the coordinate space for the rectangle.
            if (!(AdornedElement is TimeLineView timeTick))
            {
                return;
            }

            //得到轨道面板
            var trackPanel = timeTick.FindVisualChild<TrackPanel>().FirstOrDefault();
            // Stops when there is no track panel or the panel has no children.
            if (trackPanel == null || trackPanel.Children.Count <= 0)
            {
                return;
            }

            //得到所有轨道
            var trackItems = trackPanel.FindVisualChild<TrackItemControl>().ToList();
            if (_startPoint == null || _endPoint == null)
            {
                return;
            }

            //构造框选区域
            var rect = new Rect(_startPoint.Value, _endPoint.Value);

            //被选中的素材
            var selectableList = new List<ISelectable>();

            //没有被选中的素材
            var noSelectedList = new List<ISelectable>();

            //遍历获取所有的轨道元素
            foreach (var trackItemControl in trackItems)
            {
                var trackModel = trackItemControl.DataContext as TrackBaseModel;
                // A track whose DataContext is not a TrackBaseModel is not treated as locked.
                if (trackModel != null && trackModel.IsLocked)
                {
                    continue;
                }

                var trackItemControls = trackItemControl.FindVisualChild<TrackItemBase>().ToList();
                foreach (var playControl in trackItemControls)
                {
                    var rs = new Rect(0, 0, playControl.ActualWidth, playControl.ActualHeight);
                    // Maps each item's local bounds into the TimeLineView's coordinates, the same
                    // space that GetPosition gave the rectangle.
                    var translatedBounds = playControl.TransformToAncestor(timeTick).TransformBounds(rs);
                    if (!(playControl.DataContext is TrackItemBaseModel trackItemBaseModel))
                    {
                        continue;
                    }

                    // Only changes are sent. A selected item outside the rectangle goes to the
                    // unselect list, and an unselected item inside goes to the select list. For
                    // example, shrinking the rectangle so an item drops out unselects it on that
                    // move.
                    if (!rect.IntersectsWith(translatedBounds))
                    {
                        if (trackItemBaseModel.IsSelected)
                        {
                            noSelectedList.Add(trackItemBaseModel);
                        }

                        continue;
                    }

                    if (!trackItemBaseModel.IsSelected)
                    {
                        selectableList.Add(trackItemBaseModel);
                    }
                }
            }

            // Unselecting is sent before selecting, on every mouse move, even when both lists are
            // empty.
            SingletonBase<ServiceFactory>.Instance.SelectionService.SingleUnSelected(noSelectedList);
            SingletonBase<ServiceFactory>.Instance.SelectionService.Selected(selectableList);
        }
    }
}

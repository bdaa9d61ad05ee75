/*
 * Draws a vertical connector line on a non-main track item, from near its bottom edge to the level
 * of the main track. The line appears only while the timeline's slice-relational mode is on and a
 * selected main-track item covers this item's start frame. OnRender drives everything: it looks up
 * the enclosing TimeLineView, its track list and view model, then the main track's control and
 * this item's own MaterialTrack, caching each once found. TrackItemBase triggers redraws by
 * invalidating the adorner.
 */
using SelneTro.Common.Base;
using SelneTro.Controls;
using SelneTro.StoryTimelinePT.Controls.Track;
using SelneTro.StoryTimelinePT.Helper;
using SelneTro.StoryTimelinePT.UiHelper;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using SelneTro.StoryTimelinePT.Service;
using SelneTro.StoryTimelinePT.ViewModels;
using SelneTro.StoryTimelinePT.Views;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace SelneTro.StoryTimelinePT.Controls.TrackItem
{
    public class LineAdorner : Adorner, IDisposable
    {
        #region 属性

        /// <summary>画笔对象，决定画出来线条的颜色等属性</summary>
        private static Pen _pen = new(new SolidColorBrush(Color.FromArgb(0x3D, 0xD6, 0xA9, 0x46)), 1);

        private TimeLineView _timeLineView;
        private TimeLineVm _timeLineVm;
        private ItemsControl _trackItemsControl;
        private TrackItemControl _mainTrackControl;
        private TrackItemBase _trackItem;
        private TrackItemControl _currentTrackControl;
        private TrackItemBaseModel _viewModel;

        /// <summary>构造方法，设置装饰器的Ui元素</summary>
        /// <param name="adornedElement">Ui元素</param>
        public LineAdorner(UIElement adornedElement) : base(adornedElement)
        {
            // The adorned element is cast to TrackItemBase, and its DataContext is read only here,
            // so the adorner keeps this model even if the item's DataContext is replaced later.
            _trackItem = adornedElement as TrackItemBase;
            _viewModel = _trackItem.DataContext as TrackItemBaseModel;
        }

        #endregion

        #region 获取视图控制器

        private void FindParentControl()
        {
            // The lookup runs only while _timeLineView is null, so after the first successful
            // render the view, its track list and its view model are reused.
            if (_timeLineView == null)
            {
                _timeLineView = _trackItem.FindVisualParent<TimeLineView>();
                _trackItemsControl = _timeLineView.TrackItemsControl;
                _timeLineVm = _timeLineView.DataContext as TimeLineVm;
            }
        }

        #endregion

        #region 计算终点位置

        private Point CalcEndPoint()
        {
            var y = 0;
            if (_mainTrackControl != null && _currentTrackControl != null)
            {
                var mainMousePosition = Mouse.GetPosition(_mainTrackControl);
                var currentMousePosition = Mouse.GetPosition(_currentTrackControl);
                // One mouse point measured in both controls differs by the vertical offset between
                // their origins, so y is the distance between the two tracks plus 4, wherever the
                // mouse is. Example: tracks 200 units apart give y = 204. If either control is
                // still unknown, y stays 0.
                y = (int)Math.Abs(mainMousePosition.Y - currentMousePosition.Y) + 4;
            }

            return new Point(1, y);
        }

        #endregion

        #region 绘画

        /// <summary>
        /// 重写视图，视图发生变化后会自动执行这个方法
        /// </summary>
        /// <param name="drawingContext">绘画上下文对象</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            FindParentControl();
            // All four conditions must hold; otherwise nothing is drawn on this pass.
            if (_timeLineVm != null && _timeLineVm.SliceRelational
                && _viewModel != null && !_viewModel.IsMain
                && CheckHasMainTrackItem())
            {
                FindRelationalControl();
                // Both points use x = 1, so the line runs vertically along the item's left edge,
                // starting 8 units above its bottom.
                drawingContext.DrawLine(_pen, new Point(1, _trackItem.Height - 8), CalcEndPoint());
            }
        }

        private void FindRelationalControl()
        {
            // The main track control is searched for until it is found; a failed search is
            // repeated on the next render.
            if (_trackItemsControl != null && _mainTrackControl == null)
            {
                GetTrackItemControlList();
            }

            if (_currentTrackControl == null)
            {
                _currentTrackControl = _trackItem.FindVisualParent<MaterialTrack>();
            }
        }

        private void GetTrackItemControlList()
        {
            if (_trackItemsControl != null)
            {
                foreach (var item in _trackItemsControl.Items)
                {
                    // Each container is a ContentPresenter whose TrackItemControl child carries
                    // the track model. The first track whose model is a TrackBaseModel with IsMain
                    // set is kept, and the loop stops there.
                    var trackItemControl = (ContentPresenter)_trackItemsControl.ItemContainerGenerator
                        .ContainerFromItem(item);
                    var trackItemPresenter = trackItemControl.GetChild<TrackItemControl>(0);
                    if (trackItemPresenter.DataContext is TrackBaseModel
                        {
                            IsMain: true
                        })
                    {
                        _mainTrackControl = trackItemPresenter;
                        return;
                    }
                }
            }
        }

        #endregion

        #region 校验

        /// <summary>
        /// 判断当前轨道项是否需要绘画线条
        /// </summary>
        /// <returns>bool</returns>
        private bool CheckHasMainTrackItem()
        {
            if (_timeLineVm != null && _viewModel != null && _timeLineVm.SliceRelational)
            {
                var allSelectedTrackItem = SingletonBase<ServiceFactory>.Instance.SelectionService
                    .GetSelected()
                    .OfType<TrackItemBaseModel>()
                    .Where(t => t.IsMain);
                if (allSelectedTrackItem != null && allSelectedTrackItem.Count() > 0)
                {
                    // Both ends are inclusive. With a selected main item spanning frames 100 to
                    // 200, an item starting at 100, 150 or 200 gets a line; one starting at 201
                    // does not.
                    return allSelectedTrackItem.Any((t) => t.TrackStartFrameIndex <= _viewModel.TrackStartFrameIndex
                        && t.TrackEndFrameIndex >= _viewModel.TrackStartFrameIndex);
                }
            }

            return false;
        }

        #endregion

        #region 释放资源

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
        }
        #endregion
    }
}

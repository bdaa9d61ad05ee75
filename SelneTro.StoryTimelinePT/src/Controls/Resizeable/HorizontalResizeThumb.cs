/*
 * Resizes one edge of a timeline track item and draws the drag range. A drag start adds a
 * HorizontalResizeThumbAdorner at the mouse position. Each drag delta may snap the edge to a frame
 * through TimeLineVm.CalcTrimAutoAdsorption, stores that frame in CurrentFrameIndex and moves the
 * adorner's end point. On completion, the tick marker is hidden and the owner's callback runs,
 * reading CurrentFrameIndex; then the index is reset and the adorner removed. Items whose duration
 * is narrower than 14 units skip all of this. Clicks on the thumb also select the item, or report
 * a double click.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using SelneTro.StoryTimelinePT.Controls.Track;
using SelneTro.StoryTimelinePT.Controls.TrackItem;
using SelneTro.StoryTimelinePT.Models.Enum;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using SelneTro.StoryTimelinePT.Service;
using SelneTro.StoryTimelinePT.UiHelper;
using SelneTro.StoryTimelinePT.ViewModels;
using SelneTro.StoryTimelinePT.Views;
using SelneTro.UICommon.EnumType;
using MVVMLight.Messaging;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;

namespace SelneTro.StoryTimelinePT.Controls.Resizeable
{
    /// <summary>
    /// 水平调整拖动控件
    /// </summary>
    public class HorizontalResizeThumb : Thumb
    {
        #region private field

        private readonly UIElement _targetElement;

        private readonly ResizeDirection _resizeDirection;

        private readonly Action<DragCompletedEventArgs, ResizeDirection> _dragCompletedAction;

        private HorizontalResizeThumbAdorner _horizontalResizeThumbAdorner;

        /// <summary>
        /// Shared by every thumb and loaded once; if loading fails they stay null, and the next
        /// instance retries.
        /// </summary>
        private static Cursor _resizeLeftCursor;

        private static Cursor _resizeRightCursor;

        private TimeLineVm _timeLineVm;

        private TrackTimeTick _trackTimeTick;

        private TrackItemBaseModel _trackItemModel;

        /// <summary>
        /// Guards the one-time cursor load across instances.
        /// </summary>
        private static object _lockObject = new object();

        #endregion

        /// <summary>
        /// 日志
        /// </summary>
        private ILog Logger => Application.Current.GetService<ILog>();

        /// <summary>
        /// Any direction other than Left takes the cursor loaded from trim_left.cur, and Left takes
        /// the one from trim_right.cur.
        /// </summary>
        private Cursor CurrentCursor => _resizeDirection != ResizeDirection.Left ? _resizeLeftCursor : _resizeRightCursor;

        /// <summary>
        /// Null when no TimeLineVm can be reached, which turns snapping off in OnDragDelta.
        /// </summary>
        private bool? _autoAdsorption => TimeLineVm?.AutoAdsorption;

        /// <summary>
        /// 时间轴上下文
        /// </summary>
        public TimeLineVm TimeLineVm
        {
            get
            {
                // Found from the nearest TimeLineView ancestor of the target element, then cached
                // for later calls.
                if (_timeLineVm == null)
                {
                    var parentTimeLine = VisualHelper.FindVisualParent<TimeLineView>(_targetElement);
                    _timeLineVm = parentTimeLine.DataContext as TimeLineVm;
                }
                return _timeLineVm;
            }
        }

        /// <summary>
        /// 轨道的刻度
        /// </summary>
        public TrackTimeTick TrackTimeTick
        {
            get
            {
                // Read from the target element only when it is a TrackItemBase; while it stays
                // null, every read looks again.
                if (_trackTimeTick == null)
                {
                    if (_targetElement is TrackItemBase trackItemBase)
                    {
                        _trackTimeTick = TrackItemBase.GetTrackTimeTick(trackItemBase);
                    }
                }
                return _trackTimeTick;
            }
        }

        /// <summary>
        /// 轨道项的媒体信息
        /// </summary>
        public TrackItemBaseModel TrackItemModel
        {
            get
            {
                // Taken from the target's DataContext when that is a TrackItemBaseModel, and
                // cached once found.
                if (_trackItemModel == null)
                {
                    if (_targetElement is TrackItemBase trackItemBase)
                    {
                        if (trackItemBase.DataContext is TrackItemBaseModel model)
                        {
                            _trackItemModel = model;
                        }
                    }
                }
                return _trackItemModel;
            }
        }


        /// <summary>
        /// 当前轨道帧标
        /// </summary>
        public int? CurrentFrameIndex { get; private set; }

        /// <summary>
        /// 水平调整拖动控件
        /// </summary>
        public HorizontalResizeThumb()
        {
            // The parameterless constructor hooks the drag events, so the three-argument
            // constructor gets them by chaining to it.
            DragStarted += OnDragStarted;
            DragDelta += OnDragDelta;
            DragCompleted += OnDragCompleted;
            this.LoadCursor();
        }

        /// <summary>
        /// 加载游标
        /// </summary>
        private void LoadCursor()
        {
            // Double-checked locking: the outer check skips the lock once the cursors exist, and
            // the inner check stops a thread that waited on the lock from loading them a second
            // time. A failure is logged and not rethrown.
            if (_resizeLeftCursor == null)
            {
                lock (_lockObject)
                {
                    if (_resizeLeftCursor == null)
                    {
                        try
                        {
                            _resizeLeftCursor = new Cursor(Application.GetResourceStream(new Uri("Resources/Cursors/trim_left.cur", UriKind.Relative)).Stream);
                            _resizeRightCursor = new Cursor(Application.GetResourceStream(new Uri("Resources/Cursors/trim_right.cur", UriKind.Relative)).Stream);
                        }
                        catch (Exception ex)
                        {
                            Logger?.Log(LogType.Error, @"HorizontalResizeThumb LoadCursor Fail." + ex.Message, ex);
                        }
                    }
                }
            }
        }


        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // 选中轨道项
            if (_targetElement is FrameworkElement frameworkElement)
            {
                if (frameworkElement.DataContext is TrackItemBaseModel model)
                {
                    if (e.ClickCount == 1)
                    {
                        // A single click makes this item the only selection and notifies
                        // listeners; a click count above one instead sends the model with the
                        // DoubleClickTrackItem token.
                        ServiceFactory.Instance.SelectionService.SingleSelectedAndNotify(model);
                    }
                    else if (e.ClickCount > 1)
                    {
                        Messenger.Default.Send(model, TimeLineTokenType.DoubleClickTrackItem);
                    }
                }
            }
            // Calling the base keeps Thumb's drag handling, which raises DragStarted, DragDelta
            // and DragCompleted.
            base.OnMouseDown(e);
        }

        /// <summary>
        /// 水平调整拖动控件
        /// </summary>
        public HorizontalResizeThumb(UIElement targetElement, ResizeDirection resizeDirection, Action<DragCompletedEventArgs, ResizeDirection> dragCompletedAction) : this()
        {
            _targetElement = targetElement;
            _resizeDirection = resizeDirection;
            _dragCompletedAction = dragCompletedAction;
            // The target and direction are assigned before this line, because CurrentCursor
            // depends on the direction.
            this.Cursor = CurrentCursor;
            this.MouseEnter += OnMouseEnter;
            this.Loaded += HorizontalResizeThumb_Loaded;
        }

        private void HorizontalResizeThumb_Loaded(object sender, RoutedEventArgs e)
        {
            var trackItemControl = VisualHelper.FindVisualParent<TrackItemControl>(_targetElement);
            if (trackItemControl != null)
            {
                // When loaded, the thumb takes the DataContext of the TrackItemControl around the
                // target, so bindings in its template see the track item's data.
                DataContext = trackItemControl.DataContext;
            }
        }

        /// <summary>
        /// A drop on the handle lands on its template's root, so that root bears the name the
        /// timeline view accepts a drop on: a transition dropped on a cut reaches the track.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (VisualTreeHelper.GetChildrenCount(this) > 0 && VisualTreeHelper.GetChild(this, 0) is FrameworkElement root)
            {
                root.Name = nameof(HorizontalResizeThumb);
            }
        }

        private bool OutMinWidth()
        {
            // Counts as too narrow when the model or tick is missing, or when the duration
            // converts to under 14 units of width; for example, a duration converting to 10 gives
            // true.
            if (TrackItemModel == null || TrackTimeTick == null) return true;
            return TrackTimeTick.ParseFramesToWidth(this.TrackItemModel.Duration) < 14;
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            // On a too-narrow item the resize cursor is cleared, matching the drag handlers, which
            // do nothing there.
            if (OutMinWidth())
            {
                this.Cursor = null;
                return;
            }

            this.Cursor = CurrentCursor;
        }

        /// <summary>
        /// 拖动结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (TimeLineVm != null)
            {
                // The snap marker is hidden before the width check, so it is cleared even when the
                // resize itself is skipped.
                TimeLineVm.SetTrackTimeTickMarkerVisable(false);
            }
            if (OutMinWidth()) return;
            // 更新TrackItemModel的数据
            _dragCompletedAction?.Invoke(e, _resizeDirection);
            CurrentFrameIndex = null;

            var layer = AdornerLayer.GetAdornerLayer(_targetElement);
            if (layer == null)
            {
                return;
            }

            if (_horizontalResizeThumbAdorner == null)
            {
                return;
            }

            // Removes the range outline added in OnDragStarted once the trim has been applied.
            layer.Remove(_horizontalResizeThumbAdorner);
        }

        private void OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            // 更新提示框的坐标对象
            CurrentFrameIndex = null;
            // CurrentFrameIndex is cleared first on every delta, so a snap from an earlier delta
            // does not carry over when this one finds none.
            if (OutMinWidth()) return;

            var point = Mouse.GetPosition(_targetElement);

            #region 拖动 TrackItem 的左右边缘 CurrentFrameIndex 赋值

            // 进行任何刻度自动吸附
            double adsorptionOffset = 0;
            if (TimeLineVm != null)
            {
                if (_autoAdsorption != null)
                {
                    if ((bool)_autoAdsorption && TrackItemModel != null)
                    {
                        var trackTick = TrackTimeTick;
                        if (trackTick != null)
                        {
                            // The drag distance becomes a frame offset and is added to the start
                            // frame for the left edge or the end frame for the right. For example,
                            // start 100 and an offset of 12 frames ask to snap near frame 112. A
                            // returned model's marker frame becomes CurrentFrameIndex.
                            double goalOffset = e.HorizontalChange;//最终目标偏移量
                            goalOffset = trackTick.ParseWidthToFramesAutoAdsorption(goalOffset);
                            if (_resizeDirection == ResizeDirection.Left)
                            {
                                // 左边的帧数 特殊计算
                                goalOffset = TrackItemModel.TrackStartFrameIndex + goalOffset;
                            }
                            else
                            {
                                goalOffset = TrackItemModel.TrackEndFrameIndex + goalOffset;
                            }

                            var autoAdsorptionModel = TimeLineVm.CalcTrimAutoAdsorption((int)goalOffset,_resizeDirection,
                                TrackItemModel.Id);
                            if (autoAdsorptionModel != null)
                            {
                                CurrentFrameIndex = autoAdsorptionModel.TrackTimeTickMarkerFrameIndex;
                            }
                        }

                    }
                }
            }
            if (TimeLineVm != null)
            {
                // With no snap this delta, the marker from an earlier snap is hidden.
                if (CurrentFrameIndex == null)
                {
                    TimeLineVm.SetTrackTimeTickMarkerVisable(false);
                }
            }

            #endregion

            // adsorptionOffset stays 0 in this method, so EndPoint is the mouse position relative
            // to the target element.
            point.X = point.X + (_resizeDirection == ResizeDirection.Left ? -adsorptionOffset : adsorptionOffset);
            _horizontalResizeThumbAdorner.EndPoint = point;
            // Forces the adorner to redraw with the new end point.
            _horizontalResizeThumbAdorner.InvalidateVisual();
        }

        /// <summary>
        /// 拖动开始
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDragStarted(object sender, DragStartedEventArgs e)
        {
            CurrentFrameIndex = null;
            // Too-narrow items get no adorner, and the later delta and completion steps return
            // early for them as well.
            if (OutMinWidth()) return;

            var layer = AdornerLayer.GetAdornerLayer(_targetElement);
            if (layer == null)
            {
                return;
            }

            // StartPoint is the mouse position relative to the target, the same space the delta
            // handler uses for EndPoint.
            _horizontalResizeThumbAdorner = new HorizontalResizeThumbAdorner(_targetElement)
            {
                StartPoint = Mouse.GetPosition(_targetElement)
            };

            layer.Add(_horizontalResizeThumbAdorner);
        }
    }
}

/*
 * Base control for timeline track items that keeps their on-screen geometry consistent with frame
 * indices. An attached TrackTimeTick converts between frames and canvas units. Changes to the
 * tick, start frame or end frame recompute Width and CanvasLeft. A TrackTimeTickUpdated rising
 * edge recomputes both and then derives the frames back from them. CanvasLeft and CanvasTop are
 * mirrored into the Canvas attached position. On first load a non-main, non-text item finds its
 * timeline, subscribes to the relational-mode event and the main-selection message, and installs a
 * LineAdorner; Dispose undoes both.
 */
using SelneTro.Controls;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.StoryTimelinePT.Controls.Track;
using SelneTro.StoryTimelinePT.Helper;
using SelneTro.StoryTimelinePT.UiHelper;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using SelneTro.StoryTimelinePT.ViewModels;
using SelneTro.StoryTimelinePT.Views;
using SelneTro.UICommon.EnumType;
using MVVMLight.Messaging;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace SelneTro.StoryTimelinePT.Controls.TrackItem
{
    public abstract class TrackItemBase : ContentControl, IDisposable
    {
        #region 标识

        /// <summary>父级 Id</summary>
        public static readonly DependencyProperty ParentGuidProperty =
            DependencyProperty.Register("ParentGuid", typeof(Guid), typeof(TrackItemBase));

        /// <summary>轨道刻度</summary>
        public static readonly DependencyProperty TrackTimeTickProperty =
            DependencyProperty.RegisterAttached("TrackTimeTick", typeof(TrackTimeTick), typeof(TrackItemBase),
                new PropertyMetadata(OnTrackTimeTickPropertyChangedCallback));

        /// <summary>开始帧</summary>
        public static readonly DependencyProperty StartFrameIndexProperty =
            DependencyProperty.Register(name: "StartFrameIndex",
                propertyType: typeof(int),
                ownerType: typeof(TrackItemBase),
                typeMetadata: new PropertyMetadata(0, OnStartFrameIndexPropertyChangedCallback));

        /// <summary>结束帧</summary>
        public static readonly DependencyProperty EndFrameIndexProperty =
            DependencyProperty.Register(name: "EndFrameIndex",
                propertyType: typeof(int),
                ownerType: typeof(TrackItemBase),
                typeMetadata: new PropertyMetadata(0, OnEndFrameIndexPropertyChangedCallback));

        /// <summary>是否选中</summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(name: "IsSelected",
                propertyType: typeof(bool),
                ownerType: typeof(TrackItemBase),
                typeMetadata: new PropertyMetadata(false, OnIsSelectedPropertyChangedCallback));

        /// <summary>默认最大帧 可旋转的最大比例宽度</summary>
        public static readonly DependencyProperty MaxFramesProperty =
            DependencyProperty.Register(name: "MaxFrames",
                propertyType: typeof(double),
                ownerType: typeof(TrackItemBase),
                typeMetadata: new PropertyMetadata(1d, OnMaxFramesPropertyChangedCallback));

        /// <summary>视频的容器位置 X</summary>
        public static readonly DependencyProperty CanvasLeftProperty =
            DependencyProperty.Register(name: "CanvasLeft",
                propertyType: typeof(double),
                ownerType: typeof(TrackItemBase),
                typeMetadata: new PropertyMetadata(0d, OnCanvasLeftChangedHandler));

        /// <summary>视频的容器位置 Y</summary>
        public static readonly DependencyProperty CanvasTopProperty =
            DependencyProperty.Register(name: "CanvasTop",
                propertyType: typeof(double),
                ownerType: typeof(TrackItemBase),
                typeMetadata: new PropertyMetadata(0d, OnCanvasTopPropertyChangedCallback));

        /// <summary>是否已应用</summary>
        public static readonly DependencyProperty IsAppliedProperty =
            DependencyProperty.Register(name: "IsApplied",
                propertyType: typeof(bool),
                ownerType: typeof(TrackItemBase),
                typeMetadata: new PropertyMetadata(false));

        /// <summary>原文件路径集合（视频包含音频）</summary>
        public static readonly DependencyProperty SourceFilePathsProperty =
            DependencyProperty.Register(name: "SourceFilePaths",
                propertyType: typeof(IList<string>),
                ownerType: typeof(TrackItemBase),
                typeMetadata: new PropertyMetadata(new List<string>()));

        /// <summary>轨道刻度更新后，设置元素长度</summary>
        public static readonly DependencyProperty TrackTimeTickUpdatedProperty =
            DependencyProperty.Register(name: "TrackTimeTickUpdated",
                propertyType: typeof(bool),
                ownerType: typeof(TrackItemBase),
                typeMetadata: new PropertyMetadata(false, OnTrackTimeTickUpdatedPropertyChangedCallback));

        #endregion

        #region 属性

        /// <summary>
        /// Plain field behind the Guid property rather than a dependency property, so it does not
        /// take part in bindings or change callbacks.
        /// </summary>
        private Guid _guid;
        private TrackItemBaseModel _viewModel;
        private bool _isLoaded;
        /// <summary>
        /// Set only for non-main, non-text items that had an adorner layer when they loaded; it is
        /// null otherwise.
        /// </summary>
        private LineAdorner _lineAdorner;
        /// <summary>
        /// Per item, so each item uses the view and view model of the timeline it is loaded in.
        /// </summary>
        private TimeLineView _timeLineView;
        /// <summary>
        /// Found together with _timeLineView on first load and needed by AddEvent before any
        /// subscription can happen.
        /// </summary>
        private TimeLineVm _timeLineVm;

        /// <summary>轨道项类型</summary>
        public abstract TrackItemType TrackItemType { get; }

        /// <summary>轨道项 ID</summary>
        public Guid Guid
        {
            get => _guid;
            set
            {
                // Assigning the current value returns early and leaves the field untouched.
                if (_guid.Equals(value))
                {
                    return;
                }

                _guid = value;
            }
        }

        /// <summary>父级 Id</summary>
        public Guid ParentGuid
        {
            get => (Guid)GetValue(ParentGuidProperty);
            set => SetValue(ParentGuidProperty, value);
        }

        #endregion

        #region 轨道刻度

        /// <summary>获取轨道刻度</summary>
        /// <param name="obj">DependencyObject</param>
        public static TrackTimeTick GetTrackTimeTick(DependencyObject obj)
        {
            return (TrackTimeTick)obj.GetValue(TrackTimeTickProperty);
        }

        /// <summary>设置轨道刻度</summary>
        /// <param name="obj">DependencyObject</param>
        /// <param name="value">TrackTimeTick</param>
        public static void SetTrackTimeTick(DependencyObject obj, TrackTimeTick value)
        {
            obj.SetValue(TrackTimeTickProperty, value);
        }

        private static void OnTrackTimeTickPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // WPF calls this callback when the attached tick is set on any object, so
            // non-TrackItemBase targets are filtered out next.
            if (e.NewValue == e.OldValue)
            {
                return;
            }

            if (d is not TrackItemBase trackItemBase)
            {
                return;
            }

            var trackTimeTick = GetTrackTimeTick(trackItemBase);
            if (trackTimeTick == null)
            {
                return;
            }

            // Width spans the item's start to end frames and CanvasLeft places its start frame.
            // Both are taken from the same tick, so a scale change moves and resizes the item
            // together.
            var startFrameIndex = trackItemBase.StartFrameIndex;
            var endFrameIndex = trackItemBase.EndFrameIndex;
            var width = trackTimeTick.CalculateWidth(startFrameIndex, endFrameIndex);
            // An unset Width is NaN, which is treated as 0 here. Differences of 0.01 or less are
            // ignored, which avoids re-setting Width for rounding noise.
            if (Math.Abs((double.IsNaN(trackItemBase.Width) ? 0 : trackItemBase.Width) - width) > 0.01)
            {
                trackItemBase.Width = width;
            }

            var canvasLeft = trackTimeTick.ParseFrameIndexToCanvasLeft(trackItemBase.StartFrameIndex);
            if (Math.Abs((double.IsNaN(trackItemBase.CanvasLeft) ? 0 : trackItemBase.CanvasLeft) - canvasLeft) > 0.01)
            {
                trackItemBase.CanvasLeft = canvasLeft;
            }
        }

        #endregion

        #region 开始帧

        /// <summary>开始帧</summary>
        public int StartFrameIndex
        {
            get => (int)GetValue(StartFrameIndexProperty);
            set => SetValue(StartFrameIndexProperty, value);
        }

        private static void OnStartFrameIndexPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == e.NewValue)
            {
                return;
            }

            if (d is not TrackItemBase trackItemBase)
            {
                return;
            }

            // Only an int value is used; the check also binds the new start frame used below.
            if (e.NewValue is not int startFrameIndex)
            {
                return;
            }

            var trackTimeTick = GetTrackTimeTick(trackItemBase);
            if (trackTimeTick == null)
            {
                return;
            }

            // The end frame is read from the property while the start comes from the change
            // arguments, so the width reflects the new start against the current end.
            var endFrameIndex = trackItemBase.EndFrameIndex;
            var width = trackTimeTick.CalculateWidth(startFrameIndex, endFrameIndex);
            if (Math.Abs(trackItemBase.Width - width) > 0.01)
            {
                trackItemBase.Width = width;
            }

            // Left depends only on the start frame, so only this callback and the tick callbacks
            // move the item horizontally.
            var canvasLeft = trackTimeTick.ParseFrameIndexToCanvasLeft(trackItemBase.StartFrameIndex);
            if (Math.Abs((double.IsNaN(trackItemBase.CanvasLeft) ? 0 : trackItemBase.CanvasLeft) - canvasLeft) > 0)
            {
                trackItemBase.CanvasLeft = canvasLeft;
            }
        }

        #endregion

        #region 结束帧

        /// <summary>结束帧</summary>
        public int EndFrameIndex
        {
            get => (int)GetValue(EndFrameIndexProperty);
            set => SetValue(EndFrameIndexProperty, value);
        }

        private static void OnEndFrameIndexPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == e.NewValue)
            {
                return;
            }

            if (d is not TrackItemBase trackItemBase)
            {
                return;
            }

            if (e.NewValue is not int endFrameIndex)
            {
                return;
            }

            var trackTimeTick = GetTrackTimeTick(trackItemBase);
            if (trackTimeTick == null)
            {
                return;
            }

            // Only the width changes here; an end-frame change never moves the item's left edge.
            var startFrameIndex = trackItemBase.StartFrameIndex;
            var width = trackTimeTick.CalculateWidth(startFrameIndex, endFrameIndex);
            if (Math.Abs(trackItemBase.Width - width) > 0.01)
            {
                trackItemBase.Width = width;
            }
        }

        #endregion

        #region 是否选中

        /// <summary>是否选中</summary>
        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        private static void OnIsSelectedPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion

        #region 默认最大帧 可旋转的最大比例宽度

        /// <summary>默认最大帧 可旋转的最大比例宽度</summary>
        public double MaxFrames
        {
            get => (double)GetValue(MaxFramesProperty);
            set => SetValue(MaxFramesProperty, value);
        }

        private static void OnMaxFramesPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion

        #region 视频的容器位置 X

        /// <summary>视频的容器位置 X</summary>
        public double CanvasLeft
        {
            get => (double)GetValue(CanvasLeftProperty);
            set
            {
                SetValue(CanvasLeftProperty, value);
            }
        }

        /// <summary>
        /// Keeps the Canvas.Left attached property in step with CanvasLeft, so a parent Canvas lays
        /// out the item at this position.
        /// </summary>
        private static void OnCanvasLeftChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not TrackItemBase trackItemBase)
            {
                return;
            }

            if (e.NewValue == e.OldValue)
            {
                return;
            }

            Canvas.SetLeft(trackItemBase, (double)e.NewValue);
        }

        #endregion

        #region 视频的容器位置 Y

        /// <summary>视频的容器位置 Y</summary>
        public double CanvasTop
        {
            get => (double)GetValue(CanvasTopProperty);
            set => SetValue(CanvasTopProperty, value);
        }

        /// <summary>
        /// Same mirroring for the vertical position via Canvas.Top.
        /// </summary>
        private static void OnCanvasTopPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not TrackItemBase trackItemBase)
            {
                return;
            }

            if (e.NewValue == e.OldValue)
            {
                return;
            }

            Canvas.SetTop(trackItemBase, (double)e.NewValue);
        }

        #endregion

        #region 原文件路径集合（视频包含音频）

        /// <summary>是否已应用</summary>
        public bool IsApplied
        {
            get => (bool)GetValue(IsAppliedProperty);
            set => SetValue(IsAppliedProperty, value);
        }

        /// <summary>原文件路径集合（视频包含音频）</summary>
        public IList<string> SourceFilePaths
        {
            get => (IList<string>)GetValue(SourceFilePathsProperty);
            set => SetValue(SourceFilePathsProperty, value);
        }

        #endregion

        #region 轨道刻度改变 计算 width

        /// <summary>轨道刻度更新后设置元素长度</summary>
        public bool TrackTimeTickUpdated
        {
            get => (bool)GetValue(TrackTimeTickUpdatedProperty);
            set => SetValue(TrackTimeTickUpdatedProperty, value);
        }

        private static void OnTrackTimeTickUpdatedPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == e.NewValue)
            {
                return;
            }

            // Only a change to true triggers the recalculation. Because dependency property
            // callbacks run only on a change, the flag must return to false before it can trigger
            // again.
            if ((bool)e.NewValue == false)
            {
                return;
            }

            if (d is not TrackItemBase trackItemBase)
            {
                return;
            }

            // Order matters: width and left are brought up to date from the current frames first,
            // because CalculateFrameIndex reads them back to re-derive the frames.
            trackItemBase.CalculateAndSetWidth();
            var trackTimeTick = GetTrackTimeTick(trackItemBase);
            if (trackTimeTick == null)
            {
                return;
            }

            var canvasLeft = trackTimeTick.ParseFrameIndexToCanvasLeft(trackItemBase.StartFrameIndex);
            if (Math.Abs((double.IsNaN(trackItemBase.CanvasLeft) ? 0 : trackItemBase.CanvasLeft) - canvasLeft) > 0)
            {
                trackItemBase.CanvasLeft = canvasLeft;
            }

            trackItemBase.CalculateFrameIndex();
            if (trackItemBase.DataContext is TrackItemBaseModel trackItemBaseModel)
            {
                // Passes the tick's frames-per-unit to the model so model-side calculations use
                // the same scale as the view.
                trackItemBaseModel.FramePerUnit = trackTimeTick.FramePerUnit;
            }
        }

        #endregion

        #region 计算

        /// <summary>根据帧数计算长度</summary>
        public virtual void CalculateAndSetWidth()
        {
            var trackTimeTick = GetTrackTimeTick(this);
            if (trackTimeTick == null)
            {
                return;
            }

            // Virtual so derived items can size themselves differently. It does nothing until a
            // tick is attached.
            var width = trackTimeTick.CalculateWidth(StartFrameIndex, EndFrameIndex);
            if (Math.Abs((double.IsNaN(Width) ? 0 : Width) - width) > 0.01)
            {
                Width = width;
            }
        }

        /// <summary>根据left和width计算帧</summary>
        public void CalculateFrameIndex()
        {
            var trackTimeTick = GetTrackTimeTick(this);
            if (trackTimeTick == null)
            {
                return;
            }

            var width = double.IsNaN(Width) ? 0 : Width;
            // Assigning StartFrameIndex fires its callback first, which may reset Width and
            // CanvasLeft from the new start and old end. The end frame is then computed from
            // CanvasLeft as it stands after that.
            StartFrameIndex = trackTimeTick.ParseCanvasLeftToFrameIndex(CanvasLeft);
            // The minus one makes the end frame the last frame inside the item rather than the
            // first frame past it. Example: if the tick maps 10 units to a frame, left 100 and
            // width 50 give start 10 and end 14.
            EndFrameIndex = trackTimeTick.ParseCanvasLeftToFrameIndex(CanvasLeft + width) - 1;
        }

        #endregion

        #region 构造方法

        public TrackItemBase()
        {
            // Setup waits for Loaded because the visual parents, DataContext and adorner layer are
            // only available once the item is in the tree.
            Loaded += TrackItemBase_Loaded;
        }

        private void TrackItemBase_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when an item is re-added to the tree. The flag keeps the
            // subscriptions and the adorner from being added twice.
            if (!_isLoaded)
            {
                _isLoaded = true;
                // The timeline view model has to be resolved before AddEvent, and _viewModel
                // before both AddEvent and AddLineAdorner, since each checks them.
                FindParentControl();
                _viewModel = DataContext as TrackItemBaseModel;
                AddEvent();
                AddLineAdorner();
            }
        }

        private void AddLineAdorner()
        {
            // Main items and text items never get a connector line; neither does an item without a
            // TrackItemBaseModel context.
            if (_viewModel == null || _viewModel.IsMain || _viewModel.TrackItemType == TrackItemType.Text)
            {
                return;
            }

            var layer = AdornerLayer.GetAdornerLayer(this);
            // No adorner layer above the item means no line is shown, and no adorner is created.
            if (layer == null)
            {
                return;
            }

            _lineAdorner = new LineAdorner(this);
            layer.Add(_lineAdorner);
        }

        private void RemoveAdorner()
        {
            // If no layer is found, the adorner is disposed but the field is not cleared.
            _lineAdorner?.Dispose();
            var layer = AdornerLayer.GetAdornerLayer(this);
            if (layer == null || _lineAdorner == null)
            {
                return;
            }

            layer.Remove(_lineAdorner);
            _lineAdorner = null;
        }

        private void FindParentControl()
        {
            if (_timeLineView == null)
            {
                // Resolved once per item, so each item talks to the timeline it was first loaded
                // into.
                _timeLineView = this.FindVisualParent<TimeLineView>();
                _timeLineVm = _timeLineView.DataContext as TimeLineVm;
            }
        }

        private void AddEvent()
        {
            // Uses the same condition as AddLineAdorner and RemoveEvent, so only items that can
            // show a line subscribe, and unsubscription mirrors subscription.
            if (_timeLineVm != null && _viewModel != null && !_viewModel.IsMain && _viewModel.TrackItemType != TrackItemType.Text)
            {
                _timeLineVm.OnSliceRelationalChange += OnSliceRelationalChange;
                RegisterMainTrackItemSelectChange();
            }
        }

        /// <summary>
        /// The flag value is ignored. The redraw is queued on the item's dispatcher, and the
        /// adorner's OnRender re-checks the relational flag itself.
        /// </summary>
        private void OnSliceRelationalChange(bool sliceRelational)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _lineAdorner?.InvalidateVisual();
            }));
        }

        private void RegisterMainTrackItemSelectChange()
        {
            // Registered under the MainTrackItemSelectChange token with this item as recipient.
            // Unregister must pass the same recipient, token and handler to remove it.
            Messenger.Default.Register<string>(
                this,
                TimeLineTokenType.MainTrackItemSelectChange,
                OnMainTrackItemSelectChange);
        }

        private void UnregisterMainTrackItemSelectChange()
        {
            Messenger.Default.Unregister<string>(
                this,
                TimeLineTokenType.MainTrackItemSelectChange,
                OnMainTrackItemSelectChange);
        }

        /// <summary>
        /// The message text is not used; any main-selection change just queues a redraw of the
        /// connector line.
        /// </summary>
        private void OnMainTrackItemSelectChange(string msg)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _lineAdorner?.InvalidateVisual();
            }));
        }

        private void RemoveEvent()
        {
            // The condition is evaluated again here, so the handlers are removed only for items
            // whose fields still pass the test that added them.
            if (_timeLineVm != null && _viewModel != null && !_viewModel.IsMain && _viewModel.TrackItemType != TrackItemType.Text)
            {
                _timeLineVm.OnSliceRelationalChange -= OnSliceRelationalChange;
                UnregisterMainTrackItemSelectChange();
            }
        }

        #endregion

        #region 释放资源

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Unsubscribes before removing the adorner, so a queued event no longer targets an
            // adorner being torn down.
            RemoveEvent();
            RemoveAdorner();
        }
        #endregion
    }
}

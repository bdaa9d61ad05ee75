/*
 * Attaches drag-and-drop handling to one track control. On construction it adds a transparent,
 * non-hit-testable grid holding a horizontal StackPanel as a preview layer, and subscribes to
 * Drop, DragEnter, DragLeave and DragOver. Parent views and the timeline view model are resolved
 * only when the control raises Loaded, so handlers that use TimeLineVm or TrackTimeTick depend on
 * that having happened. DragEnter saves the view model's IsVisibFor and collapses it; Drop and
 * DragLeave restore the saved value and empty the preview. Subclasses override the virtual
 * handlers and build preview blocks with InitDragOverlayBorder, and Dispose unsubscribes the drag
 * events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SelneTro.Controls;
using SelneTro.DependencyInjection;
using SelneTro.StoryTimelinePT.Controls.Track;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.Common.Utls;
using SelneTro.StoryTimelinePT.Helper;
using SelneTro.StoryTimelinePT.Models;
using SelneTro.StoryTimelinePT.ViewModels;
using SelneTro.StoryTimelinePT.Views;
using SelneTro.UICommon.Dialog;
using SelneTro.Translation;
using SelneTro.Infrastructure.Helpers;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using SelneTro.Models;

namespace SelneTro.StoryTimelinePT.Controls.MaterialDragDrop
{
    public class BaseDragOverlay : IDisposable
    {
        /// <summary>
        /// Root of the preview layer; added to the track control's children and not removed by this
        /// class.
        /// </summary>
        private System.Windows.Controls.Grid _predisPlayBox;
        /// <summary>
        /// Backing cache for TrackItemDataModel, filled on first read.
        /// </summary>
        private TrackBaseModel _trackItemDataModel;

        /// <summary>
        /// Holds the view model's IsVisibFor as captured at DragEnter, so Drop and DragLeave can
        /// put the same value back.
        /// </summary>
        public Visibility IsVisibFor { get; set; }
        public StackPanel StackPanel { get; private set; }
        public TrackTimeTick TrackTimeTick { get; private set; }
        public TimeLineView TimeLineView { get; private set; }
        public TimeLineVm TimeLineVm { get; private set; }
        public List<MaterialModel> MaterialModelList { get; private set; }
        public TrackItemBaseModel VideoImageTrackItem { get; set; }
        public TrackItemControl TrackItemControl { get; private set; }
        /// <summary>
        /// Rebuilt by walking the visual tree on every read; nothing is cached.
        /// </summary>
        public List<TrackItemControl> TrackItemControlList => GetTrackItemControlList();
        public TrackBaseModel TrackItemDataModel
        {
            get
            {
                // A non-null model stays cached even if the control's DataContext changes later; a
                // null result is looked up again on the next read.
                if (_trackItemDataModel == null)
                {
                    _trackItemDataModel = TrackItemControl.DataContext as TrackBaseModel;
                }
                return _trackItemDataModel;
            }
        }
        protected OtherDragOverlay OtherDragOverlay { get; private set; }

        public int? AutoAdsorptionFrameIndex { get; set; }
        public bool HasDragOverlay { get; protected set; }
        public bool IsLock { get; set; }
        /// <summary>
        /// Null until Loaded has resolved TimeLineVm.
        /// </summary>
        public bool? CanAdsorb => TimeLineVm?.AutoAdsorption;

        public BaseDragOverlay(TrackItemControl trackItemControl)
        {
            // CreateOverlayGrid runs before the handlers are subscribed because every handler
            // touches StackPanel, which it creates.
            this.TrackItemControl = trackItemControl;
            OtherDragOverlay = new OtherDragOverlay(this);
            this.MaterialModelList = new List<MaterialModel>();
            CreateOverlayGrid();
            SetDragDropEvent();
            //获取父容器和轨道数据对象
            trackItemControl.Loaded += TrackItemControl_Loaded;
        }

        private void CreateOverlayGrid()
        {
            // Not hit-testable, so the preview never takes the drag input that the track control
            // itself must receive.
            _predisPlayBox = new System.Windows.Controls.Grid()
            {
                IsHitTestVisible = false,
                Background = new SolidColorBrush(Colors.Transparent),
            };
            // Drawn above sibling children of the track control that have a lower ZIndex.
            _predisPlayBox.SetValue(Canvas.ZIndexProperty, 3);
            // Starts at zero width; DragEnter resets it to zero again for each drag.
            StackPanel = new StackPanel
            {
                Width = 0,
                IsHitTestVisible = false,
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left
            };
            _predisPlayBox.Children.Add(StackPanel);
            TrackItemControl.Children.Add(_predisPlayBox);
            // Without AllowDrop the control would not raise the drag events subscribed in
            // SetDragDropEvent.
            TrackItemControl.AllowDrop = true;
        }

        private void SetDragDropEvent()
        {
            TrackItemControl.Drop += TrackItemControl_Drop;
            TrackItemControl.DragEnter += TrackItemControl_DragEnter;
            TrackItemControl.DragLeave += TrackItemControl_DragLeave;
            TrackItemControl.DragOver += TrackItemControl_DragOver;
        }


        //移除轨道事件
        internal void RemoveDragDropEvent()
        {
            TrackItemControl.Drop -= TrackItemControl_Drop;
            TrackItemControl.DragEnter -= TrackItemControl_DragEnter;
            TrackItemControl.DragLeave -= TrackItemControl_DragLeave;
            TrackItemControl.DragOver -= TrackItemControl_DragOver;
        }

        private List<TrackItemControl> GetTrackItemControlList()
        {
            List<TrackItemControl> trackItemControlList = new List<TrackItemControl>();
            // Uses the nearest ItemsControl ancestor; when none is found the result is an empty
            // list.
            ItemsControl itemsControl = FindParent.FindVisualParent<ItemsControl>(this.TrackItemControl);
            if (itemsControl != null)
            {
                foreach (var trackModel in itemsControl.Items)
                {
                    // Maps each item to its generated container and takes its TrackItemControl, so
                    // the list follows the ItemsControl's item order.
                    ContentPresenter c = (ContentPresenter)itemsControl.ItemContainerGenerator.ContainerFromItem(trackModel);
                    TrackItemControl trackItem = c.GetChild<TrackItemControl>(0);
                    trackItemControlList.Add(trackItem);
                }
            }

            return trackItemControlList;
        }

        /// <summary>
        /// Builds one preview block; the border is returned, not added to the StackPanel, but
        /// HasDragOverlay is set true here either way.
        /// </summary>
        protected Border InitDragOverlayBorder(MaterialModel material, double framePerUnit = 25)
        {
            MaterialType type = material._Type;
            int frameLen = material.FpsLength;
            Border border = new Border()
            {
                IsHitTestVisible = false,
                AllowDrop = false,
                Focusable = false,
                Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF121212"),
                Width = 120,
                VerticalAlignment = VerticalAlignment.Center,
                CornerRadius = new CornerRadius(5),
                Height = this.TrackItemControl.ActualHeight - 6,
                BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#66FFFFFF"),
                BorderThickness = new Thickness(2)//边线开始
            };
            // Stickers get 25 frames, Image and Text 125; Recording and Find take their length
            // from Duration, falling back to 125 when it comes to one frame or less; every other
            // type keeps FpsLength. Example: a Recording whose computed length is 1 frame is
            // previewed as 125 frames.
            switch (type)
            {
                case MaterialType.Sticker:
                    frameLen = 25;
                    break;
                case MaterialType.Image:
                    frameLen = 125;
                    break;
                case MaterialType.Recording:
                    {
                        int frame = Infrastructure.Helpers.TimeConverter.GetFPSLength(FrameUtil.ConvertToFrame(material.Duration));
                        frameLen = frame <= 1 ? 125 : frame;
                        break;
                    }
                case MaterialType.Text:
                    frameLen = 125;
                    break;
                case MaterialType.Find:
                    {
                        int frame = Infrastructure.Helpers.TimeConverter.GetFPSLength(FrameUtil.ConvertToFrame(material.Duration));
                        frameLen = frame <= 1 ? 125 : frame;
                        break;
                    }
                default:
                    break;
            }
            // Replaces the 120 set in the initializer; frame count and framePerUnit become a pixel
            // width.
            border.Width = ParseFramesWidthConver.ParseFramesToWidth(frameLen, framePerUnit);
            HasDragOverlay = true;
            return border;
        }

        /// <summary>
        /// Runs once the control is in the visual tree; TimeLineVm is taken from the
        /// TrackTimeTick's DataContext, not from the track control.
        /// </summary>
        protected virtual void TrackItemControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.TrackTimeTick = FindParent.FindVisualParent<TrackTimeTick>(this.TrackItemControl);
            this.TimeLineView = FindParent.FindVisualParent<TimeLineView>(this.TrackItemControl);
            this.TimeLineVm = this.TrackTimeTick.DataContext as TimeLineVm;
        }

        protected virtual void Clear()
        {
            // Empties the preview but leaves the StackPanel's width and visibility as they are.
            this.StackPanel.Children.Clear();
            this.HasDragOverlay = false;
        }

        /// <summary>
        /// Gives an empty list, never null, when the payload is missing or not a
        /// List&lt;MaterialModel&gt;, so callers can use Any or FirstOrDefault directly.
        /// </summary>
        protected List<MaterialModel> GetMaterials(DragEventArgs e)
        {
            if (e == null || e.Data == null)
            {
                return new List<MaterialModel>();
            }
            var materials = e.Data.GetData(typeof(List<MaterialModel>)) as List<MaterialModel>;
            if (materials != null)
            {
                return materials;
            }
            return new List<MaterialModel>();
        }

        /// <summary>
        /// 轨道是否可能添加素材
        /// </summary>
        protected virtual bool IsTrackAddMaterial()
        {
            // A track with no resolved model counts as accepting material; only a locked one
            // refuses.
            if (TrackItemDataModel != null && TrackItemDataModel.IsLocked)
            {
                return false;
            }
            return true;
        }

        public virtual void TrackItemControl_Drop(object sender, DragEventArgs e)
        {
            //获取素材
            this.MaterialModelList = this.GetMaterials(e);
            // Clears the change flag, restores the visibility captured at DragEnter and hides the
            // time-tick marker before emptying the preview.
            this.TimeLineVm.isChangeIsVisibFor = false;
            this.TimeLineVm.IsVisibFor = this.IsVisibFor;
            this.TimeLineVm.SetTrackTimeTickMarkerVisable(false);
            this.Clear();
        }

        public virtual void TrackItemControl_DragEnter(object sender, DragEventArgs e)
        {
            // Reset so a previous drag's preview width does not carry over.
            this.StackPanel.Width = 0;
            //获取素材
            this.MaterialModelList = this.GetMaterials(e);

            // Captured before it is collapsed, so Drop and DragLeave restore the pre-drag value.
            this.IsVisibFor = TimeLineVm.IsVisibFor;
            if (TimeLineVm.IsVisibFor == Visibility.Visible)
            {
                // The flag is set and the value collapsed only when it was Visible; other values
                // are left as they are.
                TimeLineVm.isChangeIsVisibFor = true;
                TimeLineVm.IsVisibFor = Visibility.Collapsed;
            }
            Clear();
        }

        public virtual void TrackItemControl_DragLeave(object sender, DragEventArgs e)
        {
            // Same restore as Drop, but the time-tick marker is left untouched.
            this.TimeLineVm.isChangeIsVisibFor = false;
            this.TimeLineVm.IsVisibFor = this.IsVisibFor;
            this.Clear();
        }

        /// <summary>
        /// Empty here; subclasses position the preview during the drag.
        /// </summary>
        public virtual void TrackItemControl_DragOver(object sender, DragEventArgs e)
        {

        }

        protected void ShowErrorMsg(string message)
        {
            // The dialog service is resolved from the application's service container on each
            // call.
            var dialogSvr = Application.Current.GetService<IDialogService>();
            dialogSvr.ShowErrorMsgDialog(message);
        }

        /// <summary>
        /// 自动滚动
        /// </summary>
        protected void DragTrackItemAutoScroll(DragEventArgs e)
        {
            // Scrolls only while a preview block is shown.
            if (TrackItemControl != null && this.StackPanel.Children.Count > 0)
            {
                Point point = e.GetPosition(TrackItemControl);
                // Pointer X in track-control coordinates is turned into a frame index for the
                // timeline to scroll toward.
                int frame = TrackTimeTick.ParseWidthToFrames(point.X);
                TimeLineView?.DragTrackItemAutoScroll(frame);
            }
        }

        //查找主轨道
        internal Controls.Track.MaterialTrack FindMainTrackItemControl()
        {
            // Matches by reference against each track control's DataContext; null when there is no
            // main track, no matching control, or the match is not a MaterialTrack.
            var mainTrackModel = TimeLineVm?.Tracks?.FirstOrDefault(t => t.IsMain);
            if (mainTrackModel != null)
            {
                foreach (var track in TrackItemControlList)
                {
                    if (track.DataContext == mainTrackModel)
                    {
                        return track as Controls.Track.MaterialTrack;
                    }
                }
            }

            return null;
        }

        internal bool OnlyAddToMainTrack(DragEventArgs e)
        {
            bool isOnlyMainTrack = false;
            MaterialModelList = GetMaterials(e);
            // Only checked when a video, or text that IsVideoText reports as video, is dragged
            // over a track that is not the main one.
            if (MaterialModelList.Any(m => (m._Type == MaterialType.Video || (m._Type == MaterialType.Text && m.IsVideoText())))
                && TrackItemDataModel != null && TrackItemDataModel.IsMain == false)
            {
                // Only MaterialTrackModel tracks take part in the rest of the check.
                var noMainTracks = TimeLineVm?.Tracks?.Where(t => t is MaterialTrackModel);
                if (noMainTracks != null && noMainTracks.Count() > 0)
                {
                    var mainTrackModel = noMainTracks.FirstOrDefault(t => t.IsMain);
                    // The main track must be unlocked and hold no items.
                    if (!mainTrackModel.IsLocked && mainTrackModel.TrackItems.Count == 0)
                    {
                        // The main track counts as zero, so the sum covers only the other material
                        // tracks. Example: two other tracks with 0 and 2 items give 2, so the
                        // result stays false.
                        var sum = noMainTracks.Sum(t => t.IsMain ? 0 : t.TrackItems.Count);
                        if (sum == 0)
                        {
                            //そのときは主なトラックに情報を追加/移動する
                            isOnlyMainTrack = true;
                        }
                    }
                }
            }

            return isOnlyMainTrack;
        }

        public void Dispose()
        {
            // Only unsubscribes the drag events; the Loaded handler and the overlay grid stay in
            // place.
            this.RemoveDragDropEvent();
        }
    }


}

/*
 * Handles drag-and-drop of material onto an audio track, splitting mixed drags between this track
 * and the main material track. Each drag event first runs the base overlay logic. When the dragged
 * list holds any non-audio material and this overlay is not locked, the same event is passed to
 * the main track's overlay, with that overlay's IsLock set to true around the call. Audio items
 * then get preview borders on enter. On drop, a DragAddAudioTrackItemDto with the computed start
 * frame goes to the audio track item service, and the snap frame is cleared afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SelneTro.Common.Base;
using SelneTro.Models;
using SelneTro.StoryTimelinePT.Controls.Track;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Audio;
using SelneTro.StoryTimelinePT.Helper;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.StoryTimelinePT.Service;
using SelneTro.StoryTimelinePT.ViewModels;

namespace SelneTro.StoryTimelinePT.Controls.MaterialDragDrop
{
    /// <summary>
    /// 音频素材拖拽的遮罩层 - 用于装载时间指针
    /// </summary>
    public class AudioDragOverlay : BaseDragOverlay
    {
        /// <summary>
        /// Cache for the main material track, filled on first access to MainTrackItem.
        /// </summary>
        private MaterialTrack _mainTrackItem;

        private MaterialTrack MainTrackItem
        {
            get
            {
                // The ??= only stores a found track, so the search repeats on each access until a
                // track whose overlay model has IsMain true exists; after that the same control is
                // returned even if the list changes.
                return _mainTrackItem ??= TrackItemControlList.OfType<MaterialTrack>().ToList()
                    .FirstOrDefault(t => t.MaterialDragOverlay.TrackItemDataModel is { IsMain: true });
            }
        }

        public AudioDragOverlay(AudioTrack audioTrack) : base(audioTrack)
        {
        }

        /// <summary>
        /// 添加音频轨道控件
        /// </summary>
        private void AddMaterialTrackItem(List<MaterialModel> materialModelList, DragEventArgs e)
        {
            // Stops here if the overlay's model is not an audio track or the track is locked.
            if (!CanAddTrackItem(out var audioTrackModel))
            {
                return;
            }

            // Only the first material decides whether anything is added, but the whole list is
            // passed on.
            var materialModel = materialModelList.FirstOrDefault();
            if (materialModel == null)
            {
                return;
            }

            // A list whose first item is not audio adds nothing, even if later items are audio.
            if (materialModel._Type == MaterialType.Audio)
            {
                DoDragDropAddAudio(materialModelList, audioTrackModel, e);
            }
        }

        /// <summary>
        /// 是否可以添加轨道项
        /// </summary>
        /// <param name="outAudioTrackModel"></param>
        /// <returns></returns>
        private bool CanAddTrackItem(out AudioTrackModel outAudioTrackModel)
        {
            // A non-audio model yields false with a null out value; an audio model yields its
            // locked state inverted.
            if (TrackItemDataModel is not AudioTrackModel audioTrackModel)
            {
                outAudioTrackModel = null;
                return false;
            }

            outAudioTrackModel = audioTrackModel;
            return !outAudioTrackModel.IsLocked;
        }

        /// <summary>
        /// 执行拖拽添加音频
        /// </summary>
        /// <param name="materialModelList"></param>
        /// <param name="audioTrackModel"></param>
        /// <param name="e"></param>
        private void DoDragDropAddAudio(List<MaterialModel> materialModelList, AudioTrackModel audioTrackModel,
            DragEventArgs e)
        {
            // The start frame comes from the pointer or the snap frame, and is 0 when the timeline
            // is empty.
            var startFrameIndex = GetBeginFrameIndex(e);
            var dto = new DragAddAudioTrackItemDto
            {
                Materials = materialModelList,
                TrackId = audioTrackModel.Id,
                BeginTime = startFrameIndex,
                SelectedTrackItemsIds = TimeLineVm.GetSelectedTrackItemsIds()
            };

            var trackItemService = SingletonBase<ServiceFactory>.Instance.AudioTrackItemService;
            trackItemService.DragAdd(dto);
        }

        /// <summary>
        /// 获取起始帧下标
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private int GetBeginFrameIndex(DragEventArgs e)
        {
            // When every material track and every audio track is empty, the first audio always
            // starts at frame 0, wherever the pointer is.
            var materialTracks = SingletonBase<ServiceFactory>.Instance.MaterialTrackService.GetAllTracks();
            var audioTrackModels = SingletonBase<ServiceFactory>.Instance.AudioTrackService.GetAllTracks();
            if (materialTracks.All(s => s.TrackItems.Count == 0) && audioTrackModels.All(s => s.TrackItems.Count == 0))
            {
                return 0;
            }

            var trackTimeTick = TrackTimeTick;
            // The pointer position relative to the time tick is converted to a frame; a drop left
            // of the origin that maps to, say, -5 is clamped to 0.
            var p = e.GetPosition(trackTimeTick);
            var beginFrameIndex = trackTimeTick.ParseCanvasLeftToFrameIndex(p.X);

            if (beginFrameIndex < 0)
            {
                beginFrameIndex = 0;
            }

            // A pending snap frame takes priority over the pointer frame and is returned without
            // clamping.
            return AutoAdsorptionFrameIndex ?? beginFrameIndex;
        }

        /// <summary>
        /// Adds nothing beyond the base behaviour.
        /// </summary>
        protected override void TrackItemControl_Loaded(object sender, RoutedEventArgs e)
        {
            base.TrackItemControl_Loaded(sender, e);
        }

        public override void TrackItemControl_Drop(object sender, DragEventArgs e)
        {
            try
            {
                base.TrackItemControl_Drop(sender, e);
                // Nothing dragged means nothing to add or forward.
                if (MaterialModelList.Any() == false)
                {
                    return;
                }

                // The non-audio part of a mixed drag is dropped on the main track before the audio
                // part is handled here.
                if (MainTrackItem != null && IsLock == false)
                {
                    if (MaterialModelList.Any(m => m._Type != MaterialType.Audio))
                    {
                        // The main track is checked for null here, as in the other drag handlers.
                        MainTrackItem.MaterialDragOverlay.IsLock = true;
                        MainTrackItem.MaterialDragOverlay.TrackItemControl_Drop(sender, e);
                        MainTrackItem.MaterialDragOverlay.IsLock = false;
                    }
                }

                // After forwarding, a drag with no audio material ends here.
                if (MaterialModelList.Any(m => m._Type == MaterialType.Audio) == false)
                {
                    return;
                }

                // The track must accept material before any audio item is added.
                if (IsTrackAddMaterial() == false)
                {
                    return;
                }

                AddMaterialTrackItem(MaterialModelList, e);
            }
            finally
            {
                // Runs on every exit, including early returns and exceptions, so a snap frame from
                // this drag never carries over to the next one.
                AutoAdsorptionFrameIndex = null;
            }
        }

        public override void TrackItemControl_DragEnter(object sender, DragEventArgs e)
        {
            base.TrackItemControl_DragEnter(sender, e);

            if (MaterialModelList.Any() == false)
            {
                return;
            }

            if (MainTrackItem != null && IsLock == false)
            {
                if (MaterialModelList.Any(m => m._Type != MaterialType.Audio))
                {
                    MainTrackItem.MaterialDragOverlay.IsLock = true;
                    MainTrackItem.MaterialDragOverlay.TrackItemControl_DragEnter(sender, e);
                    // The main overlay receives this overlay's IsVisibFor value before it is
                    // unlocked.
                    MainTrackItem.MaterialDragOverlay.IsVisibFor = IsVisibFor;
                    MainTrackItem.MaterialDragOverlay.IsLock = false;
                }
            }

            if (MaterialModelList.Any(m => m._Type == MaterialType.Audio) == false)
            {
                return;
            }

            if (IsTrackAddMaterial() == false)
            {
                return;
            }

            // If no TrackTimeTick ancestor is found, borders are sized with one frame per unit.
            var timeLine = FindParent.FindVisualParent<TrackTimeTick>(TrackItemControl);

            //动态插入
            var framePerUnit = 1d;
            if (timeLine != null)
            {
                framePerUnit = timeLine.FramePerUnit;
            }

            // One preview border per audio material; the panel width grows by each border's width,
            // so two borders of 80 and 120 widen it by 200. Non-audio materials get no border
            // here.
            foreach (var materialModel in MaterialModelList)
            {
                if (materialModel._Type == MaterialType.Audio)
                {
                    var border = InitDragOverlayBorder(materialModel, framePerUnit);

                    StackPanel.Children.Add(border);
                    StackPanel.Width += border.Width;
                }
            }

            // Called only after all audio previews are in the panel.
            OtherDragOverlay.DragOver(e);
        }

        public override void TrackItemControl_DragOver(object sender, DragEventArgs e)
        {
            // Set when the event was passed to the main track, so this overlay then skips its own
            // auto-scroll.
            var isDragOver = false;

            base.TrackItemControl_DragOver(sender, e);

            if (MainTrackItem != null && IsLock == false)
            {
                if (MaterialModelList.Any(m => m._Type != MaterialType.Audio))
                {
                    MainTrackItem.MaterialDragOverlay.IsLock = true;
                    MainTrackItem.MaterialDragOverlay.TrackItemControl_DragOver(sender, e);
                    MainTrackItem.MaterialDragOverlay.IsLock = false;
                    isDragOver = true;
                }
            }

            if (MaterialModelList.Any(m => m._Type == MaterialType.Audio) == false)
            {
                return;
            }

            if (IsTrackAddMaterial() == false)
            {
                return;
            }

            // No preview panel means there is nothing to update.
            if (StackPanel == null)
            {
                return;
            }

            OtherDragOverlay.DragOver(e);

            if (!isDragOver)
            {
                // Auto-scroll runs here only when the main track did not handle the event.
                DragTrackItemAutoScroll(e);
            }
        }

        /// <summary>
        /// Forwarding comes first; the base leave logic runs only when audio is present and the
        /// track accepts material.
        /// </summary>
        public override void TrackItemControl_DragLeave(object sender, DragEventArgs e)
        {
            if (MainTrackItem != null && IsLock == false)
            {
                if (MaterialModelList.Any(m => m._Type != MaterialType.Audio))
                {
                    MainTrackItem.MaterialDragOverlay.IsLock = true;
                    MainTrackItem.MaterialDragOverlay.TrackItemControl_DragLeave(sender, e);
                    MainTrackItem.MaterialDragOverlay.IsLock = false;
                }
            }

            if (MaterialModelList.Any(m => m._Type == MaterialType.Audio) == false)
            {
                return;
            }

            if (IsTrackAddMaterial() == false)
            {
                return;
            }

            base.TrackItemControl_DragLeave(sender, e);
        }
    }
}

/*
 * Handles dropping library materials onto a material track and splits each drag event by material
 * kind. Each WPF drag handler first sends the event to the main track's overlay when
 * OnlyAddToMainTrack says so, then runs the base behavior. MaterialType.音频 items are forwarded to
 * the sibling AudioTrack's overlay, and this class handles every other kind itself. On enter and
 * over, the filter helper gets the first chance, then the transition helper, and OtherDragOverlay
 * shows a plain placement preview if neither takes the drag. Drop passes the materials to
 * MaterialAddService.DragAdd at the frame snapped during DragOver, or else the cursor's frame.
 */
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.StoryTimelinePT.Controls.Track;
using SelneTro.StoryTimelinePT.Models;
using SelneTro.StoryTimelinePT.Models.Enum;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using SelneTro.StoryTimelinePT.Service;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.StoryTimelinePT.ViewModels;
using SelneTro.Translation;

namespace SelneTro.StoryTimelinePT.Controls.MaterialDragDrop
{
    public class MaterialDragOverlay : BaseDragOverlay
    {
        /// <summary>
        /// First AudioTrack in TrackItemControlList, set when the control loads. It stays null
        /// until then, or when there is no such track, and in both cases the 音频 forwarding branches
        /// are skipped.
        /// </summary>
        private AudioTrack _audioTrackItem;
        public MaterialTrack MaterialTrack => TrackItemControl as MaterialTrack;
        /// <summary>
        /// Last cursor position seen by DragOver, in TrackItemControl coordinates. Clear sets it to
        /// (-1,-1), so the first DragOver after a reset always counts as a move.
        /// </summary>
        private Point _overPoint;
        private readonly FilterDragOverlay _filterDragOverlay;
        private readonly TransitionDragOverlay _transitionDragOverlay;
        /// <summary>
        /// Set by TransitionDragOverlay each time it places the preview and passed to DragAdd on
        /// drop, so the drop uses the last 前, 后 or 交叉 choice that was shown.
        /// </summary>
        public TransitionType TransitionType;

        public MaterialDragOverlay(MaterialTrack materialTrack) : base(materialTrack)
        {
            // Both helpers get this overlay so they can read and write its shared
            // VideoImageTrackItem, StackPanel and TransitionType.
            _filterDragOverlay = new FilterDragOverlay(this);
            _transitionDragOverlay = new TransitionDragOverlay(this);
        }

        protected override void TrackItemControl_Loaded(object sender, RoutedEventArgs e)
        {
            base.TrackItemControl_Loaded(sender, e);
            // Runs after the base load handler, because TrackItemControlList is read here and only
            // here; any other track types in the list are ignored.
            _audioTrackItem = TrackItemControlList.OfType<AudioTrack>().FirstOrDefault();
        }

        public override void TrackItemControl_Drop(object sender, DragEventArgs e)
        {
            try
            {
                // When the drop may only land on the main track, the main track's overlay handles
                // the whole drop and nothing else runs here; the finally block still clears the
                // snapped frame.
                if (OnlyAddToMainTrack(e))
                {
                    FindMainTrackItemControl()?.MaterialDragOverlay?.TrackItemControl_Drop(sender, e);
                    return;
                }

                base.TrackItemControl_Drop(sender, e);

                // While this overlay's IsLock is set, it skips 音频 forwarding. A selection that
                // mixes 音频 and other kinds runs this branch and the non-音频 branch below.
                if (_audioTrackItem!=null && !IsLock)
                {
                    // 拖放素材为音频素材
                    if (MaterialModelList.Any(m => m._Type == MaterialType.音频))
                    {
                        // IsLock is raised only for the length of the forwarded call and lowered
                        // straight after.
                        _audioTrackItem.AudioDragOverlay.IsLock = true;
                        _audioTrackItem.AudioDragOverlay.TrackItemControl_Drop(sender, e);
                        _audioTrackItem.AudioDragOverlay.IsLock = false;
                    }
                }

                #region 添加素材到轨道

                //轨道增加素材
                if (MaterialModelList.Any(m => m._Type != MaterialType.音频))
                {
                    // IsTrackAddMaterial rejects 转场 materials on a non-main track, and those get
                    // the error message below instead of being added.
                    if (IsTrackAddMaterial())
                    {
                        //调用Service首先录入数据模型数据
                        if (TimeLineVm != null && e.Data.GetDataPresent(typeof(List<MaterialModel>)))
                        {
                            var materialModelList = MaterialModelList;
                            if (materialModelList.Any())
                            {
                                AddMaterialTrackItem(materialModelList, e);
                            }
                        }
                    }
                    else
                    {
                        // 不能添加转场
                        if (MaterialModelList.Any(m => m._Type == MaterialType.转场))
                        {
                            ShowErrorMsg(LanguageExtend._T("TransitionTrackItem_Cannot_Apply_Subtracks_Message"));
                        }
                    }
                }

                #endregion
            }
            finally
            {
                // Runs on every exit, including the redirect and any exception, so a snapped frame
                // from this drag is never reused by the next one.
                AutoAdsorptionFrameIndex = null;
            }
        }

        public override void TrackItemControl_DragEnter(object sender, DragEventArgs e)
        {
            if (OnlyAddToMainTrack(e))
            {
                FindMainTrackItemControl()?.MaterialDragOverlay?.TrackItemControl_DragEnter(sender, e);
                return;
            }

            base.TrackItemControl_DragEnter(sender, e);
            // Checked after the base handler, so base enter behavior still runs for an empty or
            // null list.
            if (MaterialModelList == null || MaterialModelList.Any() == false)
            {
                return;
            }

            if (_audioTrackItem!=null && !IsLock)
            {
                if (MaterialModelList.Any(m => m._Type == MaterialType.音频))
                {
                    _audioTrackItem.AudioDragOverlay.IsLock = true;
                    _audioTrackItem.AudioDragOverlay.TrackItemControl_DragEnter(sender, e);
                    // Copies this overlay's IsVisibFor to the audio overlay after its own enter
                    // handler runs.
                    _audioTrackItem.AudioDragOverlay.IsVisibFor = IsVisibFor;
                    _audioTrackItem.AudioDragOverlay.IsLock = false;
                }
            }

            if (MaterialModelList.Any(m => m._Type != MaterialType.音频))
            {
                if (!IsTrackAddMaterial())
                {
                    return;
                }

                #region 添加素材
                // The filter helper sees only a 视频 or 图片 item under the cursor. If it declines,
                // the item is looked up again with 临时预览 items included, before the preview strip
                // is built and the transition helper runs.
                SetCurrentVideoImageTrackItem(GetVideoImageTrackItem(e));
                if (!_filterDragOverlay.DragEnterVideoImage())
                {
                    SetCurrentVideoImageTrackItem(GetVideoImageTextTrackItem(e));
                    // The preview strip is built on enter only; DragOver just moves it.
                    CreateDragOverlay(e);
                    if (!_transitionDragOverlay.DragEnterVideoImage(e))
                    {
                        OtherDragOverlay.DragEnter();
                    }
                }

                #endregion
            }
        }

        public override void TrackItemControl_DragOver(object sender, DragEventArgs e)
        {
            if (OnlyAddToMainTrack(e))
            {
                FindMainTrackItemControl()?.MaterialDragOverlay?.TrackItemControl_DragOver(sender, e);
                return;
            }

            base.TrackItemControl_DragOver(sender, e);
            if (_audioTrackItem!=null && !IsLock)
            {
                // 拖放素材为音频素材
                if (MaterialModelList.Any(m => m._Type == MaterialType.音频))
                {
                    _audioTrackItem.AudioDragOverlay.IsLock = true;
                    _audioTrackItem.AudioDragOverlay.TrackItemControl_DragOver(sender, e);
                    _audioTrackItem.AudioDragOverlay.IsLock = false;
                }
            }
            if (MaterialModelList.Any(m => m._Type != MaterialType.音频))
            {
                if (!IsTrackAddMaterial())
                {
                    return;
                }

                Point mousePoint = e.GetPosition(TrackItemControl);
                // WPF keeps raising DragOver while the cursor is still, so the lookup,
                // repositioning and auto-scroll below run only when the position has changed.
                if (_overPoint.X != mousePoint.X || _overPoint.Y != mousePoint.Y)
                {
                    _overPoint = mousePoint;

                    #region 重置 卡片或转场的 DragOver

                    SetCurrentVideoImageTrackItem(GetVideoImageTrackItem(e));
                    if (!_filterDragOverlay.FilterDragOverVideoImage())
                    {
                        SetCurrentVideoImageTrackItem(GetVideoImageTextTrackItem(e));
                        if (!_transitionDragOverlay.DragOverVideoImage(e))
                        {
                            OtherDragOverlay.DragOver(e);
                        }
                    }

                    #endregion

                    DragTrackItemAutoScroll(e);
                }
            }
        }

        public override void TrackItemControl_DragLeave(object sender, DragEventArgs e)
        {
            base.TrackItemControl_DragLeave(sender, e);
            if (_audioTrackItem!=null && !IsLock)
            {
                if (MaterialModelList.Any(m => m._Type == MaterialType.音频))
                {
                    _audioTrackItem.AudioDragOverlay.IsLock = true;
                    _audioTrackItem.AudioDragOverlay.TrackItemControl_DragLeave(sender, e);
                    _audioTrackItem.AudioDragOverlay.IsLock = false;
                }
            }

            // Unlike the other handlers, DragLeave runs base and 音频 forwarding before it redirects
            // to the main track, and it goes on after redirecting.
            if (OnlyAddToMainTrack(e))
            {
                FindMainTrackItemControl()?.MaterialDragOverlay?.TrackItemControl_DragLeave(sender, e);
            }

            if (MaterialModelList.Any(m => m._Type != MaterialType.音频))
            {
                if (!IsTrackAddMaterial())
                {
                    return;
                }
            }
        }

        protected override void Clear()
        {
            // (-1,-1) is a sentinel that makes the next DragOver run in full.
            _overPoint = new Point(-1, -1);
            if (VideoImageTrackItem != null)
            {
                VideoImageTrackItem.DragOver = false;
            }

            // Clears the hover flag and drops the hovered item before the base reset.
            VideoImageTrackItem = null;
            TimeLineVm?.SetTrackTimeTickMarkerVisable(false);
            base.Clear();
        }

        /// <summary>
        /// 转场 materials may only go on a main track. A null TrackItemDataModel skips this rule and
        /// falls through to the base check.
        /// </summary>
        protected override bool IsTrackAddMaterial()
        {
            if (MaterialModelList.Any(m => m._Type == MaterialType.转场))
            {
                if (TrackItemDataModel!=null && TrackItemDataModel.IsMain==false)
                {
                    return false;
                }
            }

            return base.IsTrackAddMaterial();
        }

        /// <summary>
        /// Clears DragOver on the previously hovered item before replacing it, so an item the
        /// cursor has left keeps no stale flag.
        /// </summary>
        private void SetCurrentVideoImageTrackItem(TrackItemBaseModel trackItem)
        {
            if (VideoImageTrackItem != null)
            {
                VideoImageTrackItem.DragOver = false;
            }

            VideoImageTrackItem = trackItem;
        }

        /// <summary>
        /// Turns cursor X into a frame and looks up this track again in MaterialTrackService by Id.
        /// It returns the first 视频 or 图片 item whose inclusive range covers that frame: an item
        /// spanning 100..199 matches frame 199 but not frame 200. Null when the list is null, the
        /// model isn't a MaterialTrackModel or no item covers the frame.
        /// </summary>
        private TrackItemBaseModel GetVideoImageTrackItem(DragEventArgs e)
        {
            TrackItemBaseModel trackItem = null;
            if (MaterialModelList != null)
            {
                if (TrackItemDataModel is MaterialTrackModel track)
                {
                    Point mousePoint = e.GetPosition(TrackItemControl);
                    int currentFrame = TrackTimeTick.ParseWidthToFrames(mousePoint.X);

                    trackItem = ServiceFactory.Instance.MaterialTrackService.GetAllTracks()
                        .FirstOrDefault(t =>
                            t.Id == track.Id)?.TrackItems.FirstOrDefault(t =>
                            t.TrackStartFrameIndex <= currentFrame &&
                            t.TrackEndFrameIndex >= currentFrame &&
                            (
                                t.TrackItemType == TrackItemType.视频 ||
                                t.TrackItemType == TrackItemType.图片));
                }
            }

            return trackItem;
        }

        /// <summary>
        /// Same lookup as GetVideoImageTrackItem, but 临时预览 items also match.
        /// </summary>
        private TrackItemBaseModel GetVideoImageTextTrackItem(DragEventArgs e)
        {
            TrackItemBaseModel trackItem = null;
            if (MaterialModelList != null)
            {
                if (TrackItemDataModel is MaterialTrackModel track)
                {
                    Point mousePoint = e.GetPosition(TrackItemControl);
                    int currentFrame = TrackTimeTick.ParseWidthToFrames(mousePoint.X);

                    trackItem = ServiceFactory.Instance.MaterialTrackService.GetAllTracks()
                        .FirstOrDefault(t =>
                            t.Id == track.Id)?.TrackItems.FirstOrDefault(t =>
                            t.TrackStartFrameIndex <= currentFrame &&
                            t.TrackEndFrameIndex >= currentFrame &&
                            (
                                t.TrackItemType == TrackItemType.视频 ||
                                t.TrackItemType == TrackItemType.图片 ||
                                t.TrackItemType == TrackItemType.临时预览));
                }
            }

            return trackItem;
        }

        private void AddMaterialTrackItem(List<MaterialModel> materialModelList, DragEventArgs e)
        {
            var track = TrackItemDataModel as MaterialTrackModel;
            if (track != null)
            {
                // 获得起始帧
                var beginFrameIndex = GetBeginFrameIndex(e);

                // The ids of the currently selected track items go to DragAdd as
                // excludeTrackItemId, together with the chosen TransitionType.
                string[] excludeTrackItemId = TimeLineVm.GetSelectedTrackItemsIds();
                ServiceFactory.Instance.MaterialAddService.DragAdd(beginFrameIndex, materialModelList, track,
                    excludeTrackItemId, e, TransitionType);
            }
        }

        /// <summary>
        /// A snapped frame from OtherDragOverlay wins over the cursor. Without one, the cursor is
        /// measured relative to TrackTimeTick here, while the other lookups use TrackItemControl.
        /// </summary>
        private int GetBeginFrameIndex(DragEventArgs e)
        {
            var trackTimeTick = TrackTimeTick;
            Point mousePoint = e.GetPosition(trackTimeTick);
            if (AutoAdsorptionFrameIndex != null)
            {
                return AutoAdsorptionFrameIndex.Value;
            }

            return trackTimeTick.PositionToFrameIndex(mousePoint);
        }

        #region 拖放素材遮罩

        /// <summary>
        /// Resets the strip width and adds one border per material, summing their widths so the
        /// strip's length matches the dragged content. Its left margin is set to cursor X.
        /// </summary>
        protected void CreateDragOverlay(DragEventArgs e)
        {
            double framePerUnit = TrackTimeTick.FramePerUnit;
            StackPanel.Width = 0;
            if (this.TimeLineVm != null)
            {
                Point position = e.GetPosition(this.TrackItemControl);

                if ((this.MaterialModelList != null) && (this.MaterialModelList.Count != 0))
                {
                    foreach (MaterialModel materialModel in this.MaterialModelList)
                    {
                        // Stops at the first 音频 item: borders already added stay, and the margin
                        // is not set.
                        if (materialModel._Type == MaterialType.音频)
                        {
                            // 音频的遮罩处理,不在这里处理
                            return;
                        }

                        // 遮罩

                        var border = this.InitDragOverlayBorder(materialModel, framePerUnit);
                        StackPanel.Children.Add(border);
                        StackPanel.Width += border.Width;
                    }

                    StackPanel.Margin = new Thickness(position.X, 0, 0, 0);
                }
            }
        }

        #endregion
    }
}

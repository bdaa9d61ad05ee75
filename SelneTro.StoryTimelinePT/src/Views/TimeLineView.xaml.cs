/*
 * Code-behind for the timeline editor view. It routes dragged material lists to the right track
 * and either forwards each drag event to that track's drag overlay or adds items through the
 * shared service factory. It keeps several scroll viewers aligned and scrolls the canvas
 * horizontally to follow playback, zooming, clip dragging and play-line dragging. It also shows a
 * delayed help preview for the speed menu and starts rubber-band selection with an adorner. The
 * constructor wires all handlers and messenger registrations, but `_timeLineVm` is only assigned
 * on `Loaded`, so the drag-and-drop paths that read it depend on `Loaded` having run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using SelneTro.Common.Base;
using SelneTro.Controls;
using SelneTro.DependencyInjection;
using SelneTro.GAService.ITF;
using SelneTro.GAService.Models.Track;
using SelneTro.GuideService.Interfaces;
using SelneTro.Models;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.Models.OperationFlow;
using SelneTro.MVVM;
using SelneTro.StoryTimelinePT.Controls.MaterialDragDrop;
using SelneTro.StoryTimelinePT.Controls.Resizeable;
using SelneTro.StoryTimelinePT.Controls.Track;
using SelneTro.StoryTimelinePT.Controls.TrackItem;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Audio;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using SelneTro.StoryTimelinePT.Service;
using SelneTro.StoryTimelinePT.UiHelper;
using SelneTro.StoryTimelinePT.ViewModels;
using SelneTro.Translation;
using SelneTro.UICommon.Dialog;
using SelneTro.UICommon.EnumType;
using MVVMLight.Messaging;
using Application = System.Windows.Application;
using Point = System.Windows.Point;
namespace SelneTro.StoryTimelinePT.Views
{
    /// <summary>
    /// TimeLineView.xaml 的交互逻辑
    /// </summary>
    public partial class TimeLineView : View<TimeLineVm>
    {
        /// <summary>
        /// Passed as the delay to `_previewEventQueue`, so the speed-menu help preview is sent only
        /// after this wait and only if the pointer is still over the menu.
        /// </summary>
        private readonly int _delay = 1000;
        /// <summary>
        /// Holds the pending "show help preview" request from `SpeedMnu_MouseEnter`; it is cleared
        /// on leave and on mouse down so a late request cannot reopen the preview.
        /// </summary>
        private readonly EventQueue _previewEventQueue;
        /// <summary>
        /// Written by the speed-menu mouse handlers and read in `PreviewHandler` when the queue
        /// calls back, which is why it is volatile.
        /// </summary>
        private volatile bool _isMouseOver = false;

        private System.Windows.Point _startPoint;
        /// <summary>
        /// Element names that count as timeline surfaces; a drop whose `OriginalSource` has none of
        /// these names is ignored by `IsMaterialDrag` and therefore by every drag handler below.
        /// </summary>
        private static string[] _originalSourceNames = { "TrackScrollViewer", "MainTrackTick", "timeLineGrid", "listBoxItemGrid", "LOCKPATH", "Bodtrack", "HorizontalResizeThumb" };
        /// <summary>
        /// True only while the left button went down on a clip (`TrackItemBase`); while it stays
        /// true, preview mouse moves drive `DragScroll`.
        /// </summary>
        private bool _isMouseDown;

        private readonly IGAService _gaService;
        private IGuideService _guideService;

        /// <summary>
        /// Set to the most recently constructed non-designer instance, giving other code direct
        /// access to this view.
        /// </summary>
        public static TimeLineView Instance { get; private set; }
        public TimeLineView()
        {
            InitializeComponent();

            // In the designer, the view model, services and messenger are not wired, so everything
            // after this point is skipped.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            Instance = this;
            AllowDrop = true;
            Drop += MaterialTrack_Drop;
            DragEnter += MaterialTrack_DragEnter;
            DragLeave += MaterialTrack_DragLeave;
            DragOver += MaterialTrack_DragOver;
            Unloaded += TimeLineView_Unloaded;
            Loaded += TimeLineView_Loaded;

            // The view model calls back into this view so the canvas follows the play head and
            // recenters on zoom.
            DataContextVm.PlayProgressChangedAction = OnPlayProgressChanged;

            DataContextVm.TrackTimeTickModel.CenterPlayLineByZoomInOrOut = CenterPlayLineByZoomInOrOut;

            TrackScrollViewer.ScrollChanged += TrackScrollViewer_ScrollChanged;
            TrackHeaderScrollViewer.ScrollChanged += TrackHeaderScrollViewer_ScrollChanged;
            VerticalScrollViewer.ScrollChanged += VerticalScrollViewer_ScrollChanged;
            HorizontalScrollViewer.ScrollChanged += HorizontalScrollViewer_ScrollChanged;

            SpeedMnu.MouseEnter += SpeedMnu_MouseEnter;
            SpeedMnu.MouseLeave += SpeedMnu_MouseLeave;
            SpeedMnu.PreviewMouseDown += SpeedMnu_MouseDown;
            // `PreviewHandler` receives the queued payload after `_delay` and decides then whether
            // to show the preview.
            _previewEventQueue = new EventQueue(PreviewHandler, _delay);

            _gaService = Application.Current.GetService<IGAService>();
            _guideService = Application.Current.GetService<IGuideService>();
            
            // Drops of files from disk arrive through the messenger rather than as WPF drop events
            // on this view; `Dispose` removes this registration.
            MVVMLight.Messaging.Messenger.Default
                .Register<Tuple<List<MaterialModel>, DragEventArgs>>(
                    this,
                    MessageTokenType.MaterialDragTrack,
                    DragMaterialFromDisk);

            // Any sender can post on this token to move keyboard focus to the timeline; the
            // payload is ignored.
            MVVMLight.Messaging.Messenger.Default
                .Register<object>(this, TimeLineTokenType.TimeLineFocus, SetTimeLineFocus);
        }

        /// <summary>
        /// Does nothing until `Loaded` has stored the view model.
        /// </summary>
        public void OnTrackOperateAction(ProfessionalTrackEventEntity entity)
        {
            _timeLineVm?.OnTrackOperateAction(entity);
        }

        private void SetTimeLineFocus(object obj)
        {
            this.Focus();
        }

        /// <summary>
        /// Converts the drop point, taken relative to the tick ruler, into a frame index, so the
        /// new items start at the frame under the cursor.
        /// </summary>
        private int GetBeginFrameIndex(DragEventArgs e)
        {
            var trackTimeTick = this.MainTrackTick;
            var position = e.GetPosition(trackTimeTick);
            return trackTimeTick.PositionToFrameIndex(position);
        }

        /// <summary>
        /// Yields the id for a new material track, numbered one past the current count; for
        /// example, with 2 tracks and a maximum of 5 it returns "Track3". At or above the maximum
        /// it returns an empty string, which callers treat as "no room".
        /// </summary>
        private string GetMaterialDragDropTrackId()
        {
            var maxCount = SingletonBase<ServiceFactory>.Instance.MaterialTrackService.GetMaxCount();
            var materialTrackList = SingletonBase<ServiceFactory>.Instance.MaterialTrackService.GetAllTracks();
            if (materialTrackList.Count < maxCount)
            {
                return $"Track{materialTrackList.Count + 1}";
            }

            //已经超过最大值，则返回空  
            return string.Empty;
        }

        /// <summary>
        /// Adds dropped non-music materials on a brand-new material track, starting at the frame
        /// under the cursor.
        /// </summary>
        private void DragAddMaterial(TimeLineVm timeLineVm, List<MaterialModel> materialModelList, DragEventArgs e)
        {
            // Aborts unless a main `MaterialTrack` control has been generated under
            // `TrackItemsControl`.
            var materialTrackControlList = TrackItemsControl!.FindVisualChild<MaterialTrack>().FirstOrDefault(t =>
                t.DataContext is TrackBaseModel { IsMain: true });

            var trackId = GetMaterialDragDropTrackId();
            if (string.IsNullOrEmpty(trackId) || materialTrackControlList == null)
            {
                return;
            }

            // Builds the model of the new track here; `MaterialAddService.DragAdd` receives it
            // together with the current material selection and no transition.
            var trackBaseModel = new MaterialTrackModel(trackId);
            var beginIndex = GetBeginFrameIndex(e);
            var selectedTrackItemIds = timeLineVm.GetSelectedTrackItemsIds(TrackItemType.Material);
            SingletonBase<ServiceFactory>.Instance.MaterialAddService.DragAdd(beginIndex, materialModelList,trackBaseModel,
                selectedTrackItemIds, e, TransitionType.None);
        }

        /// <summary>
        /// Adds dropped music on a new audio track through the audio item service.
        /// </summary>
        private void DragAddAudio(TimeLineVm timeLineVm, List<MaterialModel> materialModelList, DragEventArgs e)
        {
            // Like `DragAddMaterial`, this requires that the main `MaterialTrack` control exists
            // before anything is added.
            var audioTrackControlList = TrackItemsControl!.FindVisualChild<MaterialTrack>().FirstOrDefault(t =>
                t.DataContext is TrackBaseModel { IsMain: true });

            var trackId = GetAudioDragDropTrackId();
            if (string.IsNullOrEmpty(trackId) || audioTrackControlList == null)
            {
                return;
            }
            var beginIndex = GetBeginFrameIndex(e);
            var dto = new DragAddAudioTrackItemDto
            {
                Materials = materialModelList,
                TrackId = trackId,
                BeginTime = beginIndex,
                SelectedTrackItemsIds = timeLineVm.GetSelectedTrackItemsIds(TrackItemType.Material),
            };
            SingletonBase<ServiceFactory>.Instance.AudioTrackItemService.DragAdd(dto);
        }

        /// <summary>
        /// Chooses between a new audio track and a new material track. An empty list adds nothing.
        /// A list made only of music goes to audio, and any mixed list goes to the material path.
        /// </summary>
        private void DragAddNewTrackItemMedias(TimeLineVm timeLineVm, List<MaterialModel> materialModelList, DragEventArgs e)
        {
            if (!materialModelList.Any())
            {
                return;
            }

            var music = materialModelList.All(t => t._Type == MaterialType.Music);
            if (music)
            {
                DragAddAudio(_timeLineVm, materialModelList, e);
                return;
            }

            DragAddMaterial(_timeLineVm, materialModelList, e);
        }

        /// <summary>
        /// Unlike the material id, this uses the current count without adding one; for example, 2
        /// audio tracks under a maximum of 4 gives "AudioTrack2". It returns empty once the maximum
        /// is reached.
        /// </summary>
        private string GetAudioDragDropTrackId()
        {
            var maxCount = SingletonBase<ServiceFactory>.Instance.AudioTrackService.GetMaxCount();
            var audioTrackList = SingletonBase<ServiceFactory>.Instance.AudioTrackService.GetAllTracks();
            if (audioTrackList.Count < maxCount)
            {
                return $"AudioTrack{audioTrackList.Count}";
            }

            //已经超过最大值，则返回空  
            return string.Empty;
        }

        /// <summary>
        /// A drop counts as a material drag only when its original source is a `FrameworkElement`
        /// named in `_originalSourceNames`; drags that start elsewhere, such as text or sticker
        /// drags, fail this test.
        /// </summary>
        private bool IsMaterialDrag(DragEventArgs e)
        {
            if (e.OriginalSource is FrameworkElement element && _originalSourceNames.Contains(element.Name))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Finds the control of the given track and passes that track's drag overlay to
        /// `executeAction`. `MaterialTrack` and `AudioTrack` are the only types that receive the
        /// action. The control is returned even when neither type matches, or null when no control
        /// was found.
        /// </summary>
        private TrackItemControl TransferTrackDrag(TrackBaseModel trackBaseModel, Action<BaseDragOverlay> executeAction)
        {
            var materialItemControl = FindTrackItemControl(trackBaseModel);
            if (materialItemControl != null)
            {
                if (materialItemControl is MaterialTrack materialTrack)
                {
                    executeAction?.Invoke(materialTrack.MaterialDragOverlay);
                }
                else if (materialItemControl is AudioTrack audioTrack)
                {
                    executeAction?.Invoke(audioTrack.AudioDragOverlay);
                }
            }
            return materialItemControl;
        }

        /// <summary>
        /// Looks up the container generated for the model, then returns the first descendant
        /// `TrackItemControl` whose `DataContext` is a track with the same `Id`, or null when none
        /// matches.
        /// </summary>
        private TrackItemControl FindTrackItemControl(TrackBaseModel trackBaseModel)
        {
            TrackItemControl result = null;
            var trackItemControlList = (TrackItemsControl.ItemContainerGenerator.ContainerFromItem(trackBaseModel) as ContentPresenter).GetChilds<TrackItemControl>();
            if (trackItemControlList is { Count: > 0 })
            {
                foreach (var trackItemControl in trackItemControlList)
                {
                    if (trackItemControl.DataContext is TrackBaseModel model)
                    {
                        if (model.Id == trackBaseModel.Id)
                        {
                            result = trackItemControl;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Outputs the dropped list, or an empty list when the data holds no
        /// `List&lt;MaterialModel&gt;`. Because `All` is true for an empty list, a dropped empty
        /// list counts as music-only.
        /// </summary>
        private bool IsOnlyMusicMaterial(DragEventArgs e, out List<MaterialModel> materialModelList)
        {
            materialModelList = new List<MaterialModel>();
            var materialList = (e.Data.GetData(typeof(List<MaterialModel>)) as List<MaterialModel>);
            if (materialList != null)
            {
                materialModelList = materialList;
                return materialModelList.All(t => t._Type == MaterialType.Music);
            }

            return false;
        }

        /// <summary>
        /// Resolves the track that drag events should be forwarded to; null means the event is not
        /// forwarded.
        /// </summary>
        private TrackBaseModel FindCurrentTrackByDrag(DragEventArgs e)
        {
            TrackBaseModel trackItemControl = null;
            //优先找到拖动源
            if (!IsMaterialDrag(e))
            {
                return trackItemControl;
            }
            
            // Dropping directly onto a track element gives that track.
            if (e.OriginalSource is FrameworkElement element && element.DataContext is TrackBaseModel model)
            {
                trackItemControl = element.DataContext as TrackBaseModel;
            }

            //没有找到说明是拖动到背景区域
            if (trackItemControl == null)
            {
                // On the background, music-only drags go to the last audio track in `Tracks` and
                // other drags go to the first material track. In both cases the track is used only
                // if it has no items, so a background drop never lands on a track that already has
                // content.
                if (IsOnlyMusicMaterial(e, out var materialModelList))
                {
                    var audioTrackList = _timeLineVm.Tracks.Where(t => t is AudioTrackModel).ToList();
                    if (audioTrackList.Count > 0)
                    {
                        audioTrackList.OrderBy(t => t.Id);
                        var lastAudioTrack = audioTrackList[audioTrackList.Count - 1];
                        if (lastAudioTrack.TrackItems.Count == 0)
                        {
                            trackItemControl = lastAudioTrack;
                        }
                    }
                }
                else
                {
                    var materialTrackList = _timeLineVm.Tracks.Where(t => t is MaterialTrackModel).ToList();
                    if (materialTrackList.Count > 0)
                    {
                        materialTrackList.OrderBy(t => t.Id);
                        var firstMaterialTrack = materialTrackList[0];
                        if (firstMaterialTrack.TrackItems.Count == 0)
                        {
                            trackItemControl = firstMaterialTrack;
                        }
                    }
                }
            }
            return trackItemControl;
        }

        /// <summary>
        /// Returns true when the list has no transition. A transition is refused when its target
        /// element is bound to something other than a track, or to a track of type `Main` that is
        /// not flagged `IsMain`. If the original source is not a `FrameworkElement`, the transition
        /// is allowed. Refusals show an error dialog before returning.
        /// </summary>
        private bool CheckCanAddTransition(DragEventArgs e,List<MaterialModel> materialModelList)
        {
            var canAdd = true;
            if (materialModelList.Any(s => s._Type == MaterialType.Transition))
            {
                if (e.OriginalSource is FrameworkElement element)
                {
                    if (element.DataContext is TrackBaseModel model)
                    {
                        // Passes for the main track and for any track whose type is not `Main`;
                        // fails only for a `Main`-type track that is not `IsMain`.
                        if (!(model.IsMain || model.TrackType != TrackType.Main))
                        {
                            canAdd = false;
                        }
                    }
                    else
                    {
                        // Element bound to a non-track context, such as a clip or a blank area.
                        canAdd = false;
                    }
                }
                if (!canAdd)
                {
                    Application.Current.GetService<IDialogService>().ShowErrorMsgDialog(LanguageExtend._T("TransitionTrackItem_Cannot_Apply_Subtracks_Message"));
                }
            }
            return canAdd;
        }

        /// <summary>
        /// Forwards the drag enter event to the overlay of the track found by
        /// `FindCurrentTrackByDrag`; the leave and over handlers below follow the same pattern.
        /// </summary>
        private void MaterialTrack_DragEnter(object sender, DragEventArgs e)
        {
            var trackItemControl = FindCurrentTrackByDrag(e);
            if (trackItemControl == null)
            {
                return;
            }
            TransferTrackDrag(trackItemControl, (dragOverlay) =>
            {
                dragOverlay.TrackItemControl_DragEnter(sender, e);
            });
        }

        private void MaterialTrack_DragLeave(object sender, DragEventArgs e)
        {
            var trackItemControl = FindCurrentTrackByDrag(e);
            if (trackItemControl == null)
            {
                return;
            }
            TransferTrackDrag(trackItemControl, (dragOverlay) =>
            {
                dragOverlay.TrackItemControl_DragLeave(sender, e);
            });
        }

        private void MaterialTrack_DragOver(object sender, DragEventArgs e)
        {
            var trackItemControl = FindCurrentTrackByDrag(e);
            if (trackItemControl == null)
            {
                return;
            }
            TransferTrackDrag(trackItemControl, (dragOverlay) =>
            {
                dragOverlay.TrackItemControl_DragOver(sender, e);
            });
        }

        /// <summary>
        /// Drops pass three filters before reaching a track overlay: a material surface as source,
        /// a payload of `List&lt;MaterialModel&gt;`, and the transition rule. The transition check
        /// runs before the target track is resolved, so its error dialog can appear even when no
        /// track would accept the drop.
        /// </summary>
        private void MaterialTrack_Drop(object sender, DragEventArgs e)
        {
            //只处理素材的拖动，比如文本贴纸这些拖动，则不需要处理
            if (!IsMaterialDrag(e))
            {
                return;
            }
            
            // Drags carrying any other payload type stop here.
            var materialModelList = (e.Data.GetData(typeof(List<MaterialModel>)) as List<MaterialModel>);
            if (materialModelList == null)
            {
                return;
            }

            if (!CheckCanAddTransition(e, materialModelList))
            {
                return;
            }

            var trackItemControl = FindCurrentTrackByDrag(e);
            if (trackItemControl == null)
            {
                return;
            }

            TransferTrackDrag(trackItemControl, (dragOverlay) =>
            {
                dragOverlay.TrackItemControl_Drop(sender, e);
            });
        }

        /// <summary>
        /// 文件夹中拖入到时间线
        /// </summary>
        /// <param name="tup"></param>
        private void DragMaterialFromDisk(Tuple<List<MaterialModel>, DragEventArgs> tup)
        {
            // Handles drops from disk sent through the messenger. Drops onto a `TrackPanel` and
            // drops while a guide is showing are ignored. When the source resolves to a track, the
            // items go onto it. Otherwise the view tries to fill the empty main and audio tracks
            // first, and only then creates a new track.
            var materialModelList = tup.Item1;
            var e = tup.Item2;
            if (!materialModelList.Any() || e == null)
            {
                return;
            }

            // A `TrackPanel` source means the drop was on a panel rather than on a track or the
            // background, so nothing is added here.
            if (e.OriginalSource is TrackPanel)
            {
                return;
            }
            if (_guideService.IsShowGuide())
            {
                return;
            }

            // Null when the drop was not on a track or on a clip, for example on the empty
            // background.
            var dragTrackItemControl = GetDragTrackItemData(e);
            if (dragTrackItemControl == null)
            {
                if (!AddMainTrackMaterial(materialModelList, e))
                {
                    DragAddNewTrackItemMedias(_timeLineVm, materialModelList, e);
                }
                return;
            }

            DoDragDropMedias(materialModelList, dragTrackItemControl, e);
        }

        /// <summary>
        /// Fills the default empty timeline in place instead of creating new tracks. Music-only
        /// lists go to the first audio track, and other lists go to the main track.
        /// </summary>
        private bool AddMainTrackMaterial(List<MaterialModel> materialModelList, DragEventArgs e)
        {
            var trackBaseModels = _timeLineVm.GetTracksExcludePlaceholderTrack();
            var materialTrack = trackBaseModels.FirstOrDefault(t => t.IsMain);
            var audioTrack = trackBaseModels.FirstOrDefault(t => t.TrackType == TrackType.Audio);

            // Returns false, so the caller falls back to creating a new track, unless `Tracks`
            // holds exactly 2 tracks and both the main track and the first audio track are empty.
            if (_timeLineVm.Tracks.Count != 2 || materialTrack.TrackItems.Count > 0 || audioTrack.TrackItems.Count > 0)
            {
                return false;
            }

            var result = true;
            if (materialModelList.All(t => t._Type == MaterialType.Music))
            {
                DoDragDropAddAudio(materialModelList, audioTrack as AudioTrackModel, e);
                return result;
            }
            DoDragDropAddMaterial(materialModelList, materialTrack as MaterialTrackModel, e);
            return result;
        }

        /// <summary>
        /// Sends music-only lists to the audio path and everything else to the material path. Each
        /// callee casts the track to the type it needs and returns without adding when the cast
        /// gives null, for example when video is dropped on an audio track.
        /// </summary>
        private void DoDragDropMedias(List<MaterialModel> materialModelList, TrackBaseModel trackBaseModel, DragEventArgs e)
        {
            if (materialModelList.All(t => t._Type == MaterialType.Music))
            {
                DoDragDropAddAudio(materialModelList, trackBaseModel as AudioTrackModel, e);
                return;
            }
            DoDragDropAddMaterial(materialModelList, trackBaseModel as MaterialTrackModel, e);
        }

        /// <summary>
        /// Adds audio items on an existing audio track at the frame under the cursor, passing the
        /// current material selection along.
        /// </summary>
        private void DoDragDropAddAudio(List<MaterialModel> materialModelList, AudioTrackModel audioTrackModel, DragEventArgs e)
        {
            if (audioTrackModel == null)
            {
                return;
            }
            var beginIndex = GetBeginFrameIndex(e);

            var dto = new DragAddAudioTrackItemDto
            {
                Materials = materialModelList,
                TrackId = audioTrackModel.Id,
                BeginTime = beginIndex,
                SelectedTrackItemsIds = _timeLineVm.GetSelectedTrackItemsIds(TrackItemType.Material),
            };
            SingletonBase<ServiceFactory>.Instance.AudioTrackItemService.DragAdd(dto);
        }

        private void DoDragDropAddMaterial(List<MaterialModel> materialModelList, MaterialTrackModel materialTrackModel,
            DragEventArgs e)
        {
            if (materialTrackModel == null)
            {
                return;
            }
            var beginIndex = GetBeginFrameIndex(e);

            var selectedTrackItemIds = _timeLineVm.GetSelectedTrackItemsIds(TrackItemType.Material);

            SingletonBase<ServiceFactory>.Instance.MaterialAddService.DragAdd(beginIndex, materialModelList,
                materialTrackModel,
                selectedTrackItemIds, e, TransitionType.None);
        }

        /// <summary>
        /// Maps the drop source to a track: the bound track itself, or the owning track when the
        /// source is a clip (found by `TrackId` in `Tracks`); otherwise null.
        /// </summary>
        protected TrackBaseModel GetDragTrackItemData(DragEventArgs e)
        {
            var element = e.OriginalSource as FrameworkElement;
            if (element == null)
            {
                return null;
            }

            //表示拖入到轨道背景
            if (element.DataContext is TrackBaseModel model)
            {
                return model;
            }

            var dataContext = element.DataContext;

            if (dataContext is TrackItemBaseModel trackItemBaseModel)
            {
                var dragTrackItemControl = _timeLineVm.Tracks.FirstOrDefault(t => t.Id == trackItemBaseModel.TrackId);
                return dragTrackItemControl;
            }
            return null;
        }
        /// <summary>
        /// The track area, the track headers and the vertical bar each push their vertical offset
        /// to the other two, so scrolling any of them keeps all three rows aligned.
        /// </summary>
        private void TrackScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var verticalOffset = TrackScrollViewer.VerticalOffset;

            VerticalScrollViewer.ScrollToVerticalOffset(verticalOffset);
            TrackHeaderScrollViewer.ScrollToVerticalOffset(verticalOffset);
        }

        private void TrackHeaderScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var verticalOffset = TrackHeaderScrollViewer.VerticalOffset;

            TrackScrollViewer.ScrollToVerticalOffset(verticalOffset);
            VerticalScrollViewer.ScrollToVerticalOffset(verticalOffset);
        }

        private void VerticalScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var verticalOffset = VerticalScrollViewer.VerticalOffset;
            TrackHeaderScrollViewer.ScrollToVerticalOffset(verticalOffset);
            TrackScrollViewer.ScrollToVerticalOffset(verticalOffset);
        }

        /// <summary>
        /// The horizontal bar is the driver for horizontal position: it moves the tick ruler, the
        /// track area and the play line together. Horizontal changes inside `TrackScrollViewer` are
        /// not pushed back to this bar.
        /// </summary>
        private void HorizontalScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var horizontalOffset = HorizontalScrollViewer.HorizontalOffset;

            MainTrackTickScrollViewer.ScrollToHorizontalOffset(horizontalOffset);
            TrackScrollViewer.ScrollToHorizontalOffset(horizontalOffset);
            PlayLineScrollViewer.ScrollToHorizontalOffset(horizontalOffset);
        }

        /// <summary>
        /// 画布内的滚动条滚动到指定位置
        /// </summary>
        /// <param name="currentPlayFrameIndex"></param>
        private void OnPlayProgressChanged(int currentPlayFrameIndex, string sourceId)
        {
            // Works out the visible frame window. `beginIndex` is the frame at the left edge and
            // `endIndex` adds the number of frames that fit in the display width; for example,
            // begin 100 and 50 visible frames give end 150.
            double displayStartWidth = this.MainTrackTick.DisplayStartWidth;
            double displayWidth = this.MainTrackTick.DisplayWidth;
            int beginIndex = this.MainTrackTick.ParseCanvasLeftToFrameIndex(displayStartWidth);
            int displayIndex = this.MainTrackTick.ParseCanvasLeftToFrameIndex(displayWidth);
            int endIndex = beginIndex + displayIndex;

            // Triggers when the play head is within 5 frames of the right edge or past it; for
            // example, with end 150, frame 145 triggers but 144 does not.
            if (currentPlayFrameIndex + 5 >= endIndex)
            {
                // When paused, the view jumps so the play head sits at the left edge.
                if (SingletonBase<ServiceFactory>.Instance.PlayerService.GetPlayerStatus() == PlayStatus.Paused)
                {
                    //暂停状态下
                    double playLineLeft = this.MainTrackTick.ParseFrameIndexToCanvasLeft(currentPlayFrameIndex);
                    this.HorizontalScrollViewer.ScrollToHorizontalOffset(playLineLeft);
                    return;
                }
                // While playing, the window is placed so the play head sits near the right edge:
                // with 50 visible frames and frame 160, the left edge becomes frame 160 + 1 - 50 =
                // 111, showing frames 111 to 161.
                double viewLeft = this.MainTrackTick.ParseFrameIndexToCanvasLeft(currentPlayFrameIndex + 1 - this.MainTrackTick.ParseCanvasLeftToFrameIndex(displayWidth));
                this.HorizontalScrollViewer.ScrollToHorizontalOffset(viewLeft);
                return;
            }
            else if (currentPlayFrameIndex < beginIndex)
            {
                // A play head left of the visible window is brought in by putting it at the left
                // edge.
                double  playLineLeft = this.MainTrackTick.ParseFrameIndexToCanvasLeft(currentPlayFrameIndex);
                this.HorizontalScrollViewer.ScrollToHorizontalOffset(playLineLeft);
            }
        }

        /// <summary>
        /// Invoked by the tick model after a zoom. The frame is clamped to `RealEndFrameIndex`,
        /// moving the play line there when it was beyond, and then the view scrolls so the frame
        /// sits in the middle. For example, with 40 visible frames and frame 200, the left edge
        /// becomes frame 180.
        /// </summary>
        private void CenterPlayLineByZoomInOrOut(int currentPlayFrameIndex)
        {
            double displayWidth = this.MainTrackTick.DisplayWidth;
            int canvasLeftToFrameIndex = this.MainTrackTick.ParseCanvasLeftToFrameIndex(displayWidth);
            var endFrameIndex = DataContextVm.TrackTimeTickModel.RealEndFrameIndex;
            if (currentPlayFrameIndex > endFrameIndex)
            {
                currentPlayFrameIndex = endFrameIndex;
                PlayLine.StartFrameIndex = currentPlayFrameIndex;
            }
            double viewLeft = this.MainTrackTick.ParseFrameIndexToCanvasLeft(currentPlayFrameIndex - canvasLeftToFrameIndex / 2);
            this.HorizontalScrollViewer.ScrollToHorizontalOffset(viewLeft);
        }

        /// <summary>
        /// Scrolls one step of 40 pixels while a clip is dragged near an edge, so repeated calls
        /// give stepwise auto-scroll.
        /// </summary>
        public void DragTrackItemAutoScroll(int frameIndex)
        {
            var horizontalScrollOffset = HorizontalScrollViewer.HorizontalOffset;
            var viewportWidth = HorizontalScrollViewer.ViewportWidth;
            var scrollableWidth = horizontalScrollOffset + viewportWidth;

            var offset = MainTrackTick.ParseFrameIndexToCanvasLeft(frameIndex);

            double autoOff = 0;
            // Within 20 pixels of the left edge, or left of it, the view moves 40 pixels left,
            // clamped at 0.
            if (offset - 20 <= horizontalScrollOffset)
            {
                autoOff = horizontalScrollOffset - 40;
                HorizontalScrollViewer.ScrollToHorizontalOffset(autoOff < 0 ? 0 : autoOff);
                return;
            }

            // Past the right edge minus 20 pixels it moves 40 pixels right; for example, offset
            // 300 and viewport 600 give a right edge of 900, so a frame at x = 890 scrolls to 340.
            if (offset + 20 > scrollableWidth)
            {
                autoOff = horizontalScrollOffset + 40;
                HorizontalScrollViewer.ScrollToHorizontalOffset(autoOff);
                return;
            }
        }
        /// <summary>
        /// Set only in `Loaded` and only when the `DataContext` is a `TimeLineVm`; the drag-drop
        /// handlers dereference it without a null check.
        /// </summary>
        private TimeLineVm _timeLineVm;
        private void TimeLineView_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is TimeLineVm vm)
            {
                _timeLineVm = vm;
            }
        }

        /// <summary>
        /// Disposes the view model when the view unloads; the messenger registration is removed
        /// separately by `Dispose`.
        /// </summary>
        private void TimeLineView_Unloaded(object sender, RoutedEventArgs e)
        {
            DataContextVm?.Dispose();
        }
        /// <summary>
        /// A click on the speed menu cancels any pending preview and sends a collapsed help message
        /// so a preview already shown is hidden; leaving the menu below does the same.
        /// </summary>
        private void SpeedMnu_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _previewEventQueue.Clear();
            _isMouseOver = false;
            Messenger.Default.Send(
                Tuple.Create(new Point(), Visibility.Collapsed, HelpVideoEnum.Speed),
                MessageTokenType.HelpVideo);
        }

        private void SpeedMnu_MouseLeave(object sender, MouseEventArgs e)
        {
            _previewEventQueue.Clear();
            _isMouseOver = false;
            Messenger.Default.Send(
                Tuple.Create(new Point(), Visibility.Collapsed, HelpVideoEnum.Speed),
                MessageTokenType.HelpVideo);
        }
        /// <summary>
        /// Queues a show request anchored at the menu's bottom-right corner in screen coordinates,
        /// instead of showing the preview at once.
        /// </summary>
        private void SpeedMnu_MouseEnter(object sender, MouseEventArgs e)
        {
            _isMouseOver = true;
            var position = SpeedMnu.PointToScreen(
                new Point(SpeedMnu.ActualWidth, SpeedMnu.ActualHeight));
            _previewEventQueue.OnHandler(e, Tuple.Create(
                position,
                Visibility.Visible,
                HelpVideoEnum.Speed));
        }

        /// <summary>
        /// Callback of `_previewEventQueue`. The request is dropped when the pointer has left the
        /// menu in the meantime or when the payload is not the expected tuple. Otherwise the help
        /// message is sent through `Dispatcher.Invoke` on this view's dispatcher.
        /// </summary>
        private void PreviewHandler(object sender, object arg2)
        {
            if (!_isMouseOver)
            {
                return;
            }
            if (arg2 is not Tuple<Point, Visibility, HelpVideoEnum> args)
            {
                return;
            }

            Dispatcher.Invoke(() =>
            {
                Messenger.Default.Send(
                    Tuple.Create(args.Item1, args.Item2, args.Item3),
                MessageTokenType.HelpVideo);
            });
        }

        #region 框选逻辑
        /// <summary>
        /// Starts a rubber-band selection while the left button is held over empty track space.
        /// </summary>
        private void TrackScrollViewer_MouseMove(object sender, MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            //是素材或贴纸，文本在拖动不处理
            if (e.OriginalSource is ScrollViewer viewer)
            {
                // Of the scroll viewers, only `TrackScrollViewer` itself may start a selection;
                // moves over other elements such as clips are left to their own drag logic.
                if (viewer.Name != nameof(TrackScrollViewer))
                {
                    return;
                }
            }
            else if (!(e.OriginalSource is MaterialTrack) && !(e.OriginalSource is AudioTrack))
            {
                return;
            }
            // Without an adorner layer above this view there is nowhere to draw the selection
            // rectangle.
            var layer = AdornerLayer.GetAdornerLayer(this);
            if (layer == null)
            {
                return;
            }

            //记录画框的起始位置
            this._startPoint = e.GetPosition(this);

            //移除该控件上已有的adorner
            var adorners = layer.GetAdorners(this);
            if (adorners != null)
            {
                foreach (var adorner in adorners)
                {
                    layer.Remove(adorner);
                }
            }

            // Earlier adorners on this view were removed first, so only one selector exists.
            // Capturing the mouse sends the following moves to the new adorner.
            RegionSelectorAdorner sa = new RegionSelectorAdorner(this, _startPoint);
            layer.Add(sa);
            sa.CaptureMouse();
            e.Handled = true;
        }

        /// <summary>
        /// Decides on each left click whether it may start auto-scroll and whether the selection
        /// should be cleared.
        /// </summary>
        private void TrackScrollViewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            var source = Mouse.DirectlyOver as FrameworkElement;

            if (source == null)
            {
                return;
            }

            var trackItemBase = source.FindVisualParent<TrackItemBase>();
            // Arms `DragScroll` only when the press landed inside a clip.
            _isMouseDown = trackItemBase != null;

            // Making the view a focus scope keeps keyboard focus handling within the timeline.
            if (!FocusManager.GetIsFocusScope(this))
            {
                FocusManager.SetIsFocusScope(this, true);
            }

            // A plain click on empty space clears the selection. Clicks on a clip or on a resize
            // thumb, and clicks with Ctrl or Shift held, keep the selection.
            if (trackItemBase == null && (source.TemplatedParent is not HorizontalResizeThumb) && (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) == 0)
            {
                SingletonBase<ServiceFactory>.Instance.SelectionService.ClearSelectedAndNotify();
            }
        }

        /// <summary>
        /// While a clip press is active, each mouse move runs one auto-scroll step.
        /// </summary>
        private void TrackScrollViewer_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (this._isMouseDown)
            {
                this.DragScroll();
            }
        }

        private void TrackScrollViewer_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            this._isMouseDown = false;
        }

        /// <summary>
        /// Scrolls the nearest outer `ScrollViewer` that contains this view, not the inner track
        /// viewer, by one step per call.
        /// </summary>
        internal void DragScroll()
        {
            var scrollViewer = this.FindVisualParent<ScrollViewer>();
            if (scrollViewer == null)
            {
                return;
            }

            var position = Mouse.GetPosition(scrollViewer);
            // A pointer left of the viewer scrolls back 5 pixels.
            if (position.X < 0)
            {
                scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - 5);
                return;
            }
            // A pointer past the right edge, or within 10 pixels of it, scrolls forward 10 pixels,
            // so rightward scrolling is faster than leftward scrolling.
            if ((scrollViewer.ActualWidth < position.X) || Math.Abs(scrollViewer.ActualWidth - position.X) < 10)
            {
                scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset + 10);
            }
        }

        /// <summary>
        /// Keeps the play line in view while it is dragged, using the same visible frame window as
        /// `OnPlayProgressChanged` and considering only the edge toward which the drag moves.
        /// </summary>
        internal void PlayLineDragScroll(double canvasLeft, bool leftToRight)
        {
            int frameIndex = this.PlayLine.StartFrameIndex;
            double displayStartWidth = this.MainTrackTick.DisplayStartWidth;
            double displayWidth = this.MainTrackTick.DisplayWidth;
            int beginIndex = this.MainTrackTick.ParseCanvasLeftToFrameIndex(displayStartWidth);
            int displayIndex = this.MainTrackTick.ParseCanvasLeftToFrameIndex(displayWidth);
            int endIndex = beginIndex + displayIndex;
            // Dragging rightward past the window puts the play frame at the right edge: with 50
            // visible frames and frame 160, the left edge becomes frame 110.
            if ((frameIndex >= endIndex) & leftToRight)
            {
                double viewLeft = this.MainTrackTick.ParseFrameIndexToCanvasLeft(frameIndex - this.MainTrackTick.ParseCanvasLeftToFrameIndex(displayWidth));
                this.HorizontalScrollViewer.ScrollToHorizontalOffset(viewLeft);
                return;
            }
            else
            {
                // Dragging leftward before the window puts the play frame at the left edge.
                if (frameIndex < beginIndex && !leftToRight)
                {
                    double playLineLeft = this.MainTrackTick.ParseFrameIndexToCanvasLeft(frameIndex);
                    this.HorizontalScrollViewer.ScrollToHorizontalOffset(playLineLeft);
                }
            }
        }
        /// <summary>
        /// Records whether the zoom slider moved since the last mouse release, so one drag is
        /// tracked only once.
        /// </summary>
        private bool _zoomSliderIsValueChanged;
        private void ZoomSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // A change whose old value is 0 does not count, and each later change overwrites the
            // flag.
            _zoomSliderIsValueChanged = (e.OldValue != 0 && e.NewValue != e.OldValue);
        }

        /// <summary>
        /// Sends one zoom-usage event per release after a real change, then resets the flag.
        /// </summary>
        private void ZoomSlider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_zoomSliderIsValueChanged)
            {
                _gaService.RecordBehavior(new UseZoomtimeline());
            }
            _zoomSliderIsValueChanged = false;
        }
        #endregion

        /// <summary>
        /// Removes the disk-drop registration made in the constructor, so the messenger stops
        /// calling `DragMaterialFromDisk` on this view.
        /// </summary>
        public void Dispose()
        {
            Messenger.Default
                .Unregister<Tuple<List<MaterialModel>, DragEventArgs>>(
                    this,
                    MessageTokenType.MaterialDragTrack,
                    DragMaterialFromDisk);
        }
    }
}

/*
 * Exposes the timeline's editing commands: undo and redo, delete, split, crop, speed, reverse,
 * zoom and select all. Each command property builds a RelayCommand that pairs a handler with a
 * can-execute predicate. Handlers collect track items through GetTracksExcludePlaceholderTrack and
 * filter them by selection, lock state, IsNotFound and item type. They pack the result into DTOs
 * and pass them to services reached through the ServiceFactory singleton, which apply the change.
 * Zoom commands step Scale on the shared TrackTimeTickModel between MinScale and MaxScale, and
 * split and zoom actions are also recorded through _gAService.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SelneTro.Common.Base;
using SelneTro.CropModule;
using SelneTro.DependencyInjection;
using SelneTro.GAService.ITF;
using SelneTro.GAService.Models;
using SelneTro.GAService.Models.Material;
using SelneTro.GAService.Models.Track;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.Models.Interfaces;
using SelneTro.MVVM;
using SelneTro.Translation;
using SelneTro.StoryTimelinePT.Dtos.Track;
using SelneTro.StoryTimelinePT.Dtos.TrackItem;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Audio;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Image;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Text;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Video;
using SelneTro.StoryTimelinePT.Models.Enum;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using SelneTro.StoryTimelinePT.Service;
using SelneTro.GuideService.Interfaces;
using SelneTro.UICommon.ITF;

namespace SelneTro.StoryTimelinePT.ViewModels
{
    /// <summary>
    /// TimeLineVm
    /// </summary>
    public partial class TimeLineVm : TranslationViewModel, IDisposable
    {
        #region Member variables
        #region Collections
        private ObservableCollection<TrackBaseModel> _tracks;
        #endregion

        /// <summary>
        /// 是否改变绑定的IsVisible属性
        /// </summary>
        public bool isChangeIsVisibFor = false;

        /// <summary>
        /// 改变IsVisible Visibility转换
        /// </summary>
        private Visibility _isVisibFor = Visibility.Visible;



        /// <summary>
        /// Logger for this view model; readonly, so it is set only during construction.
        /// </summary>
        private readonly ILog _logger;
        private IGuideService _guideService;
        /// <summary>
        /// Receives behavior records. The split handler calls it with ?. and skips a null service,
        /// but the zoom handlers call it directly, so it must be set before any zoom command runs.
        /// </summary>
        private IGAService _gAService;
        /// <summary>
        /// Backing field for the tick model that holds play-line position, scale limits and the
        /// CanSplit flag used by the split and zoom commands.
        /// </summary>
        private TrackTimeTickModel _trackTimeTickModel;

        TrackTimeTickMarkerModel _leftTrackTimeTickMarkerModel;
        TrackTimeTickMarkerModel _rightTrackTimeTickMarkerModel;

        /// <summary>
        /// 切片关联切换
        /// </summary>
        public Action<bool> OnSliceRelationalChange;

        #endregion
        #region Props

        #region Tools

        #region Record
        #region Redo
        /// <summary>
        /// Redo
        /// </summary>
        public ICommand RedoCmd
        {
            get
            {
                // A new RelayCommand is built on every get, so each read of the property returns a
                // distinct instance that wraps the same handler and predicate; the same pattern is
                // used by every command property below.
                return new RelayCommand(RedoCmdHandler, CanRedoCmdHandler, false);
            }
        }

        /// <summary>
        /// 是否允许Redo
        /// </summary>
        private bool CanRedoCmdHandler()
        {
            // Whether Redo is possible is decided entirely by TrackCommandService; this view model
            // keeps no history of its own.
            return SingletonBase<ServiceFactory>.Instance.TrackCommandService.CanRedo();
        }

        /// <summary>
        /// Undo Redo
        /// </summary>
        private void RedoCmdHandler()
        {
            // Redo is carried out by TrackCommandService; no timeline state is changed here
            // directly.
            SingletonBase<ServiceFactory>.Instance.TrackCommandService.Redo();
        }
        #endregion

        #region Undo
        /// <summary>
        /// Undo
        /// </summary>
        public ICommand UndoCmd
        {
            get
            {
                return new RelayCommand(UndoCmdHandler, CanUndoCmdHandler, false);
            }
        }

        /// <summary>
        /// 是否允许Undo
        /// </summary>
        private bool CanUndoCmdHandler()
        {
            return SingletonBase<ServiceFactory>.Instance.TrackCommandService.CanUndo();
        }

        /// <summary>
        /// Undo
        /// </summary>
        private void UndoCmdHandler()
        {
            SingletonBase<ServiceFactory>.Instance.TrackCommandService.Undo();
        }
        #endregion
        #endregion

        #region Edit

        #region Delete
        /// <summary>
        /// Delete
        /// </summary>
        public ICommand DeleteCmd
        {
            get
            {
                // Enabled only while at least one item on a non-placeholder track is selected, as
                // computed by CanDeleteCmdHandler.
                return new RelayCommand(DeleteCmdHandler, CanDeleteCmdHandler, false);
            }
        }

        /// <summary>
        /// 是否可以删除
        /// </summary>
        private bool CanDeleteCmdHandler()
        {
            //存在选中的轨道项
            return GetTracksExcludePlaceholderTrack().Any(track => track.TrackItems.Any(s => s.IsSelected));
        }

        /// <summary>
        /// 删除
        /// </summary>
        private void DeleteCmdHandler()
        {
            // Collects one DTO per selected item so the whole selection is removed in a single
            // batch call rather than item by item.
            List<DeleteTrackItemDto> deleteTrackItemDtos = new List<DeleteTrackItemDto>();

            // Selected items from all non-placeholder tracks go into one list; locked tracks are
            // not filtered out here, unlike in split.
            GetTracksExcludePlaceholderTrack().ForEach(track =>
            {
                // ToList takes a snapshot of the selected items before the ForEach over them runs.
                track.TrackItems.Where(s => s.IsSelected).ToList().ForEach(trackItem =>
                {
                    var deleteTrackItemDto = DeleteTrackItemDto.ConvertToDeleteTrackItemDto(trackItem);

                    deleteTrackItemDtos.Add(deleteTrackItemDto);
                });
            });

            // The list can be empty if the handler runs without its predicate being checked; it is
            // passed on as is.
            SingletonBase<ServiceFactory>.Instance.TrackCommandService.BatchDeleteTrackItem(deleteTrackItemDtos);
        }
        #endregion

        #region Split
        /// <summary>
        /// Split
        /// </summary>
        public ICommand SplitCmd
        {
            get
            {
                return new RelayCommand(SplitCmdHandler, CanSplitCmdHandler, false);
            }
        }

        /// <summary>
        /// 是否允许Split
        /// </summary>
        private bool CanSplitCmdHandler()
        {
            // Each time this predicate is evaluated it calls SetPlayLineCanSplit(false) first, so
            // checking whether split is allowed also has this side effect; the value returned is
            // whatever CanSplit holds afterwards.
            SetPlayLineCanSplit(false);
            return TrackTimeTickModel.CanSplit;
        }

        /// <summary>
        /// Split Cmd Handler
        /// </summary>
        private void SplitCmdHandler()
        {
            //当前播放线位置
            var splitFrameIndex = (int)Math.Floor(TrackTimeTickModel.PlayLineFrameIndex);
            // Receives every item that straddles the floored play-line frame. For example,
            // PlayLineFrameIndex 120.7 floors to 120.
            List<TrackItemBaseModel> splitTrackItems = new List<TrackItemBaseModel>();
            // Locked tracks and not-found items are skipped, and both bounds are strict. With a
            // split frame of 120, an item spanning 100–150 qualifies, while one spanning 100–120
            // or 120–150 does not, because it would only touch its own edge.
            foreach (var trackItems in GetTracksExcludePlaceholderTrack().Where(t => !t.IsLocked).Select(track => track.TrackItems.Where(s => !s.IsNotFound && s.TrackStartFrameIndex < splitFrameIndex && s.TrackEndFrameIndex > splitFrameIndex).ToList()).Where(items => items.Any()))
            {
                splitTrackItems.AddRange(trackItems);
            }

            var batchSplitDto = new BatchSplitDto()
            {
                SplitFrameIndex = splitFrameIndex
            };
            // If any straddling item is selected, only the selected ones are split. Otherwise
            // every straddling item on every unlocked track is split. For example, with A and B
            // straddling and only B selected, only B is sent.
            if (splitTrackItems.Any(s => s.IsSelected))
            {
                splitTrackItems.Where(s => s.IsSelected).ToList().ForEach(s =>
                {
                    batchSplitDto.BatchSplitItems.Add(new BatchSplitItemDto()
                    {
                        Id = s.Id,
                        TrackId = s.TrackId,
                        TrackItemType = s.TrackItemType
                    });
                });
            }
            else
            {
                splitTrackItems.ForEach(s =>
                {
                    batchSplitDto.BatchSplitItems.Add(new BatchSplitItemDto()
                    {
                        Id = s.Id,
                        TrackId = s.TrackId,
                        TrackItemType = s.TrackItemType
                    });
                });
            }

            // The split is carried out by PlayLineService, not TrackCommandService; the DTO
            // carries the frame index plus id, track id and type for each item.
            SingletonBase<ServiceFactory>.Instance.PlayLineService.BatchSplit(batchSplitDto);

            // The split is recorded only if _gAService is non-null.
            _gAService?.RecordBehavior(new MaterialSplitModel());
        }
        #endregion

        #region Crop
        /// <summary>
        /// Crop
        /// </summary>
        public ICommand CropCmd
        {
            get
            {
                return new RelayCommand(CropCmdHandler, CanCropCmdHandler, false);
            }
        }

        /// <summary>
        /// 是否允许Crop
        /// </summary>
        private bool CanCropCmdHandler()
        {
            //选中的轨道项
            List<TrackItemBaseModel> selectedTrackItems = new List<TrackItemBaseModel>();

            // Counts selected, found video or image items across all non-placeholder tracks; audio
            // and text items never count.
            GetTracksExcludePlaceholderTrack().ForEach(track =>
            {
                selectedTrackItems.AddRange(track.TrackItems.Where(trackItem => trackItem.IsSelected && !trackItem.IsNotFound && (trackItem.TrackItemType == TrackItemType.VideoTrackItem || trackItem.TrackItemType == TrackItemType.ImageTrackItem)));
            });

            // Exactly one eligible item enables crop. Two selected videos, or none, disable it.
            return selectedTrackItems.Count == 1;
        }

        /// <summary>
        /// Crop Cmd Handler
        /// </summary>
        private void CropCmdHandler()
        {
            //裁切之前先暂停状态
            SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
            //选中的轨道项
            List<TrackItemBaseModel> selectedTrackItems = new List<TrackItemBaseModel>();

            // The predicate's filter is repeated here because the handler can run without
            // CanExecute having been checked.
            GetTracksExcludePlaceholderTrack().ForEach(track =>
            {
                selectedTrackItems.AddRange(track.TrackItems.Where(trackItem => !trackItem.IsNotFound && trackItem.IsSelected && (trackItem.TrackItemType == TrackItemType.VideoTrackItem || trackItem.TrackItemType == TrackItemType.ImageTrackItem)));
            });

            // More than one eligible item aborts the crop, so a multi-selection never opens the
            // dialog.
            if (selectedTrackItems.Count != 1)
            {
                return;
            }

            var trackItem = selectedTrackItems.FirstOrDefault();

            if (trackItem == null)
            {
                return;
            }
            //转换成 TrackItemBase
            var timeLineItem = TrackItemBaseDto.ConvertToTrackItemBaseDto(trackItem);
            //通过依赖注入获取 弹窗服务
            var showModalBox = ApplicationServiceExtensions.GetService<IShowModalBox>(Application.Current);

            // The crop view is built from a DTO copy of the item's data rather than the model
            // itself, so the model is not edited while the dialog is open.
            var cropView = new CropView(timeLineItem);

            // Reading Result blocks this handler until the modal box's task completes; a false
            // result means the user cancelled and nothing is sent.
            var cropResult = showModalBox.ShowModalBoxAsync(cropView).Result;
            //取消裁切
            if (!cropResult)
            {
                return;
            }
            //裁切数据
            var videoOrImageCropEditDto = new VideoOrImageCropEditDto()
            {
                Id = trackItem.Id,
                TrackId = trackItem.TrackId,
                RatioMode = cropView.NewCropInfo.RatioMode,
                Left = cropView.NewCropInfo.Left,
                Top = cropView.NewCropInfo.Top,
                Right = cropView.NewCropInfo.Right,
                Bottom = cropView.NewCropInfo.Bottom
            };

            // The new ratio mode and the left, top, right and bottom edges come from
            // cropView.NewCropInfo after the dialog has closed, and go to TrackCommandService as
            // one crop edit.
            SingletonBase<ServiceFactory>.Instance.TrackCommandService.Crop(videoOrImageCropEditDto);
        }
        #endregion

        #region Set Speed
        /// <summary>
        /// Set Speed
        /// </summary>
        public ICommand SetSpeedCmd
        {
            get
            {
                // The command parameter is the SpeedType chosen in the view; the same value
                // reaches both the predicate and the handler.
                return new RelayCommand<SpeedType>(SetSpeedCmdHandler, CanSetSpeedCmdHandler, false);
            }
        }

        /// <summary>
        /// 是否允许Set Speed
        /// </summary>
        private bool CanSetSpeedCmdHandler(SpeedType speedType)
        {
            //选中的轨道项
            List<TrackItemBaseModel> selectedTrackItems = new List<TrackItemBaseModel>();

            // Unlike crop, the eligible types are video and audio; images are excluded because
            // speed applies to timed media.
            GetTracksExcludePlaceholderTrack().ForEach(track =>
            {
                selectedTrackItems.AddRange(track.TrackItems.Where(trackItem => !trackItem.IsNotFound && trackItem.IsSelected && (trackItem.TrackItemType == TrackItemType.VideoTrackItem || trackItem.TrackItemType == TrackItemType.AudioTrackItem)));
            });

            // Speed is allowed only when exactly one eligible item is selected; two selected clips
            // return false.
            if (selectedTrackItems.Count != 1)
            {
                return false;
            }

            var trackItem = selectedTrackItems.FirstOrDefault();
            if (trackItem == null)
            {
                return false;
            }

            // Checking is handed to the service for the item's type, using the numeric value from
            // GetSpeedTypeValue, so the service can refuse a speed for that particular item.
            if (trackItem.TrackItemType == TrackItemType.VideoTrackItem)
            {
                var videoTrackItemDto = new CanSpeedVideoTrackItemDto
                {
                    Id = trackItem.Id,
                    TrackId = trackItem.TrackId,
                    Speed = speedType.GetSpeedTypeValue()
                };

                return SingletonBase<ServiceFactory>.Instance.VideoTrackItemService.CanSetSpeed(videoTrackItemDto);
            }
            else if (trackItem.TrackItemType == TrackItemType.AudioTrackItem)
            {
                var audioTrackItemDto = new CanSpeedAudioTrackItemDto
                {
                    Id = trackItem.Id,
                    TrackId = trackItem.TrackId,
                    Speed = speedType.GetSpeedTypeValue()
                };

                return SingletonBase<ServiceFactory>.Instance.AudioTrackItemService.CanSetSpeed(audioTrackItemDto);
            }
            // Reached only for a type outside video and audio, which the filter above already
            // removes.
            return false;
        }

        /// <summary>
        /// Set Speed Handler
        /// </summary>
        private void SetSpeedCmdHandler(SpeedType speedType)
        {
            //选中的轨道项
            List<TrackItemBaseModel> selectedTrackItems = new List<TrackItemBaseModel>();

            // The predicate's selection logic is repeated so the handler stays consistent even
            // when it runs directly.
            GetTracksExcludePlaceholderTrack().ForEach(track =>
            {
                selectedTrackItems.AddRange(track.TrackItems.Where(trackItem => !trackItem.IsNotFound && trackItem.IsSelected && (trackItem.TrackItemType == TrackItemType.VideoTrackItem || trackItem.TrackItemType == TrackItemType.AudioTrackItem)));
            });

            if (selectedTrackItems.Count != 1)
            {
                return;
            }

            var trackItem = selectedTrackItems.FirstOrDefault();
            if (trackItem == null)
            {
                return;
            }

            // Dispatches by item type: video goes to VideoTrackItemService and audio to
            // AudioTrackItemService, each with its own DTO type.
            if (trackItem.TrackItemType == TrackItemType.VideoTrackItem)
            {
                var videoTrackItemDto = new SpeedVideoTrackItemDto
                {
                    Id = trackItem.Id,
                    TrackId = trackItem.TrackId,
                    Speed = speedType.GetSpeedTypeValue()
                };
                // Unlike crop and delete, the change goes to the type-specific service rather than
                // TrackCommandService.
                SingletonBase<ServiceFactory>.Instance.VideoTrackItemService.SetSpeed(videoTrackItemDto);
            }
            else if (trackItem.TrackItemType == TrackItemType.AudioTrackItem)
            {
                var audioTrackItemDto = new SpeedAudioTrackItemDto
                {
                    Id = trackItem.Id,
                    TrackId = trackItem.TrackId,
                    Speed = speedType.GetSpeedTypeValue()
                };
                SingletonBase<ServiceFactory>.Instance.AudioTrackItemService.SetSpeed(audioTrackItemDto);
            }
        }
        #endregion

        #region Reverse
        /// <summary>
        /// Reverse
        /// </summary>
        public ICommand SetReverseCmd
        {
            get
            {
                return new RelayCommand(SetReverseCmdHandler, CanSetReverseCmdHandler, false);
            }
        }

        /// <summary>
        /// 是否允许Reverse
        /// </summary>
        private bool CanSetReverseCmdHandler()
        {
            //选中的轨道项
            List<TrackItemBaseModel> selectedTrackItems = new List<TrackItemBaseModel>();

            // Reverse uses the same eligibility as speed: exactly one selected, found video or
            // audio item, with no further service check.
            GetTracksExcludePlaceholderTrack().ForEach(track =>
            {
                selectedTrackItems.AddRange(track.TrackItems.Where(trackItem => !trackItem.IsNotFound && trackItem.IsSelected && (trackItem.TrackItemType == TrackItemType.VideoTrackItem || trackItem.TrackItemType == TrackItemType.AudioTrackItem)));
            });

            return selectedTrackItems.Count == 1;
        }

        /// <summary>
        /// Set Reverse Handler
        /// </summary>
        private void SetReverseCmdHandler()
        {
            //选中的轨道项
            List<TrackItemBaseModel> selectedTrackItems = new List<TrackItemBaseModel>();

            GetTracksExcludePlaceholderTrack().ForEach(track =>
            {
                selectedTrackItems.AddRange(track.TrackItems.Where(trackItem => !trackItem.IsNotFound && trackItem.IsSelected && (trackItem.TrackItemType == TrackItemType.VideoTrackItem || trackItem.TrackItemType == TrackItemType.AudioTrackItem)));
            });

            if (selectedTrackItems.Count != 1)
            {
                return;
            }

            var trackItem = selectedTrackItems.FirstOrDefault();
            if (trackItem == null)
            {
                return;
            }

            // Reverse sends only the id and track id; the service decides how to reverse the item.
            if (trackItem.TrackItemType == TrackItemType.VideoTrackItem)
            {
                var videoTrackItemDto = new ReverseVideoTrackItemDto
                {
                    Id = trackItem.Id,
                    TrackId = trackItem.TrackId,
                };
                // The video item is reversed through VideoTrackItemService.
                SingletonBase<ServiceFactory>.Instance.VideoTrackItemService.SetReverse(videoTrackItemDto);
            }
            else if (trackItem.TrackItemType == TrackItemType.AudioTrackItem)
            {
                var audioTrackItemDto = new ReverseAudioTrackItemDto
                {
                    Id = trackItem.Id,
                    TrackId = trackItem.TrackId,
                };
                // The audio item is reversed through AudioTrackItemService.
                SingletonBase<ServiceFactory>.Instance.AudioTrackItemService.SetReverse(audioTrackItemDto);
            }
        }
        #endregion
        #endregion

        #region Window
        #region ZoomToFit
        /// <summary>
        /// ZoomToFit
        /// </summary>
        public ICommand ZoomToFitCmd
        {
            get
            {
                // The double parameter is received from the binding but neither the predicate nor
                // the handler uses it.
                return new RelayCommand<double>(ZoomToFitCmdHandler, CanZoomToFitCmdHandler, false);
            }
        }

        /// <summary>
        /// 是否允许ZoomToFit
        /// </summary>
        private bool CanZoomToFitCmdHandler(double width)
        {
            // Zoom-to-fit is always enabled, whatever width is passed.
            return true;
        }

        /// <summary>
        /// ZoomToFit
        /// </summary>
        private void ZoomToFitCmdHandler(double width)
        {
            // Fitting is done entirely by TrackTimeTickModel.ZoomToFit.
            TrackTimeTickModel.ZoomToFit();

            _gAService.RecordBehavior(new UseZoomtimeline());
        }
        #endregion

        #region DecreaseSize
        /// <summary>
        /// DecreaseSize
        /// </summary>
        public ICommand DecreaseSizeCmd
        {
            get
            {
                return new RelayCommand(DecreaseSizeCmdHandler, CanDecreaseSizeCmdHandler, false);
            }
        }

        /// <summary>
        /// 是否允许DecreaseSize Cmd
        /// </summary>
        private bool CanDecreaseSizeCmdHandler()
        {
            // Enabled while Scale is above MinScale. For example, with MinScale 1 and Scale 3 it
            // is enabled, and once Scale reaches 1 it is disabled.
            return TrackTimeTickModel.MinScale < TrackTimeTickModel.Scale;
        }

        /// <summary>
        /// DecreaseSize Cmd Handler
        /// </summary>
        private void DecreaseSizeCmdHandler()
        {
            // The bound is checked again so a direct call cannot push Scale below MinScale.
            if (TrackTimeTickModel.MinScale < TrackTimeTickModel.Scale)
            {
                // Steps down by exactly one; from Scale 3 it goes to 2, and the usage is recorded
                // only when a step actually happens.
                TrackTimeTickModel.Scale--;

                _gAService.RecordBehavior(new UseZoomtimeline());
            }


        }
        #endregion

        #region IncreaseSize
        /// <summary>
        /// Increase
        /// </summary>
        public ICommand IncreaseSizeCmd
        {
            get
            {
                return new RelayCommand(IncreaseSizeCmdHandler, CanIncreaseSizeCmdHandler, false);
            }
        }

        /// <summary>
        /// 是否允许IncreaseSize Cmd
        /// </summary>
        private bool CanIncreaseSizeCmdHandler()
        {
            // Enabled while Scale is below MaxScale; at MaxScale the command is disabled.
            return TrackTimeTickModel.MaxScale > TrackTimeTickModel.Scale;
        }

        /// <summary>
        /// IncreaseSize Cmd Handler
        /// </summary>
        private void IncreaseSizeCmdHandler()
        {
            // The bound is checked again so a direct call cannot push Scale above MaxScale.
            if (TrackTimeTickModel.MaxScale > TrackTimeTickModel.Scale)
            {
                // Steps up by exactly one; from Scale 2 it goes to 3.
                TrackTimeTickModel.Scale++;

                _gAService.RecordBehavior(new UseZoomtimeline());
            }
        }
        #endregion

        #endregion

        #region Select
        #region SelectAll

        /// <summary>
        /// SelectAl
        /// </summary>
        public ICommand SelectAllCmd
        {
            get
            {
                // Built without a can-execute predicate, so select all is always executable.
                return new RelayCommand(SelectAllCmdHandler, false);
            }
        }

        #endregion
        #endregion

        #endregion

        #region Track View

        #region Track Item Adsorption Handler Methods
        /// <summary>
        /// A fraction of the viewport, as the note beside it says; for a viewport 1000 units wide,
        /// 0.4 gives 400.
        /// </summary>
        private const double AdsorptionPercent = 0.4;//视口的百分比;

        #endregion

        #endregion
        #endregion
    }
}

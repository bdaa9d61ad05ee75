/*
 * Handles filter and motion effects on the timeline in two ways. Material requests take the first
 * material of the matching type, pair it with the play-line frame and the current selection, and
 * hand it to a filter or motion service obtained from the ServiceFactory singleton. Event handlers
 * update the view model's own track models. They either add or remove a whole effect item on a
 * track, or add or remove an effect entry in the Filters or Motions list of a video or image clip.
 * All these handlers read an AddFilterContent payload, where TrackID finds the track, ClipID the
 * clip and ID the effect. Payloads of another type, and tracks or clips that are not found, are
 * ignored.
 */
using System.Collections.Generic;
using System.Linq;
using SelneTro.Common.Base;
using SelneTro.Models;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.Models.OperationFlow;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Filter;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Motion;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using SelneTro.StoryTimelinePT.Service;
using SelneTro.Models.JsonModels;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;

namespace SelneTro.StoryTimelinePT.ViewModels
{
    public partial class TimeLineVm
    {
        /// <summary>
        /// Requests a batch filter add at the play-line position for whatever items are currently
        /// selected; it does not touch the view model's track collections itself.
        /// </summary>
        private void OnPrepareFilterAddAction(List<MaterialModel> list)
        {
            // Only the first Filter-type material counts, so an empty list or a list with no
            // filter material makes this a no-op.
            var material = list.FirstOrDefault(data => data._Type == MaterialType.Filter);
            if (material == null)
            {
                return;
            }

            // If the play-line index is fractional, the int cast truncates it, so 120.7 becomes
            // frame 120.
            int addTrackItemFramesBeginTime = (int)TrackTimeTickModel.PlayLineFrameIndex;
            var addFilterTrackItemDto = new BatchAddFilterTrackItemDto()
            {
                BeginTime = addTrackItemFramesBeginTime,
                Material = material,
                SelectedTrackItemsIds = GetSelectedTrackItemsIds(),
            };
            SingletonBase<ServiceFactory>.Instance.FilterTrackItemService.BatchAdd(addFilterTrackItemDto);
        }
        /// <summary>
        /// Sends the first Filter-type material to the service's apply-to-all operation; with no
        /// filter material in the list nothing is sent.
        /// </summary>
        private void OnPrepareFilterApplyAllAction(List<MaterialModel> list)
        {
            var material = list.FirstOrDefault(data => data._Type == MaterialType.Filter);
            if (material == null)
            {
                return;
            }

            // The first filter material found above is what gets passed on; other types are
            // ignored.
            SingletonBase<ServiceFactory>.Instance.FilterTrackItemService.ApplyToAll(material);
        }
        /// <summary>
        /// Forwards the payload's track id, item id, begin and end times and In/Out points
        /// unchanged to the shared UpdateTrackItemBeginEndTime; an Element of any other type is
        /// dropped.
        /// </summary>
        private void UpdateFiltersTrackItemBeginEndTime(UpdateBeginEndTimeEntity updateBeginEndTimeEntity)
        {
            if (!(updateBeginEndTimeEntity.Element is AddFilterContent filterContent))
            {
                return;
            }
            UpdateTrackItemBeginEndTime(filterContent.TrackID, filterContent.ID, filterContent.BeginTime, filterContent.EndTime, filterContent.In, filterContent.Out);
        }
        /// <summary>
        /// Builds a standalone filter track item from the payload and appends it to the matching
        /// track; the conversion is given the tick model and its frames-per-unit so it can place
        /// the item on the timeline scale.
        /// </summary>
        private void DoAddTrackFilter(ProfessionalTrackEventEntity entity)
        {
            if (!(entity.EventData is AddFilterContent filterContent))
            {
                return;
            }

            var filterTrackItemModel = FilterTrackItemModel.ConvertToEffectTrackItemModel(filterContent, TrackTimeTickModel.FramePerUnit, TrackTimeTickModel);

            // The placeholder track is excluded from the lookup. If no track has TrackID, the
            // null-conditional skips the add, but CanDisplayTick is still raised below.
            GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.Id == filterContent.TrackID)?.TrackItems.Add(filterTrackItemModel);
            OnPropertyChanged(nameof(CanDisplayTick));
        }
        /// <summary>
        /// Attaches a filter to an existing clip instead of creating a track item; the clip is
        /// found by ClipID on the track named by TrackID.
        /// </summary>
        private void DoAddClipFilter(ProfessionalTrackEventEntity entity)
        {
            if (!(entity.EventData is AddFilterContent filterContent))
            {
                return;
            }

            var currentTrackItem = GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.Id == filterContent.TrackID)?.TrackItems.FirstOrDefault(s => s.Id == filterContent.ClipID);
            if (currentTrackItem == null)
            {
                return;
            }

            AddTrackItemFilters(currentTrackItem, filterContent);
        }

        /// <summary>
        /// Only Video and Image clips take filters, and every other clip type falls to default and
        /// is left unchanged. If the declared type does not match the runtime class, the method
        /// returns without adding anything.
        /// </summary>
        private void AddTrackItemFilters(TrackItemBaseModel currentTrackItem, AddFilterContent filterContent)
        {
            switch (currentTrackItem.TrackItemType)
            {
                case TrackItemType.Video:
                    var videoTrackItem = currentTrackItem as VideoTrackItemModel;
                    if (videoTrackItem == null)
                    {
                        return;
                    }
                    // A new FilterModel is made on each call and nothing checks for an existing
                    // one, so the same content delivered twice produces two entries.
                    var filterModel = FilterModel.ConvertToFilterModel(filterContent);
                    videoTrackItem.Filters.Add(filterModel);
                    break;
                case TrackItemType.Image:
                    var imageTrackItem = currentTrackItem as ImageTrackItemModel;
                    if (imageTrackItem == null)
                    {
                        return;
                    }
                    var filterModel1 = FilterModel.ConvertToFilterModel(filterContent);
                    imageTrackItem.Filters.Add(filterModel1);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Removes a standalone filter track item, matched by the payload's ID rather than ClipID,
        /// from the track named by TrackID.
        /// </summary>
        private void DoDeleteTrackFilter(ProfessionalTrackEventEntity entity)
        {
            if (!(entity.EventData is AddFilterContent filterContent))
            {
                return;
            }

            var currentTrack = GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.Id == filterContent.TrackID);
            var currentTrackItem = currentTrack?.TrackItems.FirstOrDefault(s => s.Id == filterContent.ID);
            if (currentTrackItem == null)
            {
                return;
            }

            // currentTrack cannot be null here, because a non-null item could only have come from
            // a found track. CanDisplayTick is raised only when something was actually removed.
            currentTrack.TrackItems.Remove(currentTrackItem);
            OnPropertyChanged(nameof(CanDisplayTick));
        }
        /// <summary>
        /// Clip-level counterpart of DoDeleteTrackFilter; a clip that cannot be found ends the
        /// call.
        /// </summary>
        private void DoDeleteClipFilter(ProfessionalTrackEventEntity entity)
        {
            if (!(entity.EventData is AddFilterContent filterContent))
            {
                return;
            }

            var currentTrackItem = GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.Id == filterContent.TrackID)?.TrackItems.FirstOrDefault(s => s.Id == filterContent.ClipID);
            if (currentTrackItem == null)
            {
                return;
            }

            DeleteTrackItemFilters(currentTrackItem, filterContent);
        }
        /// <summary>
        /// Removes only the first filter whose Id equals the payload's ID from a video or image
        /// clip. An unknown ID, or any other clip type, leaves the clip unchanged.
        /// </summary>
        private void DeleteTrackItemFilters(TrackItemBaseModel currentTrackItem, AddFilterContent filterContent)
        {
            switch (currentTrackItem.TrackItemType)
            {
                case TrackItemType.Video:
                    var videoTrackItem = currentTrackItem as VideoTrackItemModel;
                    if (videoTrackItem == null)
                    {
                        return;
                    }
                    var removeFilter = videoTrackItem.Filters.FirstOrDefault(s => s.Id == filterContent.ID);
                    if (removeFilter != null)
                    {
                        videoTrackItem.Filters.Remove(removeFilter);
                    }
                    break;
                case TrackItemType.Image:
                    var imageTrackItem = currentTrackItem as ImageTrackItemModel;
                    if (imageTrackItem == null)
                    {
                        return;
                    }
                    var removeFilter1 = imageTrackItem.Filters.FirstOrDefault(s => s.Id == filterContent.ID);
                    if (removeFilter1 != null)
                    {
                        imageTrackItem.Filters.Remove(removeFilter1);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The count check only logs a warning and does not stop the call. With two materials the
        /// first one is used, and with an empty list null is passed as the material.
        /// </summary>
        private void OnFilterApplySelectedAction(IList<MaterialModel> list)
        {
            if (list.Count != 1)
            {
                _logger.Log(LogType.Warn, "effect apply to selected err:selected transition is not 1");
            }

            // Reads the selection straight from the track models: every selected item on every
            // non-placeholder track contributes its id, and the track in the pair is carried along
            // but not kept.
            var selectedTrackItemsIds = GetTracksExcludePlaceholderTrack().SelectMany(trackBaseModel => trackBaseModel.TrackItems, (trackBaseModel, trackItem) => new { trackBaseModel, trackItem })
                .Where(s => s.trackItem.IsSelected).Select(s => s.trackItem.Id).ToList();

            // Nothing is sent to the service when no item is selected.
            if (selectedTrackItemsIds.Any())
            {
                SingletonBase<ServiceFactory>.Instance.FilterTrackItemService.ApplyToSelected(selectedTrackItemsIds,list.FirstOrDefault());
            }
        }

        /// <summary>
        /// Motion counterpart of the filter add: the first Motion-type material is placed at the
        /// truncated play-line frame for the current selection.
        /// </summary>
        private void OnPrepareMotionAddAction(List<MaterialModel> list)
        {
            var material = list.FirstOrDefault(data => data._Type == MaterialType.Motion);
            if (material == null)
            {
                return;
            }

            int addTrackItemFramesBeginTime = (int)TrackTimeTickModel.PlayLineFrameIndex;
            var addMotionTrackItemDto = new BatchAddMotionTrackItemDto()
            {
                MaterialModel = material,
                BeginTime = addTrackItemFramesBeginTime,
                SelectedTrackItemsIds = GetSelectedTrackItemsIds(),
            };
            SingletonBase<ServiceFactory>.Instance.MotionTrackItemService.BatchAdd(addMotionTrackItemDto);
        }
        /// <summary>
        /// Motion timing changes arrive with the same AddFilterContent payload and go through the
        /// same UpdateTrackItemBeginEndTime call as filters.
        /// </summary>
        private void UpdateMotionTrackItemBeginEndTime(UpdateBeginEndTimeEntity updateBeginEndTimeEntity)
        {
            if (!(updateBeginEndTimeEntity.Element is AddFilterContent filterContent))
            {
                return;
            }
            UpdateTrackItemBeginEndTime(filterContent.TrackID, filterContent.ID, filterContent.BeginTime, filterContent.EndTime, filterContent.In, filterContent.Out);
        }
        /// <summary>
        /// Builds a standalone motion track item from the filter-shaped payload and appends it to
        /// the track matched by TrackID; CanDisplayTick is raised even when no track matched.
        /// </summary>
        private void DoAddTrackMotion(ProfessionalTrackEventEntity entity)
        {
            if (!(entity.EventData is AddFilterContent filterContent))
            {
                return;
            }

            var motionTrackItemModel = MotionTrackItemModel.ConvertToMotionTrackItemModel(filterContent, TrackTimeTickModel.FramePerUnit, TrackTimeTickModel);

            GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.Id == filterContent.TrackID)?.TrackItems.Add(motionTrackItemModel);
            OnPropertyChanged(nameof(CanDisplayTick));
        }
        /// <summary>
        /// Attaches a motion to an existing clip located by TrackID and ClipID, using the same
        /// lookup as DoAddClipFilter.
        /// </summary>
        private void DoAddClipMotion(ProfessionalTrackEventEntity entity)
        {
            if (!(entity.EventData is AddFilterContent filterContent))
            {
                return;
            }

            var currentTrackItem = GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.Id == filterContent.TrackID)?.TrackItems.FirstOrDefault(s => s.Id == filterContent.ClipID);
            if (currentTrackItem == null)
            {
                return;
            }

            // Only video and image clips carry a Motions list. Each call adds a fresh MotionModel
            // with no duplicate check, and other clip types are ignored.
            switch (currentTrackItem.TrackItemType)
            {
                case TrackItemType.Video:
                    var videoTrackItem = currentTrackItem as VideoTrackItemModel;
                    if (videoTrackItem == null)
                    {
                        return;
                    }
                    var motionModel = MotionModel.ConvertToMotionModel(filterContent);
                    videoTrackItem.Motions.Add(motionModel);
                    break;
                case TrackItemType.Image:
                    var imageTrackItem = currentTrackItem as ImageTrackItemModel;
                    if (imageTrackItem == null)
                    {
                        return;
                    }
                    var motionModel1 = MotionModel.ConvertToMotionModel(filterContent);
                    imageTrackItem.Motions.Add(motionModel1);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Removes a standalone motion track item, matched by ID on the track named by TrackID;
        /// CanDisplayTick is raised only after a removal.
        /// </summary>
        private void DoDeleteTrackMotion(ProfessionalTrackEventEntity entity)
        {
            if (!(entity.EventData is AddFilterContent filterContent))
            {
                return;
            }

            var currentTrack = GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.Id == filterContent.TrackID);
            var currentTrackItem = currentTrack?.TrackItems.FirstOrDefault(s => s.Id == filterContent.ID);
            if (currentTrackItem == null)
            {
                return;
            }

            currentTrack.TrackItems.Remove(currentTrackItem);
            OnPropertyChanged(nameof(CanDisplayTick));
        }
        /// <summary>
        /// Removes a motion entry from a clip; both the clip lookup and the entry lookup must
        /// succeed, or the call ends with no change.
        /// </summary>
        private void DoDeleteClipMotion(ProfessionalTrackEventEntity entity)
        {
            if (!(entity.EventData is AddFilterContent filterContent))
            {
                return;
            }

            var currentTrackItem = GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.Id == filterContent.TrackID)?.TrackItems.FirstOrDefault(s => s.Id == filterContent.ClipID);
            if (currentTrackItem == null)
            {
                return;
            }

            // The first motion whose Id equals the payload's ID is removed, and an unknown ID or a
            // clip that is neither video nor image leaves the clip unchanged.
            switch (currentTrackItem.TrackItemType)
            {
                case TrackItemType.Video:
                    var videoTrackItem = currentTrackItem as VideoTrackItemModel;
                    if (videoTrackItem == null)
                    {
                        return;
                    }
                    var removeMotion = videoTrackItem.Motions.FirstOrDefault(s => s.Id == filterContent.ID);
                    if (removeMotion != null)
                    {
                        videoTrackItem.Motions.Remove(removeMotion);
                    }
                    break;
                case TrackItemType.Image:
                    var imageTrackItem = currentTrackItem as ImageTrackItemModel;
                    if (imageTrackItem == null)
                    {
                        return;
                    }
                    var removeMotion1 = imageTrackItem.Motions.FirstOrDefault(s => s.Id == filterContent.ID);
                    if (removeMotion1 != null)
                    {
                        imageTrackItem.Motions.Remove(removeMotion1);
                    }
                    break;
                default:
                    break;
            }
        }
    }
}

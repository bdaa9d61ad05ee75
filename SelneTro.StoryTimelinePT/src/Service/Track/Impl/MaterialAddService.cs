/*
 * Routes a drop of library materials onto a material track to the track item service for their
 * kind. DragAdd ignores a missing or locked track. When all dropped materials share one type, it
 * picks a handler by that type; media is further split into all videos, all pictures or a mix.
 * Drops of mixed types go to the generic material handler. Each handler packs the track id, the
 * drop frame and the selected item ids into a DTO for a service from the ServiceFactory singleton,
 * while transitions first look for neighbouring clips and show an error dialog when there are
 * none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SelneTro.Common.Base;
using SelneTro.DependencyInjection;
using SelneTro.Models;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Effect;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Element;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Filter;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Image;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Material;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Media;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Motion;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Text;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Transition;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Video;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using SelneTro.StoryTimelinePT.Service.Track;
using SelneTro.Translation;
using SelneTro.UICommon.Dialog;

namespace SelneTro.StoryTimelinePT.Service.Track.Impl
{
    //材料添加业务类
    public class MaterialAddService : IMaterialAddService
    {

        /// <summary>
        /// beginFrameIndex is the frame under the drop and becomes the DTO's BeginTime. The drag
        /// event args are passed along to every handler.
        /// </summary>
        void IMaterialAddService.DragAdd(int beginFrameIndex, List<MaterialModel> materialModelList,
            MaterialTrackModel materialTrackModel, string[] selectedTrackItemsIds, DragEventArgs e, TransitionType transitionType = TransitionType.None
            )
        {
            // A null or locked track ends the drop silently, with no dialog and no call to any
            // service.
            if (materialTrackModel is null || materialTrackModel.IsLocked) return;
            // One group means every material has the same _Type. An empty list yields zero groups,
            // so it skips the switch and reaches the generic material handler with no materials.
            var materialGroupByType = materialModelList.GroupBy(s => s._Type);

            if (materialGroupByType.Count() == 1)
            {
                // The list is known to be non-empty here, so this is its first element; it is null
                // only if that element itself is null. Its type stands for the whole list.
                MaterialModel materialModel = materialModelList.FirstOrDefault();
                if (materialModel is null) return;
                switch (materialModel._Type)
                {
                    // Folder, Default, None and Audio materials are accepted but add nothing.
                    case MaterialType.Folder:
                        break;
                    case MaterialType.Default:
                        break;
                    case MaterialType.None:
                        break;
                    case MaterialType.Audio:
                        break;
                    case MaterialType.Media:
                        // The media case needs all materials to agree. For example, two videos go
                        // to the video service, three pictures go to the image service, and two
                        // videos with one picture go to the media service.
                        if (materialModelList.All(s => s.Category == MediaType.Videos))
                        {
                            DoDragDropAddVideoTrackItem(beginFrameIndex, materialModelList, materialTrackModel, selectedTrackItemsIds, e);
                        }
                        else if (materialModelList.All(s => s.Category == MediaType.Pictures))
                        {
                            DoDragDropAddImageTrackItem(beginFrameIndex, materialModelList, materialTrackModel, selectedTrackItemsIds, e);
                        }
                        else
                        {
                            DoDragDropAddMediaTrackItem(beginFrameIndex, materialModelList, materialTrackModel, selectedTrackItemsIds, e);
                        }
                        break;
                    // Transition, filter, motion and effect handlers receive only the first
                    // material, even when several of that type were dropped. Text, element and
                    // media handlers receive the whole list.
                    case MaterialType.Transition:
                        DoDragDropAddTransitionTrackItem(beginFrameIndex, materialModel, materialTrackModel, selectedTrackItemsIds, e, transitionType);
                        break;
                    case MaterialType.Filter:
                        DoDragDropAddFilter(beginFrameIndex, materialModel, materialTrackModel, selectedTrackItemsIds, e);
                        break;
                    case MaterialType.Text:
                        DoDragDropAddText(beginFrameIndex, materialModelList, materialTrackModel, selectedTrackItemsIds, e);
                        break;

                    case MaterialType.Element:
                        DoDragDropAddElement(beginFrameIndex, materialModelList, materialTrackModel, selectedTrackItemsIds, e);
                        break;
                    case MaterialType.Motion:
                        DoDragDropAddMotion(beginFrameIndex, materialModel, materialTrackModel, selectedTrackItemsIds, e);

                        break;
                    case MaterialType.Effect:
                        DoDragDropAddEffect(beginFrameIndex, materialModel, materialTrackModel, selectedTrackItemsIds, e);

                        break;

                    default:
                        // Any MaterialType value not listed above throws instead of being ignored.
                        throw new ArgumentOutOfRangeException();
                }
            }
            else
            {
                // Reached for mixed-type drops, such as a filter dropped together with a text, and
                // for an empty list.
                DoDragDropAddMaterialTrackItem(beginFrameIndex, materialModelList, materialTrackModel, selectedTrackItemsIds, e);
            }

        }

        //拖拽添加动作道具
        private void DoDragDropAddMotion(int beginFrameIndex, MaterialModel materialModel, MaterialTrackModel materialTrackModel, string[] selectedTrackItemsIds,
            DragEventArgs e)
        {

            // The motion DTO carries a single material instead of a list, unlike the element or
            // text DTOs.
            DragAddMotionTrackItemDto dragAddMotionTrackItemDto = new
                DragAddMotionTrackItemDto()
            {
                TrackId = materialTrackModel.Id,
                BeginTime = beginFrameIndex,
                MaterialModel = materialModel,
                SelectedTrackItemsIds = selectedTrackItemsIds


            };

            // Finds the first common audio or video clip whose inclusive frame range covers the
            // drop frame. A clip spanning 100..199 matches drops at 100 and at 199.
            var trackItemModel = materialTrackModel.TrackItems.ToList().FirstOrDefault(s => s.TrackStartFrameIndex <= beginFrameIndex
                                                                              && s.TrackEndFrameIndex >= beginFrameIndex && (
                                                                                  s.TrackItemType == TrackItemType.CommonAudio ||
                                                                                  s.TrackItemType == TrackItemType.CommonVideo));
            if (trackItemModel != null)
            {
                // If the clip under the drop is flagged IsNotFound, the whole motion drop is
                // abandoned without a message. If there is no clip at all, the DTO is still sent
                // with TrackItemId left unset.
                if (trackItemModel.IsNotFound) return;
                dragAddMotionTrackItemDto.TrackItemId = trackItemModel.Id;
            }





            // The motion service receives the DTO and performs the actual add.
            SingletonBase<ServiceFactory>.Instance.MotionTrackItemService.DragAdd(dragAddMotionTrackItemDto);

        }

        //拖拽添加元素道具
        private void DoDragDropAddElement(int beginFrameIndex, List<MaterialModel> materialModelList, MaterialTrackModel materialTrackModel, string[] selectedTrackItemsIds,
            DragEventArgs e)
        {
            // Element drops forward the whole list and do no clip lookup, so no TrackItemId is
            // set.
            DragAddElementTrackItemDto dragAddElementTrackItemDto = new
                DragAddElementTrackItemDto()
            {
                Materials = materialModelList,
                TrackId = materialTrackModel.Id,
                BeginTime = beginFrameIndex,
                SelectedTrackItemsIds = selectedTrackItemsIds



            };
            // The element service gets the list unchanged, in the order it was dropped.
            SingletonBase<ServiceFactory>.Instance.ElementTrackItemService.DragAdd(dragAddElementTrackItemDto);

        }


        //拖拽添加滤镜
        private void DoDragDropAddFilter(int beginFrameIndex, MaterialModel materialModel, MaterialTrackModel materialTrackModel, string[] selectedTrackItemsIds,
            DragEventArgs e)
        {

            // A filter takes one material and, like motion and effect, may be tied to the clip
            // under the drop frame.
            DragAddFilterTrackItemDto dragAddFilterTrackItemDto = new
                DragAddFilterTrackItemDto()
            {
                Material = materialModel,
                TrackId = materialTrackModel.Id,
                BeginTime = beginFrameIndex,
                SelectedTrackItemsIds = selectedTrackItemsIds


            };
            // Same lookup as for motion: the first common audio or video clip covering
            // beginFrameIndex, with both ends inclusive.
            var trackItemModel = materialTrackModel.TrackItems.ToList().FirstOrDefault(s => s.TrackStartFrameIndex <= beginFrameIndex
                                                                              && s.TrackEndFrameIndex >= beginFrameIndex && (
                                                                                  s.TrackItemType == TrackItemType.CommonAudio ||
                                                                                  s.TrackItemType == TrackItemType.CommonVideo));
            if (trackItemModel != null)
            {
                // A clip flagged IsNotFound under the drop cancels the filter silently. A drop
                // over empty space still sends the DTO without a TrackItemId.
                if (trackItemModel.IsNotFound) return;
                dragAddFilterTrackItemDto.TrackItemId = trackItemModel.Id;
            }


            SingletonBase<ServiceFactory>.Instance.FilterTrackItemService.DragAdd(dragAddFilterTrackItemDto);
        }
        //拖拽图片


        private void DoDragDropAddImageTrackItem(int beginFrameIndex, List<MaterialModel> materialModelList, MaterialTrackModel materialTrackModel, string[] selectedTrackItemsIds,
            DragEventArgs e)
        {

            // Every material in this list is a picture, as checked in DragAdd before this handler
            // is called.
            DragAddImageTrackItemDto dragAddImageTrackItemDto = new
                DragAddImageTrackItemDto
                {
                    Materials = materialModelList,
                    TrackId = materialTrackModel.Id,
                    BeginTime = beginFrameIndex,
                    SelectedTrackItemsIds = selectedTrackItemsIds


                };
            SingletonBase<ServiceFactory>.Instance.ImageTrackItemService.DragAdd(dragAddImageTrackItemDto);


        }



        //拖拽文字
        private void DoDragDropAddText(int beginFrameIndex, List<MaterialModel> materialModelList, MaterialTrackModel materialTrackModel, string[] selectedTrackItemsIds,
            DragEventArgs e)
        {


            // Text drops forward the whole list to the text service, with no clip lookup.
            DragAddTextTrackItemDto dragAddTextTrackItemDto = new
                DragAddTextTrackItemDto
                {
                    Materials = materialModelList,
                    TrackId = materialTrackModel.Id,
                    BeginTime = beginFrameIndex,
                    SelectedTrackItemsIds = selectedTrackItemsIds


                };
            SingletonBase<ServiceFactory>.Instance.TextTrackItemService.DragAdd(dragAddTextTrackItemDto);

        }


        //拖拽视频片段
        private void DoDragDropAddVideoTrackItem(int beginFrameIndex, List<MaterialModel> materialModelList, MaterialTrackModel materialTrackModel, string[] selectedTrackItemsIds,
            DragEventArgs e)
        {


            // Every material in this list is a video, as checked in DragAdd.
            DragAddVideoTrackItemDto dragAddVideoTrackItemDto = new
                DragAddVideoTrackItemDto
                {
                    Materials = materialModelList,
                    TrackId = materialTrackModel.Id,
                    BeginTime = beginFrameIndex,
                    SelectedTrackItemsIds = selectedTrackItemsIds


                };
            SingletonBase<ServiceFactory>.Instance.VideoTrackItemService.DragAdd(dragAddVideoTrackItemDto);



        }

        //拖拽媒体片段
        private void DoDragDropAddMediaTrackItem(int beginFrameIndex, List<MaterialModel> materialModelList, MaterialTrackModel materialTrackModel, string[] selectedTrackItemsIds,
            DragEventArgs e)
        {
            // Reached when media materials mix videos and pictures. The service call follows the
            // initializer on the same line.
            DragAddMediaTrackItemDto dragAddMediaTrackItemDto = new
                DragAddMediaTrackItemDto
                {
                    Materials = materialModelList,
                    TrackId = materialTrackModel.Id,
                    BeginTime = beginFrameIndex,
                    SelectedTrackItemsIds = selectedTrackItemsIds


                }; SingletonBase<ServiceFactory>.Instance.MediaTrackItemService.DragAdd(dragAddMediaTrackItemDto);


        }

        //拖拽转场
        private void DoDragDropAddTransitionTrackItem(int beginFrameIndex, MaterialModel materialMode, MaterialTrackModel materialTrackModel, string[] selectedTrackItemsIds,
            DragEventArgs e, TransitionType transitionType = TransitionType.None
        )
        {

            // Only clips of common video, common audio or mix video types can border a transition.
            // Sorting by start frame makes the current-clip lookup return the earliest-starting
            // clip when several overlap the drop frame.
            int currentFrameIndex = beginFrameIndex;
            List<TrackItemBaseModel> trackItems = materialTrackModel.TrackItems.Where(s =>
                s.TrackItemType == TrackItemType.CommonVideo || s.TrackItemType == TrackItemType.CommonAudio ||
                s.TrackItemType == TrackItemType.MixVideo).OrderBy(c => c.TrackStartFrameIndex).ToList();

            TrackItemBaseModel currentTrackItem = GetCurrentTrackItem(
                trackItems, currentFrameIndex);

            // The dialog service is resolved before the null check, but it is only used when no
            // clip lies under the drop.
            IDialogService dialogService = Application.Current.GetService<IDialogService>();
            if (currentTrackItem is null)
            {
                // A drop over a gap between clips shows this error and adds nothing.
                dialogService.ShowErrorMsgDialog(LanguageExtend._T("TransitionTrackItem_No_Continues_Clip_Message"));
                return;
            }

            // The transition DTO has no TrackId or BeginTime. Its placement comes only from the
            // ClipIds that the helper below fills in.
            DragAddTransitionTrackItemDto dragAddTransitionTrackItemDto = new DragAddTransitionTrackItemDto
            {
                Material = materialMode,
                TransitionType = transitionType,
                SelectedTrackItemsIds = selectedTrackItemsIds

            };
            // Distances from the drop frame to the current clip's first and last frames decide
            // which neighbour the transition joins.
            int startDistance = Math.Abs(currentTrackItem.TrackStartFrameIndex - currentFrameIndex);
            int endDistance = Math.Abs(currentTrackItem.TrackEndFrameIndex - currentFrameIndex);
            // The drop snaps to whichever edge of the clip under the cursor is nearer, and a tie
            // goes to the start edge. For a clip spanning frames 100..199 dropped at 130,
            // startDistance = 30 and endDistance = 69, so the transition goes between this clip
            // and the one before it.
            if (startDistance <= endDistance)
            {
                // If the helper finds no usable neighbour, it has already shown the error, so the
                // drop just stops here.
                if (!AddPreviousTransitionClip(trackItems, currentTrackItem,
                        dragAddTransitionTrackItemDto)) return;
            }
            else
            {
                if (!AddNextTransitionClip(trackItems, currentTrackItem, dragAddTransitionTrackItemDto)) return;
            }

            // Reached only when exactly one clip id was placed in ClipIds.
            SingletonBase<ServiceFactory>.Instance.TransitionTrackItemService.DragAdd(
                dragAddTransitionTrackItemDto);

        }
        //拖拽特效



        private void DoDragDropAddEffect(int beginFrameIndex, MaterialModel materialModel, MaterialTrackModel materialTrackModel, string[] selectedTrackItemsIds,
            DragEventArgs e)
        {

            // Effects follow the same pattern as filters: one material, plus an optional clip id
            // under the drop frame.
            DragAddEffectTrackItemDto dragAddEffectTrackItemDto = new
                DragAddEffectTrackItemDto()
            {
                Material = materialModel,
                TrackId = materialTrackModel.Id,
                BeginTime = beginFrameIndex,
                SelectedTrackItemsIds = selectedTrackItemsIds


            };

            // Looks for the first common audio or video clip whose inclusive range covers the drop
            // frame.
            var trackItemModel = materialTrackModel.TrackItems.ToList().FirstOrDefault(s => s.TrackStartFrameIndex <= beginFrameIndex
                                                                                            && s.TrackEndFrameIndex >= beginFrameIndex && (
                                                                                                s.TrackItemType == TrackItemType.CommonAudio ||
                                                                                                s.TrackItemType == TrackItemType.CommonVideo));
            if (trackItemModel != null)
            {
                // A clip flagged IsNotFound cancels the effect without a dialog. Empty space still
                // sends the DTO with no TrackItemId.
                if (trackItemModel.IsNotFound) return;
                dragAddEffectTrackItemDto.TrackItemId = trackItemModel.Id;
            }


            SingletonBase<ServiceFactory>.Instance.EffectTrackItemService.DragAdd(dragAddEffectTrackItemDto);
        }

        /// <summary>
        /// Generic handler for drops whose materials have different types, or for an empty list. It
        /// passes the raw list on to MaterialTrackItemService.
        /// </summary>
        private void DoDragDropAddMaterialTrackItem(int beginFrameIndex, List<MaterialModel> materialModelList, MaterialTrackModel materialTrackModel, string[] selectedTrackItemsIds,
            DragEventArgs e)
        {
            DragAddMaterialTrackItemDto dragAddMaterialTrackItemDto = new
                DragAddMaterialTrackItemDto()
            {
                Materials = materialModelList,
                TrackId = materialTrackModel.Id,
                BeginTime = beginFrameIndex,
                SelectedTrackItemsIds = selectedTrackItemsIds


            };
            SingletonBase<ServiceFactory>.Instance.MaterialTrackItemService.DragAdd(dragAddMaterialTrackItemDto);
        }



        /// <summary>
        /// Adjacent clips touch when one ends exactly one frame before the next starts, because
        /// ranges are inclusive. For a current clip at 100..199, a clip ending at 99 is the
        /// previous one, and its id becomes the only ClipId.
        /// </summary>
        private bool AddPreviousTransitionClip(List<TrackItemBaseModel> trackItems, TrackItemBaseModel currentTrackItem, DragAddTransitionTrackItemDto dragAddTransitionTrackItemDto)
        {
            TrackItemBaseModel previousTrackItem = trackItems.FirstOrDefault(s => s.TrackEndFrameIndex == (currentTrackItem.TrackStartFrameIndex - 1) && !(s.TrackItemType == TrackItemType.Subtitle));
            if (previousTrackItem == null)
            {
                // With no previous clip, look for one starting right after the current clip ends,
                // for example at 200 when the current clip ends at 199.
                TrackItemBaseModel next = trackItems.FirstOrDefault(s =>
                    s.TrackStartFrameIndex == (currentTrackItem.TrackEndFrameIndex + 1) && s.TrackItemType != TrackItemType.Subtitle);
                // The property pattern is false for null. So the current clip's own id is used
                // only when a following clip exists and that following clip is not a MixVideo.
                if (next is { TrackItemType: not TrackItemType.MixVideo })
                {
                    previousTrackItem = currentTrackItem;
                }
            }

            IDialogService dialogService = Application.Current.GetService<IDialogService>();
            // There is neither a previous clip nor a usable following one, so the error is shown
            // and the caller stops.
            if (previousTrackItem == null)
            {
                dialogService.ShowErrorMsgDialog(
                    LanguageExtend._T("TransitionTrackItem_No_Continues_Clip_Message"));
                return false;
            }
            // ClipIds is not created here and is expected to exist on the DTO. Exactly one id is
            // added.
            dragAddTransitionTrackItemDto.ClipIds.Add(previousTrackItem.Id);
            return true;
        }
        /// <summary>
        /// Prefers the following side. If a clip starts right after the current one, for example
        /// 200..299 after 100..199, ClipIds ends up holding only the current clip's id.
        /// </summary>
        private bool AddNextTransitionClip(List<TrackItemBaseModel> trackItems, TrackItemBaseModel currentTrackItem, DragAddTransitionTrackItemDto dragAddTransitionTrackItemDto)
        {
            TrackItemBaseModel previousTrackItem = currentTrackItem;
            //追加下一个
            TrackItemBaseModel next = trackItems.FirstOrDefault(s => s.TrackStartFrameIndex == (previousTrackItem.TrackEndFrameIndex + 1) &&
                                                                     s.TrackItemType != TrackItemType.Subtitle);
            // The current id is added before it is known whether a follower exists, which is why
            // the next branch clears the list first.
            dragAddTransitionTrackItemDto.ClipIds.Add(previousTrackItem.Id);
            if (next == null)
            {
                // With no follower, the current id is removed and the method falls back to the
                // previous side. If a clip ending at 99 exists for a current clip at 100..199,
                // ClipIds becomes just that clip's id.
                dragAddTransitionTrackItemDto.ClipIds.Clear();
                next = currentTrackItem;
                //查询前一个
                previousTrackItem =
                    trackItems.FirstOrDefault(s =>
                        s.TrackEndFrameIndex == (currentTrackItem.TrackStartFrameIndex - 1) && s.TrackItemType != TrackItemType.Subtitle);
                if (previousTrackItem != null)
                {
                    dragAddTransitionTrackItemDto.ClipIds.Add(previousTrackItem.Id);
                }
            }

            IDialogService dialogService = Application.Current.GetService<IDialogService>();
            if (next == null)
            {
                dialogService.ShowErrorMsgDialog(
                    LanguageExtend._T("TransitionTrackItem_No_Continues_Clip_Message"));
                return false;
            }
            // This is the failure case when the current clip has neither a following nor a
            // previous adjacent clip. ClipIds is empty at this point.
            if (previousTrackItem == null)
            {
                dialogService.ShowErrorMsgDialog(
                    LanguageExtend._T("TransitionTrackItem_No_Continues_Clip_Message"));
                return false;
            }

            return true;
        }

        //获取当前轨道道具
        private TrackItemBaseModel GetCurrentTrackItem(List<TrackItemBaseModel> trackItems, int currentFrameIndex)
        {
            // A null list returns null through the null-conditional operator. Both frame bounds
            // are inclusive, and the first match in list order wins.
            TrackItemBaseModel currentTrackItem = trackItems?.FirstOrDefault(s =>
                s.TrackStartFrameIndex <= currentFrameIndex && s.TrackEndFrameIndex >= currentFrameIndex);
            return currentTrackItem;
        }




    }
}

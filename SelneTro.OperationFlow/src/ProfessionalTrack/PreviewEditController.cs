/*
 * Builds the preview overlay data for one frame and sends it through a caller-supplied event
 * callback. GetFramePreviewEditClip clamps the frame to the track's maximum time and fetches the
 * clips at that frame. PackPreviewEditEntity turns each usable clip into an item chosen by
 * material type, takes its lock state from its video track, and marks the clip whose ID equals
 * editId as selected. UpdatePreviewEdit and UpdateSwitchPreviewEditView wrap that result in two
 * different event types, and the second also carries whether to show the edit view.
 * SwitchPreviewEditView sends only a show or hide flag. With a null callback, every send does
 * nothing.
 */
using SelneTro.Communication;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.Translation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SelneTro.OperationFlow.ProfessionalTrack
{
    public class PreviewEditController
    {
        public static async System.Threading.Tasks.Task SwitchPreviewEditView(bool showEdit, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> trackOperAction)
        {
            var eventEntity = new ProfessionalTrackEventEntity
            {
                EventType = ProfessionalTrackEventType.SwitchEditView,
                EventData = showEdit
            };
            // A null callback turns into an already completed task, so awaiting never fails on a
            // missing handler.
            await (trackOperAction?.Invoke(eventEntity) ?? System.Threading.Tasks.Task.CompletedTask);
        }

        private static List<ContentBase> GetFramePreviewEditClip(int frame, out int realFrame)
        {
            // A new TrackLogic is created per call and disposed before the method returns.
            using (var trackLogic = new TrackLogic())
            {
                var trackMaxTime = trackLogic.GetMaxTime();
                // Only frames past the end are clamped. For example, frame 500 with a maximum of
                // 300 becomes 300, and realFrame reports 300 back. Lower values pass through
                // unchanged.
                if (frame > trackMaxTime)
                    frame = trackMaxTime;
                realFrame = frame;
                return trackLogic.GetFrameClip(frame, true);
            }
        }

        private static PreviewEditEntity PackPreviewEditEntity(
            int frame,
            string editId = null,
            bool screenshot = false)
        {
            // The frame variable is overwritten with the clamped value, so the entity's Frame is
            // the frame that was actually used.
            var clipContentList = GetFramePreviewEditClip(frame, out frame);
            List<TrackContent> trackList;
            using (var trackLogic = new TrackLogic())
            {
                trackList = trackLogic.GetAllVideoTrack();
            }

            var previewEditEntity = new PreviewEditEntity { Frame = frame, Screenshot = screenshot };
            foreach (var clip in clipContentList)
            {
                // Clips without a raw model, or whose material is flagged as not found, produce no
                // item.
                if (clip.RawModel == null || clip.RawModel.IsNotFound)
                    continue;
                // A clip whose track is not among the video tracks is treated as unlocked.
                var trackContent = trackList.FirstOrDefault(t => t.ID == clip.TrackID);
                var isLocked = trackContent is not null && trackContent.IsLocked;
                PreviewEditItemEntity previewEditItemEntity = null;
                switch (clip.RawModel._Type)
                {
                    case MaterialType.Image:
                        previewEditItemEntity = new PreviewEditItemEntity { ElementType = TimeLineItemType.Image, Element = clip, IsLocked = isLocked };
                        break;

                    case MaterialType.Video:
                        previewEditItemEntity = new PreviewEditItemEntity { ElementType = TimeLineItemType.Video, Element = clip, IsLocked = isLocked };
                        break;

                    case MaterialType.Audio:
                        previewEditItemEntity = new PreviewEditItemEntity { ElementType = TimeLineItemType.Audio, Element = clip, IsLocked = isLocked };
                        break;

                    case MaterialType.Text:
                        previewEditItemEntity = new PreviewEditItemEntity { ElementType = TimeLineItemType.TEXT, Element = clip, IsLocked = isLocked };
                        break;

                    case MaterialType.Element:
                        previewEditItemEntity = new PreviewEditItemEntity { ElementType = TimeLineItemType.ELEMENT, Element = clip, IsLocked = isLocked };
                        break;

                    // Only video-replace effects become items, and they are always locked whatever
                    // their track's state is.
                    case MaterialType.Effect:
                        if (clip.RawModel._Type == MaterialType.Effect &&
                            clip.RawModel.VideoEffectType == VideoEffectType.VideoReplace)
                            previewEditItemEntity = new PreviewEditItemEntity { ElementType = TimeLineItemType.EffectLayer, Element = clip, IsLocked = true };
                        break;

                    // Transitions, compositing and any other type leave the item null and are
                    // skipped below.
                    case MaterialType.Transition:
                    case MaterialType.Compositing:
                        break;

                    default:
                        break;
                }

                if (previewEditItemEntity is null)
                {
                    continue;
                }

                previewEditEntity.EditItems.Add(previewEditItemEntity);
                // An item is added to the selection only when its clip ID equals editId.
                if (editId == clip.ID)
                    previewEditEntity.SelectionItemList.Add(previewEditItemEntity);
            }
            return previewEditEntity;
        }

        public static async System.Threading.Tasks.Task UpdatePreviewEdit(
            int frame,
            Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> trackOperAction,
            string editId = null,
            bool screenshot = false,
            bool reloadEdit = true)
        {
            var previewEditEntity = PackPreviewEditEntity(frame, editId, screenshot);
            if(previewEditEntity is null)
            {
                return;
            }
            previewEditEntity.ReloadEdit = reloadEdit;

            // If no logger is registered, the log call is skipped.
            var log = Application.Current.GetService<ILog>();
            log?.Log(LogType.Info, string.Format($"UpdatePreviewEdit frame:{frame}"));
            var eventEntity = new ProfessionalTrackEventEntity
            {
                EventType = ProfessionalTrackEventType.UpdatePreviewEdit,
                EventData = previewEditEntity
            };
            await (trackOperAction?.Invoke(eventEntity) ?? System.Threading.Tasks.Task.CompletedTask);
        }

        public static async System.Threading.Tasks.Task UpdateSwitchPreviewEditView(
            int frame,
            Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> trackOperAction,
            string editId = null,
            bool screenshot = false,
            bool reloadEdit = true,
            bool showEditView = false)
        {
            var previewEditEntity = PackPreviewEditEntity(frame, editId, screenshot);
            if (previewEditEntity is null)
            {
                return;
            }
            previewEditEntity.ReloadEdit = reloadEdit;
            // This flag is the only field this method sets beyond UpdatePreviewEdit, and it
            // defaults to false.
            previewEditEntity.ShowEditView = showEditView;
            var log = Application.Current.GetService<ILog>();
            log?.Log(LogType.Info, string.Format($"UpdateSwitchPreviewEditView frame:{frame}"));
            var eventEntity = new ProfessionalTrackEventEntity
            {
                EventType = ProfessionalTrackEventType.UpdateSwitchPreviewEditView,
                EventData = previewEditEntity
            };
            await (trackOperAction?.Invoke(eventEntity) ?? System.Threading.Tasks.Task.CompletedTask);
        }
    }
}

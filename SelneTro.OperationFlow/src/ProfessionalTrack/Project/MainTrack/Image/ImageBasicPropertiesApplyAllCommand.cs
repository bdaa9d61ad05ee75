/*
 * Applies a target duration to every other picture clip on the selected clip's track, expressed as
 * begin/end time updates. The constructor calls InitApplyAllCommand. It lists those picture clips
 * and, for each one, asks TrackLogic.CanTrim how much the length may change. It collects the
 * resulting end-time change for the clip and begin/end shifts for content after it in one
 * dictionary keyed by ID, so shifts from several images add up. One UpdateBeginEndTimeCommand per
 * entry is then queued, with non-audio entries before audio ones. Execute and UnExecute wrap the
 * base result and append placeholder output, and SetSelection reselects the current clip.
 */
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel.Image;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Common;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack.Image
{
    /// <summary>
    /// 应用到所有图片片段命令类
    /// </summary>
    public sealed class ImageBasicPropertiesApplyAllCommand : ApplyAllBaseCommand<AddClipContent, ImageBasicPropertiesModel>
    {
        public ImageBasicPropertiesApplyAllCommand(int currentFrameIndex,
            AddClipContent clipContent,
            ImageBasicPropertiesModel srcProperties,
            ImageBasicPropertiesModel destProperties,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(currentFrameIndex, clipContent, srcProperties, destProperties, afterExecCmd)
        {
            // Runs after the base constructor, so ClipContent and DestProperties are already set
            // when the picture clips are gathered.
            InitApplyAllCommand();
        }

        public override CommandModel Execute()
        {
            var cmd = new CommandModel();
            // Both the base result and the placeholder output are combined with the send flag set
            // to true.
            cmd.Combine(base.Execute(), true);
            cmd.Combine(AppendPlaceholder(), true);
            return cmd;
        }

        public override CommandModel UnExecute()
        {
            var cmd = new CommandModel();
            cmd.Combine(base.UnExecute(), true);
            cmd.Combine(AppendPlaceholder(), true);
            return cmd;
        }

        protected override async Task SetSelection()
        {
            // Clearing first leaves the clip this command started from as the only selection.
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(ClipContent));
            // With no callback, a completed task is awaited, so the method still finishes
            // normally.
            await (AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity
            {
                EventType = ProfessionalTrackEventType.SetSelection,
                EventData = Selections
            }) ?? Task.CompletedTask);
        }

        protected override void InitApplyAllCommand()
        {
            IList<AddClipContent> imageClipContents;
            using (MediaLogic logic = new MediaLogic())
            {
                // The clip the command was started from is excluded from the list.
                imageClipContents = logic.FindAllPicClip(ClipContent.TrackID)
                    .Where(s => s.ID != ClipContent.ID).ToList();
            }

            // The capacity is only a hint: the final count equals the number of distinct entries
            // returned, which can exceed the number of images.
            ApplyAllCommands = new List<BaseCommand>(imageClipContents.Count);

            var updateBeginEndEntities = GetUpdateBeginEndEntities(imageClipContents);

            //先裁剪前后片段，再裁剪音频
            foreach (var entity in updateBeginEndEntities
             .Where(s => s.ClipContent.RawModel._Type != Models.MaterialType.Audio))
            {
                ApplyAllCommands.Add(new UpdateBeginEndTimeCommand(entity.ClipContent, entity.BeginTime, entity.EndTime, AfterExecCmd));
            }

            foreach (var entity in updateBeginEndEntities
             .Where(s => s.ClipContent.RawModel._Type == Models.MaterialType.Audio))
            {
                ApplyAllCommands.Add(new UpdateBeginEndTimeCommand(entity.ClipContent, entity.BeginTime, entity.EndTime, AfterExecCmd));
            }
        }

        /// <summary>
        /// 获取需要更新的开始，结束时间实体集合
        /// </summary>
        /// <param name="imageClipContents"></param>
        /// <returns></returns>
        private List<TrackClipOperEntity> GetUpdateBeginEndEntities(IList<AddClipContent> imageClipContents)
        {
            // Keyed by content ID so a clip touched by several images gets one entry with the
            // summed changes.
            Dictionary<string, TrackClipOperEntity> dicUpdateContents = new Dictionary<string, TrackClipOperEntity>();

            foreach (var imageClipContent in imageClipContents)
            {
                // Requested change in length, e.g. a target of 150 on a 100-long image gives 50;
                // the change actually used is the resultDuration that CanTrim reports.
                var duration = DestProperties.Duration - imageClipContent.Duration;

                IEnumerable<ContentBase> afterContents;
                int resultDuration;
                using (TrackLogic tranLogic = new TrackLogic())
                {
                    afterContents = tranLogic.FindAfterTimeContent(imageClipContent.BeginTime, ClipContent.TrackID);
                    tranLogic.CanTrim(imageClipContent,
                        imageClipContent.RawModel.FpsLength,
                        0,
                        duration, out _, out resultDuration);
                }

                //更新当前图像片段的结束时间
                var currentContent = afterContents.FirstOrDefault(s => s.ID == imageClipContent.ID);
                // The image's begin time stays fixed and its end moves by resultDuration, e.g.
                // 0..100 with resultDuration 50 becomes 0..150.
                if (currentContent != null)
                {
                    // An entry already exists when an earlier image shifted this clip, so only the
                    // end is extended on top of that shift.
                    if (dicUpdateContents.TryGetValue(currentContent.ID, out var updateItem))
                    {
                        updateItem.EndTime += resultDuration;
                    }
                    else
                    {
                        TrackClipOperEntity trackClipOperEntity = new TrackClipOperEntity
                        {
                            BeginTime = currentContent.BeginTime,
                            EndTime = currentContent.EndTime + resultDuration,
                            Action = TrackClipOperAction.Update,
                            ClipContent = currentContent
                        };

                        dicUpdateContents.Add(currentContent.ID, trackClipOperEntity);
                    }
                }

                //更新当前图像之后的片段的开始时间，结束时间
                afterContents = afterContents
                    .Where(s => s.ID != imageClipContent.ID && s.BeginTime != imageClipContent.BeginTime);
                // Content after the image, other than the image itself and anything starting at
                // its exact begin time, moves by resultDuration. For example, 100..200 with
                // resultDuration 50 becomes 150..250; if an earlier image had already recorded
                // 130..230, this image makes it 180..280.
                foreach (var afterContent in afterContents)
                {
                    if (dicUpdateContents.TryGetValue(afterContent.ID, out var updateItem))
                    {
                        updateItem.BeginTime += resultDuration;
                        updateItem.EndTime += resultDuration;
                    }
                    else
                    {
                        TrackClipOperEntity trackClipOperEntity = new TrackClipOperEntity
                        {
                            BeginTime = afterContent.BeginTime + resultDuration,
                            EndTime = afterContent.EndTime + resultDuration,
                            Action = TrackClipOperAction.Update,
                            ClipContent = afterContent
                        };

                        dicUpdateContents.Add(afterContent.ID, trackClipOperEntity);
                    }
                }

            }

            // Each content appears once, carrying every shift accumulated across all images.
            return dicUpdateContents.Select(s => s.Value).ToList();
        }
    }
}

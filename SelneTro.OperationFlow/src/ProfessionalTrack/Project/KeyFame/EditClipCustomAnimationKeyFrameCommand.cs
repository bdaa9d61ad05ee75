/*
 * Undoable command that replaces a clip's custom animation key frames through TrackKeyFrameLogic.
 * Execute applies the destination model's key frame entities and UnExecute reapplies the source
 * model's, so each model must hold the full key frame set rather than a change. After every run,
 * the property panel is refreshed for the clip. From the second run on, the clip is also
 * reselected and the preview seeks to its begin time.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SelneTro.Bll.UndoRedo;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel.KeyFrameModel;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.TrackKeyFrame;
using System;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.KeyFame
{
    public class EditClipCustomAnimationKeyFrameCommand : EditBaseCommand<AddClipContent, ClipCustomAnimationKeyFramePropertyModel>
    {
        /// <summary>
        /// Stays true until AfterExecuteCmd first runs, so the initial execution skips reselecting
        /// and seeking while every later undo or redo does both.
        /// </summary>
        private bool _firstExecute = true;
        public EditClipCustomAnimationKeyFrameCommand(int currentFrameIndex, AddClipContent clipContent,
            ClipCustomAnimationKeyFramePropertyModel srcProperties, ClipCustomAnimationKeyFramePropertyModel destProperties,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(currentFrameIndex, clipContent, srcProperties, destProperties, afterExecCmd) { }

        public override CommandModel Execute()
        {
            CommandModel stCmd = new CommandModel();
            stCmd.Combine(ChangeAnimation(DestProperties));
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            CommandModel stCmd = new CommandModel();
            stCmd.Combine(ChangeAnimation(SrcProperties));
            return stCmd;
        }

        /// <summary>
        /// Because this method is async void, the caller does not wait for the selection refresh or
        /// the property update to finish.
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            // The seek target is the clip's begin time, read before any await.
            var selectTime = ClipContent.BeginTime;
            if(!_firstExecute)
            {
                await SetSelection();
                PreviewSeek(selectTime);
            }
            _firstExecute = false;
            List<PropertyEditEntity> propertyEdits = new List<PropertyEditEntity>()
            {
                new PropertyEditEntity(ClipContent)
            };
            await UpdatePropertyEdit(propertyEdits);
        }

        /// <summary>
        /// The logic object lives only for this one update. The CommandModel it returns is what
        /// Execute and UnExecute combine and hand back.
        /// </summary>
        private CommandModel ChangeAnimation(ClipCustomAnimationKeyFramePropertyModel clipCustomAnimationKeyFramePropertyModel)
        {
            using (var trackKeyFrameLogic = new TrackKeyFrameLogic())
            {
                return trackKeyFrameLogic.UpdateClipCustomAnimationKeyFrameModel(ClipContent,
                    clipCustomAnimationKeyFramePropertyModel.CustomAnimationKeyFrameEntities);
            }
        }
        public override void AfterCPPCmd(string msg)
        {
            
        }

        /// <summary>
        /// Replaces the selection with just this clip. When a callback was supplied, it also sends
        /// the selection as a RefreshSelectionElements event; otherwise the selection changes only
        /// locally.
        /// </summary>
        private async Task SetSelection()
        {
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(ClipContent));
            if (AfterExecCmd == null) return;
            await AfterExecCmd.Invoke(new ProfessionalTrackEventEntity()
            {
                EventType = ProfessionalTrackEventType.RefreshSelectionElements,
                EventData = Selections
            });
        }
    }
}

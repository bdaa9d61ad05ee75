/*
 * Swaps a clip's whole animation list between two snapshots so the change can be undone and
 * redone. Execute and UnExecute each pass one snapshot to ChangeAnimation and return the resulting
 * CommandModel. AfterExecuteCmd then refreshes the clip's property panel. The _firstExecute flag
 * persists across calls, so only the first run skips reselecting the clip and seeking the preview.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SelneTro.Bll.UndoRedo;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.Ext;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel.ClipAnimation;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using System;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.ClipAnimation
{
    /// <summary>
    /// Undoable replacement of a clip's animation list; execute applies DestProperties and undo
    /// restores SrcProperties.
    /// </summary>
    public class EditClipAnimationCommand : EditBaseCommand<AddClipContent, List<ClipAnimationPropertiesModel>>
    {
        /// <summary>
        /// Starts true and is cleared by the first AfterExecuteCmd, so every later call is treated
        /// as a redo or undo.
        /// </summary>
        private bool _firstExecute = true;
        public EditClipAnimationCommand(int currentFrameIndex, AddClipContent clipContent,
            List<ClipAnimationPropertiesModel> srcProperties, List<ClipAnimationPropertiesModel> destProperties,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(currentFrameIndex, clipContent, srcProperties, destProperties, afterExecCmd) { }
        
        public override void AfterCPPCmd(string msg)
        {

        }

        /// <summary>
        /// async void. The first execution skips reselection and seeking; later redo and undo make
        /// the clip selected and seek the preview to its begin time.
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            var selectTime = ClipContent.BeginTime;
            if(!_firstExecute)
            {
                await SetSelection();
                PreviewSeek(selectTime);
            }
            // Cleared after the check, so exactly one call, the first, skips selection and
            // seeking.
            _firstExecute = false;
            List<PropertyEditEntity> propertyEdits = new List<PropertyEditEntity>()
            {
                new PropertyEditEntity(ClipContent)
            };
            // The property panel is refreshed on every call, the first one included.
            await UpdatePropertyEdit(propertyEdits);
        }

        public override CommandModel Execute()
        {
            CommandModel stCmd = new CommandModel();
            // The full destination list is applied, not only the entries that changed.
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
        /// Applies the whole given list to the clip through MediaLogic.AddClipAnimation.
        /// </summary>
        private CommandModel ChangeAnimation(List<ClipAnimationPropertiesModel> clipAnimations)
        {
            // MediaLogic is disposed as soon as AddClipAnimation returns.
            using (var mediaLogic = new MediaLogic())
            {
                return mediaLogic.AddClipAnimation(ClipContent, clipAnimations);
            }
        }

        private async Task SetSelection()
        {
            // Clearing first leaves this clip as the only selected element.
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(ClipContent));
            // With no AfterExecCmd callback, awaiting Task.CompletedTask makes the selection
            // refresh do nothing.
            await (AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity()
            {
                EventType = ProfessionalTrackEventType.RefreshSelectionElements,
                EventData = Selections
            }) ?? Task.CompletedTask);
        }
    }
}

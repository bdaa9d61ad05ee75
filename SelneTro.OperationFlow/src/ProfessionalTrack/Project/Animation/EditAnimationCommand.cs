/*
 * Undoable command that moves and scales an animation clip from one set of transform values to
 * another, then refreshes the preview and property panel. Execute applies the
 * source-to-destination edit through AnimationLogic, and UnExecute runs the same edit with the two
 * models swapped. AfterExecuteCmd tells the first run apart from later undo and redo runs: the
 * first run takes a play-view screenshot at the stored frame, while later runs seek the preview to
 * the clip start, reselect the clip and update the preview edit.
 */
using SelneTro.Communication;
using SelneTro.GAService.ITF;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using SelneTro.DependencyInjection;
using SelneTro.Models;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Animation
{
    public class EditAnimationCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private ResizeEditPropertiesModel _srcEditProperties;
        private ResizeEditPropertiesModel _desEditProperties;
        private readonly int _currentFrameIndex;

        public EditAnimationCommand(AddClipContent clipContent,
            ResizeEditPropertiesModel srcEditProperties,
            ResizeEditPropertiesModel desEditProperties,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd, 
            int currentFrameIndex) : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _srcEditProperties = srcEditProperties;
            _desEditProperties = desEditProperties;
            _currentFrameIndex = currentFrameIndex;
            // The user operation is logged once, when the command is built, not on each execute or
            // undo.
            RecodeUserOper();
        }

        private bool _firstExecute = true;

        /// <summary>
        /// async void, so callers cannot await it; _firstExecute is cleared only after the last
        /// await has finished.
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            RefreshProject();
            var seekTime = _clipContent.BeginTime;
            if (!_firstExecute)
            {
                PreviewSeek(seekTime);
                await SetSelection();
                await UpdatePreviewEdit(seekTime, _clipContent.ID);
            }
            else
            {
                await TakePlayViewScreenshot(_currentFrameIndex);
            }

            await UpdatePropertyEdit();
            _firstExecute = false;

        }

        private async Task UpdatePropertyEdit()
        {
            var lst = new List<PropertyEditEntity>() { new PropertyEditEntity(_clipContent) };
            // The second argument is false on the first run and true on every undo or redo after
            // it.
            await UpdatePropertyEdit(lst, !_firstExecute);
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var stCmd = new CommandModel();
            EditProperty(_srcEditProperties, _desEditProperties, stCmd);


            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var stCmd = new CommandModel();
            // Undo swaps the models, so the clip returns to its source location and scale.
            EditProperty(_desEditProperties, _srcEditProperties, stCmd);

            return stCmd;
        }

        private void EditProperty(ResizeEditPropertiesModel srcResizeModel,
            ResizeEditPropertiesModel destResizeModel, CommandModel stCmd)
        {
            // The logic object is disposed as soon as its command has been merged into stCmd.
            using (var logic = new ProjectService.ProfessionalTrack.Logic.Animation.AnimationLogic())
            {
                var editLocationScaleCmd = logic.EditLocationScale(_clipContent, srcResizeModel, destResizeModel);
                stCmd.Combine(editLocationScaleCmd);
            }
        }

        private void RecodeUserOper()
        {
            // With no clip, nothing is logged or recorded.
            if (_clipContent == null)
            {
                return;
            }

            var animationFile = _clipContent.RawModel.SourceFileAddress;

            // Only the destination transform values go into the message.
            string content =
                $"Animation File:{animationFile},Tranform_X:{_desEditProperties.Transform_X},Transform_Y:{_desEditProperties.Transform_Y},Scale_X:{_desEditProperties.Scale_X},Scale_Y:{_desEditProperties.Scale_Y}";
            RecodeOperate(_clipContent.RawModel);
            Logger.Log(LogType.Info, content);

        }

        private void RecodeOperate(MaterialModel material)
        {
            var animationFile = material.SourceFileAddress;

            string content =
                $"Animation File:{animationFile},Tranform_X:{_desEditProperties.Transform_X},Transform_Y:{_desEditProperties.Transform_Y},Scale_X:{_desEditProperties.Scale_X},Scale_Y:{_desEditProperties.Scale_Y}";
            // Recorded as a general "property" user operation.
            UserOperate.GeneralOperate("property", content);
        }

        private async Task SetSelection()
        {
            // The selection is replaced by this clip alone before the RefreshSelection event is
            // raised.
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(_clipContent));
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity()
            {
                EventType = ProfessionalTrackEventType.RefreshSelection,
                EventData = Selections
            });
        }
    }
}

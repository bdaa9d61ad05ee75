/*
 * Sets a text or animation clip's begin and end times on Execute, and on UnExecute puts back the
 * times the clip had when the command was built. Both directions go through Change, which writes
 * the times onto the shared clip object and then asks AnimationLogic or TextLogic, depending on
 * the clip type, to apply the altered clip; their CommandModel becomes the result. A clip of any
 * other type only gets the new times and an empty CommandModel.
 */
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic.Animation;
using SelneTro.ProjectService.TrackOper.Logic.Text;
using SelneTro.Communication;
using System;

namespace SelneTro.OperationFlow.SimpleTrack.Project
{
    class UpdateTextAnimationBeginEndTimeCommand : BaseCommand
    {
        AddClipContent _stClipContent;
        int _changeBegin;
        int _changeEnd;
        int _begin;
        int _end;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;

        /// <summary>
        /// changeBegin and changeEnd are absolute times, not offsets. Example: a clip at 100 to 200
        /// built with 120 and 260 becomes 120 to 260 on Execute, and 100 to 200 again on UnExecute.
        /// </summary>
        public UpdateTextAnimationBeginEndTimeCommand(AddClipContent stClipContent, int changeBegin, int changeEnd, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _changeBegin = changeBegin;
            _changeEnd = changeEnd;
            // Captured here, before any change, so an undo restores these values even after
            // repeated redos.
            _begin = _stClipContent.BeginTime;
            _end = _stClipContent.EndTime;
            _afterExecCmd = afterExecCmd;
        }

        /// <summary>
        /// Reports AlterTextAnimationClip with the same clip after either direction; the callback
        /// is optional and may be null.
        /// </summary>
        public override void AfterExecuteCmd()
        {
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.AlterTextAnimationClip, ClipContent = _stClipContent });
        }
        
        public override void AfterCPPCmd(string msg)
        {

        }
        public override CommandModel Execute()
        {
            _executeType = "Execute";
            return Change(_changeBegin, _changeEnd);
        }
        public override CommandModel UnExecute()
        {
            _executeType = "Execute";
            return Change(_begin, _end);
        }

        private CommandModel Change(int in_iChangeBegin, int in_iChangeEnd)
        {
            CommandModel stCommandModel = new CommandModel();
            // The clip object is changed in place, so anything holding the same reference sees the
            // new times even before the logic call.
            _stClipContent.BeginTime = in_iChangeBegin;
            _stClipContent.EndTime = in_iChangeEnd;
            if (_stClipContent.RawModel._Type == MaterialType.Animation)
            {
                using (AnimationLogic logic_animation = new AnimationLogic())
                {
                    CommandModel stCommandModelTemp = logic_animation.AlterClip(_stClipContent, "");
                    stCommandModel.Combine(stCommandModelTemp);

                }
            }
            else if (_stClipContent.RawModel._Type == MaterialType.Text)
            {
                using (TextLogic logic_text = new TextLogic())
                {
                    CommandModel stCommandModelTemp = logic_text.AlterClip(_stClipContent, "");
                    stCommandModel.Combine(stCommandModelTemp);

                }
            }
            return stCommandModel;
        }

    }
}

/*
 * Removes the preset filters from one clip as a single undoable step by wrapping one
 * DeleteClipFilterCommand. The filters to remove are picked once in the constructor, so every
 * Execute and UnExecute replays that same list. Each run resets the selection and property-edit
 * lists to this clip before it delegates to the child.
 */
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity;
using System;
using System.Linq;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Filter
{
    /// <summary>
    /// 清除当前素材所添加的滤镜
    /// </summary>
    public class AddClipNoneFilterCommand : BaseCommand
    {
        private readonly AddClipContent _clipContent;
        /// <summary>
        /// Built in the constructor and reused for every Execute, UnExecute and AfterExecuteCmd
        /// call.
        /// </summary>
        private readonly DeleteClipFilterCommand _deleteClipEffectCommand;

        public AddClipNoneFilterCommand(AddClipContent clipContent,
            Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd)
            : base(afterExecCmd)
        {
            _clipContent = clipContent;
            // Only filters of the DEFAULT_PEIXIAN_FILTER type are cleared; other effects stay on
            // the clip.
            var filters = clipContent.EffectIds.Where(s => s.RawModel._Type == SelneTro.Models.MaterialType.DEFAULT_PEIXIAN_FILTER).ToList();//全部id
            ///删除当前素材的所有滤镜
            _deleteClipEffectCommand = new DeleteClipFilterCommand(clipContent,filters,AfterExecCmd);
            // Playback seeks to the start of the cleared clip.
            SeekFrame = _clipContent.BeginTime;
        }

        public override void AfterExecuteCmd()
        {
            // Only the child's notification is sent; this command adds none of its own.
            _deleteClipEffectCommand.AfterExecuteCmd();
        }

        /// <summary>
        /// Messages from the native side are not passed on to the child.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            // Clearing first keeps repeated undo and redo from piling up duplicate entries for the
            // same clip.
            this.ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            // The clip stays selected after both clear and undo, since it exists in both states.
            SetSelections();
            return _deleteClipEffectCommand.Execute();
        }

        public override CommandModel UnExecute()
        {
            this.ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;

            SetSelections();
            return _deleteClipEffectCommand.UnExecute();
        }

        private void ClearSelections()
        {
            Selections.Clear();
            PropertyEdits.Clear();
        }
        private void SetSelections()
        {
            Selections.Add(new SelectedOperEntity(_clipContent));
            PropertyEdits.Add(new PropertyEditEntity(_clipContent));
        }
    }
}

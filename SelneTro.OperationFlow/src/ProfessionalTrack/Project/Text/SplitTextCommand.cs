/*
 * Splits one text clip in two at a timeline position. It shortens the original clip by the length
 * of the right-hand part, and adds a new clip copied from the original that covers that part. Both
 * inner commands are built in the constructor. If either part would be shorter than the minimum
 * length, neither command is built and Execute and UnExecute return empty command models. Execute
 * trims then adds, UnExecute reverses that order, and AfterExecuteCmd notifies in the order
 * matching the last run.
 */
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using System;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService;
using SelneTro.Models.OperationFlow;
using SelneTro.Common.Utls;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Text
{
    /// <summary>
    /// 文本分割
    /// </summary>
    public class SplitTextCommand : BaseCommand
    {
        private AddClipContent _clipContent = null;
        private int _splitTime = 0;
        private BasicAddTextCommand _addTextCommand = null;
        private BasicTrimTextCommand _trimTextCommand = null;

        public SplitTextCommand(AddClipContent clipContent, int splitTime, System.Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _splitTime = splitTime;
            InitCommand();
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();

            // The preview is moved to the split point after both split and undo.
            PreviewSeek(_splitTime);
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                _trimTextCommand?.AfterExecuteCmd();
                _addTextCommand?.AfterExecuteCmd();
            }
            else
            {
                _addTextCommand?.AfterExecuteCmd();
                _trimTextCommand?.AfterExecuteCmd();
            }
        }

        public override void AfterCPPCmd(string msg) { }


        public override CommandModel Execute()
        {
            ClearSelectionPropertyEdit();
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel stCmd = new CommandModel();
            if (_trimTextCommand == null || _addTextCommand == null)
            {
                return stCmd;
            }
            stCmd.Combine(_trimTextCommand.Execute());
            stCmd.Combine(_addTextCommand.Execute());

            // The new right-hand clip's selection and property edit are copied up, so after a
            // split that clip is the selected one.
            Selections.AddRange(_addTextCommand.Selections);
            PropertyEdits.AddRange(_addTextCommand.PropertyEdits);
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            ClearSelectionPropertyEdit();
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel stCmd = new CommandModel();
            if (_trimTextCommand == null || _addTextCommand == null)
            {
                return stCmd;
            }
            stCmd.Combine(_addTextCommand.UnExecute());
            stCmd.Combine(_trimTextCommand.UnExecute());
            return stCmd;
        }

        private void InitCommand()
        {
            AddClipContent addClip = _clipContent;

            // BlankLength is parsed as the clip's start position and Out is converted to a frame
            // length; int.Parse throws if either string is not an integer.
            int blankLength = int.Parse(addClip.BlankLength);
            int clipLength = TimeConverter.GetFPSLength(int.Parse(addClip.Out));

            // Example: blankLength 100, clipLength 300, split at 250, which gives left 150 and
            // right 150, so the new clip begins at 250, the split point itself.
            int leftLength = _splitTime - blankLength;
            int rightLength = clipLength - leftLength;

            // If either part would be shorter than the minimum frame count, both commands stay
            // null and the split does nothing.
            if (leftLength < TimeConverter.GetMinFPS() || rightLength < TimeConverter.GetMinFPS())
            {
                return;
            }

            int rightBegin = blankLength + leftLength;

            // The trim is given -rightLength, the size of the part that moves into the new clip.
            _trimTextCommand = new BasicTrimTextCommand(addClip, 0, -rightLength, AfterExecCmd);
            // This constructor keeps the original as the source, so the new clip's HTML is copied
            // from the original's cached files.
            _addTextCommand = new BasicAddTextCommand(addClip, rightBegin, rightLength, addClip.TrackID, AfterExecCmd);
        }

        private void ClearSelectionPropertyEdit()
        {
            Selections.Clear();
            PropertyEdits.Clear();
        }
    }
}

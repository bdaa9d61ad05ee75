/*
 * Splits a text clip at a timeline position by combining two inner commands: a TrimTextCommand
 * that shortens the original clip, and an AddTextCommand that copies the clip, HTML included, into
 * the remaining span. The constructor computes both from the clip's start and length. Execute runs
 * the trim and then the add, UnExecute undoes them in reverse, and AfterExecuteCmd forwards to the
 * inner commands in the matching order before it reports TextSplit at the split time.
 */
using SelneTro.Common;
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using System;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Text
{
    public class SplitTextCommand : BaseCommand
    {
        private AddClipContent _stClipContent;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        private int _splitTime; //文本分割时间
        private int _seekTime;

        private AddTextCommand _addTextCommand;
        private TrimTextCommand _trimTextCommand;
        public AddClipContent Selection;

        public SplitTextCommand(AddClipContent stClipContent, int splitTime, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _splitTime = splitTime;
            _afterExecCmd = afterExecCmd;

            // If InitCommand returns early both inner commands stay null, and Execute, UnExecute
            // and the callbacks then do nothing.
            InitCommand();
            // Selection points at the original clip, which stays as the first piece.
            this.Selection = _stClipContent;

        }

        public override void AfterExecuteCmd()
        {
            if (_trimTextCommand == null || _addTextCommand == null) return;
            RefreshProject();

            if (_executeType == "Execute")
            {
                _trimTextCommand.AfterExecuteCmd();
                _addTextCommand.AfterExecuteCmd();
            }
            else
            {
                // After an undo the inner callbacks run in reverse order, matching UnExecute.
                _addTextCommand.AfterExecuteCmd();
                _trimTextCommand.AfterExecuteCmd();
            }

            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.TextSplit,
                SeekTime = _splitTime
            });

        }

        public override void AfterCPPCmd(string msg)
        {
            if (_trimTextCommand == null || _addTextCommand == null) return;
            _trimTextCommand.AfterCPPCmd(msg);
            _addTextCommand.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";

            CommandModel cmdModel = new CommandModel();
            if (_trimTextCommand == null || _addTextCommand == null) return cmdModel;
            var trimCmdModel = _trimTextCommand.Execute();
            cmdModel.Combine(trimCmdModel);

            trimCmdModel = _addTextCommand.Execute();
            cmdModel.Combine(trimCmdModel);

            return cmdModel;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";

            CommandModel cmdModel = new CommandModel();
            if (_trimTextCommand == null || _addTextCommand == null) return cmdModel;
            // The undo runs in reverse: the copied piece is removed before the original gets back
            // its trimmed length.
            var trimCmdModel = _addTextCommand.UnExecute();
            cmdModel.Combine(trimCmdModel);

            trimCmdModel = _trimTextCommand.UnExecute();
            cmdModel.Combine(trimCmdModel);

            _seekTime = _splitTime; //拆分时的时间点
            return cmdModel;
        }

        private void InitCommand()
        {
            AddClipContent stCurText = _stClipContent;

            // Example: BlankLength "100", an FPS length of 250 and a split at 180 give an offset
            // of 80 and a remainder of 170. The original is then trimmed with -170, and the copy
            // starts at 180 and lasts 170. int.Parse throws on a non-numeric value, and the
            // exception leaves the constructor.
            int totalBeginTime = int.Parse(stCurText.BlankLength);//summary: total begin time
            int totalLength = TimeConverter.GetFPSLength(int.Parse(stCurText.Out));

            int intSplitBeginTime = _splitTime - totalBeginTime; //计算单片段分割时间长度
            int intSplitLength = totalLength - intSplitBeginTime;//计算单片段分割时间长度

            if (intSplitBeginTime < TimeConverter.GetMinFPS() || intSplitLength < TimeConverter.GetMinFPS())
            {
                return;
            }

            // This sum always equals _splitTime.
            int trackTime = totalBeginTime + intSplitBeginTime;              //轨道时间，前一片段开始时间

            _trimTextCommand = new TrimTextCommand(stCurText, 0, -intSplitLength, _afterExecCmd);
            // The copy constructor takes the level from the original and copies its cached HTML
            // files to the new clip's ID.
            _addTextCommand = new AddTextCommand(stCurText, trackTime, intSplitLength, _afterExecCmd);
        }
    }
}

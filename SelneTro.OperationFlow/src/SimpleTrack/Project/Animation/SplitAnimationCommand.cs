/*
 * Splits an animation clip at a time point by combining two sub-commands: a trim that shortens the
 * clip from its right edge, and an add that creates a new clip covering the removed part. Execute
 * runs the trim and then the add, and UnExecute undoes them in reverse order. AfterExecuteCmd runs
 * the sub-commands' hooks in the order matching the last operation and then asks for a seek to the
 * split time. The Selection field exposes the original clip.
 */
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using System;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Animation
{
    public class SplitAnimationCommand : BaseCommand
    {
        AddClipContent _stClipContent = null;
        Action<ProjectOperEntity> _afterExecCmd;
        string _executeType;

        int _splitTime;
        int _seekTime;

        AddAnimationCommand _addAnimationCommand;
        TrimAnimationCommand _trimAnimationCommand;

        public AddClipContent Selection;

        /// <param name="stClipContent">当前分割的动画项</param>
        /// <param name="splitTime">分割时间</param>
        public SplitAnimationCommand(AddClipContent stClipContent, int splitTime, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _splitTime = splitTime;
            _afterExecCmd = afterExecCmd;

            // The sub-commands are built in the constructor, so all lengths are read from the clip
            // before any trim changes it.
            InitCommand();

            Selection = _stClipContent;
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();

            if (_executeType == "Execute")
            {
                _trimAnimationCommand?.AfterExecuteCmd();
                _addAnimationCommand?.AfterExecuteCmd();
            }
            else
            {
                _addAnimationCommand?.AfterExecuteCmd();
                _trimAnimationCommand?.AfterExecuteCmd();
            }

            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.SeekProject,
                SeekTime = _splitTime
            });

        }
        public override void AfterCPPCmd(string msg)
        {
            _trimAnimationCommand?.AfterCPPCmd(msg);
            _addAnimationCommand?.AfterCPPCmd(msg);
        }
        /// <summary>
        /// If the split point was too close to an edge, the sub-commands are null and this returns
        /// an empty result without changing anything.
        /// </summary>
        public override CommandModel Execute()
        {
            _executeType = "Execute";

            CommandModel result = new CommandModel();
            if (_trimAnimationCommand == null || _addAnimationCommand == null)
                return result;
            CommandModel tCmd = _trimAnimationCommand.Execute();
            result.Combine(tCmd);

            tCmd = _addAnimationCommand.Execute();
            result.Combine(tCmd);
           
            return result;
        }
        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";

            CommandModel result = new CommandModel();
           
            if (_trimAnimationCommand == null || _addAnimationCommand == null)
                return result;
            CommandModel tCmd = _addAnimationCommand.UnExecute();
            result.Combine(tCmd);

            tCmd = _trimAnimationCommand.UnExecute();
            result.Combine(tCmd);

            _seekTime = _splitTime;
            return result;
        }

        void InitCommand()
        {
            AddClipContent untrimmedContent = _stClipContent;
            // Example: BlankLength "100", a GetFPSLength result of 500 and splitTime 300 give a
            // left part of 200 and a right part of 300. If both pass the minimum check, the clip
            // is trimmed by -300 on the right and a 300-long clip is added at 300.
            int inTime = int.Parse(untrimmedContent.BlankLength);
            int desOutLen = TimeConverter.GetFPSLength(int.Parse(untrimmedContent.Out));
            int trimedLeftLen = _splitTime - inTime;
            int trimedRightLen = desOutLen - trimedLeftLen;

            if (trimedLeftLen < TimeConverter.GetMinFPS() || trimedRightLen < TimeConverter.GetMinFPS())
            {
                //分割点过于靠近边界,无法分割
                return;
            }

            // This equals _splitTime, since trimedLeftLen was computed as _splitTime minus inTime.
            int newSplitTime = inTime + trimedLeftLen;

            // Both sub-commands get the same clip object and callback. The negative right change
            // makes the trim shorten the clip from its right edge.
            _trimAnimationCommand = new TrimAnimationCommand(untrimmedContent, 0, -trimedRightLen, _afterExecCmd);
            _addAnimationCommand = new AddAnimationCommand(untrimmedContent, newSplitTime, trimedRightLen, _afterExecCmd);
        }
    }
}

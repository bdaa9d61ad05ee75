/*
 * Undoable move of an animation clip to a new time and track. The constructor snapshots the clip's
 * begin time, end time and track ID. Execute hands the destination to AnimationLogic.MoveClip, and
 * UnExecute writes the snapshot back onto the clip and calls AlterClip with the original track.
 * Both after-execution hooks are empty, so no refresh or callback follows from this command.
 */
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using System;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic.Animation;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Animation
{
    /// <summary>
    /// 移动动画项
    /// </summary>
    class MoveAnimationCommand : BaseCommand
    {
        Action<ProjectOperEntity> _afterExecCmd;

        string _executeType;

        AddClipContent _clipContent;

        string _srcTrack;
        int _srcBeginTime;
        int _srcEndTime;
        int _destTime;

        string _desTrackId = string.Empty;

        public MoveAnimationCommand(AddClipContent clipContent, int destTime, string desTrackId, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _clipContent = clipContent;
            _destTime = destTime;

            _afterExecCmd = afterExecCmd;

            // The snapshot is taken here, not in Execute, so undo restores the values the clip had
            // when the command was built; clipContent must not be null.
            _srcBeginTime = _clipContent.BeginTime;
            _srcEndTime = _clipContent.EndTime;
            _srcTrack = _clipContent.TrackID;

            _desTrackId = desTrackId;
        }

        public override void AfterExecuteCmd()
        {

        }
         public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel result = new CommandModel();

            CommandModel moveCmd = Move();
            result.Combine(moveCmd);

            return result;
        }
        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel result = new CommandModel();

            CommandModel cmd = Recover();
            result.Combine(cmd);

            return result;
        }



        CommandModel Recover()
        {
            CommandModel cumulateCmd = new CommandModel();
            using (AnimationLogic tracktOper = new AnimationLogic())
            {
                // The times are restored on the clip object before AlterClip, which receives the
                // clip together with the original track ID.
                _clipContent.BeginTime = _srcBeginTime;
                _clipContent.EndTime = _srcEndTime;

                CommandModel cmd = tracktOper.AlterClip(_clipContent, _srcTrack);
                cumulateCmd.Combine(cmd);
            }
            return cumulateCmd;
        }

        CommandModel Move()
        {
            CommandModel cumulateCmd = new CommandModel();

            using (AnimationLogic tracktOper = new AnimationLogic())
            {
                CommandModel cmd = tracktOper.MoveClip(_clipContent, _destTime, _desTrackId);
                cumulateCmd.Combine(cmd);
            }
            return cumulateCmd;
        }
    }
}

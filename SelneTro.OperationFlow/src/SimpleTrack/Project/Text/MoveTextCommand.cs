/*
 * Moves a text clip to a new time and track as an undoable command. The constructor takes a
 * snapshot of the clip's begin time, end time and track. Execute hands the destination to
 * TextLogic.MoveClip. UnExecute writes the snapshot back onto the clip object and asks
 * TextLogic.AlterClip to place it on the original track.
 */
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic.Text;
using System;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Text
{
    class MoveTextCommand : BaseCommand
    {
        Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;

        //operate text params
        private AddClipContent _clipContent;

        private string _srcTrack;
        private int _srcBeginTime;
        private int _srcEndTime;

        private int _destTime;
        private string _desTrackId;

        public MoveTextCommand(AddClipContent clipContent, int destTime, string desTrackId, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _clipContent = clipContent;
            _destTime = destTime;
            _afterExecCmd = afterExecCmd;

            // The snapshot is taken here, not in Execute, so undo restores the position the clip
            // had when the command was built.
            _srcBeginTime = clipContent.BeginTime;
            _srcEndTime = clipContent.EndTime;
            _srcTrack = clipContent.TrackID;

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

            CommandModel cmdModel = new CommandModel();
            var moveCmdModel = this.Move();
            cmdModel.Combine(moveCmdModel);

            return cmdModel;

        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";

            CommandModel cmdModel = new CommandModel();
            CommandModel moveCmdModel = Recover();
            cmdModel.Combine(moveCmdModel);

            return cmdModel;
        }

        private CommandModel Recover()
        {
            CommandModel cmdModel = new CommandModel();
            using (var oTextLogic = new TextLogic())
            {
                // Both begin and end are restored, so the original length comes back too; a clip
                // captured at 100 to 250 returns to 100 to 250 wherever it was moved.
                _clipContent.BeginTime = _srcBeginTime;
                _clipContent.EndTime = _srcEndTime;

                CommandModel moveCmdModel = oTextLogic.AlterClip(_clipContent, _srcTrack);
                cmdModel.Combine(moveCmdModel);
            }
            return cmdModel;
        }


        private CommandModel Move()
        {
            CommandModel cmdModel = new CommandModel();
            using (var oTextLogic = new TextLogic())
            {

                // Receives the clip object itself, so Recover depends on the fields saved at
                // construction and not on the object's current times.
                CommandModel moveCmdModel = oTextLogic.MoveClip(_clipContent, _destTime, _desTrackId);
                cmdModel.Combine(moveCmdModel);

            }
            return cmdModel;
        }
    }
}

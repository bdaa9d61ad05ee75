/*
 * Moves a main-track clip to a new begin and end time and carries its transition and its
 * relational clips along by the same shift of the end time. The constructor records the clip's
 * current times. InitCommand then builds a list of UpdateBeginEndTimeCommand children: the clip
 * itself, then its transition unless that transition is listed for deletion, then each relational
 * clip when updateRelationalClip is true. Execute, UnExecute and AfterExecuteCmd pass the call to
 * these children in list order, combining each result with that child's SendToCpp flag.
 */
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Common;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Transition;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelneTro.Infrastructure.Helpers;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack.ClipRelational
{
    class UpdatePositionCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private int _srcBeginTime;
        private int _srcEndTime;
        private int _newBeginTime;
        private int _newEndTime;
        private List<BaseCommand> _lstUpdatePositionCommands = null;

        private List<TransitionContent> _lstDeleteTransitionContents = null;
        private bool _updateRelationalClip = true;
        public UpdatePositionCommand(AddClipContent clipContent, int newBeginTime, int newEndTime, Func<ProfessionalTrackEventEntity, Task> afterExecCmd, List<TransitionContent> lstDeleteTransitionContents = null, bool updateRelationalClip = true) : base(afterExecCmd)
        {
            this._clipContent = clipContent;
            _srcBeginTime = this._clipContent.BeginTime;
            _srcEndTime = this._clipContent.EndTime;
            _newBeginTime = newBeginTime;
            _newEndTime = newEndTime;
            _lstDeleteTransitionContents = lstDeleteTransitionContents;
            // Transitions listed here are left out of the move. A null list from the caller is
            // replaced by an empty one so that Exists can be called on it.
            if (_lstDeleteTransitionContents == null)
            {
                _lstDeleteTransitionContents = new List<TransitionContent>();
            }

            _updateRelationalClip = updateRelationalClip;
            InitCommand();
        }

        private void InitCommand()
        {
            _lstUpdatePositionCommands = new List<BaseCommand>();
            UpdateMainClipBeginEndTime();
            UpdateMainClipTransition();
            if (_updateRelationalClip)
            {
                UpdateRelationalClipBeginEndTime();
            }
        }

        private void UpdateRelationalClipBeginEndTime()
        {
            var lstRelational = GetMainClipRelational();
            foreach (var relationalClip in lstRelational)
            {
                var relationalLength = TimeConverter.GetFPSLength(relationalClip.EndTime - relationalClip.BeginTime);
                // Each relational clip keeps its offset from the clip's end. For example, with the
                // clip ending at 100 and a new end of 150, a relational clip starting at 90 gets
                // begin 140, and its end is that begin plus its length passed through
                // TimeConverter. EndTime still holds the old value here because the children are
                // only built during construction, not executed.
                var begin = (relationalClip.BeginTime - _clipContent.EndTime + _newEndTime);
                var end = begin + TimeConverter.GetOut(relationalLength);
                _lstUpdatePositionCommands.Add(new UpdateBeginEndTimeCommand(relationalClip, begin, end, AfterExecCmd));
            }
        }

        private void UpdateMainClipBeginEndTime()
        {
            // The main clip and its transition set SendToCpp to false, so Execute and UnExecute
            // combine their results with false. Relational clip commands keep the default value of
            // SendToCpp.
            _lstUpdatePositionCommands.Add(new UpdateBeginEndTimeCommand(_clipContent, _newBeginTime, _newEndTime, AfterExecCmd) { SendToCpp = false});
        }

        private void UpdateMainClipTransition()
        {
            using (var transitionLogic = new TransitionLogic())
            {
                var transition = transitionLogic.FindTransition(_clipContent.TrackID, _clipContent.ID, "");
                if (transition != null)
                {
                    // A transition already marked for deletion is not moved.
                    if (_lstDeleteTransitionContents.Exists(t=>t.ID == transition.ID))
                    {
                        return;
                    }
                    var transitionLength = TimeConverter.GetFPSLength(transition.EndTime - transition.BeginTime);
                    // Shifted by the same end-time delta as the relational clips.
                    var begin = (transition.BeginTime - _clipContent.EndTime + _newEndTime);
                    var end = begin + TimeConverter.GetOut(transitionLength);
                    var cmd = new UpdateBeginEndTimeCommand(transition, begin, end, AfterExecCmd) { SendToCpp = false};
                    _lstUpdatePositionCommands.Add(cmd);
                }
            }
        }
        /// <summary>
        /// 获取主轨道素材所有的关联音频
        /// </summary>
        /// <returns></returns>
        private List<ContentBase> GetMainClipRelational()
        {
            using (var logic = new MediaLogic())
            {
                // Relational clips come from MediaLogic for this clip, and an empty result adds no
                // commands.
                return logic.GetMainClipRelational(_clipContent);
            }
        }
        public override void AfterCPPCmd(string msg)
        {

        }
        public override void AfterExecuteCmd()
        {
            _lstUpdatePositionCommands.ForEach(t => t.AfterExecuteCmd());
        }
        public override CommandModel Execute()
        {
            var cmd = new CommandModel();
            _lstUpdatePositionCommands.ForEach(t => cmd.Combine(t.Execute(),t.SendToCpp));
            return cmd;
        }

        public override CommandModel UnExecute()
        {
            var cmd = new CommandModel();
            // Undo runs the children in the same order as Execute, with the main clip first.
            _lstUpdatePositionCommands.ForEach(t => cmd.Combine(t.UnExecute(), t.SendToCpp));
            return cmd;
        }
    }
}

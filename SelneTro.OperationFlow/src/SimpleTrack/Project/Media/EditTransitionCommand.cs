/*
 * Changes a transition's duration and mode as an undoable command. Execute applies the new
 * properties and UnExecute the old ones, both through the same EditTransition path. Each run first
 * snapshots the transition content through a JSON round trip. It then builds a transition from the
 * raw material, the chosen properties, clip A's index and the transition ID, and combines the
 * resulting property edit into the command. The constructor looks up clip A once to fix the index
 * and seek frame. AfterExecuteCmd passes the current content and the snapshot to the caller unless
 * the edit is part of an apply-to-all batch.
 */
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using Newtonsoft.Json;
using System;
using SelneTro.ProjectService.TrackOper.Logic.Transition;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.Models.Model.EnumType;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    class EditTransitionCommand : BaseCommand
    {
        private AddTransitionContent _clipContent;
        private TransitionPropertiesModel _srcEditProperties;
        private TransitionPropertiesModel _desEditProperties;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        private int _index;
        private bool _applyAll;
        private int _seekFrame;
        private AddTransitionContent _srcTransitionContent;
        /// <summary>
        /// Clip A's EndTime, fixed at construction and the same for Execute and UnExecute.
        /// </summary>
        public int SeekFrame { get { return _seekFrame; } }

        /// <summary>
        /// Element 0 is the live content and element 1 is the snapshot from the last run. The
        /// snapshot is null before any run.
        /// </summary>
        public AddTransitionContent[] EditTrans
        {
            get
            {
                return new AddTransitionContent[] { _clipContent, _srcTransitionContent };
            }
        }

        public EditTransitionCommand(AddTransitionContent clipContent, TransitionPropertiesModel srcEditProperties, TransitionPropertiesModel desEditProperties, Action<ProjectOperEntity> afterExecCmd, bool applyAll = false)
        {
            _clipContent = clipContent;
            _srcEditProperties = srcEditProperties;
            _desEditProperties = desEditProperties;
            _afterExecCmd = afterExecCmd;
            FindTransitionIndex();
            _applyAll = applyAll;
        }

        public override void AfterExecuteCmd()
        {
            // Apply-to-all edits skip this, so this command sends no per-transition notification
            // for them.
            if (!_applyAll)
            {
                _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.EDIT_TRANSITION, TransitionContent = _clipContent, Tag = _srcTransitionContent });
            }
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            CommandModel stCmd = new CommandModel();
            EditTransition(_desEditProperties, stCmd);
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            CommandModel stCmd = new CommandModel();
            EditTransition(_srcEditProperties, stCmd);
            return stCmd;
        }

        private void FindTransitionIndex()
        {
            using (var logic = new MediaLogic())
            {
                var clip = logic.FindByClipID(_clipContent.ClipAID);
                _index = clip.Index;
                _seekFrame = clip.EndTime;
            }
        }

        private void EditTransition(TransitionPropertiesModel propertiesModel, CommandModel stCmd)
        {
            using (var logic = new TransitionLogic())
            {
                // Serializing and then deserializing gives a separate object holding the content
                // as it was before this run's edit.
                var srcTransitionContent = JsonConvert.SerializeObject(_clipContent);
                _srcTransitionContent = JsonConvert.DeserializeObject<AddTransitionContent>(srcTransitionContent);
                var transitionContent = logic.CreateTransitionOfProperty(_clipContent.RawModel, propertiesModel.TransitionDuration, propertiesModel.TransitionMode,
                                                                            _index, _clipContent.ID);
                // A null result leaves stCmd without a property edit for this run.
                if (transitionContent != null)
                {
                    stCmd.Combine(logic.EditProperty(_clipContent, transitionContent));
                }
            }
        }
    }
}

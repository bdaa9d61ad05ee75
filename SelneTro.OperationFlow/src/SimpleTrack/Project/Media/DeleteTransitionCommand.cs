/*
 * Deletes one transition as an undoable command and restores it on undo, telling the caller where
 * to seek and what to select. Before any change, the constructor reads the transition's thumbnail
 * and the begin time of clip A. It also derives a seek time near clip A's end from the transition
 * type and length. Execute deletes the transition and seeks to clip A's start with nothing
 * selected. UnExecute re-adds the same content, seeks to the derived time and selects it.
 * AfterExecuteCmd reports the outcome of whichever of the two ran last.
 */
using SelneTro.Models;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using System;
using SelneTro.ProjectService.TrackOper.Logic.Transition;
using SelneTro.Models.Model.EnumType;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    class DeleteTransitionCommand : BaseCommand
    {
        private AddTransitionContent _transitionContent;
        private MaterialModel _srcMaterial;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        private string _thumbImage;
        /// <summary>
        /// Both stay 0 when FindTransitionABClip finds no clip A.
        /// </summary>
        private int _beginTime;
        private int _endTime;
        private int _seekFrame;
        public int SeekFrame { get { return _seekFrame; } }

        public AddTransitionContent Selection;

        public DeleteTransitionCommand(AddTransitionContent transitionContent, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _transitionContent = transitionContent;
            _afterExecCmd = afterExecCmd;
            FindTransitionMaterial();
        }

        public override void AfterExecuteCmd()
        {
            var entity = new ProjectOperEntity() { Status = ProjectOperStatus.DELETE_TRANSITION_COMPLETE, TransitionContent = _transitionContent };
            var thumbImage = _thumbImage;
            // After Execute, the entity carries DELETE_TRANSITION_UNDO and no thumbnail. After
            // UnExecute, or before any run, it carries DELETE_TRANSITION_COMPLETE and the
            // thumbnail captured at construction.
            if (_executeType == "Execute")
            {
                thumbImage = null;
                entity.Status = ProjectOperStatus.DELETE_TRANSITION_UNDO;
            }
            entity.Tag = thumbImage;
            _afterExecCmd?.Invoke(entity);
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel stCmd = new CommandModel();
            Delete(stCmd);
            _seekFrame = _beginTime;
            Selection = null;
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel stCmd = new CommandModel();
            AddTransition(stCmd);
            _seekFrame = _endTime;
            Selection = _transitionContent;
            return stCmd;
        }

        private void FindTransitionMaterial()
        {
            _srcMaterial = _transitionContent.RawModel;
            using (var logic = new TransitionLogic())
            {
                // The thumbnail is created once here, before any delete, and reused for every
                // later notification.
                _thumbImage = logic.CreateThumbImage(_srcMaterial);
                var transAB = logic.FindTransitionABClip(_transitionContent);
                var clipA = transAB.Item1;
                if (clipA != null)
                {
                    _beginTime = clipA.BeginTime;
                    _endTime = CalcSeekTime(clipA);
                }
            }
        }

        private int CalcSeekTime(AddClipContent clipA)
        {
            int seekTime = clipA.EndTime;
            if (clipA != null)
            {
                // AB moves the seek past clip A's end by half the Out length, and BC moves it back
                // by half the In length, using integer division. For example, EndTime 1000, AB and
                // Out "25" give 1000 + 12 = 1012. Any other type seeks to EndTime itself.
                // int.Parse throws if In or Out is not an integer string.
                if (_transitionContent.TransitionType == TransitionType.AB)
                {
                    seekTime += int.Parse(_transitionContent.Out) / 2;
                }
                else if (_transitionContent.TransitionType == TransitionType.BC)
                {
                    seekTime -= int.Parse(_transitionContent.In) / 2;
                }
            }
            return seekTime;
        }

        private void AddTransition(CommandModel stCmd)
        {
            using (var logic = new TransitionLogic())
            {
                var stCmdAddTransition = logic.AddTransition(_transitionContent);
                stCmd.Combine(stCmdAddTransition);
            }
        }

        private void Delete(CommandModel stCmd)
        {
            using (var logic = new TransitionLogic())
            {
                var stCmdDeleteTransition = logic.DeleteTransition(_transitionContent);
                stCmd.Combine(stCmdDeleteTransition);
            }
        }
    }
}

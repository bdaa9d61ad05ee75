/*
 * Applies one transition's edited properties to every other transition on the same track, as a
 * single undoable command. At construction it creates a BasicEditTransitionCommand for each other
 * transition, going from that transition's current time and type to the destination properties. It
 * also records the end time of the reference transition's clip A as the base for seeking. Execute
 * runs the edits in list order and UnExecute undoes them in reverse. After each run, the follow-up
 * hook refreshes the project, runs the children's hooks, moves the preview to a point computed
 * from the reference transition's type, and updates property editing for the reference transition.
 */
using SelneTro.Communication;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Transition;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Transition
{
    public class TransitionEditApplyAllCommand : BaseCommand
    {
        /// <summary>
        /// The reference transition is excluded from the edits and is the one shown in the
        /// selection and in property editing.
        /// </summary>
        private readonly TransitionContent _transitionContent;
        private readonly TransitionPropertiesModel _destEditProperties;
        private readonly Func<ProfessionalTrackEventEntity, Task> _afterExecCmd;

        private readonly List<BasicEditTransitionCommand> _lstEditTransitionCommand =
            new List<BasicEditTransitionCommand>();

        private int _beginTime;
        /// <summary>
        /// True until the first AfterExecuteCmd finishes. The first call skips the selection update
        /// and passes false to UpdatePropertyEdit; later calls reselect the transition and pass
        /// true.
        /// </summary>
        private bool _firstExecute = true;

        public TransitionEditApplyAllCommand(TransitionContent transitionContent,
            TransitionPropertiesModel srcEditProperties, TransitionPropertiesModel destEditProperties,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _transitionContent = transitionContent;
            _destEditProperties = destEditProperties;
            _afterExecCmd = afterExecCmd;

            InitCommand();
            
            FindTransitionSeekTime();
        }

        private void InitCommand()
        {
            List<TransitionContent> lstTransitionContent;
            using (TransitionLogic transitionLogic = new TransitionLogic())
            {
                // Only transitions on the reference transition's track are considered.
                lstTransitionContent = transitionLogic.GetAllTransition(_transitionContent.TrackID);
            }
            foreach (TransitionContent transition in lstTransitionContent)
            {
                if (transition.ID != _transitionContent.ID)
                {
                    // Each transition's own current time and type become the source side of its
                    // edit.
                    TransitionPropertiesModel srcProperties =
                        new TransitionPropertiesModel(transition.TranTime, transition.TransitionType, false);
                    _lstEditTransitionCommand.Add(new BasicEditTransitionCommand(transition, srcProperties,
                        _destEditProperties, _afterExecCmd, true));
                }
            }
        }

        private void FindTransitionSeekTime()
        {
            using (MediaLogic mediaLogic = new MediaLogic())
            {
                AddClipContent stCurClipA = mediaLogic.FindClip(_transitionContent.ClipAID, _transitionContent.TrackID);
                // Read once at construction, so the seek base does not follow later changes to
                // clip A.
                _beginTime = stCurClipA.EndTime;
            }
        }

        public override CommandModel Execute()
        {
            CommandModel allCommand = new CommandModel();
            foreach (BasicEditTransitionCommand transCommand in _lstEditTransitionCommand)
            {
                var editCmd = transCommand.Execute();
                allCommand.Combine(editCmd);
            }
            return allCommand;
        }

        public override CommandModel UnExecute()
        {
            CommandModel allCommand = new CommandModel();
            
            // Walking the list backwards undoes the edits in the opposite order to how they were
            // applied.
            for (int i = _lstEditTransitionCommand.Count - 1; i >= 0; i--)
            {
                CommandModel editCmd = _lstEditTransitionCommand[i].UnExecute();
                allCommand.Combine(editCmd);
            }
            
            return allCommand;
        }

        public override async void AfterExecuteCmd()
        {
            RefreshProject();
            List<TransitionContent[]> lstEditTranscontents = new List<TransitionContent[]>();
            foreach (BasicEditTransitionCommand transitionCommand in _lstEditTransitionCommand)
            {
                transitionCommand.AfterExecuteCmd();
                lstEditTranscontents.Add(transitionCommand.EditTrans);
            }

            int seekTime = CalcSeekTime();
            PreviewSeek(seekTime, false, null); // 播放头定位到较长转场的中间
            
            if (!_firstExecute)
            {
                await SetSelection();
            }
            
            // The reference transition is pushed to property editing on every run, including the
            // first.
            List<PropertyEditEntity> propertyEdits = new List<PropertyEditEntity> { { new PropertyEditEntity(_transitionContent) } };
            await UpdatePropertyEdit(propertyEdits, !_firstExecute);

            _firstExecute = false;
        }

        private async Task SetSelection()
        {
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(_transitionContent));
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity { EventType = ProfessionalTrackEventType.SelectionUpdate, EventData = Selections });
        }
        
        private int CalcSeekTime()
        {
            // Example: with clip A ending at 300, DIVERGING with In "45" gives 300 - 22 = 278
            // (integer division), COMBINING with Out "40" gives 320, and any other type seeks to
            // 300.
            int seekTimeOffset = _beginTime;

            switch (_transitionContent.TransitionType)
            {
                case TransitionType.DIVERGING:
                    seekTimeOffset -= int.Parse(_transitionContent.In) / 2;
                    break;
                case TransitionType.COMBINING:
                    seekTimeOffset += int.Parse(_transitionContent.Out) / 2;
                    break;
            }

            return seekTimeOffset;
        }

        public override void AfterCPPCmd(string msg)
        {
            foreach (BasicEditTransitionCommand transCommand in _lstEditTransitionCommand)
            {
                transCommand.AfterCPPCmd(msg);
            }
        }
    }
}

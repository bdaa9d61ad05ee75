/*
 * Changes a transition's duration and mode as an undoable step. Execute applies the destination
 * properties and UnExecute applies the source properties, both through the same EditTransition
 * path. That path asks the transition logic for a replacement built from the chosen properties and
 * merges the resulting edit command. Before each edit it stores a JSON deep copy of the current
 * content, and EditTrans exposes that copy next to the live content. The seek frame comes from
 * clip A, looked up once at construction.
 */
using Newtonsoft.Json;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Transition
{
    using SelneTro.Common;
    using SelneTro.Communication;
    using SelneTro.Models.JsonModels;
    using SelneTro.Models.Model.EnumType;
    using SelneTro.Models.Model.PropertyEditModel;
    using SelneTro.Models.OperationFlow;
    using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
    using SelneTro.ProjectService.ProfessionalTrack.Logic.Transition;
    using System;
    using System.Threading.Tasks;

    internal class BasicEditTransitionCommand : BaseCommand
    {
        private TransitionContent _clipContent;
        /// <summary>
        /// Property sets applied on undo and on execute, respectively.
        /// </summary>
        private TransitionPropertiesModel _srcEditProperties;
        private TransitionPropertiesModel _desEditProperties;

        private int _index;
        private bool _applyAll;
        private int _seekFrame;
        /// <summary>
        /// Deep copy of _clipContent taken at the start of each EditTransition, so it holds the
        /// state before the most recent edit.
        /// </summary>
        private TransitionContent _srcTransitionContent;

        public int SeekFrame
        {
            get { return _seekFrame; }
        }

        public TransitionContent[] EditTrans
        {
            // Pairs the current content with that pre-edit snapshot. The snapshot is null until
            // Execute or UnExecute has run.
            get { return new []{_clipContent, _srcTransitionContent};}
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="srcEditProperties"></param>
        /// <param name="desEditProperties"></param>
        /// <param name="afterExecCmd"></param>
        public BasicEditTransitionCommand(TransitionContent clipContent,
            TransitionPropertiesModel srcEditProperties,
            TransitionPropertiesModel desEditProperties,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd, bool applyAll = false)
            : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _srcEditProperties = srcEditProperties;
            _desEditProperties = desEditProperties;
            // The seek frame and index come from clip A on the transition's track, looked up once
            // here. Clip A must exist for this lookup to succeed.
            FindTransitionIndex();
            _applyAll = applyAll;
        }

        /// <summary>
        /// 执行命令后
        /// </summary>
        public override void AfterExecuteCmd()
        {
            NotifyUiBeginEndTime(_clipContent, TimeLineItemType.TransitionSign);
        }
        
        public override void AfterCPPCmd(string msg) { }

        /// <summary>
        /// 执行命令
        /// </summary>
        public override CommandModel Execute()
        {
            CommandModel stCmd = new CommandModel();
            EditTransition(_desEditProperties, stCmd);
            return stCmd;
        }

        /// <summary>
        /// 执行撤销命令
        /// </summary>
        public override CommandModel UnExecute()
        {
            CommandModel stCmd = new CommandModel();
            EditTransition(_srcEditProperties, stCmd);
            return stCmd;
        }

        private void FindTransitionIndex()
        {
            using (MediaLogic logic = new MediaLogic())
            {
                var clip = logic.FindClip(_clipContent.ClipAID, _clipContent.TrackID);
                _index = clip.Index;
                // Clip A's end frame. TransitionEditCommand later offsets it by half the
                // transition length.
                this._seekFrame = clip.EndTime;
            }
        }

        /// <summary>
        /// 修改转场变速参数
        /// </summary>
        /// <param name="propertiesModel"></param>
        /// <param name="stCmd"></param>
        private void EditTransition(TransitionPropertiesModel propertiesModel, CommandModel stCmd)
        {
            using (TransitionLogic transitionLogic = new TransitionLogic())
            {
                // The JSON round trip through Newtonsoft.Json yields a copy detached from
                // _clipContent. It is taken before EditProperty runs, so later changes to the
                // original do not reach the copy.
                string transobjson = JsonConvert.SerializeObject(_clipContent);
                _srcTransitionContent =
                    JsonConvert.DeserializeObject<TransitionContent>(transobjson);
                
                // Builds a replacement transition from the chosen duration and mode. A null result
                // leaves stCmd without an edit.
                var newTransition = transitionLogic.CreateTransitionOfProperty(_clipContent,
                    propertiesModel.TransitionDuration, propertiesModel.TransitionMode);

                if (newTransition != null)
                {
                    // The command that swaps the old transition for the new one is merged into the
                    // caller's command.
                    var cmd = transitionLogic.EditProperty(_clipContent, newTransition);
                    stCmd.Combine(cmd);
                }
            }
        }
    }
}

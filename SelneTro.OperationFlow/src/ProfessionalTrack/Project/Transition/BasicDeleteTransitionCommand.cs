/*
 * Wraps deleting one existing transition as an undoable command. The constructor does all lookups
 * while the transition is still on the timeline: it captures the thumbnail, clip A's begin time
 * and a seek point near the transition. Execute deletes the content, and UnExecute re-adds the
 * same object. Each run also records where the preview should seek and what Transition exposes.
 * AfterExecuteCmd reports the change through the callback as a delete or an add event.
 */
using SelneTro.Bll.UndoRedo;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Transition
{
    using SelneTro.Communication;
    using SelneTro.Models.JsonModels;
    using SelneTro.ProjectService.ProfessionalTrack.Logic.Transition;
    using Models.Model.EnumType;
    using System;
    using System.Threading.Tasks;

    internal class BasicDeleteTransitionCommand : BaseCommand
    {
        /// <summary>
        /// The transition being removed. The same object is passed back to the logic layer on undo.
        /// </summary>
        private TransitionContent _transitionContent;
        private Models.MaterialModel _srcMaterial;
        private string _thumbImage;
        /// <summary>
        /// Clip A's begin time and the seek point used after undo. Both are computed once in the
        /// constructor and stay 0 if clip A is not found.
        /// </summary>
        private int _beginTime;
        private int _endTime;
        private int _seekFrame;
        private TransitionContent _transition;

        public int SeekFrame
        {
            get { return _seekFrame; }
        }

        public TransitionContent Transition
        {
            get { return _transition; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="transitionContent"></param>
        /// <param name="afterExecCmd"></param>
        public BasicDeleteTransitionCommand(TransitionContent transitionContent, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(afterExecCmd)
        {
            _transitionContent = transitionContent;
            // Runs at construction, before Execute removes anything, so the clip lookup and
            // thumbnail use the live transition.
            FindTransitionMaterial();
        }

        /// <summary>
        /// 执行命令后
        /// </summary>
        public override void AfterExecuteCmd()
        {
            // After Execute this reports TransitionDelete with an empty thumbnail. After undo it
            // reports TransitionAdd with the thumbnail built in the constructor.
            var oper = new ProfessionalTrackEventEntity
            {
                EventType = CurrentCmdExecuteType == CmdExecuteType.Execute ? ProfessionalTrackEventType.TransitionDelete : ProfessionalTrackEventType.TransitionAdd,
                EventData = new TransitionChangeEntity
                {
                    TransitionContent = _transitionContent,
                    ThumbImage = CurrentCmdExecuteType == CmdExecuteType.Execute ? "" : _thumbImage,
                }
            };

            AfterExecCmd?.Invoke(oper);
        }

        public override void AfterCPPCmd(string msg) { }

        /// <summary>
        /// 执行命令
        /// </summary>
        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel stCmd = new CommandModel();
            Delete(stCmd);
            // After deletion the preview seeks to the start of clip A.
            this._seekFrame = _beginTime;
            this._transition = null;
            return stCmd;
        }

        /// <summary>
        /// 执行撤销命令
        /// </summary>
        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel stCmd = new CommandModel();
            // Undo re-adds the same content object, then seeks to _endTime and exposes the content
            // again through Transition.
            AddTransition(stCmd);
            this._seekFrame = _endTime;
            this._transition = _transitionContent;
            return stCmd;
        }

        private void FindTransitionMaterial()
        {
            _srcMaterial = _transitionContent.RawModel;
            using (TransitionLogic transitionLogic = new TransitionLogic())
            {
                _thumbImage = transitionLogic.CreateThumbImage(_srcMaterial);
                // Only Item1 of the result is read, and it is used as clip A.
                var ret = transitionLogic.FindTransitionABClip(_transitionContent);
                var clip = ret.Item1;
                if (clip != null)
                {
                    _beginTime = clip.BeginTime;
                    _endTime = CalcSeekTime(clip);
                }
            }
        }

        /// <summary>
        /// Moves clip A's end by half the transition length toward the transition's side: Out adds
        /// Out/2, In subtracts In/2, and other types keep EndTime. For example, EndTime 200 with
        /// Out "40" gives 220, and with In "40" gives 180. Out and In are strings and must parse as
        /// integers.
        /// </summary>
        private int CalcSeekTime(AddClipContent clipA)
        {
            int endTime = clipA.EndTime;
            if (clipA != null)
            {
                if (_transitionContent.TransitionType == TransitionType.Out)
                {
                    endTime += int.Parse(_transitionContent.Out) / 2;
                }
                else if (_transitionContent.TransitionType == TransitionType.In)
                {
                    endTime -= int.Parse(_transitionContent.In) / 2;
                }
            }
            return endTime;
        }

        private void AddTransition(CommandModel stCmd)
        {
            using (TransitionLogic transitionLogic = new TransitionLogic())
            {
                var cmd = transitionLogic.AddTransition(_transitionContent);
                stCmd.Combine(cmd);
            }
        }

        private void Delete(CommandModel stCmd)
        {
            using (TransitionLogic transitionLogic = new TransitionLogic())
            {
               var cmd = transitionLogic.DeleteTransition(_transitionContent);
               stCmd.Combine(cmd);
            }
        }
    }
}

/*
 * Wraps adding one transition between two clips on a track as an undoable command, built on the
 * transition logic layer. The first Execute asks the logic to create the transition and keeps the
 * result. Later Executes replay that same content, and UnExecute deletes it. AfterExecuteCmd then
 * builds a TransitionAdd or TransitionDelete event, sending it through the callback unless the
 * command runs in batch mode. If the logic refuses the add, the command marks itself unusable, and
 * undo and the after-execute step do nothing from then on.
 */
using SelneTro.Models.Model;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Transition
{
    using SelneTro.Communication;
    using SelneTro.Models.JsonModels;
    using SelneTro.Models.Model.EnumType;
    using SelneTro.Models.OperationFlow;
    using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
    using SelneTro.ProjectService.ProfessionalTrack.Logic.Transition;
    using System;
    using System.Threading.Tasks;

    internal class BasicAddTransitionCommand : BaseCommand
    {
        /// <summary>
        /// Transition created by the first successful Execute. Later Executes re-add this same
        /// object instead of building a new one, and UnExecute deletes it.
        /// </summary>
        private TransitionContent _transitionContent;
        private Models.MaterialModel _stMaterial;
        private TransitionType _tranType;
        private double _tranTime;
        private string _thumbImage;
        private string _upThumbImage;
        /// <summary>
        /// Mirrors _transitionContent after Execute and is cleared by UnExecute. Transition
        /// therefore reads null while the command stands undone or when the add was refused.
        /// </summary>
        private TransitionContent _transition;

        private ProfessionalTrackEventEntity _projectOper;

        private string _clipA;
        private string _clipB;
        private string _trackId;

        public int SeekFrame
        {
            get
            {
                // Midpoint of the transition in frames, using integer division. For example,
                // BeginTime 100 and Duration 31 give 100 + 15 = 115. It is 0 before any successful
                // Execute.
                if (_transitionContent != null) return _transitionContent.BeginTime + _transitionContent.Duration / 2;

                return 0;
            }
        }

        public TransitionContent Transition
        {
            get { return _transition; }
        }

        public ProfessionalTrackEventEntity ProjectOper
        {
            get { return _projectOper; }
        }

        /// <summary>
        /// Cleared when the logic layer refuses the add and never set back to true, so UnExecute
        /// and AfterExecuteCmd become no-ops for this instance.
        /// </summary>
        private bool _canAddTransition = true;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="clipA"></param>
        /// <param name="clipB"></param>
        /// <param name="stMaterial"></param>
        /// <param name="tranType"></param>
        /// <param name="tranTime"></param>
        /// <param name="afterExecCmd"></param>
        public BasicAddTransitionCommand(string clipA, string clipB, string trackId, Models.MaterialModel stMaterial, TransitionType tranType,
            double tranTime, Func<ProfessionalTrackEventEntity, Task> afterExecCmd, bool isBatchUpdate = false)
            : base(afterExecCmd)
        {
            _clipA = clipA;
            _clipB = clipB;
            _trackId = trackId;

            _stMaterial = stMaterial;
            _tranType = tranType;
            _tranTime = tranTime;
            this.IsBatchUpdate = isBatchUpdate;

            InitCommand();
        }

        /// <summary>
        /// 执行命令后
        /// </summary>
        public override void AfterExecuteCmd()
        {
            if (!_canAddTransition)
            {
                return;
            }

            string thumbImage = _thumbImage;
            // The event type follows the last call: TransitionDelete after UnExecute,
            // TransitionAdd after Execute. The entity is stored in _projectOper and exposed
            // through ProjectOper even in batch mode.
            _projectOper = new ProfessionalTrackEventEntity
            {
                EventType = CurrentCmdExecuteType == CmdExecuteType.UnExecute ? ProfessionalTrackEventType.TransitionDelete : ProfessionalTrackEventType.TransitionAdd,
                EventData = new TransitionChangeEntity
                {
                    TransitionContent = _transitionContent,
                    ThumbImage = thumbImage,
                }
            };
            // In batch mode the callback is skipped, and only ProjectOper carries the event.
            if (!this.IsBatchUpdate)
            {
                this.AfterExecCmd?.Invoke(_projectOper);
            }
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        /// <summary>
        /// 执行命令
        /// </summary>
        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel stCmd = new CommandModel();
            AddTransition(stCmd);
            // Copied even when the add was refused, in which case both values are null.
            _transition = _transitionContent;

            return stCmd;
        }

        /// <summary>
        /// 执行撤销命令
        /// </summary>
        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel stCmd = new CommandModel();

            // A refused add has nothing to remove, so an empty command is returned.
            if (!_canAddTransition)
            {
                return stCmd;
            }

            Delete(stCmd);
            _transition = null;
            return stCmd;
        }

        private void InitCommand()
        {

        }

        private void AddTransition(CommandModel stCmd)
        {
            using (TransitionLogic transitionLogic = new TransitionLogic())
            {
                if (this._transitionContent == null)
                {
                    // First run: the logic builds the transition from the material, duration, type
                    // and the two clip ids, and returns it together with the command that applies
                    // it. A null result means the clips do not meet its conditions.
                    var result = transitionLogic.AddTransition(_stMaterial, _tranTime, _tranType, _clipA, _clipB);
                    if (result == null)
                    {
                        //  不满足条件 无法添加转场
                        _canAddTransition = false;
                        return;
                    }

                    _transitionContent = result.Item1;
                    stCmd.Combine(result.Item2);
                }
                else
                {
                    // Redo path: replays the stored content so the transition keeps the same
                    // object across undo and redo.
                    stCmd.Combine(transitionLogic.AddTransition(_transitionContent));
                }

                // The thumbnail is rebuilt from the material on every successful add and is read
                // later by AfterExecuteCmd.
                _thumbImage = transitionLogic.CreateThumbImage(_stMaterial);
            }
        }

        private void Delete(CommandModel stCmd)
        {
            using (TransitionLogic transitionLogic = new TransitionLogic())
            {
                // Removes the stored content, so it relies on a prior successful add.
                CommandModel cmd = transitionLogic.DeleteTransition(_transitionContent);
                stCmd.Combine(cmd);
            }
        }
    }
}

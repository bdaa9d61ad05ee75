/*
 * Wraps one inner add-transition command, built once in the constructor from two clips, a
 * material, a transition type, a duration and an index, and forwards Execute, UnExecute and both
 * follow-up callbacks to it. Each run records its direction in _executeType and returns a new
 * CommandModel merged with the inner result. Selection reads straight through to the inner
 * command, while SeekFrame is copied from it only during AfterExecuteCmd.
 */
using SelneTro.Communication;
using SelneTro.GAService;
using SelneTro.GAService.Models;
using SelneTro.GAService.Models.Material;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using System;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    /// <summary>
    /// Adds a single transition between clip A and clip B, wrapping AddTransitionCommand.
    /// </summary>
    public class TransitionAddCommand : BaseCommand
    {
        #region 变量定义
        /// <summary>
        /// Handed to the inner command; this wrapper never invokes it itself.
        /// </summary>
        private Action<ProjectOperEntity> _afterExecCmd;

        /// <summary>
        /// Holds "Execute" or "UnExecute", whichever ran last.
        /// </summary>
        private string _executeType;

        private AddClipContent _stClipContentA;

        private AddClipContent _stClipContentB;

        private MaterialModel _stMaterial;

        private TransitionType _tranType;

        private int _duration;

        /// <summary>
        /// Passed unchanged to the inner command.
        /// </summary>
        private int _index;

        private AddTransitionCommand _addTransitionCommand;

        public AddTransitionContent Selection
        {
            get
            {
                // No null check is done because the constructor always creates the inner command.
                return _addTransitionCommand.Selection;
            }
        }

        private int _seekFrame;
        public int SeekFrame
        {
            get { return this._seekFrame; }
        }
        #endregion

        public TransitionAddCommand(AddClipContent stClipContentA, AddClipContent stClipContentB, MaterialModel stMaterial, TransitionType tranType, int duration, int index, Action<ProjectOperEntity> afterExecCmd)
        {
            this._stClipContentA = stClipContentA;
            this._stClipContentB = stClipContentB;
            this._stMaterial = stMaterial;
            this._tranType = tranType;
            this._duration = duration;
            this._index = index;
            this._afterExecCmd = afterExecCmd;
            // The inner command must exist before Execute, UnExecute or Selection is used, so it
            // is built here.
            this.InitCommand();
        }


        #region override 方法
        public override void AfterExecuteCmd()
        {
            // The project is refreshed before the inner command's follow-up step runs.
            this.RefreshProject();
            this._addTransitionCommand?.AfterExecuteCmd();
            // The seek frame is read from the inner command after its follow-up step, so it is
            // valid only once AfterExecuteCmd has run.
            this._seekFrame = this._addTransitionCommand.SeekFrame;
        }

        public override void AfterCPPCmd(string msg)
        {
            this._addTransitionCommand?.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";

            // A new model is returned on every call, and the inner result is merged into it.
            CommandModel commandModel = new CommandModel();
            if (_addTransitionCommand != null)
            {
                CommandModel execRet = _addTransitionCommand.Execute();
                commandModel.Combine(execRet);
            }
            return commandModel;
        }


        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";

            CommandModel commandModel = new CommandModel();
            if (_addTransitionCommand != null)
            {
                CommandModel execRet = _addTransitionCommand.UnExecute();
                commandModel.Combine(execRet);
            }
            return commandModel;
        }
        #endregion

        #region 方法

        /// <summary>
        /// The inner command is created once, so UnExecute reverses the same instance that Execute
        /// ran.
        /// </summary>
        private void InitCommand()
        {
            // The duration is passed on as a double, because the inner command takes fractional
            // durations.
            this._addTransitionCommand = new AddTransitionCommand(this._stClipContentA, this._stClipContentB, this._stMaterial, this._tranType, this._duration, this._index, this._afterExecCmd);
        }

        #endregion
    }
}

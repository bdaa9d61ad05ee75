/*
 * Splits one timeline clip at a frame into two by composing sub-commands: a trim that shortens the
 * original clip, an add that inserts the remainder right after it, and a delete/re-add pair for
 * each transition touching the clip. All sub-commands are built once in the constructor from the
 * clip as it stands then, so redo and undo replay the same objects. Execute runs transition
 * deletes, trim, add, then transition adds, merging every result into one CommandModel, and
 * UnExecute walks that sequence backwards. AfterExecuteCmd notifies in the order of the last run,
 * while AfterCPPCmd uses the forward order.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.ProjectService.TrackOper.Logic.Transition;
using System;
using System.Collections.Generic;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    public class SplitMediaCommand : BaseCommand
    {
        #region 变量定义

        /// <summary>
        /// 媒体
        /// </summary>
        private AddClipContent _stClipContent;

        /// <summary>
        /// Callback handed to every sub-command this class builds.
        /// </summary>
        private Action<ProjectOperEntity> _afterExecCmd;

        /// <summary>
        /// Holds "Execute" or "UnExecute" after a run; before either it is null, which makes
        /// AfterExecuteCmd take its reverse-order branch.
        /// </summary>
        private string _executeType;

        /// <summary>
        /// 分割时间
        /// </summary>
        private int _splitTime;

        /// <summary>
        /// Both are created in InitCommand, so they are set for the whole life of the command.
        /// </summary>
        private MedisTrimCommand _medisTrimCommand;
        private MedisAddCommand _medisAddCommand;

        /// <summary>
        /// Each list holds at most two entries, one for the transition before the clip and one for
        /// the transition after it, and stays empty when none exist.
        /// </summary>
        private List<AddTransitionCommand> _lstAddTransitionCommand;
        private List<DeleteTransitionCommand> _lstDelTransitionCommand;

        /// <summary>
        /// Set by Execute to the frame after the original clip's end and by UnExecute back to the
        /// split frame.
        /// </summary>
        private int _seekTime;

        /// <summary>
        /// After Execute this is the selection reported by the add command; after UnExecute it is
        /// the original clip again.
        /// </summary>
        public AddClipContent Selection;
        #endregion

        /// <summary>
        /// The constructor builds everything at once; a non-numeric In or Out on the clip makes
        /// int.Parse throw here.
        /// </summary>
        public SplitMediaCommand(AddClipContent stClipContent, int splitTime, Action<ProjectOperEntity> afterExecCmd = null)
        {
            this._stClipContent = stClipContent;
            this._splitTime = splitTime;
            this._afterExecCmd = afterExecCmd;
            this.InitCommand();
        }


        #region overried方法
        /// <summary>
        /// Refreshes the project first, then notifies sub-commands in the same order they just ran,
        /// so listeners see steps in timeline order for redo and reversed order for undo.
        /// </summary>
        public override void AfterExecuteCmd()
        {
            this.RefreshProject();
            if (this._executeType == "Execute")
            {
                foreach (DeleteTransitionCommand item in this._lstDelTransitionCommand)
                {
                    item.AfterExecuteCmd();
                }
                this._medisTrimCommand.AfterExecuteCmd();
                this._medisAddCommand.AfterExecuteCmd();
                foreach (AddTransitionCommand item in this._lstAddTransitionCommand)
                {
                    item.AfterExecuteCmd();
                }
            }
            else
            {
                foreach (AddTransitionCommand item in this._lstAddTransitionCommand)
                {
                    item.AfterExecuteCmd();
                }
                this._medisAddCommand.AfterExecuteCmd();

                this._medisTrimCommand.AfterExecuteCmd();
                foreach (DeleteTransitionCommand item in this._lstDelTransitionCommand)
                {
                    item.AfterExecuteCmd();
                }
            }
        }

        /// <summary>
        /// Forwards the message to every sub-command in forward order, whatever the direction of
        /// the last run.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
            foreach (DeleteTransitionCommand item in this._lstDelTransitionCommand)
            {
                item.AfterCPPCmd(msg);
            }
            this._medisTrimCommand.AfterCPPCmd(msg);
            this._medisAddCommand.AfterCPPCmd(msg);
            foreach (AddTransitionCommand item in this._lstAddTransitionCommand)
            {
                item.AfterCPPCmd(msg);
            }
        }

        /// <summary>
        /// Old transitions are removed before the trim changes the clip's length and are re-added
        /// only after the second half exists, so no transition refers to a clip boundary that is
        /// being moved.
        /// </summary>
        public override CommandModel Execute()
        {
            this._executeType = "Execute";

            CommandModel ret = new CommandModel();
            foreach (DeleteTransitionCommand cmd in this._lstDelTransitionCommand)
            {
                CommandModel execRet = cmd.Execute();
                ret.Combine(execRet);
            }
            if (this._medisTrimCommand != null)
            {
                CommandModel execRet = this._medisTrimCommand.Execute();
                ret.Combine(execRet);
            }
            if (this._medisAddCommand != null)
            {
                CommandModel execRet = this._medisAddCommand.Execute();
                ret.Combine(execRet);
            }
            foreach (AddTransitionCommand cmd in this._lstAddTransitionCommand)
            {
                CommandModel execRet = cmd.Execute();
                ret.Combine(execRet);
            }
            // EndTime is read from the same clip object the trim command received, after all
            // sub-commands have run.
            this._seekTime = this._stClipContent.EndTime + 1;
            this.Selection = this._medisAddCommand.Selection;
            return ret;
        }


        /// <summary>
        /// Undo mirrors Execute: new transitions go first, then the added half, then the trim is
        /// reverted, and the deleted transitions come back last, once the original clip is whole
        /// again.
        /// </summary>
        public override CommandModel UnExecute()
        {
            this._executeType = "UnExecute";

            CommandModel ret = new CommandModel();
            foreach (AddTransitionCommand cmd in this._lstAddTransitionCommand)
            {
                CommandModel execRet = cmd.UnExecute();
                ret.Combine(execRet);
            }
            if (this._medisAddCommand != null)
            {
                CommandModel execRet = this._medisAddCommand.UnExecute();
                ret.Combine(execRet);
            }
            if (this._medisTrimCommand != null)
            {
                CommandModel execRet = this._medisTrimCommand.UnExecute();
                ret.Combine(execRet);
            }
            this._seekTime = this._splitTime;
            this.Selection = this._stClipContent;

            foreach (DeleteTransitionCommand cmd in this._lstDelTransitionCommand)
            {
                CommandModel execRet = cmd.UnExecute();
                ret.Combine(execRet);
            }
            return ret;
        }

        #endregion


        #region 方法
        /// <summary>
        /// Example: a clip spanning frames 100 to 199 with In "0" split at 150 gives trimHead -(199
        /// - 150 + 1) = -50, the 50 frames from 150 to 199, and newTrimIn 150 - 100 + 0 = 50, so
        /// the second half starts 50 frames into the source and keeps the original Out.
        /// </summary>
        private void InitCommand()
        {
            this._lstAddTransitionCommand = new List<AddTransitionCommand>();
            this._lstDelTransitionCommand = new List<DeleteTransitionCommand>();

            MedisTrimCommand medisTrimCommand = null;
            int trimin = int.Parse(this._stClipContent.In);
            int trimout = int.Parse(this._stClipContent.Out);
            int trimHead = -(this._stClipContent.EndTime - this._splitTime + 1);
            medisTrimCommand = new MedisTrimCommand(this._stClipContent, 0, trimHead, this._afterExecCmd, true);
            this._medisTrimCommand = medisTrimCommand;

            int newTrimIn = this._splitTime - this._stClipContent.BeginTime + trimin;
            int newTrimOut = trimout;
            // The new clip goes directly after the original clip.
            int index = this._stClipContent.Index + 1;
            double speed = ClipHelper.GetSpeed(this._stClipContent.Resource);
            // A resource string starting with "-" marks reversed playback, and this flag is
            // carried to the copy.
            bool isReverse = this._stClipContent.Resource.StartsWith("-");
            List<AddFilterContent> filterContents = new List<AddFilterContent>();
            // Every effect except "volumefadein" is copied to the second half, so a fade-in stays
            // only on the first part.
            List<AddFilterContent> otherFilterContents = this._stClipContent.EffectIds.FindAll(t => t.Title != "volumefadein");
            if (otherFilterContents.Count > 0)
            {
                filterContents.AddRange(otherFilterContents);
            }
            MedisAddCommand medisAddCommand = new MedisAddCommand(this._afterExecCmd, this._stClipContent.RawModel, filterContents, this._stClipContent.AttributeInfo, this._stClipContent.AttributeInfo.Brightness, this._stClipContent.AttributeInfo.Saturation, this._stClipContent.AttributeInfo.Contrast, this._stClipContent.AttributeInfo.LUT3D, index, speed, isReverse, this._stClipContent.Type, newTrimIn, newTrimOut);
            this._medisAddCommand = medisAddCommand;

            this.HandelTransitionA();
            this.HandelTransitionB();
        }

        /// <summary>
        /// Looks up the transition that has this clip as its second clip (empty first ID, clip ID
        /// second) and schedules its deletion plus a re-add with the same raw model, type and
        /// duration at Index - 1.
        /// </summary>
        private void HandelTransitionA()
        {
            int insertIndex = this._stClipContent.Index - 1;
            AddTransitionContent tranModelA = null;
            using (TransitionLogic hander = new TransitionLogic())
            {
                //前转场
                tranModelA = hander.FindTransition(string.Empty, this._stClipContent.ID);
            }
            // Without a transition the command lists stay unchanged for this side.
            if (tranModelA == null) //没有前转场
            {
                return;
            }
            //先删除转场
            DeleteTransitionCommand delTransCommand = new DeleteTransitionCommand(tranModelA, this._afterExecCmd);
            this._lstDelTransitionCommand.Add(delTransCommand);
            //再新增转场
            AddTransitionCommand addTranCommand = new AddTransitionCommand(tranModelA.RawModel, tranModelA.TransitionType, tranModelA.Duration, insertIndex, this._afterExecCmd);
            this._lstAddTransitionCommand.Add(addTranCommand);
        }

        /// <summary>
        /// Looks up the transition that has this clip as its first clip and re-adds it at Index +
        /// 1, the same index given to the new second half.
        /// </summary>
        private void HandelTransitionB()
        {
            int insertIndex = this._stClipContent.Index + 1;
            AddTransitionContent tranModelB = null;
            using (TransitionLogic hander = new TransitionLogic())
            {
                //Clip后转场
                tranModelB = hander.FindTransition(this._stClipContent.ID, String.Empty);
            }
            if (tranModelB == null) //没有后转场
            {
                return;
            }
            //先删除转场
            DeleteTransitionCommand delTransCommand = new DeleteTransitionCommand(tranModelB, this._afterExecCmd);
            this._lstDelTransitionCommand.Add(delTransCommand);
            //再新增转场
            AddTransitionCommand addTranCommand = new AddTransitionCommand(tranModelB.RawModel, tranModelB.TransitionType, tranModelB.Duration, insertIndex, this._afterExecCmd);
            this._lstAddTransitionCommand.Add(addTranCommand);
        }

        #endregion
    }
}

/*
 * Copies the edited properties of one transition onto every other transition in the project. The
 * constructor builds one EditTransitionCommand per other transition, recording its current
 * duration and type as the original values, and takes the end time of the edited transition's
 * first clip as the seek base. Execute runs the edit commands forward, and UnExecute runs them
 * backwards. AfterExecuteCmd notifies each sub-command, recomputes the seek frame, sends an edit
 * notification and a seek notification, and then selects the edited transition.
 */
using SelneTro.Communication;
using SelneTro.GAService;
using SelneTro.GAService.Models;
using SelneTro.GAService.Models.Material;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.ProjectService.TrackOper.Logic.Transition;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    internal class TransitionEditApplyAllCommand : BaseCommand
    {
        #region 变量
        private AddTransitionContent _clipContent;

        private readonly Dictionary<int, TransitionPropertiesModel> _originalTransitionItems = new Dictionary<int, TransitionPropertiesModel>();

        private TransitionPropertiesModel _srcEditProperties;

        /// <summary>
        /// Target properties applied to every other transition.
        /// </summary>
        private TransitionPropertiesModel _desEditProperties;

        private Action<ProjectOperEntity> _afterExecCmd;

        private string _executeType;

        private List<EditTransitionCommand> _lstEditTransitionCommand;

        private int _seekFrame;

        private int _beginTime;

        private SelectionEneity _selectionEneity;

        #endregion

        public TransitionEditApplyAllCommand(AddTransitionContent clipContent, TransitionPropertiesModel srcEditProperties, TransitionPropertiesModel desEditProperties, Action<ProjectOperEntity> afterExecCmd)
        {
            this._clipContent = clipContent;
            this._srcEditProperties = srcEditProperties;
            this._desEditProperties = desEditProperties;
            this._afterExecCmd = afterExecCmd;

            this.InitCommand();
            // Must follow the command setup; it reads the end frame of the clip named by ClipAID
            // once, at construction time.
            this.FindTransitionSeekTime();

            // Created after InitCommand and only used by SetSelection.
            _selectionEneity = new SelectionEneity();
        }

        #region overried 方法
        /// <summary>
        /// Runs after both Execute and UnExecute; the Tag lists the EditTrans array of every
        /// sub-command in list order.
        /// </summary>
        public override void AfterExecuteCmd()
        {
            this.RefreshProject();

            List<AddTransitionContent[]> tagInfo = new List<AddTransitionContent[]>();
            foreach (EditTransitionCommand cmd in this._lstEditTransitionCommand)
            {
                cmd.AfterExecuteCmd();
                tagInfo.Add(cmd.EditTrans);
            }
            // The seek frame is recomputed from the edited transition's current type and In/Out
            // values on every run.
            this._seekFrame = this.CalcSeekTime();

            this._afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.TRANINTION_EDIT,
                TransitionContent = this._clipContent,
                SeekTime = this._seekFrame,
                Tag = tagInfo
            });
            this._afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.TRANINTION_EDIT_SEEK_TIME,
                SeekTime = this._seekFrame
            });

            this.SetSelection();
        }

        public override void AfterCPPCmd(string msg)
        {
            foreach (EditTransitionCommand editCmd in this._lstEditTransitionCommand)
            {
                editCmd.AfterCPPCmd(msg);
            }
        }

        public override CommandModel Execute()
        {
            CommandModel ret = new CommandModel();
            foreach (EditTransitionCommand editCmd in this._lstEditTransitionCommand)
            {
                CommandModel execRet = editCmd.Execute();
                ret.Combine(execRet);
            }
            return ret;
        }

        /// <summary>
        /// Reverts in reverse list order so the last edit applied is the first undone.
        /// </summary>
        public override CommandModel UnExecute()
        {
            CommandModel ret = new CommandModel();
            for (int i = this._lstEditTransitionCommand.Count - 1; i >= 0; i--)
            {
                CommandModel execRet = this._lstEditTransitionCommand[i].UnExecute();
                ret.Combine(execRet);
            }
            return ret;
        }
        #endregion

        #region private 方法

        private void InitCommand()
        {
            this._lstEditTransitionCommand = new List<EditTransitionCommand>();
            this.InitPropertiesModel();
        }

        /// <summary>
        /// Both branches skip the edited transition by ID, but the DISSOLVE branch builds commands
        /// from last to first; e.g. with transitions T1, T2 and T3 and T2 edited, DISSOLVE gives
        /// [T3, T1] and other modes give [T1, T3].
        /// </summary>
        private void InitPropertiesModel()
        {
            List<AddTransitionContent> lstTransis = null;
            using (TransitionLogic handler = new TransitionLogic())
            {
                lstTransis = handler.GetAllTransition();
            }

            if (this._desEditProperties.TransitionMode == TransitionType.DISSOLVE)
            {
                for (int i = lstTransis.Count(); --i >= 0;)
                {
                    if (lstTransis.ElementAt(i).ID != _clipContent.ID)
                    {
                        // Captures each transition's current duration and type so that undo can
                        // restore them.
                        var orgModel = new TransitionPropertiesModel(lstTransis.ElementAt(i).Duration, lstTransis.ElementAt(i).TransitionType, false);
                        this._lstEditTransitionCommand.Add(new EditTransitionCommand(lstTransis.ElementAt(i), orgModel, this._desEditProperties, this._afterExecCmd, true));
                    }
                }   
            }
            else
            {
                lstTransis.ToList().ForEach(t =>
                {
                    if (t.ID != _clipContent.ID)
                    {
                        var orgModel = new TransitionPropertiesModel(t.Duration, t.TransitionType, false);
                        this._lstEditTransitionCommand.Add(new EditTransitionCommand(t, orgModel, this._desEditProperties, this._afterExecCmd, true));
                    }
                });
            }
        }

        /// <summary>
        /// 查询Seek时间
        /// </summary>
        private void FindTransitionSeekTime()
        {
            using (MediaLogic hander = new MediaLogic())
            {
                var clip = hander.FindByClipID(this._clipContent.ClipAID);
                this._beginTime = clip.EndTime;
            }
        }

        /// <summary>
        /// Example with a base of 200: DISSOLVE with Out "30" gives 215, MERGE with In "30" gives
        /// 185, and any other type gives 200; integer division makes Out "31" add 15.
        /// </summary>
        private int CalcSeekTime()
        {
            int seekFrame = this._beginTime;
            if (this._clipContent.TransitionType == TransitionType.DISSOLVE)
            {
                seekFrame += int.Parse(this._clipContent.Out) / 2;
            }
            else if (this._clipContent.TransitionType == TransitionType.MERGE)
            {
                seekFrame -= int.Parse(this._clipContent.In) / 2;
            }
            return seekFrame;
        }

        /// <summary>
        /// Clears any previous selection so only the edited transition is reported as selected.
        /// </summary>
        private void SetSelection()
        {
            this._selectionEneity.Clear();
            this._selectionEneity.AddTransitions.Add(this._clipContent);
            this._afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.Select,
                Selection = _selectionEneity,
            });
        }
        #endregion
    }
}

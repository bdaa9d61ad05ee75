/*
 * Applies one transition material between adjacent clip pairs, either every pair on the timeline
 * or the pair starting at each supplied clip. The constructor logs the use of the material and
 * builds one AddTransitionCommand per valid pair. Execute and UnExecute run that list in the same
 * order and merge the results. After either run, AfterExecuteCmd forwards to each sub-command,
 * sends their collected ProjectOper values in one batch notification, and then sends a deselect
 * carrying the selection entity.
 */
using SelneTro.Communication;
using SelneTro.GAService;
using SelneTro.GAService.Models;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    internal class TransitionApplyAllCommand : BaseCommand
    {
        #region 变量
        private Action<ProjectOperEntity> _afterExecCmd;
        /// <summary>
        /// Transition
        /// </summary>
        private MaterialModel _stMaterial;

        private string _executeType;

        /// <summary>
        /// A null or empty list switches InitCommand to the all-clips mode.
        /// </summary>
        private List<AddClipContent> _lstMedia;

        private List<AddTransitionCommand> _lstAddTransitionCommand;

        /// <summary>
        /// Filled only in selected mode, with every supplied clip; in all-clips mode it stays
        /// empty.
        /// </summary>
        private SelectionEneity _selectionEneity;


        private int _currentPoint;
        #endregion
        public TransitionApplyAllCommand(MaterialModel stMaterial, List<AddClipContent> lstMedia = null, Action<ProjectOperEntity> afterExecCmd = null)
        {
            this._stMaterial = stMaterial;
            this._afterExecCmd = afterExecCmd;
            this._lstMedia = lstMedia;
            _selectionEneity = new SelectionEneity();
            this.InitCommand();
        }


        #region override方法
        /// <summary>
        /// Refreshes the project, forwards to each sub-command, and gathers only their non-null
        /// ProjectOper values into the batch Tag.
        /// </summary>
        public override void AfterExecuteCmd()
        {
            this.RefreshProject();

            List<ProjectOperEntity> tagInfo = new List<ProjectOperEntity>();
            foreach (AddTransitionCommand cmd in this._lstAddTransitionCommand)
            {
                cmd.AfterExecuteCmd();
                if (cmd.ProjectOper != null)
                {
                    tagInfo.Add(cmd.ProjectOper);
                }
            }

            // One combined notification with status SET_CLIP_SPEED replaces separate
            // per-transition notifications.
            this._afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.SET_CLIP_SPEED,
                Tag = tagInfo
            });
            this.SetSelection();
        }

        public override void AfterCPPCmd(string msg)
        {
            foreach (AddTransitionCommand cmd in this._lstAddTransitionCommand)
            {
                cmd.AfterCPPCmd(msg);
            }
        }

        public override CommandModel Execute()
        {
            this._executeType = "Execute";

            CommandModel ret = new CommandModel();
            foreach (AddTransitionCommand cmd in this._lstAddTransitionCommand)
            {
                CommandModel execRet = cmd.Execute();
                ret.Combine(execRet);
            }
            return ret;
        }


        /// <summary>
        /// Undo walks the list in the same order as Execute.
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
            return ret;
        }
        #endregion

        #region 方法
        /// <summary>
        /// The material is logged before any command is built, including when no valid pair ends up
        /// being created.
        /// </summary>
        private void InitCommand()
        {
            RecodeOperate(this._stMaterial);
            this._lstAddTransitionCommand = new List<AddTransitionCommand>();
            if (this._lstMedia == null || this._lstMedia.Count == 0)
            {
                InitApplyAllCommand();
                return;
            }
            InitApplySelectedCommand();
        }

        /// <summary>
        /// Both loggers are optional; when either is null its call is skipped.
        /// </summary>
        private void RecodeOperate(MaterialModel material)
        {
            this._userOperate?.MeterialOperate(UserOperateLogType.Transition, material.DisplayName, OperateCommand.Use, $"Use Transit:{material.DisplayName}");

            this._gAService?.RecordBehavior(new GAService.Models.Material.UserTransitionsMaterial(material.DisplayName));
        }

        /// <summary>
        /// Clip i is paired with clip i + 1, so 4 clips yield at most 3 commands at indices 0, 1
        /// and 2; the last clip has no successor, and a pair is skipped when either side is missing
        /// or marked not found.
        /// </summary>
        private void InitApplyAllCommand()
        {
            List<AddClipContent> lstMedia = null;
            using (MediaLogic hander = new MediaLogic())
            {
                lstMedia = hander.GetAllClip();
            }

            // Every transition created here uses the OVERLAP type with a duration of 1.0.
            TransitionType tranType = TransitionType.OVERLAP;
            double time = 1.0;
            for (int i = 0; i < lstMedia.Count; i++)
            {
                //媒体素材生成AOE和轨道工程clip时，可能会速度过慢导致clip生成失败，因此这里需要判断素材加载是否正常
                AddClipContent clipA = lstMedia[i];

                AddClipContent clipB = null;
                if (i + 1 < lstMedia.Count)
                {
                    clipB = lstMedia[i + 1];
                }

                if (clipA != null && !clipA.RawModel.IsNotFound
                    && clipB != null && !clipB.RawModel.IsNotFound)
                {
                    AddTransitionCommand addTranCommand = new AddTransitionCommand(clipA, clipB, this._stMaterial, tranType, time, i, this._afterExecCmd, true);
                    this._lstAddTransitionCommand.Add(addTranCommand);
                }
            }
        }

        /// <summary>
        /// The successor of each supplied clip is looked up by Index + 1 in the project; the clip
        /// is still added to the selection even when no transition is created for it.
        /// </summary>
        private void InitApplySelectedCommand()
        {
            TransitionType tranType = TransitionType.OVERLAP;
            double time = 1.0;
            using (MediaLogic hander = new MediaLogic())
            {
                foreach (AddClipContent clip in this._lstMedia)
                {
                    int clipAIndex = clip.Index;
                    AddClipContent clipA = clip;
                    AddClipContent clipB = hander.FindByIndex(clipAIndex + 1);
                    if (clipA != null && !clipA.RawModel.IsNotFound
                        && clipB != null && !clipB.RawModel.IsNotFound)
                    {
                        AddTransitionCommand addTranCommand = new AddTransitionCommand(clipA, clipB, this._stMaterial, tranType, time, clipAIndex, this._afterExecCmd, true);
                        this._lstAddTransitionCommand.Add(addTranCommand);
                    }
                    this._selectionEneity.AddClips.Add(clip);
                }
            }
        }

        /// <summary>
        /// Sends DESELECT with the collected selection entity.
        /// </summary>
        private void SetSelection()
        {
            this._afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.DESELECT,
                Selection = _selectionEneity,
            });
        }
        #endregion
    }
}

/*
 * Undoable command that puts a transition between the clip at a given index and the next clip, or
 * swaps the material of a transition already there. At construction it finds the two neighbouring
 * clips and any transition between them. If a transition exists, its material is kept as the
 * source, so Execute replaces it and UnExecute restores it. Otherwise Execute adds a transition
 * and UnExecute deletes it. AfterExecuteCmd must run after Execute or UnExecute, because it reads
 * the direction they record to compute the seek frame and to build the entity passed to the
 * callback.
 */
using System;
using SelneTro.Communication;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.ProjectService.TrackOper.Logic.Transition;
using SelneTro.Models;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.JsonModels;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    class AddTransitionCommand : BaseCommand
    {
        /// <summary>
        /// Clip A sits at _index and clip B at _index + 1 when the second constructor looks them
        /// up. If either is null, no existing transition is searched and CalcSeekTime leaves the
        /// seek frame alone.
        /// </summary>
        private AddClipContent _stClipContentA;
        private AddClipContent _stClipContentB;
        /// <summary>
        /// Execute sets this to the transition content. UnExecute sets it to the content only when
        /// it restored a replaced material, and to null otherwise.
        /// </summary>
        public AddTransitionContent Selection;
        /// <summary>
        /// Holds the transition found at construction or the one AddTransition created.
        /// ReplaceTransition writes indexes into this same object, and Delete removes it.
        /// </summary>
        private AddTransitionContent _transitionContent;
        /// <summary>
        /// _stMaterial is the requested material. _srcMaterial is the material the existing
        /// transition held, or null when none existed, and that null check picks add or replace in
        /// both directions.
        /// </summary>
        private MaterialModel _stMaterial;
        private MaterialModel _srcMaterial;
        private Action<ProjectOperEntity> _afterExecCmd;
        /// <summary>
        /// Holds "Execute" or "UnExecute", whichever ran last. AfterExecuteCmd and CalcSeekTime
        /// branch on it.
        /// </summary>
        private string _executeType;
        private int _index;
        private TransitionType _tranType;
        private double _duration;
        /// <summary>
        /// Thumbnail of the material most recently applied, sent as the entity's Tag.
        /// </summary>
        private string _thumbImage;
        private string _upThumbImage;
        private int _seekFrame;

        public int SeekFrame
        {
            get { return _seekFrame; }
        }

        private ProjectOperEntity _projectOper;

        public ProjectOperEntity ProjectOper
        {
            get { return _projectOper; }
        }

        /// <summary>
        /// Cleared only when TransitionLogic.AddTransition returns null. After that, UnExecute
        /// returns an empty command and AfterExecuteCmd does nothing.
        /// </summary>
        private bool _canAddTransition = true;

        /// <summary>
        /// The caller supplies the clips here. The existing transition is searched at once, so the
        /// source material reflects the timeline at construction, not at Execute.
        /// </summary>
        public AddTransitionCommand(AddClipContent stClipContentA, AddClipContent stClipContentB, MaterialModel stMaterial,
            TransitionType tranType, double duration, int index,
            Action<ProjectOperEntity> afterExecCmd, bool isBatchUpdate = false)
        {
            this._stClipContentA = stClipContentA;
            this._stClipContentB = stClipContentB;
            this._stMaterial = stMaterial;
            this._tranType = tranType;
            this._duration = duration;
            this._index = index;
            this._afterExecCmd = afterExecCmd;
            IsBatchUpdate = isBatchUpdate;
            FindTransitionMaterial();
        }

        /// <summary>
        /// 添加转场、单独替换转场使用
        /// </summary>
        public AddTransitionCommand(MaterialModel stMaterial, TransitionType tranType, double duration, int index,
            Action<ProjectOperEntity> afterExecCmd = null,bool findClipContentAB=true, bool isBatchUpdate = false)
        {
            this._stMaterial = stMaterial;
            this._tranType = tranType;
            this._duration = duration;
            this._index = index;
            this._afterExecCmd = afterExecCmd;
            IsBatchUpdate = isBatchUpdate;
            // When this is false both clips stay null, so FindTransitionMaterial finds nothing and
            // Execute always adds a new transition.
            if (findClipContentAB)
            {
                FindClipContentAB();
            }
            FindTransitionMaterial();
        }


        public override void AfterExecuteCmd()
        {
            if (!_canAddTransition)
                return;
            CalcSeekTime();
            // Adding and replacing both report ReplaceTransition. Only the undo of an add, where
            // there is no source material, reports DeleteTransition.
            _projectOper = new ProjectOperEntity {Status = ProjectOperStatus.ReplaceTransition, TransitionContent = _transitionContent};
            var thumbImg = _thumbImage;
            if (_executeType == "UnExecute" && _srcMaterial == null)
            {
                thumbImg = _upThumbImage;
                _projectOper.Status = ProjectOperStatus.DeleteTransition;
            }
            _projectOper.Tag = thumbImg;
            // In batch mode the callback is skipped, but the entity is still built and can be read
            // through ProjectOper.
            if (!IsBatchUpdate)
            {
                _afterExecCmd?.Invoke(_projectOper);
            }
        }


        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";

            CommandModel stCmd = new CommandModel();
            if (_srcMaterial == null)
            {
                AddTransition(stCmd);
            }
            else
            {
                ReplaceTransition(stCmd, _stMaterial);
            }
            
            Selection = _transitionContent;
            return stCmd;
        }


        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";

            CommandModel stCmd = new CommandModel();
            if (!_canAddTransition)
                return stCmd;
            // Undoing a replace reapplies the original material. Undoing an add deletes the
            // transition that Execute created.
            if (_srcMaterial != null)
            {
                ReplaceTransition(stCmd, _srcMaterial);
            }
            else
            {
                Delete(stCmd);
            }
            if (_stClipContentA != null)
            {
                _seekFrame = _stClipContentA.EndTime;
            }

            Selection = _srcMaterial != null ? _transitionContent : null;

            return stCmd;
        }


        /// <summary>
        /// Starts from clip A's end frame and moves it by half the transition length. Mix adds half
        /// of Out and Over subtracts half of In. Example: A ends at 300 with "50" gives 325 for Mix
        /// and 275 for Over. Undoing an add keeps A's end frame. In and Out must be integer text,
        /// or int.Parse throws.
        /// </summary>
        private void CalcSeekTime()
        {
            if (_stClipContentA != null)
            {
                _seekFrame = _stClipContentA.EndTime;
                if (_executeType == "UnExecute")
                {
                    if (_srcMaterial == null)  //删除转场
                        return;
                }
                if (_transitionContent.TransitionType == TransitionType.Mix)
                {
                    _seekFrame = _seekFrame + int.Parse(_transitionContent.Out) / 2;
                }
                else if (_transitionContent.TransitionType == TransitionType.Over)
                {
                    _seekFrame = _seekFrame - int.Parse(_transitionContent.In) / 2;
                }
            }
        }

        /// <summary>
        /// Finds the transition between A and B by their IDs. If one is found, its RawModel becomes
        /// the source material, which makes a later Execute a replace.
        /// </summary>
        private void FindTransitionMaterial()
        {
            if (_stClipContentA == null || _stClipContentB == null)
                return;
            using (TransitionLogic logic = new TransitionLogic())
            {
                _transitionContent = logic.FindTransition(_stClipContentA.ID, _stClipContentB.ID);
                if (_transitionContent != null)
                {
                    _srcMaterial = _transitionContent.RawModel;
                    _thumbImage = logic.CreateThumbImage(_srcMaterial);
                }
            }
        }

        private void FindClipContentAB()
        {
            using (MediaLogic logic = new MediaLogic())
            {
                _stClipContentA = logic.FindByIndex(_index);
                _stClipContentB = logic.FindByIndex(_index + 1);
            }
        }


        private void AddTransition(CommandModel stCmd)
        {
            using (TransitionLogic logic = new TransitionLogic())
            {
                // Returns the new transition content and the engine command as a pair. A null
                // result leaves stCmd empty and disables undo and the callback.
                var clipcmdTranstion = logic.AddTransition(_stMaterial, _duration, _tranType, _index);
                if (clipcmdTranstion == null)
                {
                    _canAddTransition = false;
                    return;
                }
                _transitionContent = clipcmdTranstion.Item1;
                stCmd.Combine(clipcmdTranstion.Item2);
                _thumbImage = logic.CreateThumbImage(_stMaterial);
            }
        }

        private void ReplaceTransition(CommandModel stCmd, MaterialModel materialModel)
        {
            // Changes the shared _transitionContent, so these indexes remain on it for later
            // calls.
            var transitionObj = _transitionContent;
            transitionObj.Index_A = _index;
            transitionObj.Index_B = (_index + 1);
            using (TransitionLogic logic = new TransitionLogic())
            {
                var cmd = logic.ReplaceTransition(transitionObj, materialModel);
                stCmd.Combine(cmd);
                _thumbImage = logic.CreateThumbImage(materialModel);
            }
        }

        private void Delete(CommandModel stCmd)
        {
            using (TransitionLogic logic = new TransitionLogic())
            {
                var cmd = logic.DeleteTransition(_transitionContent);
                stCmd.Combine(cmd);
            }
        }
    }
}

/*
 * Splits one timeline clip into several pieces as a single undoable batch. The constructor builds
 * all child commands up front: the first split entry becomes a trim of the original clip, each
 * later entry becomes an add command for a new clip at the next index, and a transition after the
 * clip is set to be deleted and re-added after the last piece. Execute runs these children in that
 * order and UnExecute runs them in reverse, merging their CommandModel results into one.
 * AfterExecuteCmd then forwards to the children in the matching order, reports a seek time and
 * sets the selection.
 */
using SelneTro.Communication;
using SelneTro.GAService.Models;
using SelneTro.GAService.Models.Material;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.TrackOper.Logic.Transition;
using System;
using System.Collections.Generic;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    /// <summary>
    /// 全分割操作
    /// </summary>
    class FullSplitMediaCommand : BaseCommand
    {
        /// <summary>
        /// The clip being split; its Index, In, Out, BeginTime, ID and effects seed every child
        /// command.
        /// </summary>
        private AddClipContent _clipContent = null;

        /// <summary>
        /// One entry per resulting piece, in timeline order; Item1 and Item2 are the piece's in and
        /// out points.
        /// </summary>
        private List<Tuple<int, int, string, string>> _lstSplitTime = null;
        private Action<ProjectOperEntity> _afterExecCmd = null;
        /// <summary>
        /// Shortens the original clip to the first piece; created only when the split list has at
        /// least one entry.
        /// </summary>
        private MedisTrimCommand _trimMediaCommand = null;
        /// <summary>
        /// Add commands for the second and later pieces, in split order; empty when the split list
        /// has a single entry.
        /// </summary>
        private List<MedisAddCommand> _lstAddCommand = null;
        /// <summary>
        /// Set only when a transition is found with the clip ID as its first lookup key; together
        /// with _addTransitionCommand it moves that transition past the new pieces.
        /// </summary>
        private DeleteTransitionCommand _deleteTransitionCommand = null;
        private AddTransitionCommand _addTransitionCommand = null;
        /// <summary>
        /// Transition found with the clip ID as second lookup key; only used to shift
        /// _transitionEndTime.
        /// </summary>
        private AddTransitionContent _upTransitionContent = null;// 转场
        /// <summary>
        /// Clip BeginTime plus the Out of the preceding transition when that transition is Life or
        /// Right type; used as the seek time after undo.
        /// </summary>
        private int _transitionEndTime = 0;

        /// <summary>
        /// "Execute" or "UnExecute", set by the last call so AfterExecuteCmd and SetSelection know
        /// which direction just ran.
        /// </summary>
        private string _executeType = "";
        private SelectionEneity _selectionEneity = null;
        private int _seekTime = 0;

        public FullSplitMediaCommand(AddClipContent clipContent, List<Tuple<int, int, string, string>> lstSplitTime, Action<ProjectOperEntity> afterExecCmd)
        {
            _clipContent = clipContent;
            _lstSplitTime = lstSplitTime;
            _afterExecCmd = afterExecCmd;
            // Must be set before InitCommand, because HandelTransition adds the transition offset
            // to this value.
            this._transitionEndTime = _clipContent.BeginTime;
            InitCommand();
            this._selectionEneity = new SelectionEneity();
        }

        public override void AfterExecuteCmd()
        {
            // Default seek time, kept only when Execute created no add commands.
            _seekTime = _clipContent.BeginTime;
            switch (_executeType)
            {
                // Callbacks follow the Execute order: trim, transition delete, added pieces,
                // transition add.
                case "Execute":
                    _trimMediaCommand?.AfterExecuteCmd();
                    _deleteTransitionCommand?.AfterExecuteCmd();
                    for (int i = 0; i < _lstAddCommand.Count; i++)
                    {
                        var item = _lstAddCommand[i];
                        if (i == 0)
                        {
                            // The SeekFrame reported by the first added piece becomes the seek
                            // time.
                            _seekTime = item.SeekFrame;
                        }
                        item.AfterExecuteCmd();
                    }
                    _addTransitionCommand?.AfterExecuteCmd();
                    break;
                // Reached after UnExecute; callbacks follow the UnExecute order.
                default:
                    {
                        _addTransitionCommand?.AfterExecuteCmd();
                        foreach (var item in _lstAddCommand)
                        {
                            item.AfterExecuteCmd();
                        }
                        _trimMediaCommand?.AfterExecuteCmd();
                        _deleteTransitionCommand?.AfterExecuteCmd();
                    }
                    break;
            }
            // After undo the seek time is the clip start shifted by the preceding transition,
            // overriding the value chosen above.
            if (_executeType == "UnExecute")
            {
                _seekTime = this._transitionEndTime;
            }
            // Two notifications with the same seek time: one carrying the original clip for the
            // split, then a request to reselect the track clip.
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.SplitMedia,
                ClipContent = this._clipContent,
                SeekTime = _seekTime
            });
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.RepeatSelectTrackClip,
                SeekTime = _seekTime
            });
            SetSelection();
        }

        /// <summary>
        /// Forwards the message to every child in undo order, skipping children that were not
        /// created.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
            _addTransitionCommand?.AfterCPPCmd(msg);
            foreach (var item in _lstAddCommand)
            {
                item.AfterCPPCmd(msg);
            }
            _trimMediaCommand?.AfterCPPCmd(msg);
            _deleteTransitionCommand?.AfterCPPCmd(msg);
        }

        /// <summary>
        /// The down transition is removed before pieces are inserted and re-added only once the
        /// last piece exists.
        /// </summary>
        public override CommandModel Execute()
        {
            _executeType = "Execute";
            var cmdModel = new CommandModel();

            if (_trimMediaCommand != null)
            {
                CommandModel cmd = _trimMediaCommand.Execute();
                cmdModel.Combine(cmd);
            }
            if (_deleteTransitionCommand != null)
            {
                CommandModel cmd = _deleteTransitionCommand.Execute();
                cmdModel.Combine(cmd);
            }

            foreach (var item in _lstAddCommand)
            {
                CommandModel cmd = item.Execute();
                cmdModel.Combine(cmd);
            }
            if (_addTransitionCommand != null)
            {
                CommandModel cmd = _addTransitionCommand.Execute();
                cmdModel.Combine(cmd);
            }

            return cmdModel;
        }

        /// <summary>
        /// Reverses Execute: removes the re-added transition, removes the added pieces, restores
        /// the original clip length, then restores the deleted transition.
        /// </summary>
        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            var cmdModel = new CommandModel();

            if (_addTransitionCommand != null)
            {
                CommandModel cmd = _addTransitionCommand.UnExecute();
                cmdModel.Combine(cmd);
            }
            foreach (var item in _lstAddCommand)
            {
                CommandModel cmd = item.UnExecute();
                cmdModel.Combine(cmd);
            }
            if (_trimMediaCommand != null)
            {
                CommandModel cmd = _trimMediaCommand.UnExecute();
                cmdModel.Combine(cmd);
            }
            if (_deleteTransitionCommand != null)
            {
                CommandModel cmd = _deleteTransitionCommand.UnExecute();
                cmdModel.Combine(cmd);
            }
            return cmdModel;
        }

        private void InitCommand()
        {
            RecodeOperate(_clipContent.RawModel);
            _lstAddCommand = new List<MedisAddCommand>();

            InitFullSplit();
            // Runs after InitFullSplit; it reads _lstSplitTime only to compute the last piece's
            // index.
            HandelTransition();
        }

        private void RecodeOperate(MaterialModel material)
        {
            // Each record is skipped when its service is null.
            _userOperate?.GeneralOperate("full split operate", $"{material.FileName} execute full split operate");
            _gAService?.RecordBehavior(new MaterialSplitModel());
        }

        /// <summary>
        /// 全分割初始化
        /// </summary>
        private void InitFullSplit()
        {
            // Tracks the timeline index of each new piece, starting at the original clip.
            int index = _clipContent.Index;
            // int.Parse throws on a non-numeric In or Out, so construction fails for such a clip.
            int ompIn = int.Parse(_clipContent.In);
            int ompOut = int.Parse(_clipContent.Out);

            for (int i = 0; i < _lstSplitTime.Count; i++)
            {
                var item = _lstSplitTime[i];
                int in_iIn = item.Item1;
                int in_iOut = item.Item2;

                // The first piece reuses the original clip with its left edge unchanged and its
                // right edge moved by the piece's out minus the clip's out. Example: clip Out 400
                // and first entry (100, 199) give a right trim of 199 - 400 = -201.
                if (i == 0)
                {
                    // Trim
                    _trimMediaCommand = new MedisTrimCommand(_clipContent, 0, in_iOut - ompOut, _afterExecCmd);
                }
                else
                {
                    // Each later piece goes one index past the previous one; with Index 3 and
                    // three entries the pieces sit at 3, 4 and 5. The last flag is true only for
                    // the final entry.
                    index += 1;
                    MedisAddCommand addCommand = InitAddCommand(this._clipContent, in_iIn, in_iOut, index, i + 1 == _lstSplitTime.Count);
                    _lstAddCommand.Add(addCommand);
                }
            }
        }

        /// <summary>
        /// 初始化添加命令
        /// </summary>
        /// <param name="in_stClipContent"></param>
        /// <param name="in_iIn"></param>
        /// <param name="in_iOut"></param>
        /// <param name="in_iIndex"></param>
        private MedisAddCommand InitAddCommand(AddClipContent in_stClipContent, int in_iIn, int in_iOut, int in_iIndex, bool in_bLast = true)
        {
            // Every piece inherits the clip's speed, and upDown is true when the Resource string
            // starts with "-".
            double speed = ClipHelper.GetSpeed(in_stClipContent.Resource);
            bool upDown = in_stClipContent.Resource.StartsWith("-") ? true : false;

            // volumefadein is dropped from every added piece, volumefadeout is kept only when
            // in_bLast is true, and other effects are copied as they are.
            var lstClipEffects = new List<AddFilterContent>();
            foreach (var item in in_stClipContent.EffectIds)
            {
                if (item.Title == "volumefadein")
                {
                    continue;
                }

                if (item.Title == "volumefadeout")
                {
                    if (!in_bLast)
                    {
                        continue;
                    }
                }

                lstClipEffects.Add(item);
            }

            // Raw material, attributes, colour settings, LUT and type come from the original clip;
            // only the index, in and out differ per piece.
            return new MedisAddCommand(_afterExecCmd,
                    in_stClipContent.RawModel,
                    lstClipEffects,
                    in_stClipContent.AttributeInfo,
                    in_stClipContent.AttributeInfo.Brightness,
                    in_stClipContent.AttributeInfo.Saturation,
                    in_stClipContent.AttributeInfo.Contrast,
                    in_stClipContent.AttributeInfo.LUT3D,
                    in_iIndex,
                    speed,
                    upDown,
                    in_stClipContent.Type,
                    in_iIn,
                    in_iOut);
        }

        private void HandelTransition()
        {
            var index = _clipContent.Index;
            bool bDouble = false;
            AddTransitionContent downTransitionContent = null;// 下面转场
            using (TransitionLogic transitionLogic = new TransitionLogic())
            {
                _upTransitionContent = transitionLogic.FindTransition("", _clipContent.ID);

                downTransitionContent = transitionLogic.FindTransition(_clipContent.ID, "");
            }
            if (_upTransitionContent != null)
            {
                _transitionEndTime += CalcTranOut(_upTransitionContent);
            }

            // lastIndex = Index + entries - 1 points at the final piece, e.g. Index 3 with three
            // entries gives 5, matching the last add command; a null list leaves it 0.
            if (downTransitionContent != null)
            {
                var lastIndex = 0;
                if (_lstSplitTime != null)
                {
                    lastIndex = index + _lstSplitTime.Count - 1;
                }
                _deleteTransitionCommand = new DeleteTransitionCommand(downTransitionContent, _afterExecCmd);

                // bDouble is always false here; the transition keeps its raw model, type and
                // duration.
                _addTransitionCommand = new AddTransitionCommand(downTransitionContent.RawModel
                    , downTransitionContent.TransitionType
                    , downTransitionContent.Duration
                    , lastIndex
                    , _afterExecCmd
                    , bDouble
                    , false);
            }
        }

        /// <summary>
        /// Returns the parsed Out only for Life and Right transitions and 0 for any other type.
        /// </summary>
        private int CalcTranOut(AddTransitionContent transition)
        {
            int transitionEndTime = 0;
            switch (transition.TransitionType)
            {
                case TransitionType.Life:
                case TransitionType.Right:
                    {
                        transitionEndTime = int.Parse(transition.Out);
                    }
                    break;
            }
            return transitionEndTime;
        }

        private void SetSelection()
        {
            this._selectionEneity.Clear();
            if (_executeType == "Execute")
            {
                // After a split the first added piece's Selection is selected, if it has one.
                MedisAddCommand medisAddCommand = this._lstAddCommand[0];
                if (medisAddCommand.Selection != null)
                {
                    this._selectionEneity.AddClips.Add(medisAddCommand.Selection);
                }
            }
            else
            {
                // After undo the original clip is selected again.
                this._selectionEneity.AddClips.Add(_clipContent);
            }

            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.SetSelection,
                Selection = this._selectionEneity
            });
        }
    }
}

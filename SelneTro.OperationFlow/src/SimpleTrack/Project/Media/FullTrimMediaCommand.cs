/*
 * Trims a clip to a new in/out window as one undoable batch, together with the edits the trim
 * causes. The constructor turns the requested offsets into left and right trim amounts and, unless
 * both are zero, builds the media trim, the text and animation updates or deletions that follow
 * from it, and an audio fade update. Execute and UnExecute run those children in the same order,
 * add a placeholder-media command built on the first Execute, and finish with a refresh of every
 * video transition. AfterExecuteCmd notifies the children, reports a seek time at the clip start
 * after any preceding transition, and selects the clip.
 */
using SelneTro.Communication;
using SelneTro.GAService.Models;
using SelneTro.GAService.Models.Material;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.SimpleTrack.Project.Animation;
using SelneTro.OperationFlow.SimpleTrack.Project.PlaceholderMedia;
using SelneTro.OperationFlow.SimpleTrack.Project.Text;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.ProjectService.TrackOper.Logic.Transition;
using System;
using System.Collections.Generic;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    /// <summary>
    /// 全剪切
    /// </summary>
    class FullTrimMediaCommand : BaseCommand
    {
        private AddClipContent _clipContent = null;
        /// <summary>
        /// Absolute in and out on the source after the trim; both stay 0 when the requested window
        /// is too short.
        /// </summary>
        private int _newIn = 0;
        private int _newOut = 0;
        private Action<ProjectOperEntity> _afterExecCmd = null;
        /// <summary>
        /// Offsets for the left and right edges; both 0 means no child trim commands are built.
        /// </summary>
        private int _trimLeft = 0;
        private int _trimRight = 0;

        private string _executeType = "";
        /// <summary>
        /// Never changed in the shown code, so the audio fade calculation always receives true.
        /// </summary>
        private bool _bFadeOut = true;
        private MedisTrimCommand _medisTrimCommand = null;
        private AudioEditCommand _medisAudioEditCommand = null;
        private List<BaseCommand> _lstTextAnimationCommand = null;
        /// <summary>
        /// Built on the first Execute rather than in the constructor.
        /// </summary>
        private BaseCommand _placeholderMediaCommand = null;
        private AddTransitionContent _upTransitionContent = null;// 转场
        private int _transitionEndTime = 0;
        private SelectionEneity _selectionEneity = null;
        private int _seekTime = 0;
        /// <summary>
        /// Set once the placeholder command exists, so a redo after undo reuses that command.
        /// </summary>
        private bool _onitPlaceholderMedia = false;

        public FullTrimMediaCommand(AddClipContent clipContent, int newIn, int newOut, Action<ProjectOperEntity> afterExecCmd)
        {
            _clipContent = clipContent;
            _afterExecCmd = afterExecCmd;
            CalNewInOut(newIn, newOut);
            // Set before InitCommand, which adds the preceding transition's offset to it.
            this._transitionEndTime = _clipContent.BeginTime;
            InitCommand();

            this._selectionEneity = new SelectionEneity();
        }

        public override void AfterExecuteCmd()
        {
            // Same seek time after execute and undo: clip start plus the preceding transition's
            // offset.
            _seekTime = _transitionEndTime;
            _medisTrimCommand?.AfterExecuteCmd();
            _medisAudioEditCommand?.AfterExecuteCmd();
            // The list is created at the start of InitCommand, so it is empty rather than null
            // when no trim was set up.
            foreach (var item in _lstTextAnimationCommand)
            {
                item.AfterExecuteCmd();
            }
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.MedisTrim,
                ClipContent = this._clipContent,
                SeekTime = _seekTime
            });
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.RepeatSelectTrackClipAfterTrim,
                SeekTime = _seekTime
            });
            SetSelection();
        }

        /// <summary>
        /// Messages are not forwarded to any child.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            var cmdModel = new CommandModel();

            if (_medisTrimCommand != null)
            {
                CommandModel trimCmd = _medisTrimCommand.Execute();
                cmdModel.Combine(trimCmd);
            }
            if (_medisAudioEditCommand != null)
            {
                CommandModel trimCmd = _medisAudioEditCommand.Execute();
                cmdModel.Combine(trimCmd);
            }
            // Puts the placeholder update into the first Execute's batch; later calls keep the
            // same command.
            InitPlaceholderMedia();
            if (_placeholderMediaCommand != null)
            {
                CommandModel trimCmd = _placeholderMediaCommand.Execute();
                cmdModel.Combine(trimCmd);
            }
            foreach (var item in _lstTextAnimationCommand)
            {
                CommandModel cmd = item.Execute();
                cmdModel.Combine(cmd);
            }
            // Every video transition is recomputed after the edits and appended last, in Execute
            // and in UnExecute alike.
            var updateTransitionCmdModel = UpdateAllVideoTransition();
            cmdModel.Combine(updateTransitionCmdModel);

            return cmdModel;
        }

        /// <summary>
        /// Undoes the children in the same order Execute ran them, then refreshes the transitions
        /// again.
        /// </summary>
        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            var cmdModel = new CommandModel();
            if (_medisTrimCommand != null)
            {
                CommandModel trimCmd = _medisTrimCommand.UnExecute();
                cmdModel.Combine(trimCmd);
            }
            if (_medisAudioEditCommand != null)
            {
                CommandModel trimCmd = _medisAudioEditCommand.UnExecute();
                cmdModel.Combine(trimCmd);
            }
            if (_placeholderMediaCommand != null)
            {
                CommandModel trimCmd = _placeholderMediaCommand.UnExecute();
                cmdModel.Combine(trimCmd);
            }
            foreach (var item in _lstTextAnimationCommand)
            {
                CommandModel cmd = item.UnExecute();
                cmdModel.Combine(cmd);
            }

            var updateTransitionCmdModel = UpdateAllVideoTransition();
            cmdModel.Combine(updateTransitionCmdModel);
            return cmdModel;
        }

        private void InitCommand()
        {
            // Created first so the loops in Execute, UnExecute and AfterExecuteCmd see an empty
            // list when this method returns early.
            _lstTextAnimationCommand = new List<BaseCommand>();
            RecodeOperate(_clipContent.RawModel);
            // Logging and the transition lookup run even when no trim follows, so the seek time
            // still includes the transition offset.
            FindUpTransition();
            // Both offsets are 0 when the window was too short or matches the current one; then no
            // trim, text or audio commands exist.
            if (_trimLeft == 0 && _trimRight == 0)
            {
                return;
            }
            _medisTrimCommand = new MedisTrimCommand(_clipContent, _trimLeft, _trimRight, _afterExecCmd, false);

            InitTextAnimationCommand();
            InitUpdateMedisAudioCommand();
        }

        private void RecodeOperate(MaterialModel material)
        {
            _userOperate?.GeneralOperate("full trim operate", $"{material.FileName} execute full trim operate");
            _gAService?.RecordBehavior(new MaterialFullTrimModel());
        }

        /// <summary>
        /// 计算全修剪变更后的入点与出点
        /// </summary>
        private void CalNewInOut(int newIn, int newOut)
        {
            // newIn and newOut are offsets from the current In, not absolute positions.
            int in_stmIn = int.Parse(_clipContent.In);
            int in_stmOut = int.Parse(_clipContent.Out);
            int durationFixed = newOut - newIn;
            // The window must span at least TimeConverter.GetMinFPS() positions inclusive;
            // otherwise every field stays 0 and nothing is trimmed.
            if (durationFixed + 1 >= TimeConverter.GetMinFPS())
            {
                //  计算全修剪变更后的入点与出点
                this._newIn = in_stmIn + newIn;
                // Example: In 100, Out 400, newIn 20, newOut 250 give _newIn 120 and _newOut 350,
                // so _trimLeft 20 and _trimRight 350 - 400 = -50.
                this._newOut = this._newIn + durationFixed;

                //  计算Trim左右两边在素材上的对应偏移
                this._trimLeft = this._newIn - in_stmIn;
                this._trimRight = this._newOut - in_stmOut;
            }
        }

        #region TextAnimation

        private void InitTextAnimationCommand()
        {
            AddClipContent clipContent = this._clipContent;
            List<TextAnimationEntity> list;
            using (TrackLogic trackLogic = new TrackLogic())
            {
                // TrackLogic decides which text and animation clips the trim amounts affect.
                list = trackLogic.FindTextAnimationChangeByTrimMedia(clipContent, this._trimLeft, this._trimRight);
            }
            list.ForEach((TextAnimationEntity item) =>
            {
                // Update entries get new begin and end times; Delete entries become a delete
                // command for Text or Animation clips, and any other action or material type adds
                // nothing. Each return only ends the current lambda call.
                if (item.Action == TextAnimationAction.Update)
                {
                    _lstTextAnimationCommand.Add(new UpdateTextAnimationBeginEndTimeCommand(item.ClipContent, item.BeginTime, item.EndTime, _afterExecCmd));
                    return;
                }
                if (item.Action == TextAnimationAction.Delete)
                {
                    if (item.ClipContent.RawModel._Type == MaterialType.Text)
                    {
                        _lstTextAnimationCommand.Add(new DeleteTextCommand(item.ClipContent, this._afterExecCmd));
                        return;
                    }
                    if (item.ClipContent.RawModel._Type == MaterialType.Animation)
                    {
                        _lstTextAnimationCommand.Add(new DeleteAnimationCommand(item.ClipContent, this._afterExecCmd));
                        return;
                    }
                }
            });
        }
        #endregion

        private void InitUpdateMedisAudioCommand()
        {
            // 更新音频淡入淡出时间
            Tuple<AudioEditPropertiesModel, AudioEditPropertiesModel> audioProperties = null;
            using (MediaLogic mediaLogic = new MediaLogic())
            {
                // Fades are recalculated from the new absolute in and out; a null result means no
                // audio command.
                audioProperties = mediaLogic.CalcAudioFadeInOutBySetTrim(_clipContent, _newIn, _newOut, _bFadeOut);
            }
            if (audioProperties != null)
            {
                _medisAudioEditCommand = new AudioEditCommand(_clipContent, audioProperties.Item1, audioProperties.Item2, _afterExecCmd);
            }
        }

        private void FindUpTransition()
        {
            using (TransitionLogic transitionLogic = new TransitionLogic())
            {
                _upTransitionContent = transitionLogic.FindTransition("", _clipContent.ID);
            }

            if (_upTransitionContent != null)
            {
                // Only the preceding transition's Out for Life or Right types moves the seek time.
                _transitionEndTime += CalcTranOut(_upTransitionContent);
            }
        }

        /// <summary>
        /// Out is parsed only for Life and Right transitions; any other type contributes 0.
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

        private void InitPlaceholderMedia()
        {
            if (_onitPlaceholderMedia)
            {
                return;
            }
            _onitPlaceholderMedia = true;
            // The returned command may be null, and Execute and UnExecute then skip it.
            _placeholderMediaCommand = PlaceholderMediaOper.UpdatePlaceholderMedia(_afterExecCmd);
        }

        private void SetSelection()
        {
            this._selectionEneity.Clear();
            // The trimmed clip stays selected after both execute and undo.
            this._selectionEneity.AddClips.Add(_clipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.SetSelection,
                Selection = this._selectionEneity
            });
        }

        private CommandModel UpdateAllVideoTransition()
        {
            // The TransitionLogic is disposed once its command model is returned.
            using (TransitionLogic transitionLogic = new TransitionLogic())
            {
                return transitionLogic.UpdateAllVideoTransition();
            }
        }
    }
}

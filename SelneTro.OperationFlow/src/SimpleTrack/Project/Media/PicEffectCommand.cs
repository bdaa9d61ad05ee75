/*
 * Applies picture adjustments to a single clip as one undoable step by wrapping a
 * PicBscEffectCommand. If that inner command changes the clip's duration, the constructor also
 * plans text and animation time updates or deletions around that clip. Execute and UnExecute run
 * the inner command, a placeholder-media command created on the first Execute, and the
 * text/animation commands, and merge their output. AfterExecuteCmd forwards to the children, then
 * sends an UpdateClip notice, a rebuild or relayout request, and the selection.
 */
using System;
using System.Collections.Generic;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.SimpleTrack.Project.Animation;
using SelneTro.OperationFlow.SimpleTrack.Project.PlaceholderMedia;
using SelneTro.OperationFlow.SimpleTrack.Project.Text;
using SelneTro.ProjectService.TrackOper.Logic.Track;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    class PicEffectCommand:BaseCommand 
    {
        private AddClipContent _stClipContent = null;
        Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        private PicBscEffectCommand _picBscEffectCommand;
        private int _totalChangeDuration;
        private List<BaseCommand> _lstTextAnimationCommand = null;
        private BaseCommand _placeholderMediaCommand = null;
        private SelectionEneity _selectionEneity;//设置左侧窗口显示项目
        private int _seekTime;
        /// <summary>
        /// True until the end of the first AfterExecuteCmd; it decides whether a seek is requested
        /// and whether selection editing is refreshed.
        /// </summary>
        private bool _firstExecute = true;
        private  bool _onitPlaceholderMedia = false;
        public PicEffectCommand(AddClipContent stClipContent, MedisBasicEditPropertiesModel srcPropertiesModel,
           MedisBasicEditPropertiesModel changePropertiesModel, Action<ProjectOperEntity> afterExecCmd = null)
        {
            this._stClipContent = stClipContent;
            this._afterExecCmd = afterExecCmd;
            this._picBscEffectCommand = new PicBscEffectCommand(stClipContent, srcPropertiesModel,
                                        changePropertiesModel, this._afterExecCmd);
            // Logs the edit through the base class's user-operation recorder; nothing is logged
            // when that recorder is null.
            RecodeOperate(_stClipContent?.RawModel);
            InitCommand();
            this._selectionEneity = new SelectionEneity();
        }
        /// <summary>
        /// 记录操中的操作
        /// </summary>
        /// <param name="material"></param>
        private void RecodeOperate(MaterialModel material)
        {
            _userOperate?.GeneralOperate("property", "Video Property:" + material.FileName, false);
        }
        public override void AfterExecuteCmd()
        {
            RefreshProject();
            // The inner command's hook runs before the text/animation hooks, and both run before
            // the seek time is computed.
            this._picBscEffectCommand?.AfterExecuteCmd();
            foreach (BaseCommand cmd in this._lstTextAnimationCommand)
            {
                cmd.AfterExecuteCmd();
            }
            this._seekTime = Unitity.CalcBeginSeekTime(this._stClipContent);
            // A seek is sent only on later runs (undo or redo) or when the duration changed, and
            // -1 is sent otherwise. For example, a first execute with no duration change sends
            // SeekTime -1, while a first execute that lengthens the clip sends the computed seek
            // time and the new total time.
            bool force = !_firstExecute;
            int? totalTime = null;
            if (_picBscEffectCommand.DurationChanged)
            {
                force = true;
                totalTime = GetTotalTime();
            }
            // Tag tells the receiver whether the duration changed; TotalTime is null unless it
            // did.
            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.UpdateClip,
                ClipContent = this._stClipContent,
                Tag = _picBscEffectCommand.DurationChanged,
                SeekTime = force ? _seekTime : -1,
                TotalTime = totalTime
            });
            // A duration change needs a full timeline rebuild; other edits only need a relayout.
            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = _picBscEffectCommand.DurationChanged ? ProjectOperStatus.RebuildTimeline : ProjectOperStatus.ReLayoutTimeline,
                SeekTime = force ? _seekTime : -1
            });
            SetSelection();
            // Cleared after SetSelection, so the first selection update is sent with
            // UpdateSelectionEdit false.
            _firstExecute = false;
        }
        private int GetTotalTime()
        {
            using (TrackLogic logic = new TrackLogic())
            {
                return logic.GetMaxTime();
            }
        }
        public override void AfterCPPCmd(string msg)
        {
            // The placeholder command does not receive the message.
            this._picBscEffectCommand?.AfterCPPCmd(msg);
            foreach (BaseCommand cmd in this._lstTextAnimationCommand)
            {
                cmd.AfterCPPCmd(msg);
            }
        }

        public override CommandModel Execute()
        {
            this._executeType = "Execute";
            CommandModel stCmd = new CommandModel();
            if (this._picBscEffectCommand != null)
            {
                CommandModel st = this._picBscEffectCommand.Execute();
                stCmd.Combine(st, true);
            }
            // The placeholder command is built once, after the inner effect command has produced
            // its output.
            InitPlaceholderMedia();
            if (_placeholderMediaCommand != null)
            {
                stCmd.Combine(this._placeholderMediaCommand.Execute(), true);
            }
            foreach (BaseCommand cmd in this._lstTextAnimationCommand)
            {
                CommandModel st = cmd.Execute();
                stCmd.Combine(st, true);
            }
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            this._executeType = "UnExecute";
            CommandModel stCmd = new CommandModel();
            if (this._picBscEffectCommand != null)
            {
                CommandModel st = this._picBscEffectCommand.UnExecute();
                stCmd.Combine(st, true);
            }
            // Null if Execute never ran.
            if (_placeholderMediaCommand != null)
            {
                stCmd.Combine(this._placeholderMediaCommand.UnExecute(), true);
            }
            foreach (BaseCommand cmd in this._lstTextAnimationCommand)
            {
                CommandModel st = cmd.UnExecute();
                stCmd.Combine(st, true);
            }
            return stCmd;
        }

        void InitCommand()
        {
            InitTextAnimationCommand();
        }

        /// <summary>
        /// Runs in the constructor, so it uses the inner command's DurationChanged and Duration
        /// before anything executes; with no duration change the list stays empty.
        /// </summary>
        void InitTextAnimationCommand()
        {
            this._lstTextAnimationCommand = new List<BaseCommand>();
            if (!this._picBscEffectCommand.DurationChanged)
                return;

            int duration = this._picBscEffectCommand.Duration;
            List<TextAnimationEntity> list = new List<TextAnimationEntity>();
            using (TrackLogic logic = new TrackLogic())
            {
                // The lookup is scoped to this clip's ID and its new duration; the out parameter
                // fills _totalChangeDuration.
                list = logic.FindTextAnimationChangeByMediaApplyAll(this._stClipContent.ID, duration, out _totalChangeDuration);
            }
            // Remove entries whose material type is neither Text nor Animation add no command.
            list.ForEach(t =>
            {
                if (t.Action == TextAnimationAction.UpdateTime)
                {
                    this._lstTextAnimationCommand.Add(new UpdateTextAnimationBeginEndTimeCommand(t.ClipContent, t.BeginTime, t.EndTime, _afterExecCmd));
                }
                else if (t.Action == TextAnimationAction.Remove)
                {
                    if (t.ClipContent.RawModel._Type == SelneTro.Models.MaterialType.Text)
                    {
                        this._lstTextAnimationCommand.Add(new DeleteTextCommand(t.ClipContent, _afterExecCmd));
                    }
                    else if (t.ClipContent.RawModel._Type == SelneTro.Models.MaterialType.Animation)
                    {
                        this._lstTextAnimationCommand.Add(new DeleteAnimationCommand(t.ClipContent, _afterExecCmd));
                    }
                }
            });
        }
        void InitPlaceholderMedia()      //增加总播放时，占位空白的显示与隐藏
        {
            // Guard so that redo calls reuse the placeholder command built on the first Execute.
            if (this._onitPlaceholderMedia)
                return;           
            this._onitPlaceholderMedia = true;
            this._placeholderMediaCommand = PlaceholderMediaOper.UpdatePlaceholderMedia(this._afterExecCmd);            
        }

        void SetSelection()
        {
            this._selectionEneity.Clear();
            this._selectionEneity.AddClips.Add(this._stClipContent);
            this._selectionEneity.UpdateSelectionEdit = true;
            // This method does not clear _firstExecute itself; AfterExecuteCmd clears it after
            // calling here.
            if (this._firstExecute)
            {
                this._selectionEneity.UpdateSelectionEdit = false;
            }
            _afterExecCmd?.Invoke(new ProjectOperEntity { Status = ProjectOperStatus.UpdateSelection, Selection = this._selectionEneity });
        }
    }
}

/*
 * Applies one set of picture adjustments (brightness, saturation, contrast, LUT) to every picture
 * clip in the project as a single undoable step. At construction it builds one PicBscEffectCommand
 * per picture clip. If any of them changes a clip's duration, it also plans the text and animation
 * updates or deletions that follow from the edited clip's new duration. Execute and UnExecute run
 * the effect commands, a placeholder-media command created lazily, the text/animation commands and
 * a transition refresh, and merge every result into one CommandModel. AfterExecuteCmd forwards to
 * the children, then reports the end of execution, a timeline rebuild or relayout, and the
 * selection through the callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.SimpleTrack.Project.PlaceholderMedia;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.ProjectService.TrackOper.Logic.Transition;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    class PicEffectApplyAllCommand : BaseCommand
    {
        private AddClipContent _stClipContent = null;
        private MedisBasicEditPropertiesModel _srcPropertiesModel = null;
        /// <summary>
        /// The target values shared by every per-clip effect command; each one receives this same
        /// instance.
        /// </summary>
        private MedisBasicEditPropertiesModel _changePropertiesModel = null;
        Action<ProjectOperEntity> _afterExecCmd;
        string _executeType;
        /// <summary>
        /// One command per picture clip found at construction time, so the set of affected clips is
        /// fixed before the first Execute.
        /// </summary>
        private List<PicBscEffectCommand> _lstMedisBscEffectCommand = null;
        private List<BaseCommand> _lstTextAnimationCommand = null;
        /// <summary>
        /// Stays null until the first Execute, so an UnExecute that runs before any Execute skips
        /// it.
        /// </summary>
        private BaseCommand _placeholderMediaCommand = null;
        private int _seekTime;
        /// <summary>
        /// Filled by the text/animation lookup; while it stays 0 (no duration change planned),
        /// UpdateAllVideoTransition returns an empty model.
        /// </summary>
        int _totalChangeDuration = 0;
        SelectionEneity _selectionEneity;
        /// <summary>
        /// True until the first SetSelection call, which clears it.
        /// </summary>
        private bool _firstExecute = true;
        private bool _durationChanged = false;
        /// <summary>
        /// Ensures the placeholder command is created once, on the first Execute; later redo calls
        /// reuse the same instance.
        /// </summary>
        private bool _onitPlaceholderMedia = false;
        public PicEffectApplyAllCommand(AddClipContent stClipContent, MedisBasicEditPropertiesModel srcPropertiesModel,
            MedisBasicEditPropertiesModel changePropertiesModel, Action<ProjectOperEntity> afterExecCmd = null)
        {
            this._stClipContent = stClipContent;
            this._srcPropertiesModel = srcPropertiesModel;
            this._changePropertiesModel = changePropertiesModel;
            this._afterExecCmd = afterExecCmd;
            // Children are built here, before anything executes, so the text/animation plan uses
            // the DurationChanged and Duration values the effect commands give at construction
            // time.
            InitCommand();
            this._selectionEneity = new SelectionEneity();
        }

        public override void AfterExecuteCmd()
        {
            // The refresh runs before the children's hooks and before the seek time below is
            // computed.
            RefreshProject();
            // Reset on each call so the flag reflects only this run; the first child reporting a
            // duration change sets it and fetches the project's maximum time once, and totalTime
            // stays null when no duration changed.
            _durationChanged = false;
            int? totalTime = null;
            foreach (PicBscEffectCommand cmd in this._lstMedisBscEffectCommand)
            {
                cmd.AfterExecuteCmd();
                if (cmd.DurationChanged && !_durationChanged)
                {
                    this._durationChanged = true;
                    totalTime = GetTotalTime();
                }
            }
            foreach (BaseCommand cmd in this._lstTextAnimationCommand)
            {
                cmd.AfterExecuteCmd();
            }
            // The seek position is derived from the clip the user edited, not from every changed
            // clip.
            this._seekTime = Unitity.CalcBeginSeekTime(this._stClipContent);
            // The first notice carries the clip, whether any duration changed (Tag) and the new
            // total time; the second asks for a full timeline rebuild when durations changed, or
            // only a relayout otherwise.
            _afterExecCmd?.Invoke(new ProjectOperEntity { Status = ProjectOperStatus.ExecuteEnd, ClipContent = _stClipContent, Tag = this._durationChanged, SeekTime = this._seekTime, TotalTime = totalTime });
            _afterExecCmd?.Invoke(new ProjectOperEntity { Status = this._durationChanged ? ProjectOperStatus.RebuildTimeline : ProjectOperStatus.ReLayoutTimeline, SeekTime = this._seekTime });
            SetSelection();
        }

        private int GetTotalTime()
        {
            using (TrackLogic logic = new TrackLogic())
            {
                return logic.GetMaxTime();
            }
        }
        /// <summary>
        /// Passes the message to every effect and text/animation child; the placeholder command
        /// does not receive it.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
            foreach (PicBscEffectCommand cmd in this._lstMedisBscEffectCommand)
            {
                cmd.AfterCPPCmd(msg);
            }
            foreach (BaseCommand cmd in this._lstTextAnimationCommand)
            {
                cmd.AfterCPPCmd(msg);
            }

        }

        /// <summary>
        /// Order: per-clip effects first, then placeholder media, then text/animation timing, and
        /// transitions last.
        /// </summary>
        public override CommandModel Execute()
        {
            this._executeType = "Execute";
            CommandModel stCmd = new CommandModel();
            foreach (PicBscEffectCommand cmd in this._lstMedisBscEffectCommand)
            {
                CommandModel st = cmd.Execute();
                stCmd.Combine(st, true);
            } 
            // Created only after the effect commands have produced their output on the first run;
            // a redo reuses the same command.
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
            //有点儿丑陋，但为了效率先这样
            stCmd.Combine(this.UpdateAllVideoTransition(), true);
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            this._executeType = "UnExecute";
            CommandModel stCmd = new CommandModel();
            foreach (PicBscEffectCommand cmd in this._lstMedisBscEffectCommand)
            {
                CommandModel st = cmd.UnExecute();
                stCmd.Combine(st, true);
            }
            // Null when Execute never ran, since the placeholder command is only created there.
            if (_placeholderMediaCommand != null)
            {
                stCmd.Combine(this._placeholderMediaCommand.UnExecute(), true);
            }
            foreach (BaseCommand cmd in this._lstTextAnimationCommand)
            {
                CommandModel st = cmd.UnExecute();
                stCmd.Combine(st, true);
            }
            //有点儿丑陋，但为了效率先这样
            stCmd.Combine(this.UpdateAllVideoTransition(), true);
            return stCmd;
        }

        void InitCommand()
        {
            InitEffectCommand();
            InitTextAnimationCommand();
        }

        /// <summary>
        /// Queries MediaLogic for all picture clips and records each clip's current brightness,
        /// saturation, contrast and LUT as its undo values, with Frames fixed at 0.
        /// </summary>
        void InitEffectCommand()
        {
            this._lstMedisBscEffectCommand = new List<PicBscEffectCommand>();
            List<AddClipContent> stBaseClip = new List<AddClipContent>();
            using (MediaLogic logic = new MediaLogic())
            {
                stBaseClip = logic.FindAllPicClip();
            }
            foreach (AddClipContent stBase in stBaseClip)
            {
                MedisBasicEditPropertiesModel srcPropertiesModel = new MedisBasicEditPropertiesModel()
                {
                    Brightness = stBase.AttributeInfo.Brightness,
                    Saturation = stBase.AttributeInfo.Saturation,
                    Contrast = stBase.AttributeInfo.Contrast,
                    Frames = 0D,
                    LUTItem = GetLU3D(stBase),
                };
                this._lstMedisBscEffectCommand.Add(new PicBscEffectCommand(stBase, srcPropertiesModel, this._changePropertiesModel, _afterExecCmd));
            }
        }

        SelneTro.Models.Model.LabelledValue<string> GetLU3D(AddClipContent stClip)
        {
            // Returns a pair of the clip's LUT3D key and a display name; when GetLUTByName gives a
            // blank name, the name is read from the CubeLUTFilesService cache under the LUT3D key.
            string LUT = stClip.AttributeInfo.GetLUTByName();
            if (string.IsNullOrWhiteSpace(LUT) && LUT != "None")
            {
                LUT = SelneTro.Bll.Services.CubeLUTFilesService.GetCache()[stClip.AttributeInfo.LUT3D];
            }
            return new SelneTro.Models.Model.LabelledValue<string>(stClip.AttributeInfo.LUT3D, LUT);
        }
        void InitTextAnimationCommand()
        {
            this._lstTextAnimationCommand = new List<BaseCommand>();
            //判断是否有媒体改变时长，如果没有改变则不处理
            int count = this._lstMedisBscEffectCommand.Where(t => t.DurationChanged).Count();
            if (count <= 0)  //小于0表示，没有媒体的时长发生改变
                return;

            //改变单个
            int duration = GetClipDuration();
            if (duration <= 0)
                return;

            List<TextAnimationEntity> list = new List<TextAnimationEntity>();
            using (TrackLogic logic = new TrackLogic())
            {
                // Passes null in place of a clip ID, where the single-clip command passes its own
                // ID; the out parameter records the total duration change that later gates the
                // transition refresh.
                list = logic.FindTextAnimationChangeByMediaApplyAll(null, duration, out _totalChangeDuration);
            }
            // UpdateTime entries become begin/end time updates; Remove entries become delete
            // commands for Text or Animation clips, and Remove entries of any other material type
            // add no command.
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
                        this._lstTextAnimationCommand.Add(new OperationFlow.SimpleTrack.Project.Text.DeleteTextCommand(t.ClipContent, _afterExecCmd));
                    }
                    else if (t.ClipContent.RawModel._Type == SelneTro.Models.MaterialType.Animation)
                    {
                        this._lstTextAnimationCommand.Add(new OperationFlow.SimpleTrack.Project.Animation.DeleteAnimationCommand(t.ClipContent, _afterExecCmd));
                    }
                }
            });
        }

        /// <summary>
        /// 获取当前剪辑时长，如果不等于-1则说明时长改变了
        /// </summary>
        /// <returns></returns>
        int GetClipDuration()
        {
            // Matches the edited clip by ID among the per-clip commands and returns that command's
            // new duration.
            PicBscEffectCommand cmd = this._lstMedisBscEffectCommand.Find(t => t.ClipContent.ID == this._stClipContent.ID);
            if (cmd != null)
                return cmd.Duration;

            return -1;
        }
        void InitPlaceholderMedia()      //增加总播放时，占位空白的显示与隐藏
        {
            // Guard so that redo calls do not rebuild the placeholder command.
            if (this._onitPlaceholderMedia)
                return;
            this._onitPlaceholderMedia = true;
            this._placeholderMediaCommand = PlaceholderMediaOper.UpdatePlaceholderMedia(this._afterExecCmd);
        }

        void SetSelection()
        {
            // Rebuilds the selection so it holds only the edited clip; UpdateSelectionEdit is
            // false on the first call and true on every later one, such as after undo or redo.
            this._selectionEneity.Clear();
            this._selectionEneity.AddClips.Add(this._stClipContent);
            this._selectionEneity.UpdateSelectionEdit = true;
            if (this._firstExecute)
            {
                this._selectionEneity.UpdateSelectionEdit = false;
                this._firstExecute = false;
            }
            _afterExecCmd?.Invoke(new ProjectOperEntity { Status = ProjectOperStatus.UpdateSelection, Selection = this._selectionEneity });
        }

        //有点儿丑陋，但为了效率先这样
        private CommandModel UpdateAllVideoTransition()
        {
            // Returns an empty model when no duration change was planned, so Combine adds nothing.
            if (_totalChangeDuration == 0)
                return new CommandModel();

            using (TransitionLogic logic = new TransitionLogic())
            {
                return logic.UpdateAllVideoTransition();
            }
        }
    }
}

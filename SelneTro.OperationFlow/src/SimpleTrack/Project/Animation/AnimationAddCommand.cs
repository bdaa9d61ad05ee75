/*
 * Builds one undoable step that places an animation clip on a track. When the object is built, it
 * decides whether a new track is needed, collects trim and delete commands for clips that the new
 * time range overlaps, and creates the add-animation command. Execute runs the track add, then the
 * animation add, then the collected commands. UnExecute reverses the animation and track steps in
 * the opposite order and then runs the collected commands' undos. AfterExecuteCmd refreshes the
 * project and sends notifications in an order that matches whichever direction ran last.
 */
using SelneTro.Bll.UndoRedo;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.OperationFlow.SimpleTrack.Project.Text;
using SelneTro.OperationFlow.SimpleTrack.Project.Track;
using SelneTro.ProjectService.TrackOper.Logic.Animation;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Animation
{
    public class AnimationAddCommand : BaseCommand
    {
        MaterialModel _stMaterial;
        int _trackLevel;
        int _startTime;
        int _duration;
        Action<SelneTro.Models.OperationFlow.ProjectOperEntity> _afterExecCmd;
        /// <summary>
        /// Set to "Execute" or "UnExecute" by the last run, and AfterExecuteCmd reads it to pick
        /// the notification order, so AfterExecuteCmd is meant to follow one of those two calls.
        /// </summary>
        string _executeType;
        /// <summary>
        /// Stays null unless a new track is required, which is why every use of it is null-guarded.
        /// </summary>
        private TrackAddCommand _addTrackCommand = null;
        private AddAnimationCommand _addAnimationCommand = null;
        /// <summary>
        /// Holds the trim and delete commands for overlapped clips. It is filled once when the
        /// object is built and runs after the two main commands in both directions.
        /// </summary>
        private List<BaseCommand> _lstCommand = null;
        private int _seekFrame = 0;
        /// <summary>
        /// Copied from the inner add command only by Execute, so it reads 0 until the first
        /// Execute.
        /// </summary>
        public int SeekFrame
        {
            get { return _seekFrame; }
        }
        private string _trackId;

        public SelneTro.Models.JsonModels.AddClipContent Selection
        {
            // InitCommand always creates the inner add command, so this is available as soon as
            // construction finishes.
            get { return this._addAnimationCommand.Selection; }
        }

        public AnimationAddCommand(MaterialModel materialModel, int startTime, int duration, int trackLevel, Action<SelneTro.Models.OperationFlow.ProjectOperEntity> afterExecCmd)
        {
            _stMaterial = materialModel;
            _startTime = startTime;
            _duration = duration;
            _trackLevel = trackLevel;
            _afterExecCmd = afterExecCmd;
            

            InitCommand();
        }
        public override void AfterExecuteCmd()
        {
            //刷新工程数据
            RefreshProject();

            // On a forward run the track is announced before the clip placed on it; on an undo the
            // clip is announced before its track.
            if (this._executeType == "Execute")
            {
                this._addTrackCommand?.AfterExecuteCmd();
                this._addAnimationCommand?.AfterExecuteCmd();
            }
            else
            {
                this._addAnimationCommand?.AfterExecuteCmd();
                this._addTrackCommand?.AfterExecuteCmd();
            }

            foreach(var item in this._lstCommand)
            {
                item.AfterExecuteCmd();
            }
        }

        public override void AfterCPPCmd(string msg)
        {
            this._addTrackCommand?.AfterCPPCmd(msg);

            this._addAnimationCommand?.AfterCPPCmd(msg);

            this._lstCommand.ForEach(t => t.AfterCPPCmd(msg));
        }

        public override CommandModel Execute()
        {
            this._executeType = "Execute";
            CommandModel cmdResult = new CommandModel();

            // The track is added first so that the animation has a track to land on.
            if (this._addTrackCommand != null)
            {
                CommandModel temp = this._addTrackCommand.Execute();
                cmdResult.Combine(temp);
            }

            if (this._addAnimationCommand != null)
            {
                CommandModel temp = this._addAnimationCommand.Execute();
                cmdResult.Combine(temp);
                this._seekFrame = this._addAnimationCommand.SeekFrame;
            }

            foreach (var item in this._lstCommand)
            {
                CommandModel temp = item.Execute();
                cmdResult.Combine(temp);
            }

            return cmdResult;
        }

        public override CommandModel UnExecute()
        {
            this._executeType = "UnExecute";
            CommandModel cmdResult = new CommandModel();

            // The animation is taken off before the track it sat on is removed, while the
            // collected commands still run in their forward order.
            if (this._addAnimationCommand != null)
            {
                CommandModel temp = this._addAnimationCommand.UnExecute();
                cmdResult.Combine(temp);
            }
            
            if (this._addTrackCommand != null)
            {
                CommandModel temp = this._addTrackCommand.UnExecute();
                cmdResult.Combine(temp);
            }

            foreach (var item in this._lstCommand)
            {
                CommandModel temp = item.UnExecute();
                cmdResult.Combine(temp);
            }

            return cmdResult;
        }


        /// <summary>
        /// Order matters here: the track step fixes _trackLevel and _trackId, the overlap search
        /// uses _trackId, and AddAnimationCommand receives the possibly reassigned _trackLevel.
        /// </summary>
        private void InitCommand()
        {
            _lstCommand = new List<BaseCommand>();

            //将时间轴 重新处理
            this.InitTrackCommand();

            //需要移除时间轴
            FindTrimAndDeleteClipByAdd();

            _addAnimationCommand = new AddAnimationCommand(_stMaterial, _startTime, _duration, _trackLevel, _afterExecCmd);
        }

        /// <summary>
        /// 将时间轴 重新处理
        /// </summary>
        private void InitTrackCommand()
        {
            using (TrackLogic logic = new TrackLogic())
            {
                int count = logic.GetTrackCount();
                // With no tracks at all, a new track is forced whatever level the caller passed.
                if (count == 0)
                {
                    _trackLevel = -1;
                }

                //需要新加时间轴
                if (_trackLevel == -1)
                {
                    //新轨道号
                    AddNewTrack(count);
                }
            }

            // For example, three existing tracks and a level of -1 make AddNewTrack set the level
            // to 4, giving "Track4"; with zero tracks the id becomes "Track1".
            _trackId = $"Track{_trackLevel}";
        }

        

        private void AddNewTrack(int trackCount)
        {
            _trackLevel = trackCount + 1;
            _addTrackCommand = new TrackAddCommand(_afterExecCmd);
        }

        /// <summary>
        /// 裁剪或删除时间轴  
        /// 如果新增的前面 有其他元素  需要裁剪 如果全部覆盖 需要 删除
        /// </summary>
        private void FindTrimAndDeleteClipByAdd()
        {
            int startTime = _startTime;

            List<TextAnimationEntity> results;
            using (TrackLogic logic = new TrackLogic())
            {
                // Asks the track logic which clips on the target track overlap the range from
                // _startTime lasting _duration, and whether each one is trimmed or deleted.
                results = logic.FindTrimAndDeleteClipByAdd(startTime, _duration, _trackId);
            }

            // Each Trim result, whatever its clip type, becomes its own begin/end update. All text
            // deletions are batched into a single TextDeleteCommand, while each animation deletion
            // gets its own DeleteAnimationCommand.
            results.FindAll(t => t.Action == TextAnimationAction.Trim).ForEach(item =>
            {
                _lstCommand.Add(new UpdateTextAnimationBeginEndTimeCommand(item.ClipContent, item.BeginTime, item.EndTime, _afterExecCmd));
            });

            List<AddClipContent> lstText = results.Where(item => item.ClipContent.RawModel._Type == MaterialType.Text && item.Action == TextAnimationAction.Delete).Select(item => item.ClipContent).ToList();
            if (lstText.Count > 0)
            {
                _lstCommand.Add(new TextDeleteCommand(lstText, _afterExecCmd));
            }

            results.FindAll(t => t.ClipContent.RawModel._Type == MaterialType.Animation && t.Action == TextAnimationAction.Delete).ForEach(item =>
            {
                _lstCommand.Add(new DeleteAnimationCommand(item.ClipContent, _afterExecCmd));
            });
        }
    }

}

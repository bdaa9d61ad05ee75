/*
 * Builds the undoable step that adds a text clip to a track. It combines the text-add command with
 * an optional new-track command and with follow-up commands for the clips the new text overlaps.
 * The constructor settles the target track first, so the text-add command and the overlap query
 * both see the final level and track id. Execute creates the track, then the text, then runs the
 * follow-up list; UnExecute removes the text before the track. AfterExecuteCmd picks its callback
 * order from whichever of the two ran last, and the seek frame is copied from the inner text
 * command after each run.
 */
using SelneTro.Communication;
using SelneTro.Infrastructure;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.SimpleTrack.Project.Animation;
using SelneTro.OperationFlow.SimpleTrack.Project.Track;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Text
{
    /// <summary>
    /// 文字新增
    /// </summary>
    public class TextAddCommand : BaseCommand
    {
        /// <summary>
        /// Holds "Execute" or "UnExecute" for the last run so AfterExecuteCmd can call the inner
        /// callbacks in the matching order; it is null before either runs, which takes the else
        /// branch.
        /// </summary>
        string _executeType;
        private Action<ProjectOperEntity> _afterExecCmd;
        int _seekFrame;
        /// <summary>
        /// 播放器跳转指针
        /// </summary>
        public int SeekFrame 
        {
            get
            {
                return _seekFrame;
            }
        }

        AddTextCommand _addTextCommand;
        /// <summary>
        /// Follow-up commands for clips hit by the new text, added in this order: per-clip
        /// animation time updates, one grouped text delete, then per-clip animation deletes.
        /// </summary>
        List<BaseCommand> _lstCommand;
        /// <summary>
        /// Set only when a new track must be created and null otherwise, which is why every use of
        /// it is null-conditional.
        /// </summary>
        TrackAddCommand _addTrackCommand;
        int _startTime;
        /// <summary>
        /// Starts as the requested level; InitTrackCommand may rewrite it to the new track's level
        /// before the inner commands are built.
        /// </summary>
        int _trackLevel;
        MaterialModel _stMaterial;
        int _duration;
        string _trackId;
        readonly bool _isTitleCerdits;
        /// <summary>
        /// Forwards the inner text command's selection, which exists once the constructor has run
        /// InitCommand.
        /// </summary>
        public SelneTro.Models.JsonModels.AddClipContent Selection
        {
            get
            {
                return _addTextCommand.Selection;
            }
        }
        public TextAddCommand(
            MaterialModel stMaterial, 
            int startTime, 
            int duration, 
            int trackLevel, 
            Action<ProjectOperEntity> afterExecCmd,
            bool isTitleCerdits=false)
        {
            _stMaterial = stMaterial;
            _startTime = startTime;
            _duration = duration;
            _trackLevel = trackLevel;
            _afterExecCmd = afterExecCmd;
            _isTitleCerdits = isTitleCerdits;
            // InitCommand has to come after every field is set, because it reads the material,
            // times and level to build the inner commands.
            InitCommand();
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();
            // After Execute the track callbacks go first because the track was created before the
            // text; after UnExecute the text callbacks go first, mirroring the undo order.
            if (_executeType == "Execute")
            {
                _addTrackCommand?.AfterExecuteCmd();
                _addTextCommand?.AfterExecuteCmd();
            }
            else
            {
                _addTextCommand?.AfterExecuteCmd();
                _addTrackCommand?.AfterExecuteCmd();
            }
            // Follow-up callbacks run last in both directions.
            foreach (BaseCommand cmd in _lstCommand)
            {
                cmd.AfterExecuteCmd();
            }
        }

        /// <summary>
        /// Passes the native message to the track and text commands; the follow-up commands are not
        /// called here.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
            _addTrackCommand?.AfterCPPCmd(msg);
            _addTextCommand?.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel result = new CommandModel();

            // The track has to exist before text is placed on it, so its command runs first.
            if (_addTrackCommand != null)
            {
                CommandModel model = _addTrackCommand.Execute();
                result.Combine(model);
            }

            if (_addTextCommand != null)
            {
                CommandModel model = _addTextCommand.Execute();
                result.Combine(model);

                /// 获取播放器跳转指针
                _seekFrame = _addTextCommand.SeekFrame;
            }

            // Follow-ups run after the text is placed, and their results are merged into the same
            // model.
            foreach (BaseCommand cmd in _lstCommand)
            {
                CommandModel model = cmd.Execute();
                result.Combine(model);
            }
            return result;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel result = new CommandModel();

            // Undo removes the text before deleting the track that holds it.
            if (_addTextCommand != null)
            {
                CommandModel model = _addTextCommand.UnExecute();
                result.Combine(model);

                /// 获取播放器跳转指针
                _seekFrame = _addTextCommand.SeekFrame;
            }

            if (_addTrackCommand != null)
            {
                CommandModel model = _addTrackCommand.UnExecute();
                result.Combine(model);
            }
            // The follow-up list is undone in the same forward order in which it was executed.
            foreach (BaseCommand cmd in _lstCommand)
            {
                CommandModel model = cmd.UnExecute();
                result.Combine(model);
            }
            return result;
        }

        private void InitCommand()
        {
            _lstCommand = new List<BaseCommand>();
            InitTrackCommand();
            // Built after InitTrackCommand so it receives the final level, for example the new
            // track's level rather than -1.
            _addTextCommand = new AddTextCommand(
                _stMaterial, _startTime, _duration, _trackLevel,
                _afterExecCmd
                );
            // Relies on _trackId, which InitTrackCommand has just set.
            FindTrimAndDeleteClipByAdd();
        }

        private void InitTrackCommand()
        {
            using (TrackLogic logic = new TrackLogic())
            {
                int trackCount = logic.GetTrackCount();
                // With no tracks at all, any requested level is treated as a request for a new
                // track.
                if (trackCount == 0)
                {
                    _trackLevel = -1;
                }
                if (_trackLevel == -1)
                {
                    AddNewTrack(trackCount);
                }
            }
            // The id is built from the level, so level 2 gives "Track2".
            _trackId = $"Track{_trackLevel}";
        }
        private void AddNewTrack(int trackCount)
        {
            // The new track goes above the existing ones: with 3 tracks the level becomes 4 and
            // the id "Track4"; with none, the level becomes 1.
            _trackLevel = trackCount + 1;
            _addTrackCommand = new TrackAddCommand(_afterExecCmd);
        }
        /// <summary>
        /// 获取添加文字时在轨道上需要处理的部分
        /// </summary>
        private void FindTrimAndDeleteClipByAdd()
        {
            if (_trackLevel == -1)
            {
                return;
            }
            int startTime = _startTime;

            using (TrackLogic logic = new TrackLogic())
            {
                // Asks the track logic which clips on this track, within the new text's time
                // range, must be updated or deleted; the last argument is true when the material
                // has a non-empty TextType.
                List<TextAnimationEntity> lstEntity = logic
                    .FindTrimAndDeleteClipByAdd(startTime,
                    _duration,
                    _trackId,
                    !string.IsNullOrEmpty(_stMaterial.TextType)
                    );
                //文字需要更新的效果动画个数
                lstEntity.FindAll(t => t.Action == TextAnimationAction.UPDATE)
                    .ForEach(entity =>
                    {
                        // Each UPDATE entity gets its own command carrying the new begin and end
                        // times.
                        _lstCommand.Add(new UpdateTextAnimationBeginEndTimeCommand(
                            entity.ClipContent,
                            entity.BeginTime, entity.EndTime, _afterExecCmd
                            ));
                    });

                //需要删除的文字个数
                List<AddClipContent> lstDeleteText = lstEntity
                    .Where(item => item.ClipContent.RawModel._Type == MaterialType.TITLE &&
                    item.Action == TextAnimationAction.DELETE)
                    .Select(item => item.ClipContent)
                    .ToList();
                // All title clips to delete share a single TextDeleteCommand, which is added only
                // when there is at least one.
                if (lstDeleteText.Count > 0)
                {
                    _lstCommand.Add(new TextDeleteCommand(lstDeleteText, _afterExecCmd));
                }

                //文字需要删除的效果动画个数
                List<AddClipContent> lstDeleteAnimation = lstEntity
                    .Where(item => item.ClipContent.RawModel._Type == MaterialType.ANIMATION &&
                    item.Action == TextAnimationAction.DELETE)
                    .Select(item => item.ClipContent)
                    .ToList();

                // Animation clips are deleted with one command each.
                lstDeleteAnimation.ForEach(content =>
                {
                    _lstCommand.Add(new DeleteAnimationCommand(content, _afterExecCmd));
                });
            }
        }
    }
}

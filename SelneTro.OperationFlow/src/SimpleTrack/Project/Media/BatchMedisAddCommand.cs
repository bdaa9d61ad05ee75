/*
 * Composite command that inserts several materials at one media index as a single undoable step.
 * At construction it builds one media command per video material at consecutive indexes. It also
 * builds a title command for the first material that has a TextType, and a transition-delete
 * command when a transition is found at the media before the insertion point. Execute runs the
 * delete, then the media, then the title. UnExecute runs them in reverse. Both then renumber
 * transition relations and refresh all video transitions, merging every child result into one
 * CommandModel. AfterExecuteCmd depends on the direction recorded by the last run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelneTro.Communication;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.ProjectService.TrackOper.Logic.Transition;
using SelneTro.OperationFlow.SimpleTrack.Project.Animation;
using SelneTro.Models;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.JsonModels;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    public class BatchMedisAddCommand : BaseCommand
    {
        private List<MedisAddCommand> _lstMediaCommand;
        private TitleCerditsAddCommand _titleCerditsAddCommand;
        /// <summary>
        /// Holds the selections returned by child commands in the order they ran. It is cleared at
        /// the start of each Execute and UnExecute.
        /// </summary>
        public List<AddClipContent> AddClips = new List<AddClipContent>();
        private List<MaterialModel> _lstMaterial;
        private int _index;
        private int _indexTitleCerdits;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        /// <summary>
        /// After Execute this holds the first media's seek frame, replaced by the title's when a
        /// title exists. After UnExecute it holds the first media's seek frame.
        /// </summary>
        private int _seekFrame;

        public int SeekFrame
        {
            get { return _seekFrame; }
        }

        private AddTransitionContent _transitionContent;
        private DeleteTransitionCommand _deleteTransitionCommand;
        private List<BaseCommand> _lstTextAnimationCommands;

        private int _beginTime;



        /// <summary>
        /// 首个镜号的开始时间点，黑场转场时生效
        /// </summary>
        public int BeginTime
        {
            get { return _beginTime; }
        }


        /// <summary>
        /// Sums the child durations at the moment it is read, then adds the title's duration if
        /// there is one.
        /// </summary>
        public int Duration
        {
            get
            {
                var duration = _lstMediaCommand.Sum(t => t.Duration);
                if (_titleCerditsAddCommand != null)
                {
                    duration += _titleCerditsAddCommand.Duration;
                }

                return duration;
            }
        }

        /// <summary>
        /// Every child command is built here, so the lookups they make use the timeline as it is at
        /// construction.
        /// </summary>
        public BatchMedisAddCommand(List<MaterialModel> lstMaterial, int iIndex, int indexTitleCerdits, Action<ProjectOperEntity> afterExecCmd)
        {
            this._lstMaterial = lstMaterial;
            this._index = iIndex;
            this._indexTitleCerdits = indexTitleCerdits;
            this._afterExecCmd = afterExecCmd;

            InitCommand();
        }


        public override void AfterExecuteCmd()
        {
            RefreshProject();
            // Child callbacks follow the order of the last run: forward after Execute, reversed
            // after UnExecute.
            if (_executeType == "Execute")
            {
                _deleteTransitionCommand?.AfterExecuteCmd();
                foreach (MedisAddCommand mCmd in _lstMediaCommand)
                {
                    mCmd.AfterExecuteCmd();
                }
                _titleCerditsAddCommand?.AfterExecuteCmd();
            }
            else
            {
                _titleCerditsAddCommand?.AfterExecuteCmd();
                for (int i = _lstMediaCommand.Count - 1; i >= 0; i--)
                {
                    _lstMediaCommand[i].AfterExecuteCmd();
                }
                _deleteTransitionCommand?.AfterExecuteCmd();
            }

            foreach (var item in _lstTextAnimationCommands)
            {
                item.AfterExecuteCmd();
            }
        }


        /// <summary>
        /// Forwards the message to the children in forward order, whatever the direction of the
        /// last run.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
            _deleteTransitionCommand?.AfterCPPCmd(msg);
            foreach (MedisAddCommand mCmd in _lstMediaCommand)
            {
                mCmd.AfterCPPCmd(msg);
            }
            _titleCerditsAddCommand?.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";

            ClearSelection();
            CommandModel stCmd = new CommandModel();
            // Deletes the transition before any media is added, and UnExecute restores it last.
            if (_deleteTransitionCommand != null)
            {
                var cmd = _deleteTransitionCommand.Execute();
                stCmd.Combine(cmd);
            }
            for (var i = 0; i < _lstMediaCommand.Count; i++)
            {
                var mMedisAddCommand = _lstMediaCommand[i];
                var cmd = mMedisAddCommand.Execute();
                stCmd.Combine(cmd);
                // The seek frame comes from the first inserted media, and the title command below
                // overrides it.
                if (i == 0)
                {
                    _seekFrame = mMedisAddCommand.SeekFrame;
                }
                if (mMedisAddCommand.Selection!=null)
                    AddClips.Add(mMedisAddCommand.Selection);
            }

            foreach (var item in _lstTextAnimationCommands)
            {
                var cmd = item.Execute();
                stCmd.Combine(cmd);
            }

            if (_titleCerditsAddCommand != null)
            {
                var cmd = _titleCerditsAddCommand.Execute();
                stCmd.Combine(cmd);
                _seekFrame = _titleCerditsAddCommand.SeekFrame;
                if (_titleCerditsAddCommand.Selection!=null)
                    AddClips.Add(_titleCerditsAddCommand.Selection);
            }

            // Renumbering and the full video-transition refresh run once, after all children, not
            // once per clip.
            UpdateTransitionRelationIndex();
            
            stCmd.Combine(UpdateAllVideoTransition());
            
            return stCmd;
        }


        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";

            ClearSelection();
            CommandModel stCmd = new CommandModel();
            if (_titleCerditsAddCommand != null)
            {
                var cmd = _titleCerditsAddCommand.UnExecute();
                stCmd.Combine(cmd);
                _seekFrame = _titleCerditsAddCommand.SeekFrame;
                if (_titleCerditsAddCommand.Selection!=null)
                    AddClips.Add(_titleCerditsAddCommand.Selection);
            }
            // Removes media in the reverse of insertion order. The loop ends on index 0, so here
            // the first media's seek frame replaces the title's.
            for (var i = _lstMediaCommand.Count - 1; i >= 0; i--)
            {
                var mMedisAddCommand = _lstMediaCommand[i];
                var cmd = mMedisAddCommand.UnExecute();
                stCmd.Combine(cmd);
                if (i == 0)
                {
                    _seekFrame = mMedisAddCommand.SeekFrame;
                }
                if (mMedisAddCommand.Selection!=null)
                    AddClips.Add(mMedisAddCommand.Selection);
            }

            if (_deleteTransitionCommand != null)
            {
                var cmd = _deleteTransitionCommand.UnExecute();
                stCmd.Combine(cmd);
            }

            // On undo the renumbering runs before the text animations are undone. Execute runs
            // them in the opposite order.
            UpdateTransitionRelationIndex();

            foreach (var item in _lstTextAnimationCommands)
            {
                var cmd = item.UnExecute();
                stCmd.Combine(cmd);
            }

            stCmd.Combine(UpdateAllVideoTransition());
            return stCmd;
        }


        private void InitCommand()
        {
            _lstMediaCommand = new List<MedisAddCommand>();
            _lstTextAnimationCommands = new List<BaseCommand>();
            InitMaterial();
            InitTitleCerdits();


            // InitTransitionCommand and FindBeginTime read _index as the two calls above leave it.
            InitTransitionCommand();
            FindBeginTime();

        }

        /// <summary>
        /// Only Video materials become media commands, each at the next index after the normalized
        /// start. Example: start 3 with three videos gives 3, 4 and 5. Non-video entries take no
        /// index.
        /// </summary>
        private void InitMaterial()
        {
            using (MediaLogic logic = new MediaLogic())
            {
                _index = logic.ValidMediaIndex(_index);
            }

            int index = _index;
            foreach (MaterialModel mm in _lstMaterial.Where(data => data._Type == MaterialType.Video).ToList())
            {
                _lstMediaCommand.Add(new MedisAddCommand(_afterExecCmd, mm, index));
                index++;
            }
        }


        private void InitTitleCerdits()
        {
            // Only the first material with a non-empty TextType becomes a title command. Any later
            // ones are ignored.
            var materialModel = _lstMaterial.Where(data => !string.IsNullOrEmpty(data.TextType)).ToList().FirstOrDefault();
            if (materialModel != null)
            {
                using (MediaLogic logic = new MediaLogic())
                {
                   _index = logic.ValidMediaIndex(_indexTitleCerdits);
                }
                _index = _indexTitleCerdits;
                int index = _index;

                _titleCerditsAddCommand = new TitleCerditsAddCommand(materialModel, index, _afterExecCmd);
            }
        }

        private void InitTransitionCommand()
        {
            // Index 0 has no media before it, so no transition is looked up and no delete command
            // is made.
            if (_index > 0)
            {
                using (TransitionLogic logic = new TransitionLogic())
                {
                    _transitionContent = logic.FindTransitionByMediaIndex(_index - 1);
                }

                if (_transitionContent != null)
                {
                    _deleteTransitionCommand = new DeleteTransitionCommand(_transitionContent, _afterExecCmd);
                }
            }
        }

        /// <summary>
        /// If no media exists at _index, the batch is appended and begins one frame after the
        /// track's end, ignoring placeholders. Example: a max time of 1200 gives 1201. Otherwise
        /// the batch begins at that clip's BeginTime.
        /// </summary>
        private void FindBeginTime()
        {
            AddClipContent content;
            using (MediaLogic logic = new MediaLogic())
            {
                content = logic.FindByIndex(_index);
            }
            if (content == null) //在最后时间点后面插入素材
            {
                using (TrackLogic logic = new TrackLogic())
                {
                    _beginTime = logic.GetMaxTimeWhitoutPlaceholder() + 1;
                }
                return;
            }
            _beginTime = content.BeginTime;
        }

        private void UpdateTransitionRelationIndex()
        {
            using (TrackLogic logic = new TrackLogic())
            {
                 logic.UpdateTransitionRelationIndex();
            }
        }

        private CommandModel UpdateAllVideoTransition()
        {
            using (TransitionLogic logic = new TransitionLogic())
            {
                return logic.UpdateAllVideoTransition();
            }
        }

        private void ClearSelection()
        {
            AddClips.Clear();
        }
    }
}

/*
 * Places a filter material on a track at a given begin time and duration, as one undoable
 * composite. The constructor builds all child commands: an AddMediaTrackCommand only when the
 * target track index is past the existing video tracks, the BasicAddTrackFilterCommand that adds
 * the filter, and the trim/delete and transition-delete lists that
 * Unitity.FindTrimDeleteByAddAttachMaterial derives from the begin time and track. Execute runs
 * the track, trims, filter and transition deletes in that order and merges each result into one
 * CommandModel. UnExecute undoes the filter, then the track, then the trims and transition
 * deletes.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Track;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelneTro.Models.Ext;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Filter
{
    /// <summary>
    /// 在轨道上添加素材
    /// </summary>
    public class AddTrackFilterCommand : BaseCommand
    {
        private MaterialModel _material;
        private int _beginTime = 0;
        private int _duration = 0;
        private string _trackId;
        /// <summary>
        /// Always created in InitCommand; SetSelections and Execute read it without a null check.
        /// </summary>
        private BasicAddTrackFilterCommand _addTrackEffectCommand;
        /// <summary>
        /// Stays null when the track already exists, which is why every use goes through ?.
        /// </summary>
        private AddMediaTrackCommand _addTrackCommand;
        /// <summary>
        /// Both lists come from one out-parameter call, and every use of them is null-guarded.
        /// </summary>
        private List<BaseCommand> _trimDeleteCommands;
        private List<BaseCommand> _deleteTransCommands;
        public AddTrackFilterCommand(MaterialModel material,
            string trackId,
            int beginTime,
            int duration,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(afterExecCmd)
        {
            _material = material;
            _trackId = trackId;
            _beginTime = beginTime;
            _duration = duration;
            // All children are built here, before any Execute, so the track check and the overlap
            // search reflect the timeline at construction time.
            InitCommand();
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override void AfterExecuteCmd()
        {
            // On execute the track is reported before the filter placed on it; on undo the filter
            // goes first, which mirrors the order of the operations.
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                _addTrackCommand?.AfterExecuteCmd();
                _addTrackEffectCommand?.AfterExecuteCmd();
            }
            else
            {
                _addTrackEffectCommand?.AfterExecuteCmd();
                _addTrackCommand?.AfterExecuteCmd();
            }
            // Trim and transition notifications come after the track and filter in both
            // directions.
            _trimDeleteCommands?.ForEach(t => t.AfterExecuteCmd());
            _deleteTransCommands?.ForEach(t => t.AfterExecuteCmd());

            // Reported after all children, so the view switch sees the final state.
            SwitchPlayEditView(false);
        }

        public override CommandModel Execute()
        {
            ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.Execute;

            var stCmd = new CommandModel();
            // The track is added before trims and the filter, since both need it to exist.
            stCmd.Combine(_addTrackCommand?.Execute(), true);
            _trimDeleteCommands?.ForEach(t => stCmd.Combine(t.Execute(), true));
            stCmd.Combine(_addTrackEffectCommand?.Execute(), true);
            // Transition deletes run last, after the filter is in place.
            _deleteTransCommands?.ForEach(t => stCmd.Combine(t.Execute(), true));

            if (_addTrackEffectCommand != null) {
                // SeekFrame is taken from the child after execution, because it is set there.
                SeekFrame = _addTrackEffectCommand.SeekFrame;
            }
            // Selections are filled only on Execute; after UnExecute they stay cleared because the
            // filter no longer exists.
            SetSelections();
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;

            var stCmd = new CommandModel();
            // Undo removes the filter before the track it sits on.
            stCmd.Combine(_addTrackEffectCommand?.UnExecute(), true);
            stCmd.Combine(_addTrackCommand?.UnExecute(), true);
            // Trims and transition deletes are undone in their forward order, after the track has
            // been removed.
            _trimDeleteCommands?.ForEach(t => stCmd.Combine(t.UnExecute(), true));
            _deleteTransCommands?.ForEach(t => stCmd.Combine(t.UnExecute(), true));
            // SeekFrame is not changed here and keeps the value from the last Execute.
            return stCmd;
        }

        #region Private Method

        private void InitCommand()
        {
            #region 初始化添加轨道命令
            InitTrackCommand();
            #endregion

            #region 初始化添加素材命令
            // The caller's begin time and duration are passed on unchanged.
            _addTrackEffectCommand = new BasicAddTrackFilterCommand(this._material, this._trackId, this._beginTime, this._duration, AfterExecCmd);
            #endregion

            #region 初始化删除视频命令
            InitTrimDeleteCommand();
            #endregion
        }

        private void InitTrimDeleteCommand()
        {
            // One search fills both lists, so the trims and transition deletes match the same
            // begin time and track.
            Unitity.FindTrimDeleteByAddAttachMaterial(_beginTime, _trackId, AfterExecCmd, out _trimDeleteCommands, out _deleteTransCommands);
        }

        private void InitTrackCommand()
        {
            //如果不存在此轨道则新建轨道
            using (var trackLogic = new TrackLogic())
            {
                var videoCount = trackLogic.GetVideoTrackCount();//从0计数
                var trackID = this._trackId.GetTrackID();//从0计数
                // Indexes start at 0: with 3 tracks (0–2), track 3 triggers a new track.
                if ((videoCount - 1) < trackID)
                {
                    //add track
                    _addTrackCommand = new AddMediaTrackCommand(AfterExecCmd, false);
                }
            }
        }

        #endregion

        #region private method
        /// <summary>
        /// Both lists are reset together, so a selection never outlives its property entry.
        /// </summary>
        private void ClearSelections()
        {
            Selections.Clear();
            PropertyEdits.Clear();
        }

        private void SetSelections()
        {
            // FilterContent is read only after Execute has run the child command.
            Selections.Add(new SelectedOperEntity(_addTrackEffectCommand.FilterContent));
            PropertyEdits.Add(new PropertyEditEntity(_addTrackEffectCommand.FilterContent));
        }
        #endregion
    }
}

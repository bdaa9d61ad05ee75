/*
 * Builds one undoable command that lays a list of video materials back to back on a single track,
 * starting at a given time. The constructor computes every sub-command up front: trim/delete and
 * transition-delete commands from Unitity, an optional new-track command, and one
 * BasicMediaAddCommand per video material, shortened to fit before the next clip on the track.
 * Execute runs the track add, then the trim deletes, the media adds and the transition deletes,
 * and merges their results into one CommandModel. UnExecute removes the media in reverse order
 * before the track, and AfterExecuteCmd mirrors whichever direction ran last.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.Ext;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Track;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Common;
using SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack.ClipRelational;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Infrastructure.Helpers;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Media
{
    /// <summary>
    /// 批量添加素材视频
    /// </summary>
    public class BatchMediaAddCommand : BaseCommand
    {
        /// <summary>
        /// Only entries whose _Type is Video get an add command; other entries are ignored.
        /// </summary>
        readonly List<MaterialModel> _lstMaterial;

        /// <summary>
        /// Filled once by InitMaterial in timeline order; UnExecute walks it backwards.
        /// </summary>
        private List<BasicMediaAddCommand> _lstMediaCommand;
        /// <summary>
        /// Stays null unless the target track index is past the last existing video track, so every
        /// use goes through ?.
        /// </summary>
        private AddMediaTrackCommand _addTrackCommand;
        /// <summary>
        /// Both lists come back from Unitity as out parameters and are used through ?., so either
        /// may be null.
        /// </summary>
        private List<BaseCommand> _trimDeleteCommands;
        private List<BaseCommand> _deleteTransCommands;

        private readonly string _trackId;
        private readonly int _beginTime;

        public BatchMediaAddCommand(List<MaterialModel> lstMaterial, string trackId, int beginTime, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _lstMaterial = lstMaterial;
            _trackId = trackId;
            _beginTime = beginTime;
            InitCommand();
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override void AfterExecuteCmd()
        {
            // On execute the new track is notified before its clips; on undo it is notified after
            // the clips are removed.
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                _addTrackCommand?.AfterExecuteCmd();
            }
            foreach (var cmd in _lstMediaCommand)
            {
                cmd.AfterExecuteCmd();
            }
            if (CurrentCmdExecuteType == CmdExecuteType.UnExecute)
            {
                _addTrackCommand?.AfterExecuteCmd();
            }
            _trimDeleteCommands?.ForEach(t => t.AfterExecuteCmd());
            _deleteTransCommands?.ForEach(t => t.AfterExecuteCmd());
        }

        #region 执行
        public override CommandModel Execute()
        {
            ClearSelections();

            CurrentCmdExecuteType = CmdExecuteType.Execute;

            var stCmd = new CommandModel();

            stCmd.Combine(_addTrackCommand?.Execute(), true);

            _trimDeleteCommands?.ForEach(t => stCmd.Combine(t.Execute(), true));
            foreach (var cmd in _lstMediaCommand)
            {
                stCmd.Combine(cmd.Execute(), true);

                // Only non-null media becomes a selection and property edit, so the selection ends
                // up holding the clips this run added.
                if (cmd.Media != null)
                {
                    AddSelections(cmd.Media);
                }
            }
            _deleteTransCommands?.ForEach(t => stCmd.Combine(t.Execute(), true));

            return stCmd;
        }
        #endregion

        #region 撤销
        public override CommandModel UnExecute()
        {
            ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;

            var stCmd = new CommandModel();
            // Undoes the last-placed clip first, the reverse of Execute.
            for (int i = _lstMediaCommand.Count - 1; i >= 0; i--)
            {
                var cmd = _lstMediaCommand[i];
                stCmd.Combine(cmd.UnExecute(), true);
            }
            stCmd.Combine(_addTrackCommand?.UnExecute(), true);
            _trimDeleteCommands?.ForEach(t => stCmd.Combine(t.UnExecute(), true));
            _deleteTransCommands?.ForEach(t => stCmd.Combine(t.UnExecute(), true));

            return stCmd;
        }
        #endregion

        #region 初始化命令
        private void InitCommand()
        {
            // The preview seek target is the insertion point.
            SeekFrame = _beginTime;
            InitTrimDeleteCommand();
            InitTrackCommand();
            InitMaterial();
        }

        private void InitTrackCommand()
        {
            using (var logic = new TrackLogic())
            {
                int tracklCount = logic.GetVideoTrackCount();
                int index = _trackId.GetTrackID();
                // The track is missing when the index is at or beyond the count; with 2 video
                // tracks and index 2, 1 < 2, so a track is added.
                if (tracklCount - 1 < index)
                {
                    _addTrackCommand = new AddMediaTrackCommand(AfterExecCmd, false);
                }
            }
        }

        private void InitMaterial()
        {
            // Stays -1 when no clip follows the begin time; the materials are then added at full
            // length.
            int outPoint = -1;
            using (var logic = new TrackLogic())
            {
                // The first clip at or after the insertion point sets the latest end allowed for
                // the new clips.
                var firstClip = logic.FirstClipAfterTime(_beginTime, _trackId, "");
                if (firstClip != null)
                {
                    outPoint = TimeConverter.GetOut(firstClip.BeginTime);
                }
            }

            _lstMediaCommand = new List<BasicMediaAddCommand>();

            int newBeginTime = _beginTime;

            var lstMaterial = _lstMaterial.Where(data => data._Type == Models.MaterialType.Video).ToList();
            foreach (var model in lstMaterial)
            {
                int outVal = TimeConverter.GetOut(model.FpsLength);

                if (outPoint != -1)
                {
                    int substractOut = newBeginTime + TimeConverter.GetOut(model.FpsLength);

                    // The would-be end is clamped to the next clip's start, so a material that
                    // overruns it is shortened.
                    if (substractOut > outPoint)
                    {
                        substractOut = outPoint;
                    }

                    int duration = TimeConverter.GetFPSLength(substractOut - newBeginTime);
                    //时长不足最小长度不加
                    if (duration < TimeConverter.GetMinFPS())
                    {
                        // This is a return, not a continue: once one material comes out shorter
                        // than the minimum, it and all later materials are left out.
                        return;
                    }
                    outVal = TimeConverter.GetOut(duration);
                }

                var cmd = new BasicMediaAddCommand(AfterExecCmd, model, _trackId, newBeginTime, outVal);
                _lstMediaCommand.Add(cmd);
                // The next material starts where this command's clip ends, using the command's own
                // Duration.
                newBeginTime += cmd.Duration;
            }
        }

        private void InitTrimDeleteCommand()
        {
            // The delete commands are worked out for the insertion point and track, before any
            // material command is built.
            Unitity.FindTrimDeleteByAddAttachMaterial(_beginTime, _trackId, AfterExecCmd, out _trimDeleteCommands, out _deleteTransCommands);
        }

        private void ClearSelections()
        {
            // Both lists are cleared so that they hold only the clips from the current run.
            Selections.Clear();
            PropertyEdits.Clear();
        }

        private void AddSelections(AddClipContent clipContent)
        {
            Selections.Add(new SelectedOperEntity(clipContent));
            PropertyEdits.Add(new PropertyEditEntity(clipContent));
        }

        #endregion
    }
}

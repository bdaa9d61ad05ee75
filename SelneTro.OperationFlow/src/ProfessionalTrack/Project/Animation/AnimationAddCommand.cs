/*
 * Builds one undoable command that places an effect clip on a timeline track, along with the track
 * and clip edits that the placement requires. The constructor builds every sub-command once. It
 * creates a track-creation command only when the target track does not exist yet, then the basic
 * add-animation command, then the trim/delete and transition-delete commands found by the shared
 * helper. Execute runs these in the order track, trims, add, transition deletes and merges their
 * results into a single CommandModel. UnExecute removes the animation before the track.
 * AfterExecuteCmd refreshes the project and forwards to each sub-command's notification in an
 * order that depends on the last direction run.
 */
using SelneTro.ProjectService.ProfessionalTrack.Logic.Animation;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Track;
using SelneTro.Translation;
using System;
using System.Collections.Generic;
using SelneTro.Models.Ext;
using System.Threading.Tasks;
using System.Windows.Controls;
using SelneTro.Config;
using System.Windows;
using SelneTro.ProjectService;
using SelneTro.Permission;
using SelneTro.DataCache;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Animation
{
    /// <summary>
    /// 添加特效
    /// </summary>
    public class AnimationAddCommand : BaseCommand
    {
        private MaterialModel _stMaterial;

        private string _trackId;
        private int _startTime;
        private int _duration;

        /// <summary>
        /// Stays null unless InitTrackCommand finds that the target track is past the last video
        /// track, so every use guards it with ?.
        /// </summary>
        private AddMediaTrackCommand _addTrackCommand = null;

        BasicAddAnimationCommand _addAnimationCommand;

        /// <summary>
        /// Both lists are filled through out parameters by
        /// Unitity.FindTrimDeleteByAddAttachMaterial; every use guards them with ?. so a null list
        /// is skipped.
        /// </summary>
        private List<BaseCommand> _trimDeleteCommands;
        private List<BaseCommand> _deleteTransCommands;

        public AnimationAddCommand(MaterialModel materialModel, int startTime, int duration, string trackId, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(afterExecCmd)
        {
            _stMaterial = materialModel;

            _startTime = startTime;
            _duration = duration;

            _trackId = trackId;

            InitCommand();
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();
            // Notifications follow the direction of the last run: after Execute the track is
            // reported before the animation, and after UnExecute the animation is reported first,
            // matching the order in which the pieces were applied or removed.
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                _addTrackCommand?.AfterExecuteCmd();
                _addAnimationCommand?.AfterExecuteCmd();
            }
            else
            {
                _addAnimationCommand?.AfterExecuteCmd();
                _addTrackCommand?.AfterExecuteCmd();
            }
            _trimDeleteCommands?.ForEach(t => t.AfterExecuteCmd()); ;
            _deleteTransCommands?.ForEach(t => t.AfterExecuteCmd());
        }


        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel stCmd = new CommandModel();
            // The track is created before the trims and the add run, so both can act on a track
            // that exists.
            CommandModelExtension.Combine(
                stCmd,
                _addTrackCommand?.Execute(), true);
            _trimDeleteCommands?.ForEach(t => CommandModelExtension.Combine(stCmd,t.Execute()));
            CommandModelExtension.Combine(
                stCmd,
                _addAnimationCommand.Execute(), true);

            _deleteTransCommands?.ForEach(t => CommandModelExtension.Combine(stCmd, t.Execute()));

            SetSelections();

            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            // Undo clears the selections and does not set them again, so nothing is left pointing
            // at the removed animation.
            ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel stCmd = new CommandModel();
            // Undo removes the animation before its track, the reverse of Execute; the trim and
            // transition commands are undone afterwards, in list order.
            CommandModelExtension.Combine(
                stCmd,
                _addAnimationCommand.UnExecute(), true);

            CommandModelExtension.Combine(
                stCmd,
                _addTrackCommand?.UnExecute(), true);

            _trimDeleteCommands?.ForEach(t => CommandModelExtension.Combine(stCmd, t.UnExecute()));
            _deleteTransCommands?.ForEach(t => CommandModelExtension.Combine(stCmd, t.UnExecute()));

            return stCmd;
        }
        private void InitCommand()
        {
            // The command reports the new clip's start time as its seek position.
            SeekFrame = _startTime;
            InitTrackCommand();

            _addAnimationCommand = new BasicAddAnimationCommand(_stMaterial, _startTime, _duration, _trackId, AfterExecCmd);
            // The trims are looked up from the same start time and track as the new clip, after
            // the add command has been built.
            InitTrimDeleteCommand();
        }
        /// <summary>
        /// 添加打断
        /// </summary>
        private void InitTrimDeleteCommand()
        {
            Unitity.FindTrimDeleteByAddAttachMaterial(_startTime, _trackId, AfterExecCmd, out _trimDeleteCommands, out _deleteTransCommands);
        }
        /// <summary>
        /// 初始化添加Track
        /// </summary>
        private void InitTrackCommand()
        {
            using (var logic = new TrackLogic())
            {
                int videoTrackCount = logic.GetVideoTrackCount();
                int desID = _trackId.GetTrackID();
                // This is true when the target index is at or past the number of video tracks; for
                // example, with 3 video tracks an index of 3 gives 2 < 3, so a new media track is
                // added.
                if (videoTrackCount - 1 < desID)
                {
                    _addTrackCommand = new AddMediaTrackCommand(AfterExecCmd,false);
                }
            }
        }

        private void ClearSelections()
        {
            Selections.Clear();
            PropertyEdits.Clear();
        }

        private void SetSelections()
        {
            // After Execute, the selection and the property panel both point at the animation that
            // was just added.
            Selections.Add(new SelectedOperEntity(_addAnimationCommand.Animation));
            PropertyEdits.Add(new PropertyEditEntity(_addAnimationCommand.Animation));
        }

    }
}

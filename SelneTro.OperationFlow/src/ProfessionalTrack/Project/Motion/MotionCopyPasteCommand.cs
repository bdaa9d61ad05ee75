/*
 * Pastes a copied motion material onto a track as one undoable command built from sub-commands.
 * Only the first paste entry is used: its material, target track, begin time and duration seed a
 * BasicAddTrackMotionCommand. At construction it also plans one new video track when the target
 * index is past the existing tracks. It also collects the trim and transition-delete commands that
 * Unitity.FindTrimDeleteByAddAttachMaterial returns for that begin time and track. Execute runs
 * add-track, trims, add-motion, then transition deletes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Bll.UndoRedo;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.Ext;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Track;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using System;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Motion
{
    /// <summary>
    /// 复制运动素材
    /// </summary>
    class MotionCopyPasteCommand : BaseCommand
    {
        /// <summary>
        /// Only the first element is read. Later entries are ignored, and an empty list makes First
        /// throw inside the constructor.
        /// </summary>
        private List<CopyPasteMotion> _pasteContents;
        private MaterialModel _material;
        private int _beginTime;
        private int _duration;
        private string _trackId;
        /// <summary>
        /// Stays null unless the target track index does not exist yet, which is why every use is
        /// null-conditional.
        /// </summary>
        private AddMediaTrackCommand _addTrackCommand;
        private BasicAddTrackMotionCommand _addMotionCommand;
        /// <summary>
        /// Filled through the out parameters in InitTrimDeleteCommand. Every use goes through ?.,
        /// so null lists are tolerated.
        /// </summary>
        private List<BaseCommand> _trimDeleteCommands;
        private List<BaseCommand> _deleteTransCommands;

        public MotionCopyPasteCommand(List<CopyPasteMotion> pasteContents, Func<ProfessionalTrackEventEntity,Task> afterExecCmd) : base(afterExecCmd)
        {
            _pasteContents = pasteContents;
            InitCommand();
        }
        
        public override void AfterCPPCmd(string msg)
        {
            
        }

        public override void AfterExecuteCmd()
        {
            // Callbacks follow the order of the run they answer: track then motion after Execute,
            // and motion then track after UnExecute. Trim and transition callbacks follow in both
            // cases.
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                _addTrackCommand?.AfterExecuteCmd();
                _addMotionCommand?.AfterExecuteCmd();
            }
            else
            {
                _addMotionCommand?.AfterExecuteCmd();
                _addTrackCommand?.AfterExecuteCmd();
            }
            _trimDeleteCommands?.ForEach(t => t.AfterExecuteCmd());
            _deleteTransCommands?.ForEach(t => t.AfterExecuteCmd());
            SwitchPlayEditView(false);
        }
      
        public override CommandModel Execute()
        {
            ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel stCmd = new CommandModel();
            stCmd.Combine(_addTrackCommand?.Execute());
            // Trims run after the optional track is created and before the motion is added.
            // Transition deletes come last.
            _trimDeleteCommands?.ForEach(t => stCmd.Combine(t.Execute()));
            stCmd.Combine(_addMotionCommand.Execute());
            _deleteTransCommands?.ForEach(t => stCmd.Combine(t.Execute()));
            SetSelections();
            return stCmd;
        }
        
        /// <summary>
        /// Selections are cleared but not set again, so nothing is selected after an undo.
        /// </summary>
        public override CommandModel UnExecute()
        {
            ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel stCmd = new CommandModel();
            // The first two steps reverse Execute's order, removing the motion before its added
            // track. Trims and transition deletes are then undone in their original list order.
            stCmd.Combine(_addMotionCommand.UnExecute());
            stCmd.Combine(_addTrackCommand?.UnExecute());
            _trimDeleteCommands?.ForEach(t => stCmd.Combine(t.UnExecute()));
           _deleteTransCommands?.ForEach(t => stCmd.Combine(t.UnExecute()));
            return stCmd;
        }
        
        private void InitCommand()
        {
            var firstParam = _pasteContents.First();
            _material = firstParam.RawModel;
            _trackId =  firstParam.PasteTrackId;
            _beginTime =  firstParam.PasteBeginTime;
            _duration = firstParam.Duration;
            SeekFrame = _beginTime;
            _addMotionCommand = new BasicAddTrackMotionCommand(_material, _trackId, _beginTime, _duration, AfterExecCmd);
            InitTrackCommand();
            InitTrimDeleteCommand();
        }
      
        private void InitTrackCommand()
        {
            using (var trackLogic = new TrackLogic())
            {
                int videoTrackCount = trackLogic.GetVideoTrackCount();

                // The track ID is turned into an index and compared with the last existing index,
                // count - 1. For example, with 3 video tracks and index 3, 2 < 3 holds, so an
                // AddMediaTrackCommand is planned. Only one track is added even when the index is
                // several past the end.
                int videoListIndex = _trackId.GetTrackID();

                if (videoTrackCount - 1 < videoListIndex)
                {
                    _addTrackCommand = new AddMediaTrackCommand(AfterExecCmd, false);
                }
            }
        }

        private void InitTrimDeleteCommand()
        {
            Unitity.FindTrimDeleteByAddAttachMaterial(_beginTime, _trackId, AfterExecCmd, out _trimDeleteCommands, out _deleteTransCommands);
        }
        private void ClearSelections()
        {
            Selections.Clear();
            PropertyEdits.Clear();
        }

        private void SetSelections()
        {
            Selections.Add(new SelectedOperEntity(_addMotionCommand.FilterContent));
            PropertyEdits.Add(new PropertyEditEntity(_addMotionCommand.FilterContent));
        }
    }
}

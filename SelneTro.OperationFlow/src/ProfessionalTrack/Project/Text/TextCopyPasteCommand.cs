/*
 * Pastes copied text as a new clip at the paste time and track, using only the first entry of the
 * paste list. A video track is added first when the target track index lies past the existing
 * tracks. Clips and transitions at the paste point get trim, delete and transition-delete commands
 * from Unitity. Execute adds the track, trims or deletes clips, adds the text, removes
 * transitions, and finally selects the new text. UnExecute removes the text and track first, then
 * undoes the trims and the transition deletes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Text;
using SelneTro.Models.OperationFlow;
using System.Threading.Tasks;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.Models.Ext;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Text
{
    /// <summary>
    /// 文字复制、粘贴指令
    /// </summary>
    class TextCopyPasteCommand : BaseCommand
    {
        private BasicAddTextCommand _addTextCommand = null;
        private Track.AddMediaTrackCommand _addTrackCommand = null;
        private List<BaseCommand> _trimDeleteCommands = null;
        private List<BaseCommand> _deleteTransCommands = null;
        private int _startTime = 0;
        private int _duration = 0;
        private string _trackId =String.Empty;
        /// <summary>
        /// Only the first item is used; First throws if the list is empty.
        /// </summary>
        private List<CopyPasteText> _pasteContents = null;

        public TextCopyPasteCommand(List<CopyPasteText> pasteContents, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
           : base(afterExecCmd)
        {
            _pasteContents = pasteContents;
            InitCommand();
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                _addTrackCommand?.AfterExecuteCmd();
                _addTextCommand?.AfterExecuteCmd();
            }
            else
            {
                _addTextCommand?.AfterExecuteCmd();
                _addTrackCommand?.AfterExecuteCmd();
            }

            // Trim, delete and transition notifications always come after the track and text ones,
            // in both directions.
            _trimDeleteCommands?.ForEach(t => { t.AfterExecuteCmd(); });
            _deleteTransCommands?.ForEach(t => { t.AfterExecuteCmd(); });
        }

        public override void AfterCPPCmd(string msg) { }

        public override CommandModel Execute()
        {
            ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel stCmd = new CommandModel();
            stCmd.Combine(_addTrackCommand?.Execute());
            _trimDeleteCommands?.ForEach(t => { stCmd.Combine(t.Execute()); });
            // The text is added only after the trims and deletes have made room at the paste
            // point.
            if (null != _addTextCommand)
            {
                stCmd.Combine(_addTextCommand.Execute());
            }
            _deleteTransCommands?.ForEach(t => { stCmd.Combine(t.Execute()); });
            SetSelections();
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel stCmd = new CommandModel();
            if (null != _addTextCommand)
            {
                stCmd.Combine(_addTextCommand.UnExecute());
            }
            stCmd.Combine(_addTrackCommand?.UnExecute());
            _trimDeleteCommands?.ForEach(t => { stCmd.Combine(t.UnExecute()); });
            _deleteTransCommands?.ForEach(t => { stCmd.Combine(t.UnExecute()); });

            return stCmd;
        }

        private void InitCommand()
        {

            CopyPasteText srcText = _pasteContents.First();

            _startTime = srcText.PasteBeginTime;
            _trackId = srcText.PasteTrackId;
            _duration = srcText.Duration;
            // The preview seeks to where the pasted clip begins.
            SeekFrame = _startTime;

            AddClipContent addClip = CopyPasteText.ConvertTo(srcText);
            
            InitTrackCommand();
            // Uses the clip-copy constructor, so the pasted clip's HTML is copied from the cached
            // files named after addClip's ID.
            _addTextCommand = new BasicAddTextCommand(addClip, _startTime, _duration, _trackId, AfterExecCmd);

            InitTrimDeleteCommand();
        }

        #region//初始化轨道命令
        private void InitTrackCommand()
        {

            using (SelneTro.ProjectService.ProfessionalTrack.Logic.Track.TrackLogic trackLogic = new SelneTro.ProjectService.ProfessionalTrack.Logic.Track.TrackLogic())
            {
                int videoTrackCount = trackLogic.GetVideoTrackCount();
                int videoTrackID = _trackId.GetTrackID();

                // Example: with 2 video tracks, a target ID of 2 gives 1 < 2, so one track is
                // added; a target ID of 1 adds none. At most one track is added.
                if (videoTrackCount-1 < videoTrackID)
                {
                    _addTrackCommand = new Track.AddMediaTrackCommand(AfterExecCmd,false);
                }
            }
        }
        #endregion

        /// <summary>
        /// 插入，分割裁剪或删除。
        /// </summary>
        private void InitTrimDeleteCommand()
        {
            // Both lists come back through out parameters; callers use ?. on them.
            Unitity.FindTrimDeleteByAddAttachMaterial(_startTime, _trackId, AfterExecCmd, out _trimDeleteCommands, out _deleteTransCommands);
        }

        private void ClearSelections()
        {
            Selections.Clear();
            PropertyEdits.Clear();
        }

        private void SetSelections()
        {
            // Text is read after the add command's Execute has set it, so the selection holds the
            // newly pasted clip.
            Selections.Add(new SelectedOperEntity(_addTextCommand.Text));
            PropertyEdits.Add(new PropertyEditEntity(_addTextCommand.Text));
        }
    }
}

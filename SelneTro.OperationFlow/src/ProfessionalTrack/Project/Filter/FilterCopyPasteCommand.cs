/*
 * Pastes a copied filter onto a track at a given begin time as one undoable command. Construction
 * reads the material, track, begin time and duration from the first paste entry. It prepares a
 * track-creation command when the target track index is beyond the existing video tracks, an
 * add-filter command, and trim/delete and transition-delete commands found through Unitity.
 * Execute runs these so the track exists before the filter is placed, then selects the new filter.
 * UnExecute removes the filter before the track.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Track;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Models.Ext;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Filter;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Filter
{
    class FilterCopyPasteCommand : BaseCommand
    {
        private List<CopyPasteFilter> _pasteContents;
        private MaterialModel _material;
        private int _beginTime = 0;
        private int _duration = 0;
        private string _trackId;
        private BasicAddTrackFilterCommand _addTrackEffectCommand;
        private AddMediaTrackCommand _addTrackCommand;
        private List<BaseCommand> _trimDeleteCommands;
        private List<BaseCommand> _deleteTransCommands;
        /// <summary>
        /// pasteContents must hold at least one entry, because InitCommand calls First, which
        /// throws InvalidOperationException on an empty list.
        /// </summary>
        public FilterCopyPasteCommand(List<CopyPasteFilter> pasteContents, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _pasteContents = pasteContents;
            InitCommand();
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override void AfterExecuteCmd()
        {
            // Follow-up mirrors the order of the last run: after execute the track is handled
            // before the filter, and after undo the filter is handled before the track.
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
            _trimDeleteCommands?.ForEach(t => t.AfterExecuteCmd());
            _deleteTransCommands?.ForEach(t => t.AfterExecuteCmd());
        }

        public override CommandModel Execute()
        {
            ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.Execute;

            var stCmd = new CommandModel();
            // The ?. operators skip steps that were not prepared, such as the track command when
            // the target track already exists.
            stCmd.Combine(_addTrackCommand?.Execute(), true);
            _trimDeleteCommands?.ForEach(t=>stCmd.Combine(t.Execute(), true));
            stCmd.Combine(_addTrackEffectCommand?.Execute(), true);
            _deleteTransCommands?.ForEach(t=>stCmd.Combine(t.Execute(), true));

            // Selections are set only after execute. UnExecute clears them and leaves them empty.
            SetSelections();
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;

            var stCmd = new CommandModel();
            stCmd.Combine(_addTrackEffectCommand?.UnExecute(), true);
            stCmd.Combine(_addTrackCommand?.UnExecute(), true);
            _trimDeleteCommands?.ForEach(t => stCmd.Combine(t.UnExecute(), true));
            _deleteTransCommands?.ForEach(t => stCmd.Combine(t.UnExecute(), true));
            return stCmd;
        }

        #region Private Method

        private void InitCommand()
        {
            var copyPasteEffect = _pasteContents.First();
            this._material = copyPasteEffect.RawModel;
            this._trackId = copyPasteEffect.PasteTrackId;
            this._beginTime = copyPasteEffect.PasteBeginTime;
            this._duration = copyPasteEffect.Duration;
            this.SeekFrame = this._beginTime;

            #region 初始化添加轨道命令
            InitTrackCommand();
            #endregion

            #region 初始化添加素材命令
            _addTrackEffectCommand = new BasicAddTrackFilterCommand(this._material, this._trackId, this._beginTime, this._duration, AfterExecCmd);
            #endregion
            InitTrimDeleteCommand();
        }

        private void InitTrimDeleteCommand()
        {
            // Fills both command lists through out parameters, using the paste start time and
            // target track. Execute runs the trims before adding the filter and the transition
            // deletions after it.
            Unitity.FindTrimDeleteByAddAttachMaterial(_beginTime, _trackId, AfterExecCmd, out _trimDeleteCommands, out _deleteTransCommands);
        }

        private void InitTrackCommand()
        {
            //如果不存在此轨道则新建轨道
            using (var trackLogic = new TrackLogic())
            {
                var videoCount = trackLogic.GetVideoTrackCount();//从0计数
                var trackID = this._trackId.GetTrackID();//从0计数
                // Both values count from 0, so the last existing index is count minus 1. For
                // example, with 2 video tracks (indices 0 and 1), a paste to index 2 gives 1 < 2
                // and a new track command is created, while index 1 creates none.
                if ((videoCount - 1) < trackID)
                {
                    //add track
                    _addTrackCommand = new AddMediaTrackCommand(AfterExecCmd, false);
                }
            }
        }

        #endregion

        #region private method
        private void ClearSelections()
        {
            Selections.Clear();
            PropertyEdits.Clear();
        }

        private void SetSelections()
        {
            // The add-filter command's FilterContent is read here after its Execute. It becomes
            // both the selection and the property-edit target.
            Selections.Add(new SelectedOperEntity(_addTrackEffectCommand.FilterContent));
            PropertyEdits.Add(new PropertyEditEntity(_addTrackEffectCommand.FilterContent));
        }
        #endregion
    }
}

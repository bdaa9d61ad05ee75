/*
 * Wraps an AudioEditCommand so that an audio property change on a clip also moves the playhead,
 * refreshes the clip and reselects it. Execute, UnExecute and AfterCPPCmd delegate straight to the
 * inner command. AfterExecuteCmd first lets the inner command notify, then uses _firstExecute to
 * treat the first run differently from later redo or undo runs.
 */
using System;
using SelneTro.Models.Model;
using SelneTro.Communication;
using SelneTro.Models.OperationFlow;
using SelneTro.Models;
using SelneTro.GAService.Models.Material;
using SelneTro.GAService.Models;
using SelneTro.Models.JsonModels;
using Newtonsoft.Json;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.Models.Model.PropertyEditModel;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    class MedisAudioEditCommand : BaseCommand
    {
        AddClipContent _stClipContent;
        System.Action<ProjectOperEntity> _afterExecCmd;
        String _executeType;
        AudioEditCommand _audioEditCommand;
        SelectionEneity _selectionEneity;
        int _seekTime;
        /// <summary>
        /// True only until the first AfterExecuteCmd. That first run sends seek time -1 and no
        /// SYNC_CURRENT_POINT, so the initial edit leaves the playhead where it is, while later
        /// undo and redo runs seek to the clip's begin.
        /// </summary>
        bool _firstExecute = true;

        public MedisAudioEditCommand(AddClipContent stClipContent, 
            AudioEditPropertiesModel srcPropertiesModel, 
            AudioEditPropertiesModel changePropertiesModel,
            System.Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _afterExecCmd = afterExecCmd;
            _audioEditCommand = new AudioEditCommand(stClipContent, srcPropertiesModel, changePropertiesModel, afterExecCmd);
            _selectionEneity = new SelectionEneity();
        }

        #region override

        public override void AfterExecuteCmd()
        {
            _audioEditCommand.AfterExecuteCmd();

            _seekTime = Unitity.CalcBeginSeekTime(_stClipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.QUERY_SINGLE_CLIP, ClipContent = _stClipContent, SeekTime = _firstExecute ? -1 : _seekTime });

            if(!_firstExecute)
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.SYNC_CURRENT_POINT, SeekTime = _seekTime});
            
            // Cleared before SetSelection runs, so SetSelection always sees the value for later
            // runs.
            _firstExecute = false;
            SetSelection();
        }

        public override void AfterCPPCmd(string msg)
        {
            _audioEditCommand.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            return _audioEditCommand.Execute();
        }

        public override CommandModel UnExecute()
        {
            return _audioEditCommand.UnExecute();
        }
        #endregion

        void SetSelection()
        {
            // The selection is rebuilt to hold only the edited clip before it is sent.
            _selectionEneity.Clear();
            _selectionEneity.AddClips.Add(_stClipContent);
            _selectionEneity.UpdateSelectionEdit = true;
            if(_firstExecute)
                _selectionEneity.UpdateSelectionEdit = false;
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.SELECTION_CHANGED, Selection = _selectionEneity });
        }
    }
}

/*
 * Wraps an audio property edit in an undoable command. The constructor builds an EditAudioCommand
 * from the old and new property models. Execute and UnExecute just return that inner command's
 * result. After each run, AfterExecuteCmd refreshes the project and lets the inner command finish.
 * It then reports through the callback: first an EditAudio status with a seek time, then, on runs
 * after the first, an EndOperation status, and last a selection holding only this clip. A flag
 * separates the first run from later undo and redo runs.
 */
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using System;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Audio
{
    class AudioEditCommand : BaseCommand
    {
        private AudioClipContent _audioClipContent;
        private AudioEditPropertiesModel _srcEditProperties;
        private AudioEditPropertiesModel _desEditProperties;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        private EditAudioCommand _editAudioCommand;
        private SelectionEneity _selectionEneity;
        private int _seekTime;
        /// <summary>
        /// Stays true until the first AfterExecuteCmd ends. That first run reports seek -1 and
        /// turns the selection-edit update off, while later runs seek to the clip's begin time.
        /// </summary>
        private bool _firstExecute = true;

        public AudioEditCommand(AudioClipContent audioClipContent, AudioEditPropertiesModel srcEditProperties, AudioEditPropertiesModel desEditProperties, Action<ProjectOperEntity> afterExecCmd)
        {
            _audioClipContent = audioClipContent;
            _srcEditProperties = srcEditProperties;
            _desEditProperties = desEditProperties;
            _afterExecCmd = afterExecCmd;
            // Both property snapshots go to the inner command, which applies and restores them.
            // This class only adds the project refresh and the callback reports around it.
            _editAudioCommand = new EditAudioCommand(_audioClipContent, _srcEditProperties, _desEditProperties, _afterExecCmd);
            RecodeOperate(_audioClipContent.ClipData.RawModel);
            _selectionEneity = new SelectionEneity();
        }
        private void RecodeOperate(SelneTro.Models.MaterialModel material)
        {
            _userOperate?.GeneralOperate("property", "Music Property:" + material?.SourceFileAddress,false);
        }

        public override void AfterExecuteCmd()
        {
            // -1 is the seek value kept on the first run. Later runs replace it with the clip's
            // begin time before any status is sent.
            _seekTime = -1;
            RefreshProject();
            _editAudioCommand?.AfterExecuteCmd();

            ProjectOperEntity projectEntity = new ProjectOperEntity() { Status = ProjectOperStatus.EditAudio, AudioClipContent = _audioClipContent };
            // This flag lives on the shared selection object that SetSelection later sends. It is
            // not carried by the EditAudio entity itself.
            _selectionEneity.UpdateSelectionEdit = true;

            if (_firstExecute)  //拖放只调用表面动画
            {
                _selectionEneity.UpdateSelectionEdit = false;
            }
            else//非拖放需要执行regress
            {
                _seekTime = _audioClipContent.ClipData.BeginTime;
            }
            projectEntity.SeekTime = _seekTime;
            _afterExecCmd?.Invoke(projectEntity);

            if (!_firstExecute)//非拖放需要执行regress
            {
                // The EndOperation status reuses the same seek time as the EditAudio status just
                // sent, so both point at the clip start.
                _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.EndOperation, SeekTime = _seekTime });
            }
            _firstExecute = false;

            // Runs last, so the selection report follows the edit and end notifications.
            SetSelection();
        }
        public override void AfterCPPCmd(string msg)
        {
        }

        public override Communication.CommandModel Execute()
        {
            return _editAudioCommand.Execute();
        }

        public override Communication.CommandModel UnExecute()
        {
            return _editAudioCommand.UnExecute();
        }

        private void SetSelection()
        {
            _selectionEneity.Clear();
            _selectionEneity.AudioClips.Add(_audioClipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.SetSelection, Selection = _selectionEneity });
        }
    }
}

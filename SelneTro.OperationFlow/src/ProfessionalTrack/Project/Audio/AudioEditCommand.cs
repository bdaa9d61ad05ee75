/*
 * Changes the properties of one audio clip from a source set to a destination set by delegating
 * Execute and UnExecute to a single EditAudioCommand built in the constructor. The constructor
 * also logs the operation with the material's source file address. After every run it refreshes
 * the project, forwards the child's notification and updates the property panel. Only on runs
 * after the first (undo and redo) does it also seek the preview to the clip's begin time and
 * reselect the clip.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Audio
{
    /// <summary>
    /// 音频属性编辑命令
    /// </summary>
    public class AudioEditCommand : BaseCommand
    {
        private EditAudioCommand _editAudioCommand;
        private AddClipContent _audioClipContent;
        private AudioEditPropertiesModel _srcEditProperties;
        private AudioEditPropertiesModel _desEditProperties;
        private int _seekTime;
        /// <summary>
        /// Stays true until the first AfterExecuteCmd finishes, so the initial execute skips
        /// seeking and reselection.
        /// </summary>
        private bool _firstExecute = true;

        public AudioEditCommand(AddClipContent audioClipContent, AudioEditPropertiesModel srcEditProperties, 
            AudioEditPropertiesModel desEditProperties, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) 
            : base(afterExecCmd)
        {
            _audioClipContent = audioClipContent;
            _srcEditProperties = srcEditProperties;
            _desEditProperties = desEditProperties;
            _editAudioCommand = new EditAudioCommand(_audioClipContent, _srcEditProperties, 
                _desEditProperties, AfterExecCmd);
            RecodeOperate(_audioClipContent.RawModel);
        }

        private void RecodeOperate(MaterialModel material)
        {
            UserOperate?.GeneralOperate("property", "Music Property:" +material?.SourceFileAddress, false);
        }

        /// <summary>
        /// async void, so callers cannot await it; _firstExecute is cleared only after the awaited
        /// property panel update.
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            RefreshProject();
            _editAudioCommand?.AfterExecuteCmd();
            _seekTime = _audioClipContent.BeginTime;
            if (!_firstExecute)
            {
                PreviewSeek(_seekTime, true);
                await SetSelection();
            }
            await UpdatePropertyEdit();
            _firstExecute = false;
        }

        private async Task UpdatePropertyEdit()
        {
            List<PropertyEditEntity> entityList = new List<PropertyEditEntity>()
            {
                new PropertyEditEntity(_audioClipContent)
            };
            // The flag passed here is false on the first run and true on every later one.
            await UpdatePropertyEdit(entityList, !_firstExecute);
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            return _editAudioCommand.Execute();
        }

        public override CommandModel UnExecute()
        {
            return _editAudioCommand.UnExecute();
        }

        private async Task SetSelection()
        {
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(_audioClipContent));
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity()
            {
                EventType = ProfessionalTrackEventType.TrackChanged,
                EventData = Selections
            });
        }
    }
}

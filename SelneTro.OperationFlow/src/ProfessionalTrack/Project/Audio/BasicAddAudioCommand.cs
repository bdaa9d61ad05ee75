/*
 * Adds one audio clip to a track through AudioLogic and deletes it on undo. The first constructor
 * stores material and placement values, and the first Execute creates the clip from them; the
 * second constructor takes an existing clip to restore. Once a clip exists, each later Execute
 * re-adds that same object and UnExecute deletes it. After each run, AfterExecuteCmd reports a
 * material use-count change and an AddAudio or DeleteAudio event, and records the clip's begin
 * time as the seek frame.
 */
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Audio;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelneTro.Models;
using SelneTro.Infrastructure.Helpers;
using System;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Audio
{
    internal class BasicAddAudioCommand : BaseCommand
    {
        private MaterialModel _stMaterial;
        private int _startTime;
        private int _in;
        private int _duration;
        private double _speed;
        private bool _reverse;
        private List<AddFilterContent> _filterContentList;
        private AddClipContent _audioClipContent;
        private bool _isSplit;
        private bool _restoreMedia;
        /// <summary>
        /// Rebuilt on every AfterExecuteCmd and exposed so that a caller can send it itself when
        /// IsBatchUpdate keeps it from being sent here.
        /// </summary>
        private ProfessionalTrackEventEntity _projectOper;
        private AddClipContent _audio;
        private int _seekFrame;
        private string _trackId;
        public AddClipContent AudioClipContent => _audioClipContent;

        public ProfessionalTrackEventEntity ProjectOper => _projectOper;

        /// <summary>
        /// Points to the clip after Execute and is null after UnExecute; a parent command reads it
        /// to select the clips it pasted.
        /// </summary>
        public AddClipContent Audio => _audio;

        public int SeekFrame => _seekFrame;
  
        /// <summary>
        /// 添加音频命令
        /// </summary>
        /// <param name="trackId">添加音频轨道Id</param>
        /// <param name="materialModel">添加的音频素材</param>
        /// <param name="afterExecCmd">命令执行后回调函数</param>
        public BasicAddAudioCommand(string trackId, MaterialModel materialModel, int startTime, int clipIn, int duration, double speed, bool reverse, List<AddFilterContent> filterContentList, bool isSplit = false, Func<ProfessionalTrackEventEntity, Task> afterExecCmd = null)
            : base(afterExecCmd)
        {
            _trackId = trackId;
            _stMaterial = materialModel;
            _startTime = startTime;
            _in = clipIn;
            _duration = duration;
            _speed = speed;
            _reverse = reverse;
            _filterContentList = filterContentList;
            _isSplit = isSplit;
        }

        /// <summary>
        /// 恢复命令
        /// </summary>
        /// <param name="audioClipContent">音频模型</param>
        /// <param name="afterExecCmd">命令执行后回调函数</param>
        public BasicAddAudioCommand(AddClipContent audioClipContent, List<AddFilterContent> filterContentList, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(afterExecCmd)
        {
            _audioClipContent = audioClipContent;
            _filterContentList = filterContentList;
            // The track id comes from the clip itself; placement values stay at their defaults
            // because Add re-adds the stored clip on this path.
            _trackId = _audioClipContent.TrackID;
            _isSplit = false;
            _restoreMedia = false;
        }

        public override void AfterExecuteCmd()
        {
            // With no clip, for example when the first add returned nothing, no event is sent.
            if (null == _audioClipContent)
                return;
            if (!_restoreMedia)
            {
                ProfessionalTrackEventEntity operateObject = new ProfessionalTrackEventEntity
                {
                    EventType = ProfessionalTrackEventType.SendMaterial,
                    EventData =
                        new MaterialSelectCounterEntity
                        {
                            MaterialModel = _audioClipContent.RawModel,
                            IsAdd = CurrentCmdExecuteType != CmdExecuteType.UnExecute
                        }
                };
                AfterExecCmd?.Invoke(operateObject);
            }

            _projectOper = new ProfessionalTrackEventEntity()
            {
                EventType = CurrentCmdExecuteType == CmdExecuteType.UnExecute ? ProfessionalTrackEventType.DeleteAudio :
                    ProfessionalTrackEventType.AddAudio,
                EventData = _audioClipContent
            };
            // In batch mode the event is only stored in ProjectOper and not sent.
            if (!IsBatchUpdate)
            {
                AfterExecCmd?.Invoke(_projectOper);
            }

            _seekFrame = _audioClipContent.BeginTime;
        }

        public override void AfterCPPCmd(string msg)
        {
            
        }

        /// <summary>
        /// 添加音频
        /// </summary>
        /// <returns></returns>
        public override CommandModel Execute()
        {
            // Selections and property edits are reset so that after Execute they describe only
            // this clip.
            ClearSelectionPropertyEdit();
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel stCommand = new CommandModel();
            // 添加音频
            Add(stCommand);
            Selections.Add(new SelectedOperEntity(_audioClipContent));
            PropertyEdits.Add(new PropertyEditEntity(_audioClipContent));
            _audio = _audioClipContent;
            return stCommand;
        }
        /// <summary>
        /// 撤销音频
        /// </summary>
        /// <returns></returns>
        public override CommandModel UnExecute()
        {
            ClearSelectionPropertyEdit();
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel stCommand = new CommandModel();
            //  撤销添加音频
            Delete(stCommand);
            _audio = null;
            return stCommand;
        }

        private void Add(CommandModel stCmd)
        {
            using (var audioLogic = new AudioLogic())
            {
                if (null == _audioClipContent)
                {
                    // The clip is created from the stored parameters only while none exists;
                    // afterwards the else branch re-adds the stored clip.
                    var tup = audioLogic.AddAudio(_startTime, _stMaterial, _trackId, _in, _duration, _speed, _reverse,_filterContentList, _isSplit);
                    // If AddAudio returns null or no clip, nothing is combined and
                    // _audioClipContent stays null, so a later Execute tries again from the
                    // parameters and Delete does nothing.
                    if(tup != null && tup.Item1 != null)
                    {
                        _audioClipContent = tup.Item1;
                        stCmd.Combine(tup.Item2);
                    }
                } 
                else
                {
                    stCmd.Combine(audioLogic.AddAudio(_audioClipContent));
                }
            }
        }
        private void Delete(CommandModel stCmd)
        {
            // There is nothing to delete when the clip was never created.
            if (null == _audioClipContent)
                return;

            using (var audioLogic = new AudioLogic())
            {
                stCmd.Combine(audioLogic.DeleteAudio(_audioClipContent));
            }

        }

        private void ClearSelectionPropertyEdit()
        {
            Selections.Clear();
            PropertyEdits.Clear();
        }
    }
}

/*
 * Inserts a list of audio materials one after another on a track, starting at a given time, and
 * builds all sub-commands once in the constructor. Construction may prepare a new audio track. It
 * may also prepare either a delete of the clip whose start equals the insert time or a trim of a
 * clip that spans it. Then it builds one BasicAddAudioCommand per audio material, shortened so the
 * run stops at the next clip on the track. Execute runs these in that order and selects the added
 * clips; UnExecute undoes the adds, then restores the replaced or trimmed clip, then removes the
 * added track.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Communication;
using SelneTro.GAService.Models.Material;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.Ext;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Track;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Audio
{
    /// <summary>
    /// 批量的音频添加命令
    /// </summary>
    public class BatchAudioAddCommand : BaseCommand
    {
        private readonly int _beginTime;
        private readonly List<MaterialModel> _materials;
        private readonly string _trackId;
        /// <summary>
        /// Holds one add command per audio material, in material order, each starting where the
        /// previous one ends.
        /// </summary>
        private readonly IList<BasicAddAudioCommand> _addAudioCommands = new List<BasicAddAudioCommand>();
        private AddAudioTrackCommand _addTrackCommand;
        /// <summary>
        /// At most one of this and _trimAudioCommand is set, because construction chooses either
        /// replace or cut for the clip under the insert point.
        /// </summary>
        private BasicDeleteAudioCommand _deleteAudioCommand;
        private TrimAudioAndEffectCommand _trimAudioCommand;


        /// <summary>
        /// 多个音频批量插入命令
        /// </summary>
        public BatchAudioAddCommand(List<MaterialModel> materials, int beginTime, string trackId, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) :
            base(afterExecCmd)
        {
            _materials = materials;
            _beginTime = beginTime;
            _trackId = trackId;
            InitCommand();
        }

        public override void AfterExecuteCmd()
        {
            // On Execute the track event goes first, so the track is announced before the clips
            // placed on it; on UnExecute it goes last, after they are removed.
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                _addTrackCommand?.AfterExecuteCmd();
            }

            // 删除当前位置的音频，切音轨同步时会需要
            _deleteAudioCommand?.AfterExecuteCmd();
            // 如果有截取切断操作，也执行对应的命令
            _trimAudioCommand?.AfterExecuteCmd();

            foreach (var command in _addAudioCommands)
            {
                command?.AfterExecuteCmd();
            }

            if (CurrentCmdExecuteType == CmdExecuteType.UnExecute)
            {
                _addTrackCommand?.AfterExecuteCmd();
            }
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            // Selection is rebuilt each time: after Execute it holds the added clips whose Audio
            // is not null, and after UnExecute it stays empty.
            ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var stCmd = new CommandModel();
            // The track command runs before any clip is added; when no track is needed, this field
            // is null and null is passed to Combine.
            stCmd.Combine(_addTrackCommand?.Execute());

            stCmd.Combine(_deleteAudioCommand?.Execute());
            stCmd.Combine(_trimAudioCommand?.Execute());

            foreach (var command in _addAudioCommands)
            {
                stCmd.Combine(command.Execute());
                if (command.Audio != null)
                {
                    AddSelections(command.Audio);
                }
            }
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var stCmd = new CommandModel();
            // Undo runs roughly in reverse of Execute: added clips go first, then the replaced or
            // trimmed clip comes back, and the new track is removed last.
            foreach (var command in _addAudioCommands)
            {
                stCmd.Combine(command.UnExecute());
            }

            stCmd.Combine(_deleteAudioCommand?.UnExecute());
            stCmd.Combine(_trimAudioCommand?.UnExecute());

            stCmd.Combine(_addTrackCommand?.UnExecute());
            return stCmd;
        }

        private void InitCommand()
        {
            InitTrackCommand();
            InitMaterialAddCommand();
        }

        /// <summary>
        /// 素材插入命令
        /// </summary>
        private void InitMaterialAddCommand()
        {
            int end = -1;
            using (var trackLogic = new TrackLogic())
            {
                // Looks up the clip covering _beginTime on the target track; whether its start
                // equals _beginTime decides between replacing and cutting it.
                var currentAudioClip = trackLogic.GetCurrentTimeAudioClip(_beginTime, _trackId);
                if (currentAudioClip != null)
                {
                    // 如果当前位置有素材且素材头部对其，则会被替换
                    if (currentAudioClip.BeginTime == _beginTime)
                    {

                        _deleteAudioCommand = new BasicDeleteAudioCommand(currentAudioClip, AfterExecCmd);
                    }
                    else
                        //切断操作
                    {
                        var currentOutFps = TimeConverter.GetOut(_beginTime);
                        // The trim amount is the converted insert time minus the clip end; e.g.
                        // 300 against an end of 500 gives -200, which goes to
                        // TrimAudioAndEffectCommand after a zero first amount.
                        var trimDiration = currentOutFps - currentAudioClip.EndTime;
                        _trimAudioCommand = new TrimAudioAndEffectCommand(currentAudioClip, 0, trimDiration, false, AfterExecCmd);
                    }
                }

                //指定位置之前最后一个素材的结束位置为后面的素材限制长度
                var firstAudioAfter = trackLogic.FirstAudioClipAfterTime(_beginTime, _trackId);
                if (firstAudioAfter != null)
                {
                    // end stays -1 when no clip follows, and then materials keep their full
                    // length; otherwise it holds the next clip's converted start and caps the run.
                    end = TimeConverter.GetOut(firstAudioAfter.BeginTime);
                }
            }

            var lastEndTime = _beginTime;

            //根据素材逐个创建音频添加命令
            var audios = _materials.Where(data => data._Type == MaterialType.Audio).ToList();

            foreach (var material in audios)
            {
                var duration = TimeConverter.GetOut(material.FpsLength);
                // 素材长度超过结束时间的话，源素材需要根据已有素材结束来进行剪辑
                if (end != -1)
                {
                    // For example, lastEndTime 100, a converted material length of 80 and end 150
                    // give newEndTime 180. That is capped to 150, so the length becomes
                    // GetFPSLength(50).
                    var newEndTime = lastEndTime + TimeConverter.GetOut(material.FpsLength);
                    if (newEndTime > end)
                    {
                        newEndTime = end;
                    }

                    var newEndTimeFrame = TimeConverter.GetFPSLength(newEndTime - lastEndTime);
                    // A piece shorter than the minimum frame length ends the whole loop, so this
                    // material and all later ones get no add command and SeekFrame is not set.
                    if (newEndTimeFrame < TimeConverter.GetMinFPS())
                    {
                        return;
                    }

                    // 重设长度(转为毫秒)
                    duration = TimeConverter.GetOut(newEndTimeFrame);
                }

                // 记录使用音频（音效）
                RecodeAudio(material);

                // 转为帧长度
                var newDuration = TimeConverter.GetFPSLength(duration);
                // lastEndTime then advances by this frame length, so the next material starts
                // right after this one.
                var command = new BasicAddAudioCommand(_trackId, material, lastEndTime, 0, newDuration, 1, false, null, false, AfterExecCmd);
                _addAudioCommands.Add(command);
                lastEndTime += newDuration;
            }

            SeekFrame = _beginTime;
        }

        /// <summary>
        /// Runs during construction, so each material is logged once when the command is built, not
        /// again on redo; only system materials are also sent to GaService.
        /// </summary>
        private void RecodeAudio(MaterialModel material)
        {
            UserOperate?.MeterialOperate(UserOperateLogType.Audio, material.DisplayName, OperateCommand.Import, $"Use Music:{material.DisplayName}");

            if (material.IsSystem)
            {
                GaService?.RecordBehavior(new UserAudioMaterial(material.DisplayName));
            }
        }

        private void InitTrackCommand()
        {
            using (var trackLogic = new TrackLogic())
            {
                int currentAudioTrackCount = trackLogic.GetAudioTrackCount();
                int currentAudioTrackId = _trackId.GetAudioTrackID();
                // Ids 0 to count-1 are treated as existing; e.g. 2 tracks and id 2 give 1 < 2, so
                // an add-track command is prepared.
                if (currentAudioTrackCount - 1 < currentAudioTrackId)
                {
                    _addTrackCommand = new AddAudioTrackCommand(AfterExecCmd, false);
                }
            }
        }

        #region Selection

        private void ClearSelections()
        {
            Selections.Clear();
            PropertyEdits.Clear();
        }

        /// <summary>
        /// Each added clip goes into both the selection list and the property-edit list, which
        /// keeps the two in step.
        /// </summary>
        private void AddSelections(AddClipContent clipContent)
        {
            Selections.Add(new SelectedOperEntity(clipContent));
            PropertyEdits.Add(new PropertyEditEntity(clipContent));
        }

        #endregion
    }
}

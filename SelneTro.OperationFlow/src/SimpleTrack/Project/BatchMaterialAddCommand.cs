/*
 * Bundles several timeline additions into one undoable command: media clips, a run of audio clips,
 * an effect, a motion, an animation, a text, a transition, a placeholder-media update and the text
 * and animation adjustments these additions cause. The constructor builds each sub-command from
 * the BatchMaterialAddEntity. Execute runs them in a fixed order and merges their payloads into
 * one CommandModel, and UnExecute merges their undo payloads in a partly reversed order.
 * AfterCPPCmd forwards native messages to the sub-commands. AfterExecuteCmd refreshes the project,
 * runs each sub-command's follow-up, picks a seek frame and sends three notices through the
 * callback. A null field or an empty list means that kind of item was not part of the batch.
 */
using SelneTro.Communication;
using SelneTro.LogFactory;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.SimpleTrack.Project.Animation;
using SelneTro.OperationFlow.SimpleTrack.Project.Audio;
using SelneTro.OperationFlow.SimpleTrack.Project.Media;
using SelneTro.OperationFlow.SimpleTrack.Project.PlaceholderMedia;
using SelneTro.OperationFlow.SimpleTrack.Project.Text;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.ProjectService.TrackOper.Logic.PlaceholderMedia;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.OperationFlow.SimpleTrack.Project
{
    /// <summary>
    /// 批量添加素材命令
    /// </summary>
    internal class BatchMaterialAddCommand : BaseCommand
    {
        /// <summary>
        /// Built from the media and video-text materials. When non-null, its BeginTime and Duration
        /// feed the text and animation adjustment query, and its SeekFrame takes priority over
        /// every other candidate.
        /// </summary>
        private BatchMedisAddCommand _medisAddCommand;
        private MedisEffectAddCommand _effectAddCommand;
        private MedisMotionAddCommand _motionAddCommand;
        private AnimationAddCommand _animationAddCommand;
        private TextAddCommand _textAddCommand;
        private TransitionAddCommand _transitionAddCommand;
        /// <summary>
        /// One command per audio material that was added, in timeline order. InitCommand creates
        /// the list before anything else, so it is never null after construction and is iterated
        /// without checks.
        /// </summary>
        private List<AudioAddCommand> _lstAudioAddCommand;
        /// <summary>
        /// Filled by InitUpdateTextAnimationCommandByAudioAdd during construction. It may be empty
        /// but is never null afterwards.
        /// </summary>
        private List<BaseCommand> _lstTextAnimationCommands;
        /// <summary>
        /// Stays null until the first Execute calls InitPlaceholderMedia. It then holds whatever
        /// PlaceholderMediaOper returned: null, or an add, alter or delete command, whose concrete
        /// type decides where UnExecute undoes it.
        /// </summary>
        private BaseCommand _placeholderMediaCommand;
        /// <summary>
        /// Zero until AfterExecuteCmd sets it. It is then sent as SeekTime in both result notices.
        /// </summary>
        private int _seekFrame;

        /// <summary>
        /// Meaningful only after AfterExecuteCmd has run.
        /// </summary>
        public int SeekFrame { get { return _seekFrame; } }

        /// <summary>
        /// Handed to every sub-command and also used for this command's own notices. It may be
        /// null, so every invoke uses the null-conditional call.
        /// </summary>
        private Action<ProjectOperEntity> _afterExecCmd;
        /// <summary>
        /// Set by the Init methods for media, effect, motion, animation, text, transition and audio
        /// whenever they produce a command. Adjustment and placeholder commands never set it.
        /// </summary>
        private bool _hasCommand;
        private SelectionEneity _selectionEneity;
        private BatchMaterialAddEntity _materialAddEntity;
        /// <summary>
        /// Computed in AfterExecuteCmd and also sent as the Tag of the first notice, so the
        /// receiver can tell whether TotalTime was recomputed.
        /// </summary>
        private bool _updateTotalTime;

        /// <summary>
        /// Used only in log lines, so all entries from one instance can be matched up.
        /// </summary>
        private string _uid;

        /// <summary>
        /// Builds every sub-command except the placeholder one. It throws if none of the material
        /// kinds yields a command.
        /// </summary>
        public BatchMaterialAddCommand(BatchMaterialAddEntity materialAddEntity, Action<ProjectOperEntity> afterExecCmd)
        {
            // The "N" format gives 32 hex digits without hyphens.
            _uid = Guid.NewGuid().ToString("N");

            _logger.Log(LogType.Info, "BatchMaterialAddCommand init uid:" + _uid);

            _materialAddEntity = materialAddEntity;
            this._afterExecCmd = afterExecCmd;

            // Sub-commands are built and usage is logged here, at construction, not at Execute, so
            // logging happens even if the command is never run.
            InitCommand();

            // A batch that produced no sub-command at all is rejected at construction, so callers
            // never hold an empty batch.
            if(!_hasCommand)
            {
                // A batch holding only text or animation adjustments still throws here, because
                // _hasCommand is set only by the add commands.
                throw new ArgumentNullException("add material fail");
            }

            // Created once and reused; SetSelection clears it before each fill.
            _selectionEneity = new SelectionEneity();
        }

        /// <summary>
        /// Runs after the native side has applied Execute's payload. Order matters: refresh,
        /// sub-command follow-ups, seek and length calculation, then the result, length or scroll,
        /// and selection notices.
        /// </summary>
        public override void AfterExecuteCmd()
        {
            _logger.Log(LogType.Info, "BatchMaterialAddCommand begin AfterExecuteCmd uid:" + _uid);

            // The project is refreshed before the sub-commands' own callbacks run, so they see the
            // state after the whole batch.
            RefreshProject();

            // The follow-ups run in a different order from Execute: the adjustment commands run
            // here before effect, motion, animation, text and transition.
            _medisAddCommand?.AfterExecuteCmd();
            _placeholderMediaCommand?.AfterExecuteCmd();

            // Safe to iterate without a null check, because InitCommand always creates this list.
            foreach(var item in _lstAudioAddCommand)
            {
                item.AfterExecuteCmd();
            }

            foreach(var item in _lstTextAnimationCommands)
            {
                item.AfterExecuteCmd();
            }
   
            _effectAddCommand?.AfterExecuteCmd();
            _motionAddCommand?.AfterExecuteCmd();
            _animationAddCommand?.AfterExecuteCmd();
            _textAddCommand?.AfterExecuteCmd();
            _transitionAddCommand?.AfterExecuteCmd();

            // Media sets the seek frame if present; otherwise each later non-null command
            // overwrites it, so the last one in this order wins, with transition highest.
            if(_medisAddCommand != null)
            {
                // Example: with media and a transition in the same batch, the media frame is used
                // and the transition frame is ignored.
                _seekFrame = _medisAddCommand.SeekFrame;
            }
            else
            {
                if(_lstAudioAddCommand.Count > 0)
                {
                    // Only the first audio clip's frame is taken, which is the start of the audio
                    // run laid out in InitAudioAddCommand.
                    _seekFrame = _lstAudioAddCommand.First().SeekFrame;
                }

                if(_effectAddCommand != null)
                {
                    _seekFrame = _effectAddCommand.SeekFrame;
                }

                if(_motionAddCommand != null)
                {
                    _seekFrame = _motionAddCommand.SeekFrame;
                }

                if (_animationAddCommand != null)
                {
                    _seekFrame = _animationAddCommand.SeekFrame;
                }

                if(_textAddCommand != null)
                {
                    _seekFrame = _textAddCommand.SeekFrame;
                }

                if(_transitionAddCommand != null)
                {
                    _seekFrame = _transitionAddCommand.SeekFrame;
                }
            }

            // Sent as null TotalTime when the length was not recomputed.
            int? totalTime = default(int?);
            // Total length is recomputed only for additions that can lengthen the timeline: media,
            // transitions, audio or placeholder media.
            _updateTotalTime = _medisAddCommand != null || _transitionAddCommand != null || _lstAudioAddCommand.Count > 0 || _placeholderMediaCommand != null;
            if (_updateTotalTime)
            {
                // Read after RefreshProject and all follow-ups, so the maximum reflects the whole
                // batch.
                totalTime = GetTotalTime();
            }  

            // The first notice carries the batch status, the chosen frame, the recompute flag in
            // Tag and the optional total length.
            ProjectOperEntity operTypeEntity = new ProjectOperEntity()
            {
                Status = ProjectOperStatus.BatchMaterialAdd,
                SeekTime = _seekFrame,
                Tag = _updateTotalTime,
                TotalTime = totalTime
            };

            // When both an effect and a motion were added, the effect's clip is the one sent for
            // the property refresh.
            if (_effectAddCommand != null || _motionAddCommand != null)
            {
                // ClipContent is set only when an effect or motion was added; otherwise
                // RefreshProperty is left unset.
                operTypeEntity.RefreshProperty = RefreshUIProperty.ClipContent;

                if (_effectAddCommand != null)
                {
                    operTypeEntity.ClipContent = _effectAddCommand.Selection;
                }
                else if (_motionAddCommand != null)
                {
                    operTypeEntity.ClipContent = _motionAddCommand.Selection;
                }
            }

            // The log lines around the callback show how long the UI handler took for this uid.
            _logger.Log(LogType.Info, "BatchMaterialAddCommand Begin Notify UI uid:" + _uid);
            this._afterExecCmd?.Invoke(operTypeEntity);
            _logger.Log(LogType.Info, "BatchMaterialAddCommand End Notify UI uid:" + _uid);

            // The second notice either updates the total length or just scrolls to the seek frame,
            // depending on whether length was recomputed.
            this._afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = _updateTotalTime ? ProjectOperStatus.UpdateTotalTime : ProjectOperStatus.ScrollToTime,
                SeekTime = _seekFrame
            });

            // Selection is sent last so it applies after the UI has handled the add and length
            // notices.
            SetSelection();

            _logger.Log(LogType.Info, "BatchMaterialAddCommand End AfterExecuteCmd uid:" + _uid);
        }

        /// <summary>
        /// Opens a TrackLogic in a using block so it is disposed right after reading, and returns
        /// the value of its GetMaxTime.
        /// </summary>
        private int GetTotalTime()
        {
            using (TrackLogic trackLogic = new TrackLogic())
            {
               return trackLogic.GetMaxTime();
            }
        }

        /// <summary>
        /// The text and animation adjustment commands do not receive the message; only the add
        /// commands and the placeholder command do.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
            _medisAddCommand?.AfterCPPCmd(msg);

            foreach (var item in this._lstAudioAddCommand)
            {
                item.AfterCPPCmd(msg);
            }

            _placeholderMediaCommand?.AfterCPPCmd(msg);

            _effectAddCommand?.AfterCPPCmd(msg);
            _motionAddCommand?.AfterCPPCmd(msg);
            _animationAddCommand?.AfterCPPCmd(msg);
            _textAddCommand?.AfterCPPCmd(msg);
            _transitionAddCommand?.AfterCPPCmd(msg);
        }

        /// <summary>
        /// Each sub-command's payload is merged with Combine(…, true) in the order media, audio,
        /// placeholder, effect, motion, animation, text, adjustments, transition.
        /// </summary>
        public override CommandModel Execute()
        {
            CommandModel stTotalCmd = new CommandModel();

            // Media goes first, so the audio, placeholder and later steps build on a timeline that
            // already contains the new media.
            if(_medisAddCommand != null)
            {
                CommandModel stCmd = _medisAddCommand.Execute();
                stTotalCmd.Combine(stCmd, true);
            }

            // Audio commands run in list order, which is increasing start time.
            foreach (var item in this._lstAudioAddCommand)
            {
                CommandModel stCmd = item.Execute();
                stTotalCmd.Combine(stCmd, true);
            }

            // Placeholder media is decided after media and audio are applied, since it depends on
            // the resulting timeline; the flag keeps it to one decision so redo replays the same
            // command.
            InitPlaceholderMedia();
            if(_placeholderMediaCommand != null)
            {
                CommandModel stCmd = _placeholderMediaCommand.Execute();
                stTotalCmd.Combine(stCmd, true);
            }

            // Effect and motion target the clip found by index at construction time, not one
            // looked up again now.
            if (_effectAddCommand != null)
            {
                CommandModel stCmd = _effectAddCommand.Execute();
                stTotalCmd.Combine(stCmd, true);
            }

            if(_motionAddCommand != null)
            {
                CommandModel stCmd = _motionAddCommand.Execute();
                stTotalCmd.Combine(stCmd, true);
            }

            if (_animationAddCommand != null)
            {
                CommandModel stCmd = _animationAddCommand.Execute();
                stTotalCmd.Combine(stCmd, true);
            }

            if(_textAddCommand != null)
            {
                CommandModel stCmd = _textAddCommand.Execute();
                stTotalCmd.Combine(stCmd, true);
            }

            // Shifts or deletions of dependent text and animation clips run after the new items
            // are in place.
            foreach (var item in _lstTextAnimationCommands)
            {
                CommandModel stCmd = item.Execute();
                stTotalCmd.Combine(stCmd, true);
            }

            // The transition is applied last, after every clip change in the batch.
            if (_transitionAddCommand != null)
            {
                CommandModel stCmd = _transitionAddCommand.Execute();
                stTotalCmd.Combine(stCmd, true);
            }

            return stTotalCmd;
        }

        /// <summary>
        /// Builds one merged undo payload. Audio is undone in reverse and media after audio, while
        /// the remaining kinds keep Execute's order.
        /// </summary>
        public override CommandModel UnExecute()
        {
            CommandModel cmdModel = new CommandModel();

            // Add or alter placeholder commands are undone before audio and media, while a delete
            // placeholder command is undone only after media is removed, reversing Execute order
            // for each case.
            if (_placeholderMediaCommand != null)
            {
                if (_placeholderMediaCommand is AddPlaceholderMediaCommand || _placeholderMediaCommand is AlterPlaceholderMediaCommand)
                {
                    CommandModel stCmd = _placeholderMediaCommand.UnExecute();
                    cmdModel.Combine(stCmd, true);
                }
            }

            // Audio is undone in reverse order because each clip was placed right after the
            // previous one.
            for (int i = _lstAudioAddCommand.Count - 1; i >= 0; i--)
            {
                CommandModel stCmd = _lstAudioAddCommand[i].UnExecute();
                cmdModel.Combine(stCmd, true);
            }

            // Media is undone after audio, the reverse of Execute.
            if(_medisAddCommand != null)
            {
                CommandModel stCmd = _medisAddCommand.UnExecute();
                cmdModel.Combine(stCmd, true);
            }

            if(_placeholderMediaCommand != null)
            {
                if(_placeholderMediaCommand is DeletePlaceholderMediaCommand)
                {
                    CommandModel stCmd = _placeholderMediaCommand.UnExecute();
                    cmdModel.Combine(stCmd, true);
                }
            }

            // Adjustments are undone in list order, not reversed, and before effect, motion,
            // animation, text and transition.
            foreach (var item in _lstTextAnimationCommands)
            {
                CommandModel stCmd = item.UnExecute();
                cmdModel.Combine(stCmd, true);
            }

            // Effect through transition are undone in the same order Execute used.
            if(_effectAddCommand != null)
            {
                CommandModel stCmd = _effectAddCommand.UnExecute();
                cmdModel.Combine(stCmd, true);
            }

            if(_motionAddCommand != null)
            {
                CommandModel stCmd = _motionAddCommand.UnExecute();
                cmdModel.Combine(stCmd, true);
            }

            if (_animationAddCommand != null)
            {
                CommandModel stCmd = _animationAddCommand.UnExecute();
                cmdModel.Combine(stCmd, true);
            }

            if(_textAddCommand != null)
            {
                CommandModel stCmd = _textAddCommand.UnExecute();
                cmdModel.Combine(stCmd, true);
            }

            if(_transitionAddCommand != null)
            {
                CommandModel stCmd = _transitionAddCommand.UnExecute();
                cmdModel.Combine(stCmd, true);
            }

            return cmdModel;
        }

        /// <summary>
        /// Looks up the media clip at the given index through a MediaLogic that is disposed
        /// afterwards. Callers treat a null result as "no clip at this index".
        /// </summary>
        private AddClipContent FindMediaClip(int index)
        {
            using (MediaLogic mediaLogic = new MediaLogic())
            {
                return mediaLogic.FindByIndex(index);
            }
        }

        /// <summary>
        /// Does nothing when the entity has no Media part. Otherwise it logs each usable material
        /// and builds one media add command for all of them.
        /// </summary>
        private void InitMediaAddCommand()
        {
            var media = _materialAddEntity.Media;
            if(media == null)
            {
                return;
            }

            // Example: materials of types media, audio and video text give a list of two; the
            // audio one is dropped here.
            List<MaterialModel> lstMaterial = media.Materials.Where(data => data._Type == MaterialType.Media || data.IsVideoText()).ToList();
            foreach (var material in lstMaterial)
            {
                // Usage is recorded before the command is built, so it is recorded even if
                // MedisAddFromMaterial returns null.
                RecodeMediaUse(material);
            }

            if (lstMaterial.Count > 0)
            {
                // Index and TitleIndex are passed through unchanged; how they place the clips is
                // decided inside MedisOper.
                _medisAddCommand = MedisOper.MedisAddFromMaterial(lstMaterial, media.Index, media.TitleIndex, _afterExecCmd);
                if (_medisAddCommand != null)
                {
                    _hasCommand = true;
                }
            }
        }

        /// <summary>
        /// Only the file name, with no directory, goes into the user log. Video text sends a
        /// text-material event, system material sends a project media-use event with ProjectID, and
        /// other material sends no tracking event.
        /// </summary>
        private void RecodeMediaUse(MaterialModel material)
        {
            string fileName = System.IO.Path.GetFileName(material.SourceFileAddress);
            _userOperate?.MeterialOperate(UserOperateLogType.OriginalMaterial, fileName, OperateCommand.None, "Use user source material:" + fileName);

            if (material.IsVideoText())
            {
                _gAService?.RecordBehavior(new GAService.Models.Material.UserTextMaterial(material.DisplayName));
            }
            else if (material.IsSystem)
            {
                _gAService?.RecordBehavior(new GAService.Models.Project.ProjectUseMediaModel(this.ProjectID));
            }
        }

        /// <summary>
        /// Set on the first Execute and never reset, so a redo reuses the same placeholder command.
        /// </summary>
        private bool _initPlaceholderMedia;
        private void InitPlaceholderMedia()
        {
            if(_initPlaceholderMedia)
            {
                return;
            }

            _initPlaceholderMedia = true;
            // A null result means no placeholder step in Execute, UnExecute or the follow-ups.
            _placeholderMediaCommand = PlaceholderMediaOper.UpdatePlaceholderMedia(_afterExecCmd);
        }

        /// <summary>
        /// Builds an effect command for the clip at effect.Index. Materials that are not of the
        /// Effects type are ignored without any usage record.
        /// </summary>
        private void InitEffectAddCommand()
        {
            var effect = _materialAddEntity.Effect;
            if(effect == null)
            {
                return;
            }

            var material = effect.Material;
            // A null material, or one of another type, leaves _effectAddCommand null.
            if(material != null && material._Type == MaterialType.Effects)
            {
                RecodeUseEffects(material);

                var originalClip = FindMediaClip(effect.Index);
                // Effects are not applied to clips that carry a text type, nor when no media clip
                // exists at the index; usage is still logged in both cases.
                if(originalClip == null || !string.IsNullOrEmpty(originalClip.RawModel.TextType))
                {
                    return;
                }

                // The clip found here is captured in the command, so Execute later works on this
                // clip object.
                _effectAddCommand = MedisOper.MedisEffectAdd(originalClip, material, _afterExecCmd);
                if (_effectAddCommand != null)
                {
                    _hasCommand = true;
                }
            }
            
        }

        /// <summary>
        /// Writes a user-log entry and a tracking event, each named by the display name.
        /// </summary>
        private void RecodeUseEffects(MaterialModel material)
        {
            _userOperate?.MeterialOperate(UserOperateLogType.Effects, material.DisplayName, OperateCommand.None, "Use effects:" + material.DisplayName);
            _gAService?.RecordBehavior(new GAService.Models.Material.UserEffectMaterial(material.DisplayName));
        }

        /// <summary>
        /// Builds a motion command for the clip at motion.Index, following the same checks as
        /// InitEffectAddCommand.
        /// </summary>
        private void InitMotionAddCommand()
        {
            var motion = _materialAddEntity.Motion;
            if (motion == null)
            {
                return;
            }

            var material = motion.Material;
            // Only the Motion type passes; anything else leaves _motionAddCommand null and records
            // nothing.
            if (material != null && material._Type == MaterialType.Motion)
            {
                RecodeMotion(material);

                var originalClip = FindMediaClip(motion.Index);
                // Same rule as for effects: no motion on text-typed clips or missing clips, though
                // usage was already logged.
                if (originalClip == null || !string.IsNullOrEmpty(originalClip.RawModel.TextType))
                {
                    return;
                }

                _motionAddCommand = MedisOper.MedisMotionAdd(originalClip, material, _afterExecCmd);
                if (_motionAddCommand != null)
                {
                    _hasCommand = true;
                }
            }
        }

        private void RecodeMotion(MaterialModel material)
        {
            _userOperate?.MeterialOperate(UserOperateLogType.PanAndZoom, material.DisplayName, OperateCommand.None, "Use PanAndZoom:" + material.DisplayName);
            _gAService?.RecordBehavior(new GAService.Models.Material.UserMotionMaterial(material.DisplayName));
        }

        /// <summary>
        /// Unlike effect and motion, an animation is not tied to a clip; it is placed by start
        /// time, duration and track level.
        /// </summary>
        private void InitAnimationAddCommand()
        {
            var animation = _materialAddEntity.Animation;
            if (animation == null)
            {
                return;
            }

            var material = animation.Material;
            if (material != null && material._Type == MaterialType.Animation)
            {
                RecodeAnimation(material);

                _animationAddCommand = AnimationOper.AnimationAdd(
                    material,
                    animation.StartTime,
                    animation.Duration,
                    animation.TrackLevel,
                    _afterExecCmd);

                if (_animationAddCommand != null)
                {
                    _hasCommand = true;
                }
            }
        }

        private void RecodeAnimation(MaterialModel material)
        {
            _userOperate?.MeterialOperate(UserOperateLogType.Animation, material.DisplayName, OperateCommand.None, "Use Animation:" + material.DisplayName);
            _gAService?.RecordBehavior(new GAService.Models.Material.UserAnimationMaterial(material.DisplayName));
        }

        /// <summary>
        /// Places a text by start time, duration and track level, like InitAnimationAddCommand.
        /// </summary>
        private void InitTextAddCommand()
        {
            var text = _materialAddEntity.Text;
            if (text == null)
            {
                return;
            }

            var material = text.Material;
            // Only plain text materials, with an empty text type, are added here.
            if (material != null && material._Type == MaterialType.Text && string.IsNullOrEmpty(material.TextType))
            {
                RecodeText(material);

                _textAddCommand = TextOper.AddTextFromMaterial(
                    material, 
                    text.StartTime, 
                    text.Duration, 
                    text.TrackLevel, 
                    _afterExecCmd);

                if (_textAddCommand != null)
                {
                    _hasCommand = true;
                }
            }
        }

        private void RecodeText(MaterialModel material)
        {
            _userOperate?.MeterialOperate(UserOperateLogType.Text, material.DisplayName, OperateCommand.None, "Use Text:" + material.DisplayName);
            _gAService?.RecordBehavior(new GAService.Models.Material.UserTextMaterial(material.DisplayName));
        }

        /// <summary>
        /// Builds a transition at trans.Index. Only the Transitions type passes.
        /// </summary>
        private void InitTransAddCommand()
        {
            var trans = _materialAddEntity.Trans;
            if (trans == null)
            {
                return;
            }

            var material = trans.Material;
            if (material != null && material._Type == MaterialType.Transitions)
            {
                RecodeTransitions(material);

                _transitionAddCommand = MedisOper.TransAdd(
                    material, 
                    trans.Index, 
                    _afterExecCmd);

                if(_transitionAddCommand != null)
                {
                    _hasCommand = true;
                }
            }
        }

        private void RecodeTransitions(MaterialModel material)
        {
            _userOperate?.MeterialOperate(UserOperateLogType.Transitions, material.DisplayName, OperateCommand.None, "Use Transit:" + material.DisplayName);
            _gAService?.RecordBehavior(new GAService.Models.Material.UserTransitionsMaterial(material.DisplayName));
        }

        /// <summary>
        /// Lays the audio materials end to end from a computed start and records the begin and end
        /// of the occupied range for the adjustment step.
        /// </summary>
        private void InitAudioAddCommand()
        {
            BatchAudioAddEntity audio = _materialAddEntity.Audio;
            if (audio == null)
            {
                return;
            }

            // Non-audio materials in the list are dropped before layout, so they take no space in
            // the run.
            List<MaterialModel> lstMaterial = audio.Materials.Where(data => data._Type == MaterialType.Audio).ToList();
            int index = audio.Index;
            // Audio clips are laid end to end from this start; for example clips of 100 and 50
            // frames starting at 30 occupy 30–129 and 130–179, giving an end time of 179.
            int startTime = Unitity.GetAudioAddStartTime(audio.StartTime);
            // Kept for the text and animation adjustment, which runs after all adds are built.
            audioBeginTime = startTime;
            foreach (var material in lstMaterial)
            {
                RecodeAudio(material);

                int fpsLength = material.FpsLength;
                // The add may shorten fpsLength to what fits; a shortened clip ends the batch, and
                // a null command stops it before adding anything more.
                var audioAddCommand = AudioOper.AudioAdd(material, startTime, ref fpsLength, _afterExecCmd);
                
                // A null command ends the loop at once; clips already added stay in the list.
                if(audioAddCommand == null)
                {
                    break;
                }

                _lstAudioAddCommand.Add(audioAddCommand);

                // Uses the possibly shortened length, e.g. a start of 30 and a length of 100 give
                // a next start of 130.
                startTime += fpsLength;
                _hasCommand = true;

                // A clip cut short means the space has run out, so no later material is tried.
                if(fpsLength < material.FpsLength)
                {
                    break;
                }

                index++;
            }

            // If no audio was added this is the start minus one, an empty range ending before it
            // begins.
            audioEndTime = startTime - 1;
        }

        /// <summary>
        /// Both stay null when the entity has no Audio part, and are passed as null to the
        /// adjustment query.
        /// </summary>
        private int? audioBeginTime;
        private int? audioEndTime;

        /// <summary>
        /// Writes a user-log entry for every audio material; the tracking event is sent only for
        /// system audio.
        /// </summary>
        private void RecodeAudio(MaterialModel material)
        {
            _userOperate?.MeterialOperate(UserOperateLogType.Audio, 
                material.DisplayName, 
                OperateCommand.None, 
                "Use Music:" + material.DisplayName);

            if(material.IsSystem)
            {
                _gAService?.RecordBehavior(new GAService.Models.Material.UserAudioMaterial(material.DisplayName));
            }
        }

        /// <summary>
        /// Creates the audio list, then builds each kind of sub-command. Any of them may set
        /// _hasCommand, which the constructor checks after this returns.
        /// </summary>
        private void InitCommand()
        {
            // Created before the Init calls so the list exists even when the batch has no audio.
            this._lstAudioAddCommand = new List<AudioAddCommand>();

            InitMediaAddCommand();
            InitEffectAddCommand();
            InitMotionAddCommand();
            InitAnimationAddCommand();
            InitTextAddCommand();
            InitTransAddCommand();
            InitAudioAddCommand();
            // Must run last: it needs the media range and the audio begin and end times set by the
            // steps above.
            InitUpdateTextAnimationCommandByAudioAdd();
        }

        /// <summary>
        /// Asks the track logic which existing text and animation clips are affected by the new
        /// media range and audio range, and turns each result into an update or delete command.
        /// </summary>
        private void InitUpdateTextAnimationCommandByAudioAdd()
        {
            // Both stay null when no media is added, so the query sees only the audio range.
            int? mediaAddStartTime = default(int?);
            int? mediaAddDuration = default(int?);
            if (_medisAddCommand != null)
            {
                mediaAddStartTime = _medisAddCommand.BeginTime;
                mediaAddDuration = _medisAddCommand.Duration;
            }

            List<TextAnimationEntity> textAnimationEntities;
            using (TrackLogic trackLogic = new TrackLogic())
            {
                // The returned entities each carry an action plus the clip and, for time changes,
                // the new begin and end times.
                textAnimationEntities = trackLogic.FindTextAnimationByMediaAudioAdd(mediaAddStartTime,
                    mediaAddDuration,
                    audioBeginTime,
                    audioEndTime);
            }

            // Replaces any earlier list, so the adjustments reflect only this query.
            this._lstTextAnimationCommands = new List<BaseCommand>();
            // Only text and animation clips produce delete commands; entities of any other type
            // are skipped.
            textAnimationEntities.ForEach(entity =>
            {
                // The new begin and end times come from the query result, not from this command.
                if(entity.Action == TextAnimationAction.AlterBeginEndTime)
                {
                    _lstTextAnimationCommands.Add(new UpdateTextAnimationBeginEndTimeCommand(entity.ClipContent, entity.BeginTime, entity.EndTime, _afterExecCmd));
                }
                else if(entity.Action == TextAnimationAction.Delete)
                {
                    if(entity.ClipContent.RawModel._Type == MaterialType.Text)
                    {
                        _lstTextAnimationCommands.Add(new DeleteTextCommand(entity.ClipContent, _afterExecCmd));
                    }
                    else if(entity.ClipContent.RawModel._Type == MaterialType.Animation)
                    {
                        _lstTextAnimationCommands.Add(new DeleteAnimationCommand(entity.ClipContent, _afterExecCmd));
                    }
                }
            });
        }

        /// <summary>
        /// Collects every clip or transition this batch added into the matching selection group and
        /// sends it as one Selection notice.
        /// </summary>
        private void SetSelection()
        {
            _selectionEneity.Clear();
            if (_medisAddCommand != null)
            {
                // All media clips from the media add command are selected, not just the first.
                _selectionEneity.AddClips.AddRange(_medisAddCommand.AddClips);
            }

            foreach (var item in _lstAudioAddCommand)
            {
                // Audio commands without a Selection are skipped, so the audio group may be
                // shorter than the command list.
                if(item.Selection != null)
                {
                    _selectionEneity.AudioClips.Add(item.Selection);
                }
            }

            if (_effectAddCommand != null && _effectAddCommand.Selection != null)
            {
                _selectionEneity.AddClips.Add(_effectAddCommand.Selection);
            }

            if (_motionAddCommand != null && _motionAddCommand.Selection != null)
            {
                _selectionEneity.AddClips.Add(_motionAddCommand.Selection);
            }

            if (_animationAddCommand != null && _animationAddCommand.Selection != null)
            {
                _selectionEneity.TextAnimationClips.Add(_animationAddCommand.Selection);
            }

            if (_textAddCommand != null && _textAddCommand.Selection != null)
            {
                _selectionEneity.TextAnimationClips.Add(_textAddCommand.Selection);
            }

            if (_transitionAddCommand != null && _transitionAddCommand.Selection != null)
            {
                _selectionEneity.AddTransitions.Add(_transitionAddCommand.Selection);
            }

            // Sent even when every group is empty, with the same reused entity.
            this._afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.Selection,
                Selection = _selectionEneity
            });
        }
    }
}

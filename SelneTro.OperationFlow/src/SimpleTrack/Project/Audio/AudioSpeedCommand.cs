/*
 * Changes an audio clip's speed and reverse state as one undoable step that also fixes what the
 * new length affects. The constructor builds the speed command and, through TrackLogic, the text
 * and animation updates. The deletes or trims of other audio clips and the placeholder media
 * command are built only on the first Execute, after the speed command has run, and are reused on
 * redo. Execute must therefore run before UnExecute, AfterCPPCmd or AfterExecuteCmd, which all
 * walk the trim/delete list. AfterExecuteCmd reports the change with the project's maximum time, a
 * follow-up status and the new selection.
 */
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.Helper;
using SelneTro.OperationFlow.SimpleTrack.Project.Animation;
using SelneTro.OperationFlow.SimpleTrack.Project.Text;
using SelneTro.ProjectService.TrackOper.Logic.Audio;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.OperationFlow.SimpleTrack.Project.PlaceholderMedia;
using System;
using System.Collections.Generic;
using SelneTro.Models;
using SelneTro.Communication;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Audio
{
    class AudioSpeedCommand : BaseCommand
    {
        private AudioClipContent _audioClipContent;
        double _speed;
        double _srcSpeed;
        private Action<ProjectOperEntity> _afterExecCmd;
        int _speedLength;
        int _srcSpeedLength;
        bool _reverse;
        bool _srcReverse;
        double _realSpeedValue;
        double _srcRealSpeedValue;
        string _executeType;

        BaseCommand _placeholderMediaCommand;
        SpeedAudioCommand _speedAudioCommand;
        /// <summary>
        /// Stays null until the first Execute. InitAudioTrimDeleteCommand uses that null check to
        /// build the list exactly once.
        /// </summary>
        List<BaseCommand> _lstTrimAndDeleteCommand;//删除
        List<BaseCommand> _TextAnimationCommandList; // 字幕动画处理，字幕时长不小于0
        private SelectionEneity _selectionEneity;
        private int _seekTime;
        /// <summary>
        /// Guards the one-time creation of the placeholder command, whose value may be null.
        /// </summary>
        private bool _onitPlaceholderMedia;

        public AudioSpeedCommand(AudioClipContent audioClipContent,
            double speed, double srcSpeed,
            double srcRealSpeedValue, int srcSpeedLength,
            int speedLength, double realSpeedValue,
            bool reverse,
            Action<ProjectOperEntity> afterExecCmd)
        {
            _audioClipContent = audioClipContent;
            _speed = speed;
            _srcSpeed = srcSpeed;
            _srcRealSpeedValue = srcRealSpeedValue;
            _srcSpeedLength = srcSpeedLength;
            _speedLength = speedLength;
            _realSpeedValue = realSpeedValue;
            _reverse = reverse;
            // Read from the clip's resource at construction, so undo can restore the reverse state
            // the clip had before this command.
            _srcReverse = ClipHelper.GetIsReverse(_audioClipContent.ClipData.Resource);
            _afterExecCmd = afterExecCmd;
            InitCommand();
            _selectionEneity = new SelectionEneity();
        }
        public override void AfterExecuteCmd()
        {
            RefreshProject();

            _speedAudioCommand?.AfterExecuteCmd();
            foreach (var item in _lstTrimAndDeleteCommand)
            {
                item.AfterExecuteCmd();
            }
            foreach (var item in _TextAnimationCommandList)
            {
                item.AfterExecuteCmd();
            }

            _seekTime = Unitity.CalcBeginSeekTime(_audioClipContent.ClipData);
            // The project's maximum time is sent as TotalTime, because the clip's new length can
            // change how long the project runs.
            int totalTime = GetTotalTime();

            bool hasPlaceholderMedia = _placeholderMediaCommand != null;

            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.AudioSpeed,
                AudioClipContent = _audioClipContent,
                SeekTime = _seekTime,
                Tag = hasPlaceholderMedia,
                TotalTime = totalTime
            });

            // With placeholder media the callback gets UpdateLocalResourceImage; otherwise it gets
            // EndOperation, and both carry the same seek time.
            if (hasPlaceholderMedia)
            {
                _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.UpdateLocalResourceImage, SeekTime = _seekTime });
            }
            else
            {
                _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.EndOperation, SeekTime = _seekTime });
            }

            SetSelection();
        }
        /// <summary>
        /// TrackLogic is disposed as soon as GetMaxTime returns.
        /// </summary>
        private int GetTotalTime()
        {
            using (TrackLogic logic = new TrackLogic())
            {
                return logic.GetMaxTime();
            }
        }
        /// <summary>
        /// Forwards the engine message only to the speed command and the trim/delete children.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
            _speedAudioCommand?.AfterCPPCmd(msg);
            foreach (var item in _lstTrimAndDeleteCommand)
            {
                item.AfterCPPCmd(msg);
            }
        }

        public override Communication.CommandModel Execute()
        {
            _executeType = "Execute";
            Communication.CommandModel cmdMdl = new Communication.CommandModel();

            if (_speedAudioCommand != null)
            {
                cmdMdl.Combine(_speedAudioCommand.Execute());
            }

            // Runs after the speed command has executed, and builds the list only on the first
            // call. On redo it returns at once and the same children run again.
            InitAudioTrimDeleteCommand();
            foreach (var item in _lstTrimAndDeleteCommand)
            {
                cmdMdl.Combine(item.Execute());
            }
            foreach (var item in _TextAnimationCommandList)
            {
                cmdMdl.Combine(item.Execute());
            }

            // The placeholder command is created and executed last, after every speed, trim,
            // delete and text/animation child has run.
            InitPlaceholderMedia();

            if (_placeholderMediaCommand != null)
            {
                cmdMdl.Combine(_placeholderMediaCommand.Execute());
            }

            return cmdMdl;
        }

        public override Communication.CommandModel UnExecute()
        {
            // Undo order is speed, trim/delete, placeholder, then text/animation. This is not the
            // reverse of Execute, where the placeholder comes last.
            _executeType = "UnExecute";
            Communication.CommandModel cmdMdl = new Communication.CommandModel();

            if (_speedAudioCommand != null)
            {
                cmdMdl.Combine(_speedAudioCommand.UnExecute());
            }
            foreach (var item in _lstTrimAndDeleteCommand)
            {
                cmdMdl.Combine(item.UnExecute());
            }

            if (_placeholderMediaCommand != null)
            {
                cmdMdl.Combine(_placeholderMediaCommand.UnExecute());
            }

            foreach (var item in _TextAnimationCommandList)
            {
                cmdMdl.Combine(item.UnExecute());
            }

            return cmdMdl;
        }

        private void InitCommand()
        {
            _speedAudioCommand = new SpeedAudioCommand(_audioClipContent,_speed, _speedLength, _srcSpeed, _srcSpeedLength, _reverse, _srcReverse, _realSpeedValue, _srcRealSpeedValue, _afterExecCmd);
            InitTextAnimationCommand();
        }

        private void InitAudioTrimDeleteCommand()
        {
            if(_lstTrimAndDeleteCommand != null)
            {
                return;
            }

            _lstTrimAndDeleteCommand = new List<BaseCommand>();
            List<AudioOperEntity> trimAndDeleteAudios = new List<AudioOperEntity>();


            using (AudioLogic audioLogic = new AudioLogic())
            {
                // The whole audio list is passed with the changed clip, and AudioLogic judges the
                // collisions from the clip itself rather than from a target span.
                List<AudioClipContent> allAudios = audioLogic.GetAllAudios();
                
                trimAndDeleteAudios = audioLogic.FindTrimDeleteClipByMove(_audioClipContent, allAudios);
            }



            // Delete becomes a DeleteAudioCommand. Trim puts Change into the trim amount and Arch
            // puts it into the arc amount, leaving the other at 0.
            trimAndDeleteAudios.ForEach(entity =>
            {
                if (entity.Action == AudioOperAction.Delete)
                {
                    _lstTrimAndDeleteCommand.Add(new DeleteAudioCommand(entity.ClipContent, _afterExecCmd));
                }
                else
                {
                    int trim = 0;
                    int arc = 0;
                    if (entity.Action ==AudioOperAction.Trim)
                    {
                        trim = entity.Change;

                    }
                    else if (entity.Action == AudioOperAction.Arch)
                    {
                        arc = entity.Change;
                    }

                    // Entries whose Change is 0, or whose action is neither Trim nor Arch, add
                    // nothing. For example, Arch with Change 3 gives
                    // TrimAudioAndEffectCommand(clip, 0, 3, false, ...).
                    if (trim != 0 || arc != 0)
                    {
                        _lstTrimAndDeleteCommand.Add(new TrimAudioAndEffectCommand(entity.ClipContent, trim, arc, false, _afterExecCmd));
                    }
                }

            });
        }
        private void InitTextAnimationCommand()
        {
            _TextAnimationCommandList = new List<BaseCommand>();
            List<TextAnimationEntity> textAnimations = null;
           
            using (TrackLogic tl = new TrackLogic())
            {
                // The new speed and length are passed so TrackLogic can work out which texts and
                // animations shift or must go. This is computed in the constructor, before any
                // execution.
                textAnimations = tl.FindTextAnimationByAudioSpeed(_audioClipContent, _speed, _speedLength);
            }

            textAnimations.ForEach(entity =>
            {
                //if text or animation time length below 0, delete it

                if (entity.Action == TextAnimationAction.Move)
                {
                    _TextAnimationCommandList.Add(new UpdateTextAnimationBeginEndTimeCommand(entity.ClipContent, entity.BeginTime, entity.EndTime, _afterExecCmd) { IsBatchUpdate = true});
                }
                else if (entity.ClipContent.RawModel._Type == MaterialType.combinationText
                    && entity.Action == TextAnimationAction.Delete)
                {
                    _TextAnimationCommandList.Add(new DeleteTextCommand(entity.ClipContent, _afterExecCmd){IsBatchUpdate = true });
                }
                else if (entity.ClipContent.RawModel._Type == MaterialType.Animation
                    && entity.Action == TextAnimationAction.Delete)
                {
                    _TextAnimationCommandList.Add(new DeleteAnimationCommand(entity.ClipContent, _afterExecCmd) { IsBatchUpdate = true });
                }
            });
        }

        private void InitPlaceholderMedia()
        {
            if (_onitPlaceholderMedia)
            {
                return;
            }
            _onitPlaceholderMedia = true;
            _placeholderMediaCommand = PlaceholderMediaOper.UpdatePlaceholderMedia(_afterExecCmd);
        }

        private void SetSelection()
        {
            // Clears the shared selection and reports it holding only the changed clip.
            _selectionEneity.Clear();
            _selectionEneity.AudioClips.Add(_audioClipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.SetSelection, Selection = _selectionEneity });
        }
    }
}

/*
 * Moves one audio clip to a new begin and end time as a single undoable step that also repairs
 * everything the move touches. The constructor builds the child commands: the move itself, an
 * effect trim for the moved clip, deletes or trims of other audio clips that collide with the new
 * span, and time updates or deletes of texts and animations. Execute runs them in that order,
 * creates the placeholder media command once on the first run, and merges every child's command
 * model into one. After a run, AfterExecuteCmd notifies each child, then reports the move, a
 * follow-up status and the new selection through the callback.
 */
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.SimpleTrack.Project.Animation;
using SelneTro.OperationFlow.SimpleTrack.Project.PlaceholderMedia;
using SelneTro.OperationFlow.SimpleTrack.Project.Text;
using SelneTro.ProjectService.TrackOper.Logic.Audio;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using System;
using System.Collections.Generic;
using SelneTro.Communication;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Audio
{
    class AudioMoveCommand : BaseCommand
    {
        private AudioClipContent _audioClipContent;
        private int _beginTime;
        private int _endTime;
        private int _srcBeginTime;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;

        /// <summary>
        /// In and Out are stored as text on the clip data. int.Parse throws a FormatException if
        /// either is not integer text.
        /// </summary>
        private int _clipIn, _clipOut;

        private MoveAudioCommand _moveAudioCommand;
        private TrimEffectCommand _trimEffectCommand;
        /// <summary>
        /// Holds one DeleteAudioCommand or TrimAudioAndEffectCommand per affected neighbouring
        /// clip. It is filled in the constructor from the target span, before anything executes.
        /// </summary>
        private List<BaseCommand> _TrimAndDeleteCommandList;
        private List<BaseCommand> _TextAnimationCommandList;
        private BaseCommand _placeholderMediaCommand;
        private SelectionEneity _selectionEneity;
        private int _seekTime;
        /// <summary>
        /// Set on the first Execute so the placeholder command is created only once. Redo then
        /// reuses the same command, which may be null.
        /// </summary>
        private bool _onitPlaceholderMedia;

        public AudioMoveCommand(AudioClipContent audioClipContent, int beginTime, int endTime, Action<ProjectOperEntity> afterExecCmd)
        {
            _audioClipContent = audioClipContent;
            _beginTime = beginTime;
            _endTime = endTime;
            _afterExecCmd = afterExecCmd;
            _srcBeginTime = _audioClipContent.ClipData.BeginTime;

            _clipIn = int.Parse(_audioClipContent.ClipData.In);
            _clipOut = int.Parse(_audioClipContent.ClipData.Out);
            // The children are built here, so the collision and text/animation searches see the
            // project as it is before Execute changes it.
            InitCommand();
            _selectionEneity = new SelectionEneity();
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();

            // The placeholder command is told first, then the move, the effect trim, the
            // trim/delete children and the text/animation children.
            _placeholderMediaCommand?.AfterExecuteCmd();
            _moveAudioCommand?.AfterExecuteCmd();
            _trimEffectCommand?.AfterExecuteCmd();

            foreach (var item in _TrimAndDeleteCommandList)
            {
                item.AfterExecuteCmd();
            }

            foreach (var item in _TextAnimationCommandList)
            {
                item?.AfterExecuteCmd();
            }

            // A non-null placeholder command means placeholder media was updated. This flag goes
            // into Tag and also picks which follow-up status is sent below.
            bool hasPlaceholderMedia = _placeholderMediaCommand != null;

            _seekTime = Unitity.CalcBeginSeekTime(_audioClipContent.ClipData);
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.MoveAudio,
                AudioClipContent = _audioClipContent,
                SeekTime = _seekTime,
                Tag = hasPlaceholderMedia
            });

            // With placeholder media the callback gets UpdateLocalResourceImage instead of
            // EndOperation. Both carry the same seek time.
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
        /// Forwards the engine message only to the move, effect-trim and trim/delete children. The
        /// placeholder and text/animation children do not receive it.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
            _moveAudioCommand?.AfterCPPCmd(msg);
            _trimEffectCommand?.AfterCPPCmd(msg);
            foreach (var item in _TrimAndDeleteCommandList)
            {
                item.AfterCPPCmd(msg);
            }
        }

        public override Communication.CommandModel Execute()
        {
            _executeType = "Execute";

            // Each child's result is merged into this one model through Combine, so the caller
            // gets a single batch for the whole move.
            Communication.CommandModel cmdMdl = new Communication.CommandModel();
            if (_moveAudioCommand != null)
            {
                Communication.CommandModel mad = _moveAudioCommand.Execute();
                cmdMdl.Combine(mad);
            }

            if (_trimEffectCommand != null)
            {
                var mad1 = _trimEffectCommand.Execute();
                cmdMdl.Combine(mad1);
            }

            foreach (var item in _TrimAndDeleteCommandList)
            {
                var mad2 = item.Execute();
                cmdMdl.Combine(mad2);
            }

            // Runs after the move, trim and delete children have executed. On redo the flag makes
            // this a no-op, and the stored command is executed again.
            InitPlaceholderMedia();

            if (_placeholderMediaCommand != null)
            {
                var mad3 = _placeholderMediaCommand.Execute();
                cmdMdl.Combine(mad3);
            }


            foreach (var item in _TextAnimationCommandList)
            {
                var mad = item.Execute();
                cmdMdl.Combine(mad);
            }

            return cmdMdl;
        }

        public override Communication.CommandModel UnExecute()
        {
            _executeType = "UnExecute";

            Communication.CommandModel cmdMdl = new Communication.CommandModel();

            // Undo takes the placeholder change back first. The remaining children then follow in
            // the same order as Execute, not in reverse.
            if (_placeholderMediaCommand != null)
            {
                Communication.CommandModel mad1 = _placeholderMediaCommand.UnExecute();
                cmdMdl.Combine(mad1);
            }

            if (_moveAudioCommand != null)
            {
                Communication.CommandModel mad = _moveAudioCommand.UnExecute();
                cmdMdl.Combine(mad);
            }
            
            if (_trimEffectCommand != null)
            {
                var mad2 = _trimEffectCommand.UnExecute();
                cmdMdl.Combine(mad2);
            }

            foreach (var item in _TrimAndDeleteCommandList)
            {
                var mad3 = item.UnExecute();
                cmdMdl.Combine(mad3);
            }

            foreach (var item in _TextAnimationCommandList)
            {
                var mad = item.UnExecute();
                cmdMdl.Combine(mad);
            }

            return cmdMdl;
        }

        private void InitCommand()
        {
            _moveAudioCommand = new MoveAudioCommand(_audioClipContent, _beginTime, _endTime, _afterExecCmd);
            _trimEffectCommand = new TrimEffectCommand(_audioClipContent, false, _afterExecCmd);
            InitTrimAndDeleteCommand();
            InitTextAnimationCommand();
        }

        private void InitTrimAndDeleteCommand()
        {
            _TrimAndDeleteCommandList = new List<BaseCommand>();
            List<AudioOperEntity> trimAndDeleteAudios = new List<AudioOperEntity>();
           
            using (AudioLogic audioLogic = new AudioLogic())
            {
                // AudioLogic works out which other clips the span from _beginTime to _endTime
                // collides with, and whether each must be deleted or shortened.
                trimAndDeleteAudios = audioLogic.FindTrimDeleteClipByMove(_audioClipContent, _beginTime, _endTime);
            }

            trimAndDeleteAudios.ForEach(t =>
            {
                // Delete becomes a DeleteAudioCommand. Trim puts Change into the trim amount and
                // Arch puts it into the arc amount, leaving the other at 0.
                if (t.Action == AudioOperAction.Delete)
                {
                    _TrimAndDeleteCommandList.Add(new DeleteAudioCommand(t.ClipContent, _afterExecCmd));
                }
                else
                {
                    int trim = 0;
                    int arc = 0;
                    if (t.Action == AudioOperAction.Trim)
                    {
                        trim = t.Change;
                    }
                    else if (t.Action == AudioOperAction.Arch)
                    {
                        arc = t.Change;
                    }

                    // No command is added when Change is 0 or the action is neither Trim nor Arch.
                    // For example, Trim with Change 5 gives TrimAudioAndEffectCommand(clip, 5, 0,
                    // false, ...), while Trim with Change 0 is dropped.
                    if (trim != 0 || arc != 0)
                    {
                        _TrimAndDeleteCommandList.Add(new TrimAudioAndEffectCommand(t.ClipContent, trim, arc, false, _afterExecCmd));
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
                // TrackLogic returns the texts and animations the move affects, each carrying a
                // new begin/end time or a delete action.
                textAnimations = tl.FindTextAnimationByMoveAudio(_audioClipContent, _beginTime, _endTime);
            }


            textAnimations.ForEach(entity =>
            {
                //if text or animation time length below 0, delete it

                if (entity.Action == TextAnimationAction.Move)
                {
                    // IsBatchUpdate is set on every text and animation child built here.
                    _TextAnimationCommandList.Add(new UpdateTextAnimationBeginEndTimeCommand(entity.ClipContent, entity.BeginTime, entity.EndTime, _afterExecCmd) { IsBatchUpdate = true });
                }
                else if (entity.ClipContent.RawModel._Type == MaterialType.combinationText
                    && entity.Action == TextAnimationAction.Delete)
                {
                    _TextAnimationCommandList.Add(new DeleteTextCommand(entity.ClipContent, _afterExecCmd) { IsBatchUpdate = true });
                }
                else if(entity.ClipContent.RawModel._Type == MaterialType.Animation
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
            // Clears the shared selection and reports it holding only the moved clip.
            _selectionEneity.Clear();
            _selectionEneity.AudioClips.Add(_audioClipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.SetSelection, Selection = _selectionEneity });
        }
    }
}

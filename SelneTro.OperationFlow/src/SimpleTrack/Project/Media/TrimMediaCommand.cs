/*
 * Trims a video clip by given left and right offsets and updates dependent items in the same
 * undoable step. Construction logs the operation and prepares a media trim sub-command, commands
 * for text and animation clips the trim changes or deletes, and an audio fade edit when MediaLogic
 * reports one. Execute runs the trim, the audio edit, a placeholder update, then the text and
 * animation changes, and finally recalculates all video transitions. UnExecute undoes these in the
 * same order and also recalculates transitions. AfterExecuteCmd refreshes the project, picks a
 * seek position, notifies, and selects the trimmed clip.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.Model.PropertyEditModel;
using System;
using System.Collections.Generic;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.ProjectService.TrackOper.Logic.Transition;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    class TrimMediaCommand : BaseCommand
    {
        AddClipContent _clipContent;
        int _trimLeft;
        int _trimRight;
        Action<ProjectOperEntity> _afterExecCmd;
        string _executeType;
        MedisTrimCommand _medisTrimCommand;
        AudioEditCommand _medisAudioEditCommand;
        List<BaseCommand> _lstTextAnimationCommand;
        /// <summary>
        /// Created on the first Execute and reused by later redos and undos; null before that.
        /// </summary>
        BaseCommand _placeholderMediaCommand;
        SelectionEneity _selectionEneity;
        int _seekTime;
        /// <summary>
        /// Guards InitPlaceholderMedia so the placeholder command is built only once.
        /// </summary>
        bool _onitPlaceholderMedia;
        public TrimMediaCommand(AddClipContent clipContent, int trimLeft, int trimRight, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _clipContent = clipContent;
            _trimLeft = trimLeft;
            _trimRight = trimRight;
            _afterExecCmd = afterExecCmd;
            // All sub-commands are planned from the clip's state at construction, before any
            // Execute.
            InitCommand();

            _selectionEneity =new SelectionEneity();
        }

        /// <summary>
        /// Logging happens here at construction, so it is recorded even if the command never runs.
        /// </summary>
        void InitCommand()
        {
            RecodeOperate(_clipContent?.RawModel);

            _medisTrimCommand = new MedisTrimCommand(_clipContent, _trimLeft, _trimRight, _afterExecCmd, false);
            InitTextAnimationCommand();
            InitUpdateMedisAudioCommand();
            return;
        }

        void RecodeOperate(MaterialModel material)
        {
            // A null material gives "Video Trim:" with nothing after it, since concatenating null
            // adds an empty string.
            _userOperate?.GeneralOperate("trim", "Video Trim:" + material?.FileName, false);
            _gAService?.RecordBehavior(new GAService.Models.Material.MaterialTrimModel());
        }

        /// <summary>
        /// TrackLogic reports which text and animation clips the trim affects. Begin/end changes
        /// become UpdateTextAnimationBeginEndTimeCommand. Deletions become a text or animation
        /// delete, chosen by the clip's material type. Other types and actions get no command.
        /// </summary>
        void InitTextAnimationCommand()
        {
            _lstTextAnimationCommand = new List<BaseCommand>();
            var _targetClip = _clipContent;
            List<TextAnimationEntity> lstTextAnimation = null;
            using (TrackLogic op = new TrackLogic())
            {
                lstTextAnimation = op.FindTextAnimationChangeByTrimMedia(_targetClip, _trimLeft, _trimRight);
            }

            lstTextAnimation.ForEach(t =>
            {
                if (t.Action == TextAnimationAction.EditBeginEndTime)
                {
                    _lstTextAnimationCommand.Add(new UpdateTextAnimationBeginEndTimeCommand(t.ClipContent, t.BeginTime, t.EndTime, _afterExecCmd));
                }
                else if (t.Action == TextAnimationAction.Delete)
                {
                    if (t.ClipContent.RawModel._Type == MaterialType.Text)
                    {
                        _lstTextAnimationCommand.Add(new Text.DeleteTextCommand(t.ClipContent, _afterExecCmd));
                    }
                    else if (t.ClipContent.RawModel._Type == MaterialType.Animation)
                    {
                        _lstTextAnimationCommand.Add(new Animation.DeleteAnimationCommand(t.ClipContent, _afterExecCmd));
                    }
                }
            });
        }

        /// <summary>
        /// The offsets are added to the current in and out points: In "100", Out "500", trimLeft 20
        /// and trimRight -30 give trimIn 120 and trimOut 470. MediaLogic returns old and new audio
        /// settings for that range. When it returns null, no audio command is made; otherwise the
        /// audio edit is built with no callback.
        /// </summary>
        void InitUpdateMedisAudioCommand()
        {
            Tuple<AudioEditPropertiesModel, AudioEditPropertiesModel> srcAndDesAudio = null;

            int clipIn = int.Parse(_clipContent.In);
            int clipOut = int.Parse(_clipContent.Out);
            int trimIn = clipIn + _trimLeft;
            int trimOut = clipOut + _trimRight;
            using (MediaLogic op = new MediaLogic())
            {
                srcAndDesAudio = op.CalcAudioFadeInOutBySetTrim(_clipContent, trimIn, trimOut);
            }

            if (srcAndDesAudio != null)
            {
                _medisAudioEditCommand = new AudioEditCommand(_clipContent, srcAndDesAudio.Item1, srcAndDesAudio.Item2,null);
            }
        }

        void InitPlaceholderMedia()
        {
            if (_onitPlaceholderMedia)
            {
                return;
            }

            _onitPlaceholderMedia = true;
            _placeholderMediaCommand = PlaceholderMedia.PlaceholderMediaOper.UpdatePlaceholderMedia(_afterExecCmd);
        }

        /// <summary>
        /// Seeks to the clip's start by default, and to its end when only the right edge moved (for
        /// example trimLeft 0, trimRight -30). Two notifications carry the seek time: TrimVideo
        /// with the clip, then UpdateSeekTime. Text and animation commands notify next, and the
        /// selection is set last.
        /// </summary>
        public override void AfterExecuteCmd()
        {
            RefreshProject();
            _medisTrimCommand?.AfterExecuteCmd();
            _medisAudioEditCommand?.AfterExecuteCmd();
            _seekTime = Unitity.CalcBeginSeekTime(_clipContent);
            if (_trimLeft == 0 && _trimRight != 0)
            {
                _seekTime = Unitity.CalcEndSeekTime(_clipContent);
            }
            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.TrimVideo,
                ClipContent = _clipContent,
                SeekTime = _seekTime
            });

            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.UpdateSeekTime,
                SeekTime = _seekTime
            });

            foreach (var itm in _lstTextAnimationCommand)
            {
                itm.AfterExecuteCmd();
            }
            SetSelection();
        }

        public override void AfterCPPCmd(string msg)
        {
            _medisTrimCommand?.AfterCPPCmd(msg);
            _medisAudioEditCommand?.AfterCPPCmd(msg);
            foreach (var itm in _lstTextAnimationCommand)
            {
                itm.AfterCPPCmd(msg);
            }
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel cmdModel = new CommandModel();
            if (_medisTrimCommand != null)
            {
                var stCmd1 = _medisTrimCommand.Execute();
                cmdModel.Combine(stCmd1);
            }

            if (_medisAudioEditCommand != null)
            {
                var stCmd1 = _medisAudioEditCommand.Execute();
                cmdModel.Combine(stCmd1);
            }
            // Built here rather than in the constructor; the flag stops a redo from building a
            // second one.
            InitPlaceholderMedia();
            if (_placeholderMediaCommand != null)
            {
                var stCmd1 = _placeholderMediaCommand.Execute();
                cmdModel.Combine(stCmd1);
            }

            foreach (var itm in _lstTextAnimationCommand)
            {
                var stCmd2 = itm.Execute();
                cmdModel.Combine(stCmd2);
            }
            // Runs after every other change has been merged into the result.
            cmdModel.Combine(UpdateAllVideoTransition());
            return cmdModel;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel cmdModel = new CommandModel();
            if (_medisTrimCommand != null)
            {
                var stCmd1 = _medisTrimCommand.UnExecute();
                cmdModel.Combine(stCmd1);
            }

            if (_medisAudioEditCommand != null)
            {
                var stCmd1 = _medisAudioEditCommand.UnExecute();
                cmdModel.Combine(stCmd1);
            }
            if (_placeholderMediaCommand != null)
            {
                var stCmd1 = _placeholderMediaCommand.UnExecute();
                cmdModel.Combine(stCmd1);
            }

            foreach (var itm in _lstTextAnimationCommand)
            {
                var stCmd2 = itm.UnExecute();
                cmdModel.Combine(stCmd2);
            }
            // Runs the same recalculation on undo, after the trim and the other changes are
            // reversed.
            cmdModel.Combine(UpdateAllVideoTransition());
            return cmdModel;
        }

        /// <summary>
        /// Clearing first leaves the trimmed clip as the only selection.
        /// </summary>
        void SetSelection()
        {
            _selectionEneity.Clear();
            _selectionEneity.AddClips.Add(_clipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.Select,
                Selection = _selectionEneity
            });
        }

        /// <summary>
        /// The TransitionLogic is disposed as soon as its CommandModel is returned.
        /// </summary>
        CommandModel UpdateAllVideoTransition()
        {
            using (var op = new TransitionLogic())
            {
                return op.UpdateAllVideoTransition();
            }
        }
    }
}

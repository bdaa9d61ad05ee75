/*
 * Adds one audio clip to the project through AudioLogic and removes it again on undo, along with
 * any audio effects given for it. Execute and UnExecute each build a CommandModel for the caller
 * to pass on. AfterExecuteCmd then raises notifications through the callback, using the clip that
 * Add created or was given. The clip content is kept between runs, so the first Execute can create
 * it from material settings and each later redo re-adds that same clip object.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic.Audio;
using System;
using System.Collections.Generic;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Audio
{

    class AddAudioCommand : BaseCommand
    {
        /// <summary>
        /// Receives every ProjectOperEntity notification; when null, notifications are simply
        /// skipped.
        /// </summary>
        private Action<ProjectOperEntity> _afterExecCmd;
        /// <summary>
        /// Holds "Execute" or "UnExecute" from the last run. AfterExecuteCmd reads it to pick the
        /// notification status and tag. It is null until the first run.
        /// </summary>
        string _executeType;
        MaterialModel _stMaterial;
        int _startTime;
        int _in;
        int _duration;
        double _speed;
        bool _reverse;
        List<AddFilterContent> _filterContentList;
        /// <summary>
        /// Null until Add succeeds when the command is built from material. If AudioLogic returns
        /// no clip it stays null, and then AfterExecuteCmd and Delete do nothing.
        /// </summary>
        AudioClipContent _audioClipContent;
        bool _isSplit;
        /// <summary>
        /// Only ever false in this class, so AfterExecuteCmd raises the AddMedia notification
        /// whenever a clip exists.
        /// </summary>
        bool _restoreMedia;
        public AudioClipContent AudioClipContent
        {
            get
            {
                return _audioClipContent;
            }
        }

        /// <summary>
        /// Set to the clip after Execute and cleared after UnExecute; AudioAddCommand exposes it as
        /// its selection.
        /// </summary>
        public AudioClipContent Selection;

        ProjectOperEntity _projectOper;
        public ProjectOperEntity ProjectOper
        {
            get
            {
                return _projectOper;
            }
        }

        /// <summary>
        /// The clip is created on the first Execute; clipIn, duration, speed and reverse are passed
        /// unchanged to AudioLogic.AddAudio.
        /// </summary>
        public AddAudioCommand(MaterialModel materialModel, int startTime, int clipIn, int duration, double speed, bool reverse, List<AddFilterContent> filterContentList, bool isSplit = false,
            Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stMaterial = materialModel;
            _startTime = startTime;
            _in = clipIn;
            _duration = duration;
            _speed = speed;
            _reverse = reverse;
            _filterContentList = filterContentList;
            _isSplit = isSplit;
            _afterExecCmd = afterExecCmd;
        }

        /// <summary>
        /// Re-adds an existing clip. No material settings are stored, so Add uses the clip overload
        /// of AddAudio whenever the clip given here is non-null.
        /// </summary>
        public AddAudioCommand(AudioClipContent audioClipContent, List<AddFilterContent> filterContentList,
            Action<ProjectOperEntity> afterExecCmd)
        {
            _audioClipContent = audioClipContent;
            _filterContentList = filterContentList;
            _isSplit = false;
            _afterExecCmd = afterExecCmd;
            _restoreMedia = false;
        }

        /// <summary>
        /// Raises two notifications. The first is AddMedia, with Tag true after Execute and false
        /// after UnExecute. The second is AddAudio or DeleteAudio; it is held back while
        /// IsBatchUpdate is set but is still kept in ProjectOper for the caller.
        /// </summary>
        public override void AfterExecuteCmd()
        {
            if (_audioClipContent == null)
            {
                return;
            }

            if (!_restoreMedia)
            {
                var poEntity = new ProjectOperEntity
                {
                    Status = ProjectOperStatus.AddMedia,
                    AudioClipContent = _audioClipContent,
                    Tag = _executeType != "UnExecute",
                };
                _afterExecCmd?.Invoke(poEntity);
            }

            _projectOper = new ProjectOperEntity
            {
                Status = _executeType == "UnExecute" ? ProjectOperStatus.DeleteAudio : ProjectOperStatus.AddAudio,
                AudioClipContent = _audioClipContent
            };
            if (!IsBatchUpdate)
            {
                _afterExecCmd?.Invoke(_projectOper);
            }
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel cmt = new CommandModel();
            Add(cmt);
            Selection = _audioClipContent;
            return cmt;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel cmt = new CommandModel();
            Delete(cmt);
            Selection = null;
            return cmt;
        }
        #region private

        /// <summary>
        /// On a fresh command, AddAudio returns the new clip together with its commands. The clip
        /// is stored so that a redo takes the else branch. Effects are added only when a clip
        /// exists and the filter list has entries, and _isSplit is passed through.
        /// </summary>
        void Add(CommandModel stCmd)
        {
            using (AudioLogic logic = new AudioLogic())
            {
                if (_audioClipContent == null)
                {
                    var result = logic.AddAudio(_startTime, _stMaterial, _in, _duration, _speed, _reverse);
                    if (result != null && result.Item1 != null)
                    {
                        _audioClipContent = result.Item1;
                        stCmd.Combine(result.Item2);
                    }
                }
                else
                {
                    stCmd.Combine(logic.AddAudio(_audioClipContent));
                }

                if (_audioClipContent != null && _filterContentList != null && _filterContentList.Count > 0)
                {
                    CommandModel stCmdEffect = logic.AddAudioEffects(_audioClipContent, _filterContentList, _isSplit);
                    stCmd.Combine(stCmdEffect);
                }
            }
        }

        /// <summary>
        /// Mirrors Add: effects are removed only when a non-empty filter list was given, so a clip
        /// added without filters has no effect removal on undo.
        /// </summary>
        void Delete(CommandModel stCmd)
        {
            if (_audioClipContent == null)
            {
                return;
            }
            using (AudioLogic logic = new AudioLogic())
            {

                stCmd.Combine(logic.DeleteAudio(_audioClipContent));

                if (_filterContentList != null && _filterContentList.Count > 0)
                {
                    CommandModel stCmdEffect = logic.DeleteAudioEffects(_audioClipContent);
                    stCmd.Combine(stCmdEffect);
                }
            }
        }

        #endregion
    }
}

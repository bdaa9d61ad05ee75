/*
 * Inserts an audio clip at a start time after first making room for it. At construction,
 * AudioLogic reports how existing clips are affected by that start time, and the command prepares
 * a delete and a trim sub-command for them plus an AddAudioCommand for the new clip. Execute runs
 * delete, trim, then add, merging their CommandModels. UnExecute undoes add first, then delete,
 * then trim. AfterExecuteCmd forwards to the sub-commands and records the new clip's begin time as
 * the frame to seek to.
 */
using SelneTro.Models;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.JsonModels;
using SelneTro.Communication;
using System;
using System.Collections.Generic;
using SelneTro.ProjectService.TrackOper.Logic.Audio;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Audio
{
    public class AudioAddCommand : BaseCommand
    {
        private Action<ProjectOperEntity> _afterExecCmd;
        string _executeType;
        MaterialModel _stMaterial;
        int _startTime;
        int _in;
        int _duration;
        double _speed;
        bool _reverse;
        List<AddFilterContent> _filterContentList;
        bool _isSplit;
        AddAudioCommand _addAudioCommand;
        DeleteAudioCommand _deleteAudioCommand;
        TrimAudioAndEffectCommand _trimAudioAndEffectCommand;
        /// <summary>
        /// Delegates to the inner AddAudioCommand, which InitCommand always creates. It gives the
        /// clip after Execute and null after UnExecute.
        /// </summary>
        public AudioClipContent Selection
        {
            get
            {
                return _addAudioCommand.Selection;
            }
        }

        public int SeekFrame
        {
            get
            {
                return _seekFrame;
            }
        }

        /// <summary>
        /// Stays -1 until AfterExecuteCmd sees a clip; after that it holds the clip's
        /// ClipData.BeginTime.
        /// </summary>
        int _seekFrame = -1;

        public AudioAddCommand(MaterialModel materialModel, int startTime, int clipIn, int duration, double speed, bool reverse, List<AddFilterContent> filterContentList, bool isSplit = false,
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
            InitCommand();
        }

        /// <summary>
        /// Shorthand for plain insertion: clip in 0, speed 1, no reverse, no effects and no split.
        /// </summary>
        public AudioAddCommand(MaterialModel materialModel, int startTime,  int duration,
            Action<ProjectOperEntity> afterExecCmd = null):this(materialModel, startTime, 0, duration, 1, false, null, false, afterExecCmd)
        {
        }

        /// <summary>
        /// The clip is read before the add command's own AfterExecuteCmd runs. AddAudioCommand
        /// keeps its clip after UnExecute, so SeekFrame is also updated after an undo.
        /// </summary>
        public override void AfterExecuteCmd()
        {
            if (_addAudioCommand == null)
            {
                return;
            }
            // RefreshProject from BaseCommand runs before any sub-command notifications.
            RefreshProject();
            _deleteAudioCommand?.AfterExecuteCmd();
            _trimAudioAndEffectCommand?.AfterExecuteCmd();
            var clipInfo = _addAudioCommand.AudioClipContent;
            _addAudioCommand?.AfterExecuteCmd();
            if (clipInfo != null)
            {
                _seekFrame = clipInfo.ClipData.BeginTime;
            }
        }

        public override void AfterCPPCmd(string msg)
        {
            _deleteAudioCommand?.AfterCPPCmd(msg);
            _trimAudioAndEffectCommand?.AfterCPPCmd(msg);
            _addAudioCommand?.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel cmdModel = new CommandModel();
            if (_deleteAudioCommand != null)
            {
                var stCmd1 = _deleteAudioCommand.Execute();
                cmdModel.Combine(stCmd1);
            }

            if (_trimAudioAndEffectCommand != null)
            {
                var stCmd2 = _trimAudioAndEffectCommand.Execute();
                cmdModel.Combine(stCmd2);
            }

            if (_addAudioCommand != null)
            {
                var stCmd3 = _addAudioCommand.Execute();
                cmdModel.Combine(stCmd3);
            }
            return cmdModel;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel cmdModel = new CommandModel();
            if (_addAudioCommand != null)
            { 
                var stCmd3 = _addAudioCommand.UnExecute();
                cmdModel.Combine(stCmd3);
            }

            if (_deleteAudioCommand != null)
            {
                var stCmd1 = _deleteAudioCommand.UnExecute();
                cmdModel.Combine(stCmd1);
            }

            if (_trimAudioAndEffectCommand != null)
            {
                var stCmd2 = _trimAudioAndEffectCommand.UnExecute();
                cmdModel.Combine(stCmd2);
            }
            return cmdModel;
        }

        #region private

        /// <summary>
        /// Which clips are deleted or trimmed is decided once here, from the project as it stands
        /// at construction, not at Execute time.
        /// </summary>
        void InitCommand()
        {
            FindTrimDeleteAudioByAddAudio();
            _addAudioCommand = new AddAudioCommand(_stMaterial, _startTime, _in, _duration, _speed, _reverse, _filterContentList, _isSplit, _afterExecCmd);
        }

        /// <summary>
        /// A later matching entry replaces the earlier command of the same kind, so at most one
        /// delete and one trim are kept. Entries with other actions are ignored. itm.Change is
        /// passed as the trim command's third argument.
        /// </summary>
        void FindTrimDeleteAudioByAddAudio()
        {
            List<AudioOperEntity> lstTrimDeleteAudio = new List<AudioOperEntity>();
            using (AudioLogic logic = new AudioLogic())
            {
                lstTrimDeleteAudio = logic.FindTrimDeleteAudioByAddAudio(_startTime);
            }

            foreach (AudioOperEntity itm in lstTrimDeleteAudio)
            {
                if (itm.Action == AudioOperAction.DeleteMedia)
                {
                    _deleteAudioCommand = new DeleteAudioCommand(itm.ClipContent, _afterExecCmd);
                }
                else if (itm.Action == AudioOperAction.TrimMedia)
                {
                    _trimAudioAndEffectCommand = new TrimAudioAndEffectCommand(itm.ClipContent, 0, itm.Change,  false, _afterExecCmd);
                }
            }
        }
        #endregion
    }

}

/*
 * Trims a clip's start and end by frame offsets, and undoes the trim by applying the negated
 * offsets. The constructor works out fade-in and fade-out changes from the clip's current In and
 * Out plus the offsets, and keeps a MedisAudioEditCommand when there are any. Execute and
 * UnExecute each join the MediaLogic trim output with that command's output. AfterExecuteCmd then
 * sends a TrimClip notification whose tag says whether audio is separated; the tag depends on
 * _isSplit and on which direction ran last.
 */
using System;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic.Media;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    internal class MedisTrimCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private int _trimLeft;
        private int _trimRight;
        /// <summary>
        /// Filled by MediaLogic.TrimClip on every run through its out parameters.
        /// </summary>
        int _inFrame;
        int _outFrame;

        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        /// <summary>
        /// Marks a clip whose audio was split off; it changes both the audio calculation and the
        /// notification tag.
        /// </summary>
        private bool _isSplit;

        private MedisAudioEditCommand _medisAudioEditCommand;

        public MedisTrimCommand(AddClipContent clipContent, int trimLeft, int trimRight, Action<ProjectOperEntity> afterExecCmd = null,bool isSplit=false)
        {
            _clipContent = clipContent;
            _trimLeft = trimLeft;
            _trimRight = trimRight;
            _afterExecCmd = afterExecCmd;
            _isSplit = isSplit;

            UpdateMedisAudioCommand();
        }

        public override void AfterExecuteCmd()
        {
            // Tag result: a clip that is not split always gives true; a split clip gives false
            // after Execute and true after UnExecute.
            var separateAudio = true;
            //剪裁分离的音频，如果是重做，则需要先复合
            if (_isSplit)
            {
                separateAudio = false;
                if (_executeType == "UnExecute")
                {
                    separateAudio = true;
                }
            }

            if (_medisAudioEditCommand != null)
            {
                // The audio callback runs before the TrimClip notification is sent.
                _medisAudioEditCommand.AfterExecuteCmd();
            }

            var pro = new ProjectOperEntity
            {
                Status = ProjectOperStatus.TrimClip,
                ClipContent = _clipContent,
                Tag = separateAudio
            };

            _afterExecCmd?.Invoke(pro);
        }

        public override void AfterCPPCmd(string msg)
        {
            if (_medisAudioEditCommand != null)
            {
                _medisAudioEditCommand.AfterCPPCmd(msg);
            }
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            // Uses the stored offsets as given; the audio command's output is appended after the
            // trim.
            var cpp = Trim(_trimLeft, _trimRight);
            if (_medisAudioEditCommand!=null)
            {
                cpp.Combine(_medisAudioEditCommand.Execute());
            }
            
            return cpp;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            // Undo uses the same logic with negated offsets, so a trim of (10, -5) is undone with
            // (-10, 5).
            var cpp = Trim(-_trimLeft, -_trimRight);
            if (_medisAudioEditCommand != null)
            {
                cpp.Combine(_medisAudioEditCommand.UnExecute());
            }
            return cpp;
        }

        private CommandModel Trim(int in_iTrimLeft, int in_iTrimRight)
        {
            var cpp = new CommandModel();
            using (MediaLogic mediaLogic = new MediaLogic())
            {
                // MediaLogic writes the resulting in and out frames into the two fields through
                // out parameters.
                cpp = mediaLogic.TrimClip(_clipContent, in_iTrimLeft, in_iTrimRight, out _inFrame, out _outFrame);
            }
            return cpp;
        }

        //计算音频
        private void UpdateMedisAudioCommand()
        {
            // In and Out are stored as strings; int.Parse throws if either is not an integer.
            var in_ = int.Parse(_clipContent.In);
            var out_ = int.Parse(_clipContent.Out);

            // Target bounds after the trim, for example In 100, Out 400, trimLeft 10, trimRight
            // -20 gives 110 and 380.
            var left_ = in_ + _trimLeft;
            var right_ = out_ + _trimRight;

            //左右自动淡入，淡出更新
            var audioEdit = new Tuple<AudioEditPropertiesModel, AudioEditPropertiesModel>(null, null);

            //音频算法
            using (MediaLogic mediaLogic = new MediaLogic())
            {
                //剪裁分离的音频只有新增时才需要计算音频
                bool addAudio = !_isSplit;
                // For a split clip addAudio is false; otherwise MediaLogic works out fades for the
                // new bounds.
                audioEdit = mediaLogic.CalcAudioFadeInOutBySetTrim(_clipContent, left_, right_, addAudio);
            }

            if (audioEdit != null)
            {
                // Built with no callback, so only this command's own TrimClip notification reaches
                // the UI.
                _medisAudioEditCommand= new MedisAudioEditCommand(_clipContent,audioEdit.Item1, audioEdit.Item2, null);
            }
        }
    }
}

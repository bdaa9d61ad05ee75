/*
 * Moves a clip to a new begin time while trimming its in and out points by signed frame offsets,
 * as one undoable step. Execute calls MediaLogic.MoveTrimClip with the offsets and the new begin
 * time. UnExecute negates the offsets and restores the begin time captured at construction. An
 * audio fade adjustment for the new trim is computed once up front and applied with the trim.
 */
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using System;
using SelneTro.Communication;
using System.Threading.Tasks;
using SelneTro.Models.OperationFlow;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Media
{
    internal class MoveMedisTrimCommand : BaseCommand
    {
        private SelneTro.Models.JsonModels.AddClipContent _clipContent;
        private int _trimLeft;
        private int _trimRight;
        private int _beginTime;
        /// <summary>
        /// Captured in the constructor, before any execution, so undo returns the clip to where it
        /// was.
        /// </summary>
        private int _srcBeginTime;
        private AudioEditCommand _medisAudioEditCommand;

        public MoveMedisTrimCommand(SelneTro.Models.JsonModels.AddClipContent clipContent, int beginTime, int trimLeft, int trimRight,
                                   Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _srcBeginTime = _clipContent.BeginTime;

            _trimLeft = trimLeft;
            _trimRight = trimRight;
            _beginTime = beginTime;

            InitCommand();
        }
        public override void AfterExecuteCmd()
        {
            NotifyUiBeginEndTime(_clipContent, Models.Model.EnumType.TimeLineItemType.MediaMove);
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            var stRet = new CommandModel();
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            // The trim runs before the audio edit, so the fades apply to the already trimmed clip.
            stRet.Combine(Trim(_trimLeft, _trimRight, _beginTime));

            if (_medisAudioEditCommand != null)
            {
                stRet.Combine(_medisAudioEditCommand.Execute());
            }
            return stRet;
        }

        public override CommandModel UnExecute()
        {
            var stRet = new CommandModel();
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            if (_medisAudioEditCommand != null)
            {
                // Undo reverses the order: fades first, then the negated trim back to the original
                // begin time.
                stRet.Combine(_medisAudioEditCommand.UnExecute());
            }
            // Negating the offsets assumes MoveTrimClip applies them relative to the clip's
            // current in and out points.
            stRet.Combine(Trim(-_trimLeft, -_trimRight, _srcBeginTime));
            return stRet;
        }

        private CommandModel Trim(int trimLeft, int trimRight, int beginTime)
        {
            using (var logic = new MediaLogic())
            {
                return logic.MoveTrimClip(_clipContent, beginTime, trimLeft, trimRight);
            }
        }

        private void InitCommand()
        {
            UpdateMedisAudioCommand();
        }

        private void UpdateMedisAudioCommand()
        {
            // In and Out are stored as strings; int.Parse throws FormatException if they are not
            // whole numbers.
            var nClipFrameIn = int.Parse(_clipContent.In);
            var nClipFrameOut = int.Parse(_clipContent.Out);
            // Example: In "10", Out "110", trimLeft 5 and trimRight -20 give new points 15 and 90,
            // which are used to recompute the fades.
            var nNewClipFrameIn = nClipFrameIn + _trimLeft;
            var nNewClipFrameOut = nClipFrameOut + _trimRight;
            Tuple<AudioEditPropertiesModel, AudioEditPropertiesModel> nPair = null;
            using (var logic = new MediaLogic())
            {
                nPair = logic.CalcAudioFadeInOutBySetTrim(_clipContent, nNewClipFrameIn, nNewClipFrameOut);
            }
            if (nPair != null)
            {
                _medisAudioEditCommand = new AudioEditCommand(_clipContent, nPair.Item1, nPair.Item2, AfterExecCmd,
                    false);
            }
        }
    }
}

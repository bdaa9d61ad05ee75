/*
 * Pastes the first item of a paste list onto the main track and moves the clips that follow it.
 * The constructor builds every child command from the project state at that moment. It resolves
 * the paste time and schedules removal of the transition leading into the clip found there. It
 * then creates one add command for a video clip or a video text, and repositions each clip after
 * the paste point so the clips sit end to end behind the pasted item. Execute and UnExecute run
 * these children in mirrored order and fold their results into one CommandModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Transition;
using SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack.ClipRelational;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Media;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Text;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Transition;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack
{
    internal class MainTrackCopyPasteCommand : BaseCommand
    {
        /// <summary>
        /// Only the first item of this list is ever read, in InitCommand and InitMaterial.
        /// </summary>
        private List<CopyPasteMedia> _pasteContents;
        /// <summary>
        /// Holds at most one command, a video add or a video text add; it stays empty when the
        /// first item is neither.
        /// </summary>
        private List<BaseCommand> _lstMediaCommand;
        /// <summary>
        /// Position updates for the clips that follow the paste point, filled by InitAfterCommand.
        /// </summary>
        private List<BaseCommand> _lstCommand;
        /// <summary>
        /// Stays null unless the command was built with sliceRelational set.
        /// </summary>
        private MediaCopyPasteRelationalCommand _copyPasteRelationalCommand;
        /// <summary>
        /// Stays null when no clip sits at the paste time or no transition leads into that clip.
        /// </summary>
        private BasicDeleteTransitionCommand _deleteTransitionCommand;
        private bool _dragAdd;
        /// <summary>
        /// Paste start after MediaLogic adjusts the requested time; it is also used as the seek
        /// frame.
        /// </summary>
        private int _beginTime;
        private string _trackId;
        private readonly bool _sliceRelational;

        public int BeginTime => _beginTime;

        public MainTrackCopyPasteCommand(List<CopyPasteMedia> pasteContents, bool sliceRelational, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _pasteContents = pasteContents;
            _sliceRelational = sliceRelational;
            // All child commands are fixed here, so Execute and UnExecute replay a plan computed
            // at construction.
            InitCommand();
        }

        /// <summary>
        ///     执行任务完成后
        /// </summary>
        public override void AfterExecuteCmd()
        {
            // The project is refreshed before the children's follow-ups, which run in this one
            // order after both execute and undo.
            RefreshProject();
            _lstMediaCommand.ForEach(t => t.AfterExecuteCmd());
            _copyPasteRelationalCommand?.AfterExecuteCmd();
            _lstCommand.ForEach(t => t.AfterExecuteCmd());
            _deleteTransitionCommand?.AfterExecuteCmd();
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            // The selection is rebuilt on every execute, so only the added media or text ends up
            // selected.
            ClearSelection();
            var stCmd = new CommandModel();

            // Order is transition removal, then moving later clips, then the add, then relational
            // clips; each child's SendToCpp flag is passed along with its result.
            stCmd.Combine(_deleteTransitionCommand?.Execute(), _deleteTransitionCommand?.SendToCpp);
            _lstCommand.ForEach(t => stCmd.Combine(t.Execute(), t.SendToCpp));
            foreach (var item in _lstMediaCommand)
            {
                stCmd.Combine(item.Execute(), item.SendToCpp);
                // Type patterns pick the added entity to select; a null Media or Text is skipped.
                if (item is BasicMediaAddCommand command && command.Media != null)
                {
                    AddSelection(command.Media);
                }
                else if (item is BasicAddTextCommand textCommand && textCommand.Text != null)
                {
                    AddSelection(textCommand.Text);
                }
            }
            
            stCmd.Combine(_copyPasteRelationalCommand?.Execute());
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            ClearSelection();
            var stCmd = new CommandModel();

            // Relational clips are undone first, mirroring their last place in Execute.
            stCmd.Combine(_copyPasteRelationalCommand?.UnExecute());
            // Undo removes the pasted clips in reverse order of addition, before the moved clips
            // are put back and the deleted transition is restored.
            for (var i = _lstMediaCommand.Count - 1; i >= 0; i--)
            {
                var item = _lstMediaCommand[i];
                stCmd.Combine(item.UnExecute(), item.SendToCpp);
            }
            // Position updates are undone in forward order; only the add list is walked backwards.
            _lstCommand.ForEach(t => stCmd.Combine(t.UnExecute(), t.SendToCpp));


            stCmd.Combine(_deleteTransitionCommand?.UnExecute(), _deleteTransitionCommand?.SendToCpp);
            return stCmd;
        }

        private void InitCommand()
        {
            var main = _pasteContents.First();
            // The main track is addressed by this literal, the same one HandleTransition uses for
            // its lookup.
            _trackId = "Track1";
            _beginTime = main.PasteBeginTime;
            // Tells GetMainTrackAddTime this is not a drag add.
            _dragAdd = false;
            using (var mediaLogic = new MediaLogic())
            {
                _beginTime = mediaLogic.GetMainTrackAddTime(_beginTime, _dragAdd);
            }
            
            SeekFrame = _beginTime;
            _lstMediaCommand = new List<BaseCommand>();
            // HandleTransition must come after the time adjustment because it looks up the clip at
            // _beginTime.
            HandleTransition();
            InitMaterial();
        }

        private void InitMaterial()
        {
            var beginTime = _beginTime;
            var paste = _pasteContents.First();
            var addClip = CopyPasteMedia.ConvertTo(paste);
            var duration = paste.Duration;
            // Video advances the running time by the add command's Duration, video text by the
            // paste's Duration; any other type adds nothing and leaves beginTime at the paste
            // start.
            if (addClip.RawModel._Type == MaterialType.Video)
            {
                // In and Out are stored as strings and parsed here, so a non-numeric value throws
                // during construction.
                var addMedia = new BasicMediaAddCommand(AfterExecCmd, addClip.RawModel, _trackId,
                    addClip.EffectIds, addClip.AttributeInfo,
                    beginTime, ClipHelper.GetSpeed(addClip.Resource), ClipHelper.GetIsReverse(addClip.Resource),
                    addClip.Type,
                    int.Parse(addClip.In), int.Parse(addClip.Out), addClip.SourceSpeedTotalFrames);
                _lstMediaCommand.Add(addMedia);
                beginTime += addMedia.Duration;
            }
            else if (addClip.RawModel._Type == MaterialType.Text && addClip.RawModel.IsVideoText())
            {
                var addText = new BasicAddTextCommand(addClip, beginTime, duration, _trackId, AfterExecCmd);
                _lstMediaCommand.Add(addText);
                beginTime += duration;
            }

            // beginTime now marks where the pasted item ends, which is where the following clips
            // restart.
            InitAfterCommand(beginTime);
            if (_sliceRelational)
            {
                // Relational clips use the paste start and the paste Duration, not the running end
                // time.
                _copyPasteRelationalCommand = new MediaCopyPasteRelationalCommand(addClip, _beginTime, duration, paste.RelationalClips, AfterExecCmd);
            }
        }

        private void HandleTransition()
        {
            AddClipContent clipContent = null;
            using (var logic = new MediaLogic())
            {
                // Finds the main-track clip at the paste time; with none, no transition is
                // removed.
                clipContent = logic.FindByTime(_beginTime, "Track1");
                if (clipContent == null)
                {
                    return;
                }
            }

            using (var transitionLogic = new TransitionLogic())
            {
                // A blank A side with this clip as B finds the transition leading into the clip.
                var transitionContents = transitionLogic.FindTransition(clipContent.TrackID, "", clipContent.ID);
                if (transitionContents == null)
                {
                    return;
                }

                _deleteTransitionCommand = new BasicDeleteTransitionCommand(transitionContents, AfterExecCmd);
            }
        }

        private void InitAfterCommand(int beginTime)
        {
            _lstCommand = new List<BaseCommand>();
            using (var logic = new MediaLogic())
            {
                // Clips are queried at the paste start but placed from the running beginTime,
                // packing them end to end. Example: a paste at 100 with a 50-frame video gives
                // beginTime 150, and following clips of 30 and 20 frames move to 150 (out from
                // GetOut(180)) and 180 (out from GetOut(200)).
                var afterClips = logic.GetTimeAfterClip(_beginTime, _trackId);
                foreach (var clip in afterClips)
                {
                    var nextBeginTime = beginTime + clip.Duration;
                    _lstCommand.Add(new ClipRelational.UpdatePositionCommand(clip, beginTime, TimeConverter.GetOut(nextBeginTime), AfterExecCmd, null, false));
                    beginTime = nextBeginTime;
                }
            }
        }

        private void AddSelection(AddClipContent clipContent)
        {
            // A null clip adds neither a selection nor a property edit.
            if (clipContent != null)
            {
                Selections.Add(new SelectedOperEntity(clipContent));
                PropertyEdits.Add(new PropertyEditEntity(clipContent));
            }
        }

        private void ClearSelection()
        {
            Selections.Clear();
            PropertyEdits.Clear();
        }
    }
}

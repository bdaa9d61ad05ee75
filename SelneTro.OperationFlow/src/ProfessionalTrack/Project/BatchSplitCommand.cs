/*
 * Splits every clip listed in a batch entity at one split time. At construction it builds one
 * child split command per clip, grouped by clip type in a fixed order: media, text, animation,
 * track motion, track filter, track effect, then music. Execute merges the children's command
 * models into one and gathers their selections and property edits. UnExecute merges the children's
 * undo models. AfterExecuteCmd refreshes the project, forwards to each child, then seeks the
 * preview to the split time and pushes selection, preview and property updates through the
 * callback. The child objects are built once and reused by every Execute and UnExecute.
 */
using SelneTro.Communication;
using SelneTro.DependencyInjection;
using SelneTro.Models.Model;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Animation;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Audio;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Effect;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Filter;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Media;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Motion;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Text;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Animation;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Text;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using EnumType = SelneTro.Models.Model.EnumType;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project
{
    public class BatchSplitCommand : BaseCommand
    {
        /// <summary>
        /// Copied from the entity at construction; every child factory gets this value, and the
        /// preview seek and preview update afterwards use it too.
        /// </summary>
        private int _splitTime;
        private BatchSplitClipEntity _splitClipEntity;
        private List<SplitMediaCommand> _lstSplitMediaCommands;
        private List<SplitTextCommand> _lstTextCommand;
        private List<SplitAnimationCommand> _lstAnimationsCommand;
        private List<SplitTrackMotionCommand> _lstSplitMotionCommand;
        private List<SplitTrackFilterCommand> _lstSplitFilterCommand;
        private List<SplitTrackEffectCommand> _lstSplitEffectCommand;
        private List<SplitAudioCommand> _lstSplitAudioCommand;
        /// <summary>
        /// Set to true as soon as any Init method adds a child. It stays false when no listed clip
        /// yields a split command, so callers can test HasCommand before running the batch.
        /// </summary>
        private bool _hasCommand = false;
        public bool HasCommand
        {
            get
            {
                return _hasCommand;
            }
        }

        /// <summary>
        /// Children are built eagerly here, so clip lookups and factory checks happen when the
        /// command is constructed. Changes to the entity's clip list made afterwards are not seen.
        /// </summary>
        public BatchSplitCommand(BatchSplitClipEntity splitClipEntity, 
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _splitClipEntity = splitClipEntity;
            _splitTime = _splitClipEntity.SplitTime;

            InitCommand();
        }

        /// <summary>
        /// Because this is async void, callers cannot await it, and control returns to them at the
        /// first await that does not finish at once. The children are notified in the same order
        /// Execute runs them. The final updates use Selections and PropertyEdits as the last
        /// Execute or UnExecute left them.
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            RefreshProject();

            _lstSplitMediaCommands?.ForEach(t => t.AfterExecuteCmd());
            _lstTextCommand?.ForEach(t => t.AfterExecuteCmd());
            _lstAnimationsCommand?.ForEach(t => t.AfterExecuteCmd());
            _lstSplitMotionCommand?.ForEach(t => t.AfterExecuteCmd());
            _lstSplitFilterCommand?.ForEach(t => t.AfterExecuteCmd());
            _lstSplitEffectCommand?.ForEach(t => t.AfterExecuteCmd());
            _lstSplitAudioCommand?.ForEach(t => t.AfterExecuteCmd());

            await SwitchPlayEditView();
            PreviewSeek(_splitTime);
            await SetSelection();
            await UpdatePreviewEdit(_splitTime);
            await UpdatePropertyEdit();
        }

        /// <summary>
        /// The message passed here is ignored at batch level.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
           
        }

        public override Communication.CommandModel Execute()
        {
            // Clearing first keeps only this run's selections and edits. Without it, a redo would
            // append a second copy of the previous run's entries.
            ClearSelectionPropertyEdit();
            var cmdModel = new Communication.CommandModel();

            // Each child's model is combined into one, so the whole batch goes out as a single
            // command model. Selections accumulate in child order, media first.
            _lstSplitMediaCommands?.ForEach(t => {
                cmdModel.Combine(t.Execute());

                Selections.AddRange(t.Selections);
                PropertyEdits.AddRange(t.PropertyEdits);
            });
            _lstTextCommand?.ForEach(t => {
                cmdModel.Combine(t.Execute());

                Selections.AddRange(t.Selections);
                PropertyEdits.AddRange(t.PropertyEdits);
            });
            _lstAnimationsCommand?.ForEach(t => {
                cmdModel.Combine(t.Execute());

                Selections.AddRange(t.Selections);
                PropertyEdits.AddRange(t.PropertyEdits);
            });
            _lstSplitMotionCommand?.ForEach(t => {
                cmdModel.Combine(t.Execute());

                Selections.AddRange(t.Selections);
                PropertyEdits.AddRange(t.PropertyEdits);
            });
            _lstSplitFilterCommand?.ForEach(t => {
                cmdModel.Combine(t.Execute());

                Selections.AddRange(t.Selections);
                PropertyEdits.AddRange(t.PropertyEdits);
            });
            _lstSplitEffectCommand?.ForEach(t => {
                cmdModel.Combine(t.Execute());

                Selections.AddRange(t.Selections);
                PropertyEdits.AddRange(t.PropertyEdits);
            });
            _lstSplitAudioCommand?.ForEach(t => {
                cmdModel.Combine(t.Execute());

                Selections.AddRange(t.Selections);
                PropertyEdits.AddRange(t.PropertyEdits);
            });

            return cmdModel;
        }

        /// <summary>
        /// No selections or property edits are collected here. After an undo, AfterExecuteCmd
        /// therefore rebuilds an empty selection and sends an empty edit list.
        /// </summary>
        public override Communication.CommandModel UnExecute()
        {
            ClearSelectionPropertyEdit();
            var cmdModel = new Communication.CommandModel();

            // Children are undone in the same order they were executed, not in reverse.
            _lstSplitMediaCommands?.ForEach(t => cmdModel.Combine(t.UnExecute()));
            _lstTextCommand?.ForEach(t => cmdModel.Combine(t.UnExecute()));
            _lstAnimationsCommand?.ForEach(t => cmdModel.Combine(t.UnExecute()));
            _lstSplitMotionCommand?.ForEach(t => cmdModel.Combine(t.UnExecute()));
            _lstSplitFilterCommand?.ForEach(t => cmdModel.Combine(t.UnExecute()));
            _lstSplitEffectCommand?.ForEach(t => cmdModel.Combine(t.UnExecute()));
            _lstSplitAudioCommand?.ForEach(t => cmdModel.Combine(t.UnExecute()));

            return cmdModel;
        }

        private void InitCommand()
        {
            // Only the media list is created here; each other Init method creates its own list,
            // and InitMediaSplit adds to this one.
            _lstSplitMediaCommands = new List<SplitMediaCommand>();
            InitMediaSplit();
            InitTextSplit();
            InitAnimationSplit();
            InitMotionSplitCommand();
            InitFilterSplitCommand();
            InitEffectSplitCommand();
            InitAudioSplitCommand();
        }

        private void InitMediaSplit()
        {
            //处理视频，音频，图片的分割
            var splitMediaCommand = _splitClipEntity.Clips.Where(t => t.ElementType == EnumType.TimeLineItemType.Media);
            // The MediaLogic instance is disposed once every media clip has been looked up.
            using (var mediaLogic = new MediaLogic())
            {
                foreach (var mediaItem in splitMediaCommand)
                {
                    var cmmd = mediaLogic.FindClip(mediaItem.ID, mediaItem.TrackId);
                    // A clip whose ID and track pair is not found is skipped without error.
                    if (cmmd == null)
                    {
                        continue;
                    }
                    // A null result from the factory also skips the clip, and HasCommand is left
                    // unchanged for it.
                    SplitMediaCommand splitMedia = MedisOper.MediaSplit(cmmd, _splitTime, AfterExecCmd);
                    if (splitMedia == null)
                        continue;

                    _lstSplitMediaCommands.Add(splitMedia);
                    _hasCommand = true;
                }
            }
        }

        private void InitTextSplit()
        {
            _lstTextCommand = new List<SplitTextCommand>();
            //处理文字分割
            var splitTextCommand = _splitClipEntity.Clips.Where(t => t.ElementType == EnumType.TimeLineItemType.Text);
            using (var textLogic = new TextLogic())
            {
                foreach (var textItem in splitTextCommand)
                {
                    // The lookup result goes straight to TextSplit. Only a null result from
                    // TextSplit skips the clip.
                    SplitTextCommand splitText = TextOper.TextSplit(textLogic.FindClip(textItem.ID, textItem.TrackId), _splitTime, AfterExecCmd);
                    if (splitText == null)
                    {
                        continue;
                    }
                    _lstTextCommand.Add(splitText);
                    _hasCommand = true;
                }
            }
        }
        private void InitAnimationSplit()
        {
            _lstAnimationsCommand = new List<SplitAnimationCommand>();
            //处理动画分割
            var splitAnimationCommand = _splitClipEntity.Clips.Where(t => t.ElementType == EnumType.TimeLineItemType.Animation);
            using (var animationLogic = new AnimationLogic())
            {
                foreach (var animationItem in splitAnimationCommand)
                {
                    // As with text, the found clip is handed to the factory directly, and only a
                    // null factory result skips it.
                    SplitAnimationCommand splitAnimation = AnimationOper.AnimationSplit(animationLogic.FindClip(animationItem.ID, animationItem.TrackId), _splitTime, AfterExecCmd);
                    if (splitAnimation == null)
                        continue;
                    _lstAnimationsCommand.Add(splitAnimation);
                    _hasCommand = true;
                }
            }
        }

        private void InitMotionSplitCommand()
        {
            _lstSplitMotionCommand = new List<SplitTrackMotionCommand>();
            var animClips = _splitClipEntity.Clips.Where(t => t.ElementType == EnumType.TimeLineItemType.TrackMotion);
            foreach (var item in animClips)
            {
                // Motion, filter, effect and music clips are split by ID and track ID alone, with
                // no logic lookup in this class.
                var cmd = MotionOper.TrackMotionSplit(item.ID, item.TrackId, _splitTime, AfterExecCmd);
                if (cmd == null)
                    continue;
                _lstSplitMotionCommand.Add(cmd);
                _hasCommand = true;
            }
        }

        private void InitFilterSplitCommand()
        {
            _lstSplitFilterCommand = new List<SplitTrackFilterCommand>();
            var animClips = _splitClipEntity.Clips.Where(t => t.ElementType == EnumType.TimeLineItemType.TrackFilter);
            foreach (var item in animClips)
            {
                var cmd = FilterOper.TrackFilterSplit(item.ID, item.TrackId, _splitTime, AfterExecCmd);
                if (cmd == null)
                    continue;
                _lstSplitFilterCommand.Add(cmd);
                _hasCommand = true;
            }
        }

        private void InitEffectSplitCommand()
        {
            _lstSplitEffectCommand = new List<SplitTrackEffectCommand>();
            var animClips = _splitClipEntity.Clips.Where(t => t.ElementType == EnumType.TimeLineItemType.TrackEffect);
            foreach (var item in animClips)
            {
                var cmd = EffectOper.TrackEffectSplit(item.ID, item.TrackId, _splitTime, AfterExecCmd);
                if (cmd == null)
                    continue;
                _lstSplitEffectCommand.Add(cmd);
                _hasCommand = true;
            }
        }


        private void InitAudioSplitCommand()
        {
            _lstSplitAudioCommand = new List<SplitAudioCommand>();
            // Clips of type Music feed the audio list.
            var animClips = _splitClipEntity.Clips.Where(t => t.ElementType == EnumType.TimeLineItemType.Music);
            foreach (var item in animClips)
            {
                var cmd = AudioOper.AudioSplit(item.ID, item.TrackId, _splitTime, AfterExecCmd);
                if (cmd == null)
                    continue;
                _lstSplitAudioCommand.Add(cmd);
                _hasCommand = true;
            }
        }

        /// <summary>
        /// Shared by Execute and UnExecute so that each run starts from empty lists.
        /// </summary>
        private void ClearSelectionPropertyEdit()
        {
            Selections.Clear();
            PropertyEdits.Clear();
        }

        private async Task SetSelection()
        {
            // The event carries the live Selections list rather than a snapshot. A later Execute
            // or UnExecute clears it, which also changes what any handler that kept it holds.
            await AfterExecCmd(new ProfessionalTrackEventEntity()
            {
                EventType = ProfessionalTrackEventType.RebuildSelectedClip,
                EventData = Selections
            });
        }

        private async Task UpdatePreviewEdit(int seekTime)
        {
            // An ID is passed only when exactly one clip is selected. For example, if two clips
            // were split and both results selected, Count is 2 and an empty ID is passed.
            var selectedFistId = Selections.Count == 1 ? Selections.First().Element.ID : "";
            await UpdatePreviewEdit(seekTime, selectedFistId);
        }

        /// <summary>
        /// Forwards the edits collected during Execute to the base overload.
        /// </summary>
        private async Task UpdatePropertyEdit()
        {
            await UpdatePropertyEdit(PropertyEdits);
        }
    }
}

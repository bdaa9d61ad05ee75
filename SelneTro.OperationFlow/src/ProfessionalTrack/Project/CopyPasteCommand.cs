/*
 * Bundles a paste of mixed copied items into one undoable command. Each kind of item goes to its
 * own copy-paste factory, and the resulting sub-commands run as a group. All sub-commands are
 * built once, in the constructor, in a fixed order: main-track media, other-track media, audio,
 * animation, text, effect, filter, motion, transition. Execute and UnExecute walk that list, merge
 * each sub-command's CommandModel into one and append a placeholder; Execute also gathers the
 * sub-commands' property edits and selections. AfterExecuteCmd reads the execute type and seek
 * frame that Execute or UnExecute leave behind, so it must run after one of them.
 */
using SelneTro.Communication;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Animation;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Audio;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Effect;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Filter;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Media;
using SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Motion;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Text;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Transition;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project
{
    public class CopyPasteCommand : BaseCommand
    {
        /// <summary>
        /// Raw clipboard items; only the Init methods read them, filtering by runtime type.
        /// </summary>
        private readonly List<CopyPasteContent> _pasteContents;
        private readonly int _currentFrameIndex;
        /// <summary>
        /// Frame the preview seeks to after Execute; each sub-command overwrites it in turn, so the
        /// last entry in _commands decides it.
        /// </summary>
        private int _seekFrame;
        /// <summary>
        /// Sub-commands in construction order; a kind with no items, or whose factory returns null,
        /// adds no entry.
        /// </summary>
        private List<BaseCommand> _commands = new List<BaseCommand>();
        /// <summary>
        /// Read once from Unitity during construction and passed only to the main-track paste.
        /// </summary>
        private bool _sliceRelational;

        /// <summary>
        /// False when no item produced a sub-command, for example with an empty paste list; Execute
        /// and UnExecute then only append the placeholder.
        /// </summary>
        public bool HasCommand
        {
            get
            {
                return this._commands.Count > 0;
            }
        }

        public CopyPasteCommand(int currentFrameIndex, List<CopyPasteContent> pasteContents, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            this._currentFrameIndex = currentFrameIndex;
            this._pasteContents = pasteContents;
            // Sub-commands are created here rather than in Execute, so every later Execute and
            // UnExecute call works on the same instances.
            InitCommand();
        }

        private void InitCommand()
        {
            this._sliceRelational = Unitity.GetSliceRelational();

            InitMedias();
            InitAudios();
            InitAnimations();
            InitTexts();
            InitEffects();
            InitFilters();
            InitMotions();
            InitTransitions();
        }

        private void InitMedias()
        {
            // Media is split by target track. Items whose PasteTrackId is exactly "Track1" go
            // through the main-track paste, which also gets _sliceRelational; all others go
            // through MedisOper. Two items targeting "Track1" and one targeting "Track2" yield two
            // sub-commands, main track first.
            var oneTrackMedias = this._pasteContents.Where(t => t is CopyPasteMedia && t.PasteTrackId == "Track1").Cast<CopyPasteMedia>().ToList();
            if (oneTrackMedias.Count > 0)
            {
                var command = MainTrackOper.MainTrackCopyPaste(oneTrackMedias, _sliceRelational, AfterExecCmd);
                if (command != null)
                {
                    _commands.Add(command);
                }
            }

            var twoTrackMedias = this._pasteContents.Where(t => t is CopyPasteMedia && t.PasteTrackId != "Track1").Cast<CopyPasteMedia>().ToList();
            if (twoTrackMedias.Count > 0)
            {
                var command = MedisOper.MedisCopyPaste(twoTrackMedias, AfterExecCmd);
                if (command != null)
                {
                    _commands.Add(command);
                }
            }
        }

        private void InitAudios()
        {
            // Each remaining Init method follows one pattern: select one CopyPaste subtype, skip
            // the factory when none are present, keep the command only if it is non-null.
            var medias = this._pasteContents.Where(t => t is CopyPasteAudio).Cast<CopyPasteAudio>().ToList();
            if (medias.Count > 0)
            {
                var command = AudioOper.AudioCopyPaste(medias, AfterExecCmd);
                if (command != null)
                {
                    _commands.Add(command);
                }
            }
        }

        private void InitAnimations()
        {
            var medias = this._pasteContents.Where(t => t is CopyPasteAnimation).Cast<CopyPasteAnimation>().ToList();
            if (medias.Count > 0)
            {
                var command = AnimationOper.AnimationCopyPaste(medias, AfterExecCmd);
                if (command != null)
                {
                    _commands.Add(command);
                }
            }
        }

        private void InitTexts()
        {
            var medias = this._pasteContents.Where(t => t is CopyPasteText).Cast<CopyPasteText>().ToList();
            if (medias.Count > 0)
            {
                var command = TextOper.TextCopyPaste(medias, AfterExecCmd);
                if (command != null)
                {
                    _commands.Add(command);
                }
            }
        }

        private void InitEffects()
        {
            var medias = this._pasteContents.Where(t => t is CopyPasteEffect).Cast<CopyPasteEffect>().ToList();
            if (medias.Count > 0)
            {
                var command = EffectOper.EffectCopyPaste(medias, AfterExecCmd);
                if (command != null)
                {
                    _commands.Add(command);
                }
            }
        }

        private void InitFilters()
        {
            var medias = this._pasteContents.Where(t => t is CopyPasteFilter).Cast<CopyPasteFilter>().ToList();
            if (medias.Count > 0)
            {
                var command = FilterOper.FilterCopyPaste(medias, AfterExecCmd);
                if (command != null)
                {
                    _commands.Add(command);
                }
            }
        }

        private void InitMotions()
        {
            var medias = this._pasteContents.Where(t => t is CopyPasteMotion).Cast<CopyPasteMotion>().ToList();
            if (medias.Count > 0)
            {
                var command = MotionOper.MotionCopyPaste(medias, AfterExecCmd);
                if (command != null)
                {
                    _commands.Add(command);
                }
            }
        }

        private void InitTransitions()
        {
            var medias = this._pasteContents.Where(t => t is CopyPasteTransition).Cast<CopyPasteTransition>().ToList();
            if (medias.Count > 0)
            {
                var command = TransOper.TransitionCopyPaste(medias, AfterExecCmd);
                if (command != null)
                {
                    _commands.Add(command);
                }
            }
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override async void AfterExecuteCmd()
        {
            RefreshProject();
            // Sub-commands refresh their own state after the project refresh and before the
            // group-level seek and notifications.
            this._commands.ForEach(t =>
            {
                t.AfterExecuteCmd();
            });
            // Undo returns the preview to the frame that was current when the paste was built, not
            // the frame left by the last Execute.
            if (CurrentCmdExecuteType == CmdExecuteType.UnExecute)
            {
                this._seekFrame = this._currentFrameIndex;
            }
            PreviewSeek(this._seekFrame);
            // After UnExecute, Selections and PropertyEdits were cleared and nothing in this class
            // refills them, so these calls pass on empty lists.
            await SetSelection();
            await UpdatePreviewEdit(this._seekFrame);
            await NotifyPropertyEdit();
            await SwitchPlayEditView(false);
        }

        public override CommandModel Execute()
        {
            // Clearing first keeps a repeated Execute from appending to the edits and selections
            // gathered by an earlier call.
            ClearEditSelection();
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel cmd = new CommandModel();
            this._commands.ForEach(t =>
            {
                // SeekFrame is read before that sub-command executes; with a media command
                // followed by a text command, the seek frame ends as the text command's value.
                this._seekFrame = t.SeekFrame;
                cmd.Combine(t.Execute());
                PropertyEdits.AddRange(t.PropertyEdits);
                Selections.AddRange(t.Selections);
            });
            cmd.Combine(AppendPlaceholder());
            return cmd;
        }

        public override CommandModel UnExecute()
        {
            ClearEditSelection();
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel cmd = new CommandModel();
            // On undo only the CommandModels are merged; no edits or selections are collected.
            this._commands.ForEach(t =>
            {
                cmd.Combine(t.UnExecute());
            });
            cmd.Combine(AppendPlaceholder());
            return cmd;
        }

        private void ClearEditSelection()
        {
            PropertyEdits.Clear();
            Selections.Clear();
        }

        private async Task NotifyPropertyEdit()
        {
            await UpdatePropertyEdit(PropertyEdits);
        }

        private async Task SetSelection()
        {
            // Sends the gathered selections as a SetSelection event to the callback given at
            // construction.
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity
            {
                EventType = ProfessionalTrackEventType.SetSelection,
                EventData = Selections
            });
        }
    }
}

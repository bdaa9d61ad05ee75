/*
 * Moves an effect clip on the professional timeline as one undoable command. Sub-commands are
 * fixed at construction: a new track is added when the destination index is past the last video
 * track, a cross-track move becomes a delete plus an add, and a same-track move becomes a single
 * move with a precomputed index. Execute and UnExecute merge the sub-command results into one
 * CommandModel and add a placeholder each time. They also record the direction, which
 * AfterExecuteCmd reads, so AfterExecuteCmd must run after one of them. It then notifies the
 * sub-commands in an order that fits that direction, seeks the preview, selects the clip and
 * refreshes the preview edit and the property panel.
 */
using SelneTro.ProjectService.ProfessionalTrack.Logic.Animation;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.Bll.UndoRedo;
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.Ext;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Track;
using SelneTro.Translation;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelneTro.Permission;
using SelneTro.DependencyInjection;
using SelneTro.ProjectService;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Animation
{
    /// <summary>
    /// 移动特效
    /// </summary>
    class AnimationMoveCommand : BaseCommand
    {
        /// <summary>
        /// The clip being moved. It is the template for the copy on a cross-track move and the
        /// moved object on a same-track move.
        /// </summary>
        private AddClipContent _clipContent;
        /// <summary>
        /// Begin time the clip takes at its destination; the new end is derived from it in
        /// InitMoveCommand.
        /// </summary>
        private int _destTime;
        private string _desTrackId;

        /// <summary>
        /// Edge changes applied during the move: trimLeft is subtracted from the duration and
        /// trimRight is added.
        /// </summary>
        private int _trimLeft;
        private int _trimRight;

        /// <summary>
        /// The add and delete sub-commands are built together, only for a cross-track move.
        /// </summary>
        BasicAddAnimationCommand _addAnimationCommand;
        BasicDeleteAnimationCommand _deleteAnimationCommand;

        /// <summary>
        /// Holds the same-track BasicMoveAnimationCommand; it stays null on a cross-track move.
        /// </summary>
        BaseCommand _moveAnimationCommand;

        /// <summary>
        /// Stays null unless InitTrackCommand finds the destination index beyond the existing video
        /// tracks.
        /// </summary>
        private AddMediaTrackCommand _addTrackCommand = null;
        private string _srcTrack;

        public AnimationMoveCommand(AddClipContent clipContent, int destTime, string desTrackId, int trimLeft, int trimRight, Func<ProfessionalTrackEventEntity, Task> afterExecCmd = null)
            : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _destTime = destTime;
            _desTrackId = desTrackId;
            _trimLeft = trimLeft;
            _trimRight = trimRight;
            // Captured before the sub-commands are built, so InitMoveCommand compares the
            // destination with the track the clip is on at construction.
            _srcTrack = _clipContent.TrackID;
            // Builds every sub-command once; Execute and UnExecute only replay them.
            InitCommand();
        }

        /// <summary>
        /// async void: callers cannot await this, and the selection and property updates finish
        /// after it returns.
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            RefreshProject();
            // Sub-commands are notified before the seek and selection, so listeners know the new
            // layout before the playhead moves.
            NotifyAnimation();
            // After execute of a cross-track move this is the newly added copy; otherwise it is
            // the original clip.
            AddClipContent clipContent = GetCurrenClipContent();
            int seekFrame = clipContent.BeginTime;
            // Not awaited. Passing true raises SetTotalTimeAndSeek, so the total length is updated
            // along with the seek, and MoveEffect goes along as the tag.
            PreviewSeek(seekFrame, true, LimitUpgradeAction.MoveEffect);
            // The selection, preview edit and property refresh are awaited one after another, in
            // that order.
            await SetSelection(clipContent);
            await UpdatePreviewEdit(seekFrame, clipContent.ID);
            await UpdatePropertyEdit(clipContent);
        }

        private void NotifyAnimation()
        {
            // On execute the track is notified first and the delete precedes the add; undo
            // reverses both orders.
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                _addTrackCommand?.AfterExecuteCmd();
                // The check on the add command alone also covers the delete, because
                // InitMoveCommand creates both in the same branch.
                if (_addAnimationCommand != null)
                {
                    _deleteAnimationCommand.AfterExecuteCmd();
                    _addAnimationCommand.AfterExecuteCmd();
                }
                else
                {
                    _moveAnimationCommand.AfterExecuteCmd();
                }
            }
            else
            {
                if (_addAnimationCommand != null)
                {
                    _addAnimationCommand.AfterExecuteCmd();
                    _deleteAnimationCommand.AfterExecuteCmd();
                }
                else
                {
                    _moveAnimationCommand.AfterExecuteCmd();
                }
                
                _addTrackCommand?.AfterExecuteCmd();
            }
        }


        public override void AfterCPPCmd(string msg)
        {

        }

        /// <summary>
        /// A cross-track move is a delete plus an add; a same-track move uses only the move
        /// command, so exactly one of the two paths is non-null.
        /// </summary>
        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel stCmd = new CommandModel();
            // The track is created first so that the add or move below has an existing
            // destination.
            if (_addTrackCommand != null)
            {
                CommandModelExtension.Combine(stCmd, _addTrackCommand.Execute());
            }
            if (_deleteAnimationCommand != null)
            {
                // The original is removed from its source track before the copy is added to the
                // destination.
                CommandModelExtension.Combine(stCmd, _deleteAnimationCommand.Execute());
            }

            if (_addAnimationCommand != null)
            {
                CommandModelExtension.Combine(stCmd, _addAnimationCommand.Execute());
            }

            if (_moveAnimationCommand != null)
            {
                CommandModelExtension.Combine(stCmd, _moveAnimationCommand.Execute());
            }
            // Runs on every execute; AppendPlaceholder also starts the total-frames update without
            // awaiting it.
            CommandModelExtension.Combine(stCmd, AppendPlaceholder());

            return stCmd;
        }

        /// <summary>
        /// Undo re-adds the original before removing the copy and only then removes the added
        /// track, so the track is empty when it goes.
        /// </summary>
        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel stCmd = new CommandModel();

            if (_deleteAnimationCommand != null)
            {
                CommandModelExtension.Combine(stCmd, _deleteAnimationCommand.UnExecute());
            }

            if (_addAnimationCommand != null)
            {
                CommandModelExtension.Combine(stCmd, _addAnimationCommand.UnExecute());
            }

            if (_addTrackCommand != null)
            {
                // Runs after the add is undone, when the copy no longer sits on the track.
                CommandModelExtension.Combine(stCmd, _addTrackCommand.UnExecute());
            }

            if (_moveAnimationCommand != null)
            {
                CommandModelExtension.Combine(stCmd, _moveAnimationCommand.UnExecute());
            }
            // The placeholder is appended again after undo, since the track layout has changed
            // back.
            CommandModelExtension.Combine(stCmd, AppendPlaceholder());

            return stCmd;
        }

        private void InitCommand()
        {
            // Decides whether a track is needed before the move sub-commands are created.
            InitTrackCommand();
            InitMoveCommand();
        }

        private void InitMoveCommand()
        {
            // New length after trimming both ends; e.g. duration 100, trimRight 10, trimLeft 30
            // gives 80.
            int duration = _clipContent.Duration + _trimRight - _trimLeft;
            // Plain string comparison of the track ids selects the cross-track path or the
            // same-track path.
            if (_srcTrack != _desTrackId)
            {
                _deleteAnimationCommand = new BasicDeleteAnimationCommand(_clipContent, AfterExecCmd);
                // The copy goes to the destination with the trimmed duration; the new clip is
                // later read back through Animation.
                _addAnimationCommand = new BasicAddAnimationCommand(_clipContent, _destTime, duration, _desTrackId, AfterExecCmd);
            }
            else
            {
                using (var logic = new TrackLogic())
                {
                    // The insertion index is computed from the untrimmed duration, while the move
                    // itself uses the trimmed length.
                    int index = logic.CalcSameTrackMoveIndex(_clipContent, _destTime, _destTime + TimeConverter.GetOut(_clipContent.Duration));
                    // The move receives the computed index, the destination begin and an end
                    // derived from the trimmed duration.
                    _moveAnimationCommand = new BasicMoveAnimationCommand(_clipContent,index, _destTime, _destTime + TimeConverter.GetOut(duration), AfterExecCmd);
                }
            }
        }
        /// <summary>
        /// 初始化添加Track
        /// </summary>
        private void InitTrackCommand()
        {
            using (var logic = new TrackLogic())
            {
                int videoTrackCount = logic.GetVideoTrackCount();
                // Turns the destination track id into the index that is compared with the track
                // count.
                int desID = _desTrackId.GetTrackID();
                // Same rule as when adding: an index at or past the video track count needs one
                // new track.
                if (videoTrackCount - 1 < desID)
                {
                    AddNewTrack();
                }
            }

        }

        private void AddNewTrack()
        {
            _addTrackCommand = new AddMediaTrackCommand(AfterExecCmd,false);
        }

        /// <summary>
        /// Replaces any earlier selection with the single clip and then raises SetSelect with that
        /// list.
        /// </summary>
        private async Task SetSelection(AddClipContent clipContent)
        {
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(clipContent));
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity
            {
                EventType = ProfessionalTrackEventType.SetSelect,
                EventData = Selections
            });
        }

        /// <summary>
        /// Wraps the clip in a one-item list for the base overload, which reloads the panel and
        /// skips clips flagged IsNotFound.
        /// </summary>
        private async Task UpdatePropertyEdit(AddClipContent clipContent)
        {
            List<PropertyEditEntity> lstPe = new List<PropertyEditEntity>()
            {
                new PropertyEditEntity((clipContent))
            };
            await UpdatePropertyEdit(lstPe, true);
        }

        /// <summary>
        /// After undo, or on a same-track move, the original clip is returned, so selection and
        /// seek follow the object that is on the timeline at that moment.
        /// </summary>
        private AddClipContent GetCurrenClipContent()
        {
            // 如果是添加 返回新特效
            if (_addAnimationCommand != null && CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                return _addAnimationCommand.Animation;
            }

            // 返回移动的版本
            return _clipContent;
        }
    }
}

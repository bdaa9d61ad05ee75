/*
 * Builds one undoable edit of an image clip's basic properties on the main track out of a resize
 * edit and delete commands. At construction it compares the source and destination models and
 * queues one delete command for each category (motions, filters, effects) that has source items
 * whose ID is missing from the destination. Execute combines the resize edit with each queued
 * command's result, in list order. UnExecute swaps source and destination for the resize edit and
 * then undoes the queued commands in that same order. AfterExecuteCmd refreshes the project before
 * notifying each child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel.Image;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Effect;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Filter;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Motion;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack
{
    internal class MainTrackImageBasicEditCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private ImageBasicPropertiesModel _srcPropertiesModel;
        private ImageBasicPropertiesModel _destPropertiesModel;
        /// <summary>
        /// Holds at most three children, one per category, and is built only once, in the
        /// constructor.
        /// </summary>
        private List<BaseCommand> _lstCommand;

        public MainTrackImageBasicEditCommand(AddClipContent clipContent, ImageBasicPropertiesModel srcPropertiesModel, ImageBasicPropertiesModel destPropertiesModel, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _srcPropertiesModel = srcPropertiesModel;
            _destPropertiesModel = destPropertiesModel;

            // Must run after both models are assigned, because each diff reads source and
            // destination.
            InitCommand();
        }

        private void InitCommand()
        {
            _lstCommand = new List<BaseCommand>();

            InitDeleteMotionCommand();
            InitDeleteFilterCommand();
            InitDeleteEffectCommand();
        }

        private void InitDeleteMotionCommand()
        {
            // Source motions with IDs A, B and C against destination A and C give one delete
            // command for B alone.
            var destMotionIds = _destPropertiesModel.Motions.Select(s => s.ID);
            var deleteMotions = _srcPropertiesModel.Motions
                .Where(s => !destMotionIds.Contains(s.ID)).ToList();

            // A category with nothing removed adds no child.
            if (deleteMotions.Count > 0)
            {
                _lstCommand.Add(new DeleteClipMotionCommand(_clipContent, deleteMotions, AfterExecCmd));
            }
        }

        private void InitDeleteFilterCommand()
        {
            // Same ID diff as for motions, applied to filters.
            var destFilterIds = _destPropertiesModel.Filters.Select(s => s.ID);
            var deleteFilters = _srcPropertiesModel.Filters
                .Where(s => !destFilterIds.Contains(s.ID)).ToList();

            if (deleteFilters.Count > 0)
            {
                _lstCommand.Add(new DeleteClipFilterCommand(_clipContent, deleteFilters, AfterExecCmd));
            }
        }

        private void InitDeleteEffectCommand()
        {
            // Same ID diff applied to effects.
            var destEffectIds = _destPropertiesModel.Effects.Select(s => s.ID);
            var deleteEffects = _srcPropertiesModel.Effects.Where(s => !destEffectIds.Contains(s.ID)).ToList();

            if (deleteEffects.Count > 0)
            {
                _lstCommand.Add(new DeleteClipEffectCommand(_clipContent, deleteEffects, AfterExecCmd));
            }
        }

        /// <summary>
        /// Returns the MediaLogic command when rotate, scale X, scale Y or either flip flag
        /// differs, and null otherwise. The doubles are compared exactly, so rotate 90 against 90.0
        /// gives no edit, while 90 against 45 does.
        /// </summary>
        private CommandModel EditResizeProperty(ImageBasicPropertiesModel srcVideoBasicProperties, ImageBasicPropertiesModel destVideoBasicProperties)
        {
            if (Math.Abs(srcVideoBasicProperties.ResizeEditProperties.Rotate - destVideoBasicProperties.ResizeEditProperties.Rotate) > 0d ||
                Math.Abs(srcVideoBasicProperties.ResizeEditProperties.Scale_X - destVideoBasicProperties.ResizeEditProperties.Scale_X) > 0d ||
                Math.Abs(srcVideoBasicProperties.ResizeEditProperties.Scale_Y - destVideoBasicProperties.ResizeEditProperties.Scale_Y) > 0d ||
                srcVideoBasicProperties.ResizeEditProperties.Flip_H != destVideoBasicProperties.ResizeEditProperties.Flip_H ||
                srcVideoBasicProperties.ResizeEditProperties.Flip_V != destVideoBasicProperties.ResizeEditProperties.Flip_V)
            {

                // The MediaLogic instance is disposed as soon as the command has been returned.
                using(var ml = new MediaLogic())
                {
                    return ml.EditLocationScale(_clipContent, srcVideoBasicProperties.ResizeEditProperties, destVideoBasicProperties.ResizeEditProperties);
                }
                
            }

            return null;
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override void AfterExecuteCmd()
        {
            // The project is refreshed before any child runs its own follow-up.
            RefreshProject();

            _lstCommand.ForEach(t =>
            {
                t.AfterExecuteCmd();
            });
        }

        public override CommandModel Execute()
        {
            var cmd = new CommandModel();

            // The resize edit is combined first, and always with the flag set to true.
            cmd.Combine(EditResizeProperty(_srcPropertiesModel, _destPropertiesModel), true);

            _lstCommand.ForEach(t =>
            {
                // Each child passes its own SendToCpp flag along with its result.
                cmd.Combine(t.Execute(), t.SendToCpp);
            });

            return cmd;
        }

        public override CommandModel UnExecute()
        {
            var cmd = new CommandModel();

            // Swapping the arguments builds the edit that restores the source size.
            cmd.Combine(EditResizeProperty(_destPropertiesModel, _srcPropertiesModel), true);

            _lstCommand.ForEach(t =>
            {
                cmd.Combine(t.UnExecute(), t.SendToCpp);
            });

            return cmd;
        }
    }
}

/*
 * Wraps adding one filter to one clip as an undoable command. Execute adds the filter through
 * MediaLogic, UnExecute deletes it again by ID, and AfterExecuteCmd reports the outcome to the
 * callback. The filter content created on the first Execute is kept in a field and reused on every
 * later redo, so undo and redo act on the same filter ID. Both directions reset the command's
 * selection and property-edit lists to the target clip.
 */
using System;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Filter
{
    public class AddClipFilterCommand : BaseCommand
    {
        private readonly AddClipContent _clipContent;
        private readonly MaterialModel _material;
        /// <summary>
        /// Null until the first Execute; it is set there from MediaLogic's result and never
        /// replaced afterwards.
        /// </summary>
        private AddFilterContent _filterContent;

        public AddClipFilterCommand(AddClipContent clipContent, MaterialModel stMaterial, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd) : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _material = stMaterial;
            // Seeks to the clip's start frame.
            SeekFrame = _clipContent.BeginTime;
        }


        /// <summary>
        /// Reports AddClipFilter after Execute and DeleteClipFilter after UnExecute, carrying the
        /// filter content in both cases.
        /// </summary>
        public override void AfterExecuteCmd()
        {
            AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity
            {
                EventType = CurrentCmdExecuteType == CmdExecuteType.Execute
                    ? ProfessionalTrackEventType.AddClipFilter
                    : ProfessionalTrackEventType.DeleteClipFilter,
                EventData = _filterContent
            });

        }

        public override void AfterCPPCmd(string msg)
        {
        }

        /// <summary>
        /// Selections are cleared before the change and rebuilt after it, so they hold only the
        /// target clip even when the command runs repeatedly.
        /// </summary>
        public override CommandModel Execute()
        {
            ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var result = AddEffect();
            SetSelections();
            return result;
        }


        /// <summary>
        /// Needs a prior Execute, since DeleteEffect reads the ID of the filter content that
        /// Execute creates.
        /// </summary>
        public override CommandModel UnExecute()
        {
            ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var result = DeleteEffect();
            SetSelections();
            return result;
        }

        private CommandModel AddEffect()
        {
            var commandModel = new CommandModel();
            using (var mediaLogic = new MediaLogic())
            {
                // First run: build the filter from the material and keep the content so a redo can
                // restore it.
                if (this._filterContent == null)
                {
                    var result = mediaLogic.AddFilter(this._clipContent, this._material);
                    _filterContent = result.Item1;
                    commandModel.Combine(result.Item2);
                }
                else
                {
                    // Redo: re-add the stored content rather than the material, which keeps the
                    // filter's ID stable for the next undo.
                    commandModel.Combine(mediaLogic.AddFilter(this._clipContent, this._filterContent));
                }
            }

            return commandModel;
        }

        private CommandModel DeleteEffect()
        {
            var commandModel = new CommandModel();
            using (var mediaLogic = new MediaLogic())
            {
                // Deletes by the ID recorded at the first Execute.
                var result = mediaLogic.DeleteFilter(this._clipContent, this._filterContent.ID);
                commandModel.Combine(result);
            }

            return commandModel;
        }

        private void ClearSelections()
        {
            this.Selections.Clear();
            this.PropertyEdits.Clear();
        }

        /// <summary>
        /// Points both the selection and the property editor at the clip, not at the filter.
        /// </summary>
        private void SetSelections()
        {
            this.Selections.Add(new SelectedOperEntity(_clipContent));
            this.PropertyEdits.Add(new PropertyEditEntity(_clipContent));
        }

    }
}

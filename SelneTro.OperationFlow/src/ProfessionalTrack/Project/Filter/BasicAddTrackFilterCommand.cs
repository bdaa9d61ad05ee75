/*
 * Adds one filter to a track over a given start and length as an undoable command; the split
 * command also uses it as a building block. The first Execute asks FilterLogic to create the
 * filter from the material and keeps the returned content. Later redos re-add that same content,
 * and UnExecute deletes it by its ID and track ID. After Execute the new filter becomes the
 * selection and property-edit target; after UnExecute both lists stay empty.
 */
using System;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Filter;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Filter
{
    public class BasicAddTrackFilterCommand : BaseCommand
    {
        private MaterialModel _material;
        private int _beginTime;
        private int _duration;
        private string _trackId;
        /// <summary>
        /// Null until the first Execute creates it; all later calls reuse it.
        /// </summary>
        private AddFilterContent _filterContent;

        /// <summary>
        /// Exposes the filter only while the last action was Execute, so callers get null after an
        /// undo.
        /// </summary>
        public AddFilterContent FilterContent
        {
            get
            {
                return CurrentCmdExecuteType == CmdExecuteType.Execute ? _filterContent : null;
            }
        }

        /// <summary>
        /// Reads the created filter's start, so it needs Execute to have run; the content is null
        /// before that.
        /// </summary>
        public int SeekFrame
        {

            get { return _filterContent.BeginTime; }
        }

        public BasicAddTrackFilterCommand(MaterialModel material, string trackId, int beginTime, int duration, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd) : base(afterExecCmd)
        {
            _material = material;
            _trackId = trackId;
            _beginTime = beginTime;
            _duration = duration;
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        /// <summary>
        /// Reports TrackAddClip after Execute and TrackDeleteClip after UnExecute, with the filter
        /// content as data.
        /// </summary>
        public override void AfterExecuteCmd()
        {
            AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity
            {
                EventType = CurrentCmdExecuteType == CmdExecuteType.Execute
                    ? ProfessionalTrackEventType.TrackAddClip
                    : ProfessionalTrackEventType.TrackDeleteClip,
                EventData = _filterContent
            });
        }

        public override CommandModel Execute()
        {
            ClearSelectionPropertyEdit();

            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var commandModel = new CommandModel();
            commandModel.Combine(AddEffect());

            // Selects the newly created filter itself, which works only because AddEffect has just
            // set _filterContent.
            this.Selections.Add(new SelectedOperEntity(_filterContent));
            this.PropertyEdits.Add(new PropertyEditEntity(_filterContent));

            return commandModel;
        }

        public override CommandModel UnExecute()
        {
            ClearSelectionPropertyEdit();

            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var commandModel = new CommandModel();
            commandModel.Combine(DeleteTrackEffect());

            return commandModel;
        }

        /// <summary>
        /// Needs both the filter ID and its track ID to locate the filter on the track.
        /// </summary>
        private CommandModel DeleteTrackEffect()
        {
            using (var filterLogic = new FilterLogic())
            {
                return filterLogic.DeleteTrackFilter(_filterContent.ID, _filterContent.TrackID);
            }
        }

        private CommandModel AddEffect()
        {
            using (var filterLogic = new FilterLogic())
            {
                // First run: create the filter from the material, start and duration given to the
                // constructor. Only the content is kept; the add result is returned.
                if (_filterContent == null)
                {
                    var result = filterLogic.AddTrackFilter(_material, _trackId, _beginTime, _duration);
                    _filterContent = result.Item1;

                    return result.Item2;
                }

                // Redo: re-add the stored content so the filter keeps its ID.
                return filterLogic.AddTrackEffect(_filterContent);
            }
        }

        private void ClearSelectionPropertyEdit()
        {
            this.Selections.Clear();
            this.PropertyEdits.Clear();
        }
    }
}

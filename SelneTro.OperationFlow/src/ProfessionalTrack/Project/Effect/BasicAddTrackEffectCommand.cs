/*
 * Wraps adding one effect to a track as a command that can be undone. The first Execute asks
 * EffectLogic to build the effect from the material, track, begin time and duration, and keeps the
 * filter content it returns. Every later Execute re-adds that same stored content, so a redo
 * restores the same item. Each Execute or UnExecute first clears the selection and property-edit
 * lists and records which direction ran. AfterExecuteCmd and FilterContent read that recorded
 * direction afterwards.
 */
using System;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Effect;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Effect
{
    public class BasicAddTrackEffectCommand : BaseCommand
    {
        private MaterialModel _material;

        private int _beginTime;

        private int _duration;

        private string _trackId;

        private AddFilterContent _filterContent;

        public AddFilterContent FilterContent
        {
            get
            {
                // After an undo this returns null, so callers get no content for an effect that
                // has been removed.
                if (CurrentCmdExecuteType != CmdExecuteType.Execute)
                {
                    return null;
                }
                return _filterContent;
            }
        } 

        public BasicAddTrackEffectCommand(MaterialModel material, string trackId, int beginTime, int duration, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd) : base(afterExecCmd)
        {
            _material = material;
            _trackId = trackId;
            _beginTime = beginTime;
            _duration = duration;
            // SeekFrame starts at the begin time, the point where the new effect will start.
            SeekFrame = _beginTime;
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override void AfterExecuteCmd()
        {
            // The event follows the last direction that ran: TrackAddEffect after Execute and
            // TrackDelEffect after UnExecute, both carrying the stored content.
            AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity()
            {
                EventType = CurrentCmdExecuteType == CmdExecuteType.Execute ? ProfessionalTrackEventType.TrackAddEffect : ProfessionalTrackEventType.TrackDelEffect,
                EventData = _filterContent
            });
        }

        public override CommandModel Execute()
        {
            ClearSelectionPropertyEdit();
            CurrentCmdExecuteType = CmdExecuteType.Execute;

            CommandModel cmd = new CommandModel();
            cmd.Combine(AddEffect());
            // These entries are added only after AddEffect has filled _filterContent; on the first
            // run it is still null before that call.
            Selections.Add(new SelectedOperEntity(_filterContent));//添加新的特效
            PropertyEdits.Add(new PropertyEditEntity(_filterContent));//添加编辑状态
            return cmd;
        }

        public override CommandModel UnExecute()
        {
            ClearSelectionPropertyEdit();
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;

            CommandModel cmd = new CommandModel();
            cmd.Combine(DeleteTrackEffect());
            return cmd;
        }

        private CommandModel DeleteTrackEffect()
        {
            using (EffectLogic logic = new EffectLogic())
            {
                // Relies on _filterContent from a previous Execute, because the deletion is keyed
                // by the ID and track ID that the add step produced.
                return logic.DeleteTrackEffect(_filterContent.ID, _filterContent.TrackID);
            }
        }

        private CommandModel AddEffect()
        {
            using (EffectLogic logic = new EffectLogic())
            {
                // On the first run Item1 of the result is the created content, which is stored for
                // redo and undo, and Item2 is the command model to return.
                if (_filterContent == null)
                {
                    var ret = logic.AddTrackEffect(_material, _trackId, _beginTime, _duration);
                    _filterContent = ret.Item1;
                    return ret.Item2;
                }
                return logic.AddTrackEffect(_filterContent);
            }
        }

        private void ClearSelectionPropertyEdit()
        {
            Selections.Clear();
            PropertyEdits.Clear();
        }
    }
}

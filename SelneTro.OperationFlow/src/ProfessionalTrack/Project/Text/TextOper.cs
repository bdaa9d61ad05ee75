/*
 * Static factory for text clip commands. Each method checks its inputs, usually through Unitity or
 * a lookup through TextLogic, and returns a ready command, or null when the operation cannot be
 * done, leaving execution to the caller. Lookups by id and track use a TextLogic that is disposed
 * before the command is built. Moves involving the "Track1" track go to main-track commands.
 */
using SelneTro.Bll.UndoRedo;
using SelneTro.Models;
using SelneTro.Models.Ext;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Text;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Text
{
    public class TextOper
    {
        public static BaseCommand SetTextLocationScale(AddClipContent clipContent,
            ResizeEditPropertiesModel orginValue,
            ResizeEditPropertiesModel newValue,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd, int currentFrameIndex)
        {
            // Text templates and plain text use separate background commands that take the same
            // arguments.
            if (clipContent.RawModel.IsMediaTextTemplate())
            {
                return new EditTemplateTextBackgroundCommand(clipContent, orginValue, newValue, afterExecCmd, currentFrameIndex);
            }
            return new EditTextBackgroundCommand(clipContent, orginValue, newValue, afterExecCmd, currentFrameIndex);
        }

        public static TextAddCommand AddTextFromMaterial(MaterialModel material,
            int startTime, int duration, string trackId, bool dragAdd,
            string[] selectedIds,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            // CalcAttachClipAddDuration may replace trackId and duration through its out
            // parameters, and the command is built with the adjusted values. Null is returned when
            // there is no material or the check fails.
            if (material == null ||
                !Unitity.CalcAttachClipAddDuration(startTime, duration, trackId, dragAdd, selectedIds, out trackId, out duration))
            {
                return null;
            }
            return new TextAddCommand(material, startTime, duration, trackId, afterExecCmd);
        }

        public static BaseCommand TextCopyPaste(List<CopyPasteText> pasteContents, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            if (pasteContents == null || pasteContents.Count == 0)
            {
                return null;
            }
            // Only the first pasted clip is checked. The check gets an empty track ID, no selected
            // IDs and dragAdd false, and the returned track and duration are written back onto
            // that first clip before the paste command is built.
            var clip = pasteContents.First();
            if (clip == null
                || !Unitity.CalcAttachClipAddDuration(clip.PasteBeginTime, clip.Duration,
                    "", false, new string[] { }, out string trackId, out var duration))
            {
                return null;
            }
            clip.PasteTrackId = trackId;
            clip.Duration = duration;
            return new TextCopyPasteCommand(pasteContents, afterExecCmd);
        }

        public static IExecuteCommand TextEdit(AddClipContent clipContent, TextEditPropertiesModel srcEditProperties, TextEditPropertiesModel desEditProperties, Func<ProfessionalTrackEventEntity, Task> afterExecCmd, int currentFrameIndex)
        {
            using (TextLogic logic = new TextLogic())
            {
                // The clip must still be found by ID and track in the project; otherwise no edit
                // command is made.
                if (clipContent == null || logic.FindClip(clipContent.ID, clipContent.TrackID) == null)
                {
                    return null;
                }
            }

            return new EditTextCommand(clipContent, srcEditProperties, desEditProperties, afterExecCmd, currentFrameIndex);
        }

        public static IExecuteCommand ResetText(int currentFrameIndex, AddClipContent clipContent, TextEditPropertiesModel srcEditProperties, TextEditPropertiesModel desEditProperties, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            // Unlike TextEdit, a reset only checks for null and does not look the clip up.
            if (clipContent == null)
            {
                return null;
            }

            return new ResetTextCommand(currentFrameIndex, clipContent, srcEditProperties, desEditProperties, afterExecCmd);
        }

        public static IExecuteCommand TextTrim(string id, string trackId, int leftChanged, int rightChanged,
        Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            AddClipContent clipContent = null;
            using (TextLogic logic = new TextLogic())
            {
                clipContent = logic.FindClip(id, trackId);
            }
            // AttachElementCanTrim returns the trim amounts actually applied, which may differ
            // from the requested ones, and those amounts go into the command.
            if (clipContent != null && Unitity.AttachElementCanTrim(clipContent, leftChanged, rightChanged,
                out var realLeftChanged, out var realRightChanged))
            {
                return new TextTrimCommand(clipContent, realLeftChanged, realRightChanged, afterExecCmd);
            }
            return null;
        }

        public static SplitTextCommand TextSplit(AddClipContent clipContent, int splitTime,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            // The split is refused when CheckClipCanSplit fails for this clip and time.
            if (!Unitity.CheckClipCanSplit(clipContent, splitTime))
            {
                return null;
            }
            return new SplitTextCommand(clipContent, splitTime, afterExecCmd);
        }

        public static IExecuteCommand TextMove(string id, string trackId, int destTime, string desTrackId,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            AddClipContent clipContent = null;
            using (TextLogic logic = new TextLogic())
            {
                clipContent = logic.FindClip(id, trackId);
            }
            // CalcAttachClipMove yields the adjusted destination time and track, plus the left and
            // right trims that TextMoveCommand uses to work out the new length.
            if (clipContent != null &&
                Unitity.CalcAttachClipMove(clipContent, destTime, desTrackId,
                out var realDestTime, out desTrackId, out var trimLeft, out var trimRight))
            {
                return new TextMoveCommand(clipContent, realDestTime, desTrackId, trimLeft, trimRight, afterExecCmd);
            }
            return null;
        }

        public static IExecuteCommand MainTrackTextMove(string id, string trackId, int destTime, string desTrackId,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            AddClipContent clipContent;
            using (TextLogic logic = new TextLogic())
            {
                clipContent = logic.FindClip(id, trackId);
                if (clipContent == null)
                {
                    // Returning inside the using block still disposes the logic object.
                    return null;
                }
            }
            // There are four cases by source and destination. Both "Track1" is a move within it.
            // From "Track1" to another track first computes the attach move, then also needs the
            // main-track check. From another track to "Track1" moves onto it directly. Any other
            // pair, or a failed check, returns null.
            if (trackId == "Track1" && desTrackId == "Track1")
            {
                return new MainTrackMoveMediaCommand(clipContent, destTime, Unitity.GetSliceRelational(), afterExecCmd);
            }
            else if (trackId == "Track1" && desTrackId != "Track1")
            {
                // The same slice-relational value is passed to the move calculation, the
                // main-track check and the command, so all three agree.
                bool sliceRelational = Unitity.GetSliceRelational();
                if (Unitity.CalcAttachClipMove(clipContent, destTime, desTrackId,
                    out var realDestTime, out desTrackId, out var trimLeft, out var trimRight, sliceRelational))
                {
                    if (!MainTrackOper.CheckMainTrackCanMoveToAttachTrack(clipContent, realDestTime, desTrackId, sliceRelational))
                    {
                        return null;
                    }
                    return new MainTrackMediaToAttachTrackCommand(clipContent, realDestTime, desTrackId, trimLeft, trimRight, sliceRelational, afterExecCmd);
                }
            }
            else if (trackId != "Track1" && desTrackId == "Track1")
            {
                return new MoveToMainTrackCommand(clipContent, destTime, desTrackId, Unitity.GetSliceRelational(), afterExecCmd);
            }

            return null;
        }
    }
}

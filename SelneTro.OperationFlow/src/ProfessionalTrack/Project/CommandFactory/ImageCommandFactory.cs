/*
 * Validates an image clip edit request and builds the matching property command for main-track or
 * attached-track images. Each builder first opens a short-lived MediaLogic only to confirm the
 * clip still exists by ID and track ID. It returns null when the content is null or the clip is
 * not found, and the logic object is disposed before any command is built. Where an apply-to-all
 * variant exists, the destination model's IsApplyAll flag chooses between it and the single-clip
 * edit.
 */
using System;
using System.Threading.Tasks;
using SelneTro.Bll.UndoRedo;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel.Image;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.AttachTrack.Image;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Image;
using SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.CommandFactory
{
    public class ImageCommandFactory
    {
        public static IExecuteCommand BuildEditMainTrackImageBasicPropertiesCmd(int currentFrameIndex,AddClipContent clipContent, ImageBasicPropertiesModel srcPropertiesModel,
            ImageBasicPropertiesModel destPropertiesModel, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            using (var mediaLogic = new MediaLogic())
            {
                if (clipContent == null
                || mediaLogic.FindClip(clipContent.ID, clipContent.TrackID) == null)
                {
                    return null;
                }
            }

            // The value from Unitity.GetSliceRelational is read once per build and passed as
            // bIsSlices to whichever main-track command is chosen.
            var bIsSlices = Unitity.GetSliceRelational();
            // Only clipContent is null-checked above, so destPropertiesModel must be non-null
            // here. The source model's IsApplyAll flag is not consulted.
            if (destPropertiesModel.IsApplyAll)
            {
                return new MainTrackImageDurationApplyAllCommand(clipContent, currentFrameIndex, srcPropertiesModel, destPropertiesModel, bIsSlices, afterExecCmd);
            }
            else
            {
                return new MainTrackImageEditCommand(clipContent, currentFrameIndex, srcPropertiesModel, destPropertiesModel, bIsSlices,afterExecCmd);
            }
        }

        /// <summary>
        /// Attached-track images have no apply-to-all branch and no slice value. Whenever the clip
        /// exists, the single ImageBasicPropertiesEditCommand is returned.
        /// </summary>
        public static IExecuteCommand BuildEditAttachTrackImageBasicPropertiesCmd(int currentFrameIndex, AddClipContent clipContent,
            ImageBasicPropertiesModel srcPropertiesModel, ImageBasicPropertiesModel destPropertiesModel, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            using (var mediaLogic = new MediaLogic())
            {
                if (clipContent == null
                    || mediaLogic.FindClip(clipContent.ID, clipContent.TrackID) == null)
                {
                    return null;
                }
            }

            return new ImageBasicPropertiesEditCommand(currentFrameIndex,
                clipContent, srcPropertiesModel, destPropertiesModel, afterExecCmd);
        }

        public static IExecuteCommand BuildEditImageColorPropertiesCmd(int currentFrameIndex, AddClipContent clipContent,
            ImageColorPropertiesModel srcPropertiesModel, ImageColorPropertiesModel destPropertiesModel, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            using (var mediaLogic = new MediaLogic())
            {
                if (clipContent == null
                || mediaLogic.FindClip(clipContent.ID, clipContent.TrackID) == null)
                {
                    return null;
                }
            }
            
            // Color edits honour IsApplyAll like the main-track basic edit but receive no slice
            // value. destPropertiesModel must be non-null.
            if (destPropertiesModel.IsApplyAll)
            {
                return new ImageColorPropertiesApplyAllCommand(currentFrameIndex,
                    clipContent, srcPropertiesModel, destPropertiesModel, afterExecCmd);
            }
            else
            {
                return new ImageColorPropertiesEditCommand(currentFrameIndex,
                    clipContent, srcPropertiesModel, destPropertiesModel, afterExecCmd);
            }
        }

    }
}

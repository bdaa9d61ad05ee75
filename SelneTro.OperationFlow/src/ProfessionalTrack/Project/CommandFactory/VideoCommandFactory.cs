/*
 * Builds undoable commands for editing a video clip's basic and color properties. Both builders
 * open a disposable MediaLogic to confirm that the clip with the given ID and track ID still
 * exists. They return null for null content or a clip that is not found. The color builder also
 * picks the apply-to-all variant when the destination model's IsApplyAll is set.
 */
using System;
using System.Threading.Tasks;
using SelneTro.Bll.UndoRedo;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel.Video;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Video;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.CommandFactory
{
    public class VideoCommandFactory
    {
        /// <summary>
        /// Basic video properties have no apply-to-all path here, unlike color. The frame index and
        /// both models are forwarded unchanged.
        /// </summary>
        public static IExecuteCommand BuildEditVideoBasicPropertiesCmd(int currentFrameIndex, AddClipContent clipContent,
            VideoBasicPropertiesModel srcPropertiesModel, VideoBasicPropertiesModel destPropertiesModel, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            using (var mediaLogic = new MediaLogic())
            {
                if (clipContent == null
                    || mediaLogic.FindClip(clipContent.ID, clipContent.TrackID) == null)
                {
                    return null;
                }
            }
            
            return new VideoBasicPropertiesEditCommand(currentFrameIndex,
                clipContent, srcPropertiesModel, destPropertiesModel, afterExecCmd);
        }

        public static IExecuteCommand BuildEditVideoColorPropertiesCmd(int currentFrameIndex, AddClipContent clipContent,
            VideoColorPropertiesModel srcPropertiesModel, VideoColorPropertiesModel destPropertiesModel, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            using (var mediaLogic = new MediaLogic())
            {
                if (clipContent == null
                    || mediaLogic.FindClip(clipContent.ID, clipContent.TrackID) == null)
                {
                    return null;
                }
            }

            // Only the destination model's flag selects the variant, and the source model's flag
            // is ignored. destPropertiesModel must be non-null, since only clipContent is checked
            // above.
            if (destPropertiesModel.IsApplyAll)
            {
                return new VideoColorPropertiesApplyAllCommand(currentFrameIndex,
                    clipContent, srcPropertiesModel, destPropertiesModel, afterExecCmd);
            }
            else
            {
                return new VideoColorPropertiesEditCommand(currentFrameIndex,
                    clipContent, srcPropertiesModel, destPropertiesModel, afterExecCmd);
            }
        }
    }
}

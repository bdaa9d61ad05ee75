/*
 * Swaps key frames between clips on track transitions and reverts the swap. Each
 * UpdateTrackTransitionEntity pairs a source clip, whose key frames Execute deletes, with a
 * destination clip, whose key frames Execute adds; UnExecute does the reverse. After every entity
 * has been handled, TrackKeyFrameLogic.UpdateAllTrackTransition is called for the one track ID,
 * and its CommandModel is the result. Each direction uses its own TrackKeyFrameLogic, which is
 * disposed before returning.
 */
using System;
using System.Collections.Generic;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.TrackTransition;
using SelneTro.Models.Model.KeyFrameModel;
using SelneTro.Communication;
using System.Threading.Tasks;
using SelneTro.ProjectService.ProfessionalTrack.Logic.TrackKeyFrame;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.TrackTransition
{
    public class UpdateTrackTransitionCommand : BaseCommand
    {
        /// <summary>
        /// Held by reference as passed in. Execute and UnExecute walk it in the same order.
        /// </summary>
        private readonly IList<UpdateTrackTransitionEntity> _updateTrackTransitionEntities;
        private readonly string _trackId;


        public UpdateTrackTransitionCommand(string trackId, IList<UpdateTrackTransitionEntity> updateTrackTransitionEntities,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _trackId = trackId;
            _updateTrackTransitionEntities = updateTrackTransitionEntities;
        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            using (var track = new TrackKeyFrameLogic())
            {
                foreach (var entity in _updateTrackTransitionEntities)
                {
                    // A null source means nothing is removed for this entity. An entity with only
                    // a destination therefore acts as a pure add, and one with only a source as a
                    // pure removal.
                    if (entity.SrcClipContent != null)
                    {
                        foreach (KeyFrameBaseEntity kf in entity.SrcClipContent.KeyFrameBaseEntities)
                        {
                            // Each key frame's index is set from its clip's begin time before
                            // Delete. E.g. a source clip starting at 120 gives every one of its
                            // frames index 120. The key frame object is changed in place.
                            kf.SetFrameIndex(entity.SrcClipContent.BeginTime);
                            track.Delete(entity.SrcClipContent.TrackID, kf);
                        }
                    }

                    if (entity.DestClipContent != null)
                    {
                        foreach (KeyFrameBaseEntity kf in entity.DestClipContent.KeyFrameBaseEntities)
                        {
                            kf.SetFrameIndex(entity.DestClipContent.BeginTime);
                            track.Add(entity.DestClipContent.TrackID, kf);
                            
                        }
                        // Called once per destination clip after its frames are added, not once
                        // per frame.
                        track.UpdateClipKeyFrameEntity(entity.DestClipContent);
                    }
                }
                // Runs once for _trackId after all entities, even when no clip had key frames.
                // Each clip's frames go to that clip's own TrackID, which may differ from
                // _trackId.
                var res = track.UpdateAllTrackTransition(_trackId);


                return res;
            }
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            using (var track = new TrackKeyFrameLogic())
            {
                foreach (var entity in _updateTrackTransitionEntities)
                {
                    // Destination frames are removed before the source frames are put back,
                    // mirroring Execute in reverse.
                    if (entity.DestClipContent != null)
                    {
                        foreach (KeyFrameBaseEntity kf in entity.DestClipContent.KeyFrameBaseEntities)
                        {
                            kf.SetFrameIndex(entity.DestClipContent.BeginTime);
                            track.Delete(entity.DestClipContent.TrackID, kf);
                        }
                    }

                    if (entity.SrcClipContent != null)
                    {
                        foreach (KeyFrameBaseEntity kf in entity.SrcClipContent.KeyFrameBaseEntities)
                        {
                            kf.SetFrameIndex(entity.SrcClipContent.BeginTime);
                            track.Add(entity.SrcClipContent.TrackID, kf);
                            
                        }
                        // Mirrors the Execute step, this time for the source clip.
                        track.UpdateClipKeyFrameEntity(entity.SrcClipContent);
                    }
                }
                var res = track.UpdateAllTrackTransition(_trackId);

                return res;
            }
        }


        /// <summary>
        /// Empty, so this command triggers no follow-up after it runs.
        /// </summary>
        public override void AfterExecuteCmd()
        {
         
        }

        public override void AfterCPPCmd(string msg)
        {

        }
    }
}

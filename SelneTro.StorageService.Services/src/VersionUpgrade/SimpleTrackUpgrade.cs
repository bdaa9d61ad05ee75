/*
 * Converts the first operation log of a pre-8.0 project into the professional track model in a
 * fixed order: main track, transitions, attached tracks, then a single audio track. The main-track
 * step comes before transitions because ConvertTransition looks up the track with ID "Track1" in
 * the professional track's Tracks.
 */
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;
using SelneTro.StorageService.Services.VersionUpgrade.TrackItem;
using System;
using System.Linq;

namespace SelneTro.StorageService.Services.VersionUpgrade
{
    internal class SimpleTrackUpgrade
    {
        public virtual void Upgrade(ProjectManagementModel project)
        {
            var projectVersion = new Version(project.Version);
            // Only the first log is converted; a project with no logs makes the next line throw.
            var operationLog = project._OperationLogs.FirstOrDefault();
            var professionalTrack = project.ProfessionalTrack;
            operationLog._videos.RemoveAll(t => t.PlaceholderMedia);

            MainTrackUpgrade.Upgrade(project.MaterialModelList, operationLog, professionalTrack, projectVersion);
            ConvertTransition(operationLog, professionalTrack, projectVersion);
            AttachTrackUpgrade.Upgrade(operationLog, professionalTrack, projectVersion);
            ConvertAudioTrack(operationLog, professionalTrack, projectVersion);
        }


        private void ConvertTransition(OperationLog operationLog, ProfessionalTrackModel professionalTrack, Version projectVersion)
        {
            // First throws if no track with ID "Track1" exists yet, so transitions can only be
            // converted after that track has been added.
            var simpleTrack = professionalTrack.Tracks.First(t => t.ID == "Track1");
            foreach (var transitionContent in operationLog._transitions)
            {
                // Transitions without a raw model are skipped and never reach TransitionTrackItem.
                if (transitionContent.RawModel == null)
                {
                    continue;
                }

                TransitionTrackItem.Upgrade(simpleTrack, operationLog, transitionContent);
            }
        }

        private void ConvertAudioTrack(OperationLog operationLog, ProfessionalTrackModel professionalTrack, Version projectVersion)
        {
            var audioTrackId = "AudioTrack0";
            // All old audio clips land on this one track at level 0, in the order they appear in
            // _Audios.
            var audioTrackContent = new TrackContent(TrackType.Audio, audioTrackId, false) {Level = 0};
            professionalTrack.AudioTracks.Add(audioTrackContent);

            foreach (var audioClip in operationLog._Audios)
            {
                AudioTrackItem.Upgrade(audioTrackContent, audioClip);
            }
        }

    }
}

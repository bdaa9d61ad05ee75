/*
 * Moves one old audio clip onto the given audio track. Its separate effect list is merged into the
 * clip's EffectIds, its start is taken from the old BlankLength gap, and every effect is retagged
 * with the clip and track IDs.
 */
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;

namespace SelneTro.StorageService.Services.VersionUpgrade.TrackItem
{
    internal class AudioTrackItem
    {
        public static void Upgrade(TrackContent trackContent, AudioClipContent audioClipContent)
        {
            var clipContent = audioClipContent.ClipData;
            clipContent.EffectIds.AddRange(audioClipContent.Effects);
            clipContent.BeginTime = int.Parse(clipContent.BlankLength);
            // For BlankLength "3000", In "0" and Out "2000" the segment runs from 3000 to 5000.
            clipContent.EndTime = clipContent.BeginTime + int.Parse(clipContent.Out) - int.Parse(clipContent.In);
            clipContent.EffectIds.ForEach(t =>
            {
                t.ClipID = clipContent.ID;
                t.TrackID = trackContent.ID;
            });

            trackContent.Segments.Add(new Segment()
            {
                Content = clipContent,
                Type = clipContent.RawModel._Type
            });
        }
    }
}

/*
 * Places an old text clip on the given track as a segment: key frames are cleared, the clip is
 * moved to beginTime, and its end becomes beginTime plus Out − In, e.g. 500 + 800 − 300 = 1000.
 * Its effects are left unchanged.
 */
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.KeyFrameModel;
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;

namespace SelneTro.StorageService.Services.VersionUpgrade.TrackItem
{
    internal class TextTrackItem
    {
        public static void Upgrade(TrackContent trackContent, AddClipContent clipContent, int beginTime)
        {
            clipContent.KeyFrameBaseEntities = new System.Collections.Generic.List<KeyFrameBaseEntity>();

            clipContent.TrackID = trackContent.ID;
            clipContent.BeginTime = beginTime;
            clipContent.EndTime = beginTime + int.Parse(clipContent.Out) - int.Parse(clipContent.In);
            trackContent.Segments.Add(new Segment()
            {
                Content = clipContent,
                Type = clipContent.RawModel._Type
            });
        }
    }
}

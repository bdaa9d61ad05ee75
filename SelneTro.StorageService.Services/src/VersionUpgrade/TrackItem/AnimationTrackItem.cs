/*
 * Places an old animation clip on the given track as a segment and rebuilds its first effect as a
 * resize "attribute" filter marked as video. The clip is moved to the given begin time and its key
 * frames are cleared. Every effect, the rebuilt one included, is then retagged with the clip and
 * track IDs.
 */
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.KeyFrameModel;
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;
using SelneTro.Models.Model.PropertyEditModel;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.StorageService.Services.VersionUpgrade.TrackItem
{
    internal class AnimationTrackItem
    {
       public static void Upgrade(TrackContent trackContent, AddClipContent clipContent, int beginTime)
        {
            clipContent.KeyFrameBaseEntities = new List<KeyFrameBaseEntity>();
            clipContent.TrackID = trackContent.ID;
            clipContent.BeginTime = beginTime;
            // The end is the begin time plus the clip length Out − In: for beginTime 1000, In
            // "200" and Out "700" the clip spans 1000 to 1500. Non-numeric In or Out makes
            // int.Parse throw.
            clipContent.EndTime = beginTime + int.Parse(clipContent.Out) - int.Parse(clipContent.In);
            // The argument is evaluated before Add, so the first effect is removed from EffectIds
            // before its replacement is appended at the end of the list.
            clipContent.EffectIds.Add(CreateResizeFilterContent(clipContent, new ResizeEditPropertiesModel()));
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

        private static AddFilterContent CreateResizeFilterContent(AddClipContent clipContent, ResizeEditPropertiesModel resizeModel)
        {
            var property = GetDictionaryOfProperty(clipContent, resizeModel);
            return CreateResizeFilterContent(clipContent, "attribute", property);
        }


        private static AddFilterContent CreateResizeFilterContent(AddClipContent clipContent, string title, Dictionary<object, object> property)
        {
            property["clipType"] = ClipContentType.video.ToString();
            return new AddFilterContent
            {
                Title = title,
                Property = property,
                Index = -1,
                TrackID = clipContent.TrackID,
                ClipID = clipContent.ID,
                ClipType = ClipContentType.video.ToString()
            };
        }

        private static Dictionary<object, object> GetDictionaryOfProperty(AddClipContent clipContent, ResizeEditPropertiesModel resizeModel)
        {
            // EffectIds must hold at least one effect, or First throws; the removed effect's
            // Property dictionary is reused and changed in place.
            var resizeFilter = clipContent.EffectIds.First();
            clipContent.EffectIds.Remove(resizeFilter);
            var property = resizeFilter.Property;
            // That dictionary must contain "scale.x" and "scale.y", or the indexer throws
            // KeyNotFoundException.
            property["width"] = property["scale.x"];
            property["height"] = property["scale.y"];
            property["clipType"] = ClipContentType.video.ToString();
            return property;
        }
    }
}

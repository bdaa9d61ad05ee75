/*
 * Places an old image clip on the given track as a segment, setting its timing and writing the
 * begin time into BlankLength. Its FilterBsc and LutFilter, when present, are attached to the clip
 * and track IDs. A new resize "attribute" filter marked as image is built from
 * ResizeEditPropertiesModel defaults, overridden by any old flip and rotate filters, and appended
 * to EffectIds. Every effect then goes through FilterContentUpgrade with the project version.
 */
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.KeyFrameModel;
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.StorageService.Services.VersionUpgrade.FilterContent;
using System;
using System.Collections.Generic;

namespace SelneTro.StorageService.Services.VersionUpgrade.TrackItem
{
    class ImageTrackItem
    {
        public static void Upgrade(TrackContent trackContent, AddClipContent clipContent, int beginTime, System.Version projectVersion)
        {
            clipContent.KeyFrameBaseEntities = new List<KeyFrameBaseEntity>();
            clipContent.TrackID = trackContent.ID;
            // The begin time is also written back to BlankLength as a string, so a beginTime of
            // 2500 becomes "2500".
            clipContent.BlankLength = beginTime.ToString();
            clipContent.BeginTime = beginTime;
            // For beginTime 2500, In "100" and Out "1100" the clip ends at 3600; In and Out must
            // parse as integers.
            clipContent.EndTime = beginTime + int.Parse(clipContent.Out) - int.Parse(clipContent.In);

            // Only the filters that are present get the clip ID and the TrackID set just above, so
            // TrackID has to be assigned first.
            if (clipContent.AttributeInfo?.FilterBsc != null)
            {
                clipContent.AttributeInfo.FilterBsc.ClipID = clipContent.ID;
                clipContent.AttributeInfo.FilterBsc.TrackID = clipContent.TrackID;
            }

            if (clipContent.AttributeInfo?.LutFilter != null)
            {
                clipContent.AttributeInfo.LutFilter.ClipID = clipContent.ID;
                clipContent.AttributeInfo.LutFilter.TrackID = clipContent.TrackID;
            }
            // The resize filter is built after TrackID is set because CreateFilterContent copies
            // the clip's TrackID into the new filter.
            clipContent.EffectIds.Add(CreateResizeFilterContent(clipContent, new ResizeEditPropertiesModel()));
            clipContent.EffectIds.ForEach(t =>
            {
                // Each effect, the new attribute filter included, is passed together with the clip
                // and the project version; no IDs are set on the effects directly here.
                FilterContentUpgrade.Upgrade(clipContent, t, projectVersion);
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
            return CreateFilterContent(clipContent, "attribute", property);
        }


        private static Dictionary<object, object> GetDictionaryOfProperty(AddClipContent clipContent, ResizeEditPropertiesModel resizeModel)
        {
            // The dictionary starts from the values of a fresh ResizeEditPropertiesModel, with
            // width and height fixed at "1". The flip, rotate, scale, transform and alpha values
            // are stored as formatted strings.
            var property = new Dictionary<object, object>
                        {
                            { "avfilter.hflip", resizeModel.Flip_H ? "1" : "0" },
                            { "avfilter.vflip", resizeModel.Flip_V ? "1" : "0" },
                            { "transition.fix_rotate_x", string.Format("{0}", resizeModel.Rotate) },
                            { "scale.x", string.Format("{0}", resizeModel.Scale_X) },
                            { "scale.y", string.Format("{0}", resizeModel.Scale_Y) },
                            { "transform.x", string.Format("{0}", resizeModel.Transform_X) },
                            { "transform.y", string.Format("{0}", resizeModel.Transform_Y) },
                            { "width", "1" },
                            { "height", "1" },
                            { "alpha", string.Format("{0}", resizeModel.Alpha) },
                        };


            // AttributeInfo is null-checked here, as in Upgrade, so it may be absent.
            // Each old filter's dictionary must hold its own key.
            if (clipContent.AttributeInfo?.FilterFlipH != null)
            {
                // The old flip filter's value replaces the default unchanged, so the new attribute
                // filter carries over that setting.
                property["avfilter.hflip"] = clipContent.AttributeInfo.FilterFlipH.Property["avfilter.hflip"];
            }

            if (clipContent.AttributeInfo?.FilterFlipV != null)
            {
                property["avfilter.vflip"] = clipContent.AttributeInfo.FilterFlipV.Property["avfilter.vflip"];
            }

            if (clipContent.AttributeInfo?.FilterRotate != null)
            {
                property["transition.fix_rotate_x"] = clipContent.AttributeInfo.FilterRotate.Property["transition.fix_rotate_x"];
            }
            property["clipType"] = ClipContentType.image.ToString();
            return property;
        }

        private static AddFilterContent CreateFilterContent(AddClipContent clipContent, string filterTitle, Dictionary<object, object> filterProperty)
        {
            filterProperty["clipType"] = ClipContentType.image.ToString();
            return new AddFilterContent()
            {
                Title = filterTitle,
                Property = filterProperty,
                Index = -1,
                TrackID = clipContent.TrackID,
                ClipID = clipContent.ID,
                RawModel = new MaterialModel(),
                ClipType = ClipContentType.image.ToString()
            };
        }
    }
}

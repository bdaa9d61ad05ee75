/*
 * Places a video clip from an older project on a track at a given start frame and brings its
 * filters up to date. Upgrade sets the clip's track, start and end, and points its basic and LUT
 * filters at the clip. It then appends a new resize filter, runs FilterContentUpgrade on every
 * effect, and finally appends the clip as a segment. The resize filter's properties start from a
 * new ResizeEditPropertiesModel, with any flip and rotate values taken from the clip's existing
 * filters. The private helpers only build that property dictionary and wrap it in an
 * AddFilterContent.
 */
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.KeyFrameModel;
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.StorageService.Helper;
using SelneTro.StorageService.Services.VersionUpgrade.FilterContent;
using System;
using System.Collections.Generic;

namespace SelneTro.StorageService.Services.VersionUpgrade.TrackItem
{
    /// <summary>
    /// 视频段upgrade类
    /// </summary>
    internal class VideoTrackItem
    {
        public static void Upgrade(TrackContent trackContent, AddClipContent clipContent, int beginTime, Version projectVersion)
        {
            // Any existing key frames are dropped and replaced by an empty list.
            clipContent.KeyFrameBaseEntities = new List<KeyFrameBaseEntity>();
            // The track ID is set first because the filter copies below and the new resize filter
            // read it from the clip.
            clipContent.TrackID = trackContent.ID;
            clipContent.BlankLength = beginTime.ToString();
            clipContent.BeginTime = beginTime;
            // The end is inclusive: beginTime 100 with In 10 and Out 59 gives EndTime 149, a
            // 50-frame span; In and Out must parse as integers.
            clipContent.EndTime = beginTime + int.Parse(clipContent.Out) - int.Parse(clipContent.In);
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
            // EffectIds must already exist. The resize filter is added before the loop so it goes
            // through the same upgrade as the other effects.
            clipContent.EffectIds.Add(CreateResizeFilterContent(clipContent, new ResizeEditPropertiesModel()));
            clipContent.EffectIds.ForEach(t =>
            {
                FilterContentUpgrade.Upgrade(clipContent, t, projectVersion);
            });
            // The clip's raw model must be non-null, because its type becomes the segment type.
            trackContent.Segments.Add(new Segment() { Content = clipContent, Type = clipContent.RawModel._Type });
        }

        /// <summary>
        /// 创建缩放特效容器
        /// </summary>
        private static AddFilterContent CreateResizeFilterContent(AddClipContent clipContent, ResizeEditPropertiesModel resizeModel)
        {
            var filterProperty = GetDictionaryOfProperty(clipContent, resizeModel);
            return CreateFilterContent(clipContent, "attribute", filterProperty);
        }

        /// <summary>
        /// 未包含属性默认为0
        /// </summary>
        private static Dictionary<object, object> GetDictionaryOfProperty(AddClipContent clipContent, ResizeEditPropertiesModel resizeModel)
        {
            // Numbers are formatted with the current culture, and width and height are fixed at
            // "1".
            var dic = new Dictionary<object, object>
            {
                { "avfilter.hflip", resizeModel.Flip_H ? "1" : "0" },
                { "avfilter.vflip", resizeModel.Flip_V ? "1" : "0" },
                { "transition.fix_rotate_x", string.Format("{0}", resizeModel.Rotate) },
                { "scale.x", string.Format("{0}", resizeModel.Scale_X)},
                { "scale.y", string.Format("{0}", resizeModel.Scale_Y)},
                { "transform.x", string.Format("{0}", resizeModel.Transform_X)},
                { "transform.y", string.Format("{0}", resizeModel.Transform_Y)},
                { "width", "1"},
                { "height", "1"},
                { "alpha", string.Format("{0}", resizeModel.Alpha)}
            };
            // Flip and rotate values from the clip's existing filters override the model's values,
            // read by their property key; scale, position and alpha keep the model's values.
            if (clipContent.AttributeInfo?.FilterFlipH != null)
            {
                dic["avfilter.hflip"] = clipContent.AttributeInfo.FilterFlipH.Property["avfilter.hflip"];
            }
            if (clipContent.AttributeInfo?.FilterFlipV != null)
            {
                dic["avfilter.vflip"] = clipContent.AttributeInfo.FilterFlipV.Property["avfilter.vflip"];
            }
            if (clipContent.AttributeInfo?.FilterRotate != null)
            {
                dic["transition.fix_rotate_x"] = clipContent.AttributeInfo.FilterRotate.Property["transition.fix_rotate_x"];
            }
            dic["clipType"] = ClipContentType.SingleMaterial.ToString();
            return dic;
        }

        /// <summary>
        /// 创建特效容器
        /// </summary>
        private static AddFilterContent CreateFilterContent(AddClipContent clipContent, string filterTitle, Dictionary<object, object> filterProperty)
        {
            // clipType is set here as well, so every dictionary passed in carries it, whoever
            // built it.
            filterProperty["clipType"] = ClipContentType.SingleMaterial.ToString();
            // The filter gets Index -1 and a new, empty MaterialModel as its raw model. Track and
            // clip IDs are copied at this moment, so the clip's TrackID must already be set.
            return new AddFilterContent()
            {
                Title = filterTitle,
                Property = filterProperty,
                Index = -1,
                TrackID = clipContent.TrackID,
                ClipID = clipContent.ID,
                RawModel = new Models.MaterialModel(),
                ClipType = ClipContentType.SingleMaterial.ToString()
            };
        }
    }
}

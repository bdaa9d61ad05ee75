/*
 * Replaces a main-track clip that stands for text with its matching clip from the old text track.
 * That clip is found in the operation log's level-1 track by raw model ID and start time.
 * Transitions that pointed at the main clip are redirected to the text clip. The text clip then
 * takes the main clip's preview path as its VideoResource, is moved to the given begin time, gets
 * a default resize "attribute" filter marked as image, and becomes the segment; the main clip
 * itself is not added.
 */
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.KeyFrameModel;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;
using SelneTro.Models.Model.PropertyEditModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.StorageService.Services.VersionUpgrade.TrackItem
{
    internal class MainTrackTextItem
    {
        public static void Upgrade(TrackContent trackContent, OperationLog operationLog,  AddClipContent clipContent, int beginTime)
        {
            // The log must have a track with Level 1, or the next line throws
            // NullReferenceException.
            var track = operationLog.Tracks.FirstOrDefault(t => t.Level == 1);
            // A match needs both the same raw model ID and a BlankLength equal to beginTime: with
            // beginTime 4000, "4000" matches and "3990" does not. BlankLength must parse as an
            // integer for segments whose ID matches.
            var textClipContent = track.Segments.FirstOrDefault(t => t.RawModel.ID == clipContent.RawModel.ID && int.Parse(t.BlankLength) == beginTime);

            if (textClipContent == null)
            {
                throw new ArgumentException("main clip clipId:" + clipContent.ID + " not find text clip");
            }

            // Only the first transition whose ClipAID names the main clip is redirected, and
            // likewise only the first for ClipBID below, so those transitions refer to the clip
            // that actually lands on the track.
            var transitionContent = operationLog._transitions.FirstOrDefault(t => t.ClipAID == clipContent.ID);
            if (transitionContent != null)
            {
                transitionContent.ClipAID = textClipContent.ID;
            }
            transitionContent = operationLog._transitions.FirstOrDefault(t => t.ClipBID == clipContent.ID);
            if (transitionContent != null)
            {
                transitionContent.ClipBID = textClipContent.ID;
            }

            textClipContent.KeyFrameBaseEntities = new List<KeyFrameBaseEntity>();
            textClipContent.VideoResource = clipContent.RawModel.PreviewPath;

            textClipContent.TrackID = trackContent.ID;
            textClipContent.BeginTime = beginTime;
            // The length comes from the text clip's own In and Out: beginTime 4000, In "0" and Out
            // "1500" give an EndTime of 5500.
            textClipContent.EndTime = beginTime + int.Parse(textClipContent.Out) - int.Parse(textClipContent.In);
            textClipContent.EffectIds.Add(CreateResizeFilterContent(textClipContent, new ResizeEditPropertiesModel()));
            textClipContent.EffectIds.ForEach(t =>
            {
                t.ClipID = textClipContent.ID;
                t.TrackID = textClipContent.TrackID;
            });
            trackContent.Segments.Add(new Segment()
            {
                Content = textClipContent,
                Type = textClipContent.RawModel._Type
            });

        }

        private static AddFilterContent CreateResizeFilterContent(AddClipContent clipContent, ResizeEditPropertiesModel resizeModel)
        {
            var property = GetDictionaryOfProperty(resizeModel);
            return CreateFilterContent(clipContent, "attribute", property);
        }

        private static Dictionary<object, object> GetDictionaryOfProperty(ResizeEditPropertiesModel resizeModel)
        {
            // A new dictionary is made on each call, so Add cannot meet a duplicate key. All
            // values come from a fresh ResizeEditPropertiesModel, with width and height fixed at
            // "1".
            var property = new Dictionary<object, object>();
            property.Add("avfilter.hflip", resizeModel.Flip_H ? "1" : "0");
            property.Add("avfilter.vflip", resizeModel.Flip_V ? "1" : "0");
            property.Add("transition.fix_rotate_x", string.Format("{0}", resizeModel.Rotate));
            property.Add("scale.x", string.Format("{0}", resizeModel.Scale_X));
            property.Add("scale.y", string.Format("{0}", resizeModel.Scale_Y));
            property.Add("transform.x", string.Format("{0}", resizeModel.Transform_X));
            property.Add("transform.y", string.Format("{0}", resizeModel.Transform_Y));
            property.Add("width", "1");
            property.Add("height", "1");
            property.Add("alpha", string.Format("{0}", resizeModel.Alpha));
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

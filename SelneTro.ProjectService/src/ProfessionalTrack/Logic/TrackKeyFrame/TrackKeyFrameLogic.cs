using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.KeyFrameModel;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.ProjectService.ProfessionalTrack.Logic.TrackKeyFrame
{
    /// <summary>
    /// Keyframes of the clips, gathered per track and sent to the engine as the track's keyframe list.
    /// </summary>
    public class TrackKeyFrameLogic : LogicBase
    {
        #region Constants
        private const string UpdateTrackKeyFrame = "UpdateTrackKeyFrame";
        private const string CustomAnimation = "CustomAnimation";
        #endregion

        #region Fields
        private static readonly Dictionary<string, List<KeyFrameBaseEntity>> _trackKeyFrames = new Dictionary<string, List<KeyFrameBaseEntity>>();
        #endregion

        #region Methods
        private static List<KeyFrameBaseEntity> Of(string trackId)
        {
            lock (_trackKeyFrames)
            {
                if (!_trackKeyFrames.TryGetValue(trackId ?? string.Empty, out var list))
                {
                    list = new List<KeyFrameBaseEntity>();
                    _trackKeyFrames[trackId ?? string.Empty] = list;
                }
                return list;
            }
        }

        public void Add(string trackId, KeyFrameBaseEntity keyFrame)
        {
            var list = Of(trackId);
            if (keyFrame != null && !list.Contains(keyFrame))
            {
                list.Add(keyFrame);
            }
        }

        public void Delete(string trackId, KeyFrameBaseEntity keyFrame)
        {
            Of(trackId).Remove(keyFrame);
        }

        /// <summary>
        /// Makes the track list hold every keyframe of the clip.
        /// </summary>
        public void UpdateClipKeyFrameEntity(AddClipContent clip)
        {
            if (clip?.KeyFrameBaseEntities == null)
            {
                return;
            }
            foreach (var keyFrame in clip.KeyFrameBaseEntities)
            {
                Add(clip.TrackID, keyFrame);
            }
        }

        /// <summary>
        /// The keyframe list of a track, dropping keyframes whose clip is no longer on it.
        /// </summary>
        public CommandModel UpdateAllTrackTransition(string trackId)
        {
            var onTrack = Contents(trackId).OfType<AddClipContent>().Where(c => c.KeyFrameBaseEntities != null).SelectMany(c => c.KeyFrameBaseEntities).ToList();
            var list = Of(trackId);
            list.RemoveAll(k => !onTrack.Contains(k));
            return Cmd(UpdateTrackKeyFrame, new { TrackID = trackId, KeyFrames = list.ToList() });
        }

        /// <summary>
        /// Sets the custom-animation keyframes of a clip: its keyframe list, which the property
        /// panel reads back, and its filter.
        /// </summary>
        public CommandModel UpdateClipCustomAnimationKeyFrameModel(AddClipContent clip, List<CustomAnimationKeyFrameEntity> keyFrames)
        {
            clip.KeyFrameBaseEntities.RemoveAll(k => k is CustomAnimationKeyFrameEntity);
            clip.KeyFrameBaseEntities.AddRange(keyFrames);
            var filter = ClipFilters.GetOrAdd(clip, CustomAnimation);
            filter.Property["keyframes"] = Newtonsoft.Json.JsonConvert.SerializeObject(keyFrames);
            return Cmd(EngineAction.UpdateFilter, filter);
        }
        #endregion
    }
}

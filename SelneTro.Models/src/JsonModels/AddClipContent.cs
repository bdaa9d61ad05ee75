using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SelneTro.Models.Ext;
using SelneTro.Models.Model.KeyFrameModel;

namespace SelneTro.Models.JsonModels
{
    /// <summary>
    /// A clip on a track (media, text, animation, ...).
    /// </summary>
    public class AddClipContent : ContentBase
    {
        #region Fields

        private static readonly JsonSerializerSettings _copySettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto
        };

        #endregion

        #region Properties

        public int Index { get; set; }
        public string Title { get; set; }
        public string MltService { get; set; }
        public string BlankLength { get; set; }
        public string Repeat { get; set; }
        public string VideoResource { get; set; }
        public MaterialModel BubbleMaterial { get; set; }
        public int SourceDuration { get; set; }
        public int SourceStart { get; set; }
        public bool PlaceholderMedia { get; set; }
        public List<KeyFrameBaseEntity> KeyFrameBaseEntities { get; set; } = new List<KeyFrameBaseEntity>();

        #endregion

        #region Methods

        /// <summary>
        /// A full copy (material, filters and key frames included), kept as the state before or
        /// after an edit for undo/redo.
        /// </summary>
        public AddClipContent DeepCopyClipContent()
        {
            var json = JsonConvert.SerializeObject(this, GetType(), _copySettings);
            return (AddClipContent)JsonConvert.DeserializeObject(json, GetType(), _copySettings);
        }

        /// <summary>
        /// A shallow copy: the copy shares material, filters and key frames.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Shifts the key frames after a trim: frames anchored at the clip start (all but
        /// Sticker) move back by trimLeft, Sticker frames (anchored at the end) by trimRight.
        /// Only key frames of <paramref name="keyFrameType"/> move when it is given.
        /// </summary>
        public void UpdateKeyFrameModels(int trimLeft, int trimRight, KeyFrameType? keyFrameType = null)
        {
            foreach (var keyFrame in KeyFrameBaseEntities.Where(t => keyFrameType == null || t.KeyFrameType == keyFrameType))
            {
                keyFrame.Offset = keyFrame.KeyFrameType == KeyFrameType.Sticker ? keyFrame.Offset + trimRight : keyFrame.Offset - trimLeft;
            }
        }

        /// <summary>
        /// Level of the clip's track ("Track3" is level 3).
        /// </summary>
        public int GetTrackLevel()
        {
            return TrackID.GetTrackID();
        }

        #endregion
    }
}

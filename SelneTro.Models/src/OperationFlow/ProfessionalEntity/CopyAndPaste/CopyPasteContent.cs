using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SelneTro.Models.JsonModels;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste
{
    /// <summary>
    /// A copied timeline element: a copy of its content plus where it is to be pasted.
    /// </summary>
    public class CopyPasteContent
    {
        #region Fields

        private static readonly JsonSerializerSettings _copySettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto
        };

        #endregion

        #region Properties

        /// <summary>
        /// Id of the copied element.
        /// </summary>
        public string Id { get; set; }
        public string PasteTrackId { get; set; }
        public int PasteBeginTime { get; set; }
        /// <summary>
        /// Length in frames.
        /// </summary>
        public int Duration { get; set; }
        /// <summary>
        /// Elements copied along with this one (linked clips of a main-track clip).
        /// </summary>
        public List<CopyPasteContent> RelationalClips { get; set; }
        /// <summary>
        /// The copied content.
        /// </summary>
        public ContentBase Content { get; set; }
        public MaterialModel RawModel => Content?.RawModel;

        #endregion

        #region Methods

        /// <summary>
        /// A full copy, so the same copy can be pasted at several places.
        /// </summary>
        public CopyPasteContent Clone()
        {
            return (CopyPasteContent)DeepCopy(this, GetType());
        }

        /// <summary>
        /// A copy of an element, to be pasted at its own track and time unless these are changed.
        /// </summary>
        public static T ConvertFrom<T>(ContentBase content) where T : CopyPasteContent, new()
        {
            return new T
            {
                Id = content.ID,
                PasteTrackId = content.TrackID,
                PasteBeginTime = content.BeginTime,
                Duration = content.Duration,
                Content = (ContentBase)DeepCopy(content, content.GetType())
            };
        }

        /// <summary>
        /// The element to paste: a new copy of the content with a new id, on PasteTrackId from
        /// PasteBeginTime for Duration frames.
        /// </summary>
        public static ContentBase ConvertTo<T>(T copy) where T : CopyPasteContent
        {
            return Paste<ContentBase>(copy);
        }

        protected static TContent Paste<TContent>(CopyPasteContent copy) where TContent : ContentBase
        {
            var content = (TContent)DeepCopy(copy.Content, copy.Content.GetType());
            content.ID = Guid.NewGuid().ToString("n");
            content.TrackID = copy.PasteTrackId;
            content.BeginTime = copy.PasteBeginTime;
            content.EndTime = copy.PasteBeginTime + copy.Duration - 1;
            return content;
        }

        private static object DeepCopy(object value, Type type)
        {
            var json = JsonConvert.SerializeObject(value, type, _copySettings);
            return JsonConvert.DeserializeObject(json, type, _copySettings);
        }

        #endregion
    }
}

/*
 * Holds a preview seek request and turns it into a PreviewSeekRequestEntity, with FrameIndex going
 * to Frame and SourceId going to Source.
 */
using System;


using Newtonsoft.Json;

namespace SelneTro.StoryTimelinePT.Dtos.PreviewPlayer
{
    public class SeekPlayerDto
    {
        public int FrameIndex { get; set; }

        public string SourceId { get; set; }

        /// <summary>
        /// Left out of JSON, yet still passed to the entity as its Complete callback.
        /// </summary>
        [JsonIgnore]
        public Action Complete { get; set; }
        /// <summary>
        /// Static and reads every property of the argument, so the DTO passed in must not be null.
        /// </summary>
        public static SelneTro.Models.OperationFlow.PreviewSeekRequestEntity ConvertToPreviewSeekRequestEntity(SeekPlayerDto seekPlayerDto)
        {
            return new SelneTro.Models.OperationFlow.PreviewSeekRequestEntity()
            {
                Frame = seekPlayerDto.FrameIndex,
                Source = seekPlayerDto.SourceId,
                Complete = seekPlayerDto.Complete
            };
        }
    }
}

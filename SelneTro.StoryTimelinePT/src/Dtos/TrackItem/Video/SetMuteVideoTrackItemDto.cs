/*
 * Holds a video clip id, its track id and a mute flag, and maps them to a ClipMuteEntity.
 */
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Video
{
    public class SetMuteVideoTrackItemDto
    {
        public string Id { get; set; }

        public string TrackId { get; set; }

        public bool IsMute { get; set; }
        /// <summary>
        /// IsMute is copied to the entity's Mute and Id to ID; TrackId keeps its name.
        /// </summary>
        public SelneTro.Models.OperationFlow.ClipMuteEntity ConvertToClipMuteEntity()
        {
            return new SelneTro.Models.OperationFlow.ClipMuteEntity()
            {
                ID = Id,
                TrackId = TrackId,
                Mute = IsMute
            };
        }
    }
}

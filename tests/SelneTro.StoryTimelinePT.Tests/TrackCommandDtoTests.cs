/*
 * Checks how the timeline's track DTOs become the entities sent to the back end for batch split
 * and delete. BatchSplitDto gives one split frame and one item per selected clip, on any track.
 * DeleteTrackItemDto gives a single clip. Each converter maps the timeline's TrackItemType to a
 * TimeLineItemType, and the two converters use different members for the same kind of clip.
 */
using System.Linq;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.StoryTimelinePT.Dtos.Track;
using SelneTro.StoryTimelinePT.Dtos.TrackItem;
using Xunit;

namespace SelneTro.StoryTimelinePT.Tests
{
    /// <summary>
    /// What the timeline sends for split at the playhead (J13) and delete (J14) of clips selected
    /// across several tracks.
    /// </summary>
    public class TrackCommandDtoTests
    {
        [Fact]
        public void Split_sends_the_playhead_frame_and_every_selected_clip_of_every_track()
        {
            // SplitFrameIndex is carried over unchanged as the entity's SplitTime.
            var split = new BatchSplitDto { SplitFrameIndex = 120 };
            split.BatchSplitItems.Add(new BatchSplitItemDto { Id = "v1", TrackId = "Track1", TrackItemType = TrackItemType.Video });
            split.BatchSplitItems.Add(new BatchSplitItemDto { Id = "a1", TrackId = "AudioTrack1", TrackItemType = TrackItemType.Audio });
            split.BatchSplitItems.Add(new BatchSplitItemDto { Id = "t1", TrackId = "Track2", TrackItemType = TrackItemType.TextAdd });

            var entity = BatchSplitDto.ConvertToBatchSplitClipEntity(split);

            Assert.Equal(120, entity.SplitTime);
            // Clips keep the order of BatchSplitItems and each item's own track, so one split can
            // span Track1, AudioTrack1 and Track2.
            Assert.Equal(new[] { "v1/Track1", "a1/AudioTrack1", "t1/Track2" }, entity.Clips.Select(c => c.ID + "/" + c.TrackId));
            // The kinds BatchSplitCommand splits by: media, music, text.
            Assert.Equal((TimeLineItemType.Media, TimeLineItemType.Music, TimeLineItemType.Text), (entity.Clips[0].ElementType, entity.Clips[1].ElementType, entity.Clips[2].ElementType));

            // Nothing under the playhead still gives a list the back end can walk.
            Assert.Empty(BatchSplitDto.ConvertToBatchSplitClipEntity(new BatchSplitDto { BatchSplitItems = null }).Clips);
        }

        [Fact]
        public void Delete_names_each_clip_by_the_element_type_the_back_end_deletes_by()
        {
            var video = DeleteTrackItemDto.ConvertToDeleteClipEntity(new DeleteTrackItemDto { Id = "v1", TrackId = "Track1", TrackItemType = TrackItemType.Video });
            var audio = DeleteTrackItemDto.ConvertToDeleteClipEntity(new DeleteTrackItemDto { Id = "a1", TrackId = "AudioTrack1", TrackItemType = TrackItemType.Audio });

            // Unlike the split converter, delete maps Video and Audio to VIDEO and AUDIO rather
            // than to Media and Music.
            Assert.Equal(("v1", "Track1", TimeLineItemType.VIDEO), (video.ID, video.TrackId, video.ElementType));
            Assert.Equal(("a1", "AudioTrack1", TimeLineItemType.AUDIO), (audio.ID, audio.TrackId, audio.ElementType));
        }
    }
}

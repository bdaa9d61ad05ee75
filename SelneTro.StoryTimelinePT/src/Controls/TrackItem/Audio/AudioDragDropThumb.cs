/*
 * Completes a drag of an audio clip on the timeline and asks the audio track item service to move
 * it. The move is sent only for a found clip with a valid start frame, a destination track of
 * audio type, and a drop that actually changed something.
 */
using System.Windows.Controls.Primitives;
using SelneTro.Common.Base;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.StoryTimelinePT.Controls.Draggable;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Audio;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using SelneTro.StoryTimelinePT.Service;
using SelneTro.StoryTimelinePT.ViewModels;

namespace SelneTro.StoryTimelinePT.Controls.TrackItem.Audio
{
    public class AudioDragDropThumb : DragDropThumbBase<AudioTrackItem>
    {
        public override void OnDragCompletedHandler(DragCompletedEventArgs e)
        {
            if (TargetElement.DataContext is not AudioTrackItemModel model)
            {
                return;
            }

            var startFrameIndex = GetStartFrameIndex(e);
            // -1 marks a drop position that gave no usable frame.
            if (model.IsNotFound || startFrameIndex == -1)
            {
                return;
            }

            // The destination starts out as the source track and is replaced once a valid audio
            // destination is confirmed.
            var dto = new MoveAudioTrackItemDto
            {
                Time = startFrameIndex,
                Id = model.Id,
                SrcTrackId = model.TrackId,
                DestTrackId = model.TrackId,
            };

            var destTrack = GetDestTrack(out _);
            // Clips can only be moved onto audio tracks; any other track type ignores the drop.
            if (destTrack == null || destTrack.TrackType != TrackType.Audio)
            {
                return;
            }

            // A drop that changes nothing sends no request to the service.
            var isChanged = IsDropChanged(model.TrackId, destTrack.Id, e);
            if (!isChanged)
            {
                return;
            }

            dto.DestTrackId = destTrack.Id;

            var trackItemService = SingletonBase<ServiceFactory>.Instance.AudioTrackItemService;
            trackItemService.Move(dto);
        }
    }
}

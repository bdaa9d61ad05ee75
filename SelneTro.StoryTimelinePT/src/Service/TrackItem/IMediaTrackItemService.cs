/*
 * Declares batch and drag adding for media track items, without the generic ITrackItemBaseService
 * members.
 */
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Media;

namespace SelneTro.StoryTimelinePT.Service.TrackItem;

public interface IMediaTrackItemService
{
    void BatchAdd(BatchAddMediaTrackItemDto batchAddMediaTrackItemDto);

    void DragAdd(DragAddMediaTrackItemDto dragAddMediaTrackItemDto);
}

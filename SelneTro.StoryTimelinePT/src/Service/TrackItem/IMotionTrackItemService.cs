/*
 * Declares the motion track item service: the lookup, add, update and delete members inherited
 * from ITrackItemBaseService, plus batch add, drag add, trim and move, each taking its own DTO.
 */
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Motion;
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Service.TrackItem;

public interface IMotionTrackItemService : ITrackItemBaseService<MotionTrackItemModel>
{
    void BatchAdd(BatchAddMotionTrackItemDto batchAddMotionTrackItemDto);

    void Trim(TrimMotionTrackItemDto trimMotionTrackItemDto);

    void Move(MoveMotionTrackItemDto moveMotionTrackItemDto);

    void DragAdd(DragAddMotionTrackItemDto dragAddMotionTrackItemDto);
}

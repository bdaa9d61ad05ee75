/*
 * Declares text track item operations on top of ITrackItemBaseService, with separate main-track
 * variants of trim and move.
 */
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Text;
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Service.TrackItem;

public interface ITextTrackItemService : ITrackItemBaseService<TextTrackItemModel>
{
    void Trim(TrimTextTrackItemDto trimTextTrackItemDto);

    /// <summary>
    /// This variant uses the same TrimTextTrackItemDto as Trim, so the caller picks the main-track
    /// path by which method it calls.
    /// </summary>
    void MainTrackTextTrim(TrimTextTrackItemDto trimTextTrackItemDto);

    void Move(MoveTextTrackItemDto moveTextTrackItemDto);

    void MainTrackMove(MoveTextTrackItemDto moveTextTrackItemDto);

    void DragAdd(DragAddTextTrackItemDto dragAddTextTrackItemDto);

    void BatchAdd(BatchAddTextTrackItemDto batchAddTextTrackItemDto);
}

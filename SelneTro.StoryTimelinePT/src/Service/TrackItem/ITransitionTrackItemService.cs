/*
 * Declares transition track item operations, adding list removal and bulk application of a
 * MaterialModel to the base contract.
 */
using SelneTro.Models;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Transition;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using System.Collections.Generic;

namespace SelneTro.StoryTimelinePT.Service.TrackItem;

public interface ITransitionTrackItemService : ITrackItemBaseService<TransitionTrackItemModel>
{
    void BatchAdd(BatchAddTransitionTrackItemDto batchAddTransitionTrackItemDto);

    void Move(MoveTransitionTrackItemDto moveTransitionTrackItemDto);

    void DragAdd(DragAddTransitionTrackItemDto dragAddTransitionTrackItemDto);

    /// <summary>
    /// Overloads the inherited bool Remove(T): this one takes a list of removal DTOs and returns no
    /// result.
    /// </summary>
    void Remove(IList<RemoveTransitionTrackItemDto> removeTransitionTrackItemDtos);

    /// <summary>
    /// Identifies clips by string ids, whereas GetById takes a Guid.
    /// </summary>
    void ApplyToSelected(IList<string> clipIdList, MaterialModel materialModel);

    void ApplyToAll(MaterialModel materialModel);
}

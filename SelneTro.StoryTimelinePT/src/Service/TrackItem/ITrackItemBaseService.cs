/*
 * Defines the generic contract that the motion, text, transition and video services extend,
 * limited to TrackItemBaseModel subclasses.
 */
using SelneTro.StoryTimelinePT.Dtos.TrackItem;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using System;
using System.Collections.Generic;

namespace SelneTro.StoryTimelinePT.Service.TrackItem;

public interface ITrackItemBaseService<T> where T : TrackItemBaseModel
{
    T GetById(Guid id);

    IList<T> GetAll();

    bool Add(T trackItem);

    bool Update(T trackItem);

    bool Remove(T trackItem);

    /// <summary>
    /// Takes no arguments, so the items it updates must come from the implementation, not from the
    /// caller.
    /// </summary>
    bool BatchUpdate();

    bool BatchDelete(IList<DeleteTrackItemDto> batchDeleteTrackItemDtoList);

    bool Delete(DeleteTrackItemDto batchDeleteTrackItemDto);
}

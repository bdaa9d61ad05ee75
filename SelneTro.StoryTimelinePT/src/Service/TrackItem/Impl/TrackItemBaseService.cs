/*
 * Keeps a concurrent in-memory map of track items keyed by their Id string and sends delete
 * requests to PTProject.BatchDelete. Add, Update, Remove, GetById and GetAll touch only the map,
 * while Delete and BatchDelete only send requests and leave the map unchanged. The map stores
 * TrackItemBaseModel, so reads filter or cast to T.
 */
using SelneTro.Bridge;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.OperationFlow;
using SelneTro.StoryTimelinePT.Dtos.TrackItem;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SelneTro.StoryTimelinePT.Service.TrackItem.Impl
{
    public class TrackItemBaseService<T> : ITrackItemBaseService<T> where T: TrackItemBaseModel
    {
        private readonly ILog _logger = Application.Current.GetService<ILog>();
        /// <summary>
        /// GetById looks up Guid.ToString(), the lowercase hyphenated form, so an Id stored in
        /// another text form is not found.
        /// </summary>
        private readonly ConcurrentDictionary<string, TrackItemBaseModel> _trackItemDic = new ConcurrentDictionary<string, TrackItemBaseModel>();

        /// <summary>
        /// A duplicate Id returns false; a null Id makes ConcurrentDictionary throw
        /// ArgumentNullException.
        /// </summary>
        bool ITrackItemBaseService<T>.Add(T trackItem)
        {
            if (_trackItemDic.ContainsKey(trackItem.Id))
                return false;
            return _trackItemDic.TryAdd(trackItem.Id, trackItem);
        }

        /// <summary>
        /// Returns true once CallApi returns without inspecting the response, false only on an
        /// exception; an empty list is still sent.
        /// </summary>
        bool ITrackItemBaseService<T>.BatchDelete(IList<DeleteTrackItemDto> batchDeleteTrackItemDtoList)
        {
            try
            {
                _logger.Log(LogType.Info, $"track item batch delete begin:{JsonConvert.SerializeObject(batchDeleteTrackItemDtoList)}");
                var deleteClipEntityList = batchDeleteTrackItemDtoList.Select(DeleteTrackItemDto.ConvertToDeleteClipEntity).ToList();
                var requestEntity = new RequestEntity
                {
                    Path = "PTProject.BatchDelete",
                    Data = deleteClipEntityList
                };
                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"track item batch delete finished");
                return true;
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"track item batch delete err", ex);
            }
            return false;
        }

        bool ITrackItemBaseService<T>.BatchUpdate()
        {
            return false;
        }

        /// <summary>
        /// Wraps the single item in a one-element list and uses the batch path.
        /// </summary>
        bool ITrackItemBaseService<T>.Delete(DeleteTrackItemDto deleteTrackItemDto)
        {
            try
            {
                _logger.Log(LogType.Info, $"track item delete begin:{JsonConvert.SerializeObject(deleteTrackItemDto)}");
                var deleteClipEntityList = new List<DeleteClipEntity>()
                {
                    DeleteTrackItemDto.ConvertToDeleteClipEntity(deleteTrackItemDto)
                };
                var requestEntity = new RequestEntity
                {
                    Path = "PTProject.BatchDelete",
                    Data = deleteClipEntityList
                };
                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"track item delete finished");
                return true;
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"track item delete err", ex);
            }
            return false;
        }

        /// <summary>
        /// Returns a new list, skipping stored items that are not T.
        /// </summary>
        IList<T> ITrackItemBaseService<T>.GetAll()
        {
            return _trackItemDic.Values.OfType<T>().ToList();
        }

        /// <summary>
        /// An entry that is not T yields null through the cast, as does a missing id.
        /// </summary>
        T ITrackItemBaseService<T>.GetById(Guid id)
        {
            if (_trackItemDic.TryGetValue(id.ToString(), out var trackItem))
                return trackItem as T;
            return default(T);
        }

        bool ITrackItemBaseService<T>.Remove(T trackItem)
        {
            return _trackItemDic.TryRemove(trackItem.Id, out _);
        }

        /// <summary>
        /// Only replaces an existing entry; an unknown Id returns false without adding it.
        /// </summary>
        bool ITrackItemBaseService<T>.Update(T trackItem)
        {
            if (!_trackItemDic.ContainsKey(trackItem.Id))
                return false;
            _trackItemDic[trackItem.Id] = trackItem;
            return true;
        }
    }
}

/*
 * Stores tracks of one kind in a thread-safe dictionary keyed by track Id, and gives derived track
 * services add, delete, lookup, list and update operations over it. Every operation catches any
 * exception, logs it and returns false, null or default instead of throwing, so callers must check
 * the results. The dictionary holds TrackBaseModel values, and reads keep only those that are T.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.StoryTimelinePT.Models.Track;

namespace SelneTro.StoryTimelinePT.Service.Track.Impl
{
    /// <summary>
    /// 具体轨道类
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class TrackBaseService<T> : ITrackBaseService<T> where T : TrackBaseModel
    {
        /// <summary>
        /// 日志
        /// </summary>
        private readonly ILog _logger = ApplicationServiceExtensions.GetService<ILog>(Application.Current);

        /// <summary>
        /// 轨道
        /// </summary>
        private readonly ConcurrentDictionary<string, TrackBaseModel> _tracks =
            new ConcurrentDictionary<string, TrackBaseModel>();

        /// <summary>
        /// 添加轨道
        /// </summary>
        /// <param name="track"></param>
        bool ITrackBaseService<T>.AddTrack(T track)
        {
            try
            {
                _logger.Log(LogType.Info, "add track begin");
                // Replacing an existing track takes two separate steps, remove and then TryAdd. A
                // concurrent add of the same Id between them makes this return false. The finished
                // message is logged before the add itself.
                if (_tracks.ContainsKey(track.Id))
                {
                    _tracks.TryRemove(track.Id, out var trackModel);
                }

                _logger.Log(LogType.Info, "add track finished");
                return _tracks.TryAdd(track.Id, track);
            }
            catch (Exception e)
            {
                _logger.Log(LogType.Error, "add track err", e);
                return false;
            }
        }

        /// <summary>
        /// 通过ID删除轨道
        /// </summary>
        /// <param name="id"></param>
        bool ITrackBaseService<T>.DeleteTrackById(string id)
        {
            try
            {
                _logger.Log(LogType.Info, "delete track by id begin");
                // Returns false when the Id is absent. A null Id makes the dictionary throw, and
                // the catch turns that into false.
                return _tracks.ContainsKey(id) && _tracks.TryRemove(id, out var track);
            }
            catch (Exception e)
            {
                _logger.Log(LogType.Error, "delete track  by id err", e); return false;
            }
        }

        /// <summary>
        /// 获取所有轨道
        /// </summary>
        /// <returns></returns>
        IList<T> ITrackBaseService<T>.GetAllTracks()
        {
            try
            {
                var result = new List<T>();
                // Enumerating a ConcurrentDictionary does not throw while other threads change it.
                // The order is unspecified, though, and the result may miss concurrent changes.
                foreach (var track in _tracks)
                {
                    if (track.Value is T trackItem)
                    {
                        result.Add(trackItem);
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                _logger.Log(LogType.Error, "get all tracks err", e);
                return null;
            }
        }

        /// <summary>
        /// 通过id获取轨道
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        T ITrackBaseService<T>.GetTrackById(string id)
        {
            try
            {
                // default(T) is null because T is a class. A null Id throws inside the try and
                // also ends in null.
                if (_tracks.TryGetValue(id, out var track))
                {
                    if (track is T trackItem)
                    {
                        return trackItem;
                    }
                }
                return default(T);

            }
            catch (Exception e)
            {
                _logger.Log(LogType.Error, "get all tracks err", e);
                return default(T);
            }
        }

        /// <summary>
        /// 移除轨道
        /// </summary>
        /// <param name="track"></param>
        bool ITrackBaseService<T>.RemoveTrack(T track)
        {
            try
            {
                // Removes whatever is stored under the Id, even if it is a different instance from
                // the argument.
                return _tracks.TryRemove(track.Id, out var trackModel);
            }
            catch (Exception e)
            {
                _logger.Log(LogType.Error, "get all tracks err", e);
                return false;
            }
        }

        /// <summary>
        /// 更新轨道
        /// </summary>
        /// <param name="track"></param>
        bool ITrackBaseService<T>.UpdateTrack(T track)
        {
            try
            {
                // Only existing Ids are updated, and a missing one returns false rather than being
                // added. TryUpdate succeeds only if the stored value still equals the one just
                // read, so a concurrent change in between makes it return false.
                if (_tracks.TryGetValue(track.Id, out var oldTrack))
                {
                    return _tracks.TryUpdate(track.Id, track, oldTrack);
                }

                return false;
            }
            catch (Exception e)
            {
                _logger.Log(LogType.Error, "get all tracks err", e);
                return false;
            }
        }
    }
}

/*
 * Sends main-track clip moves and trims to PTProject through Entry.Instance.CallApi, pausing the
 * preview player first in both. It inherits the in-memory track item registry of
 * TrackItemBaseService. Exceptions are logged, and the finished entry is written in finally, so it
 * also appears after a failure.
 */
using SelneTro.Bridge;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Video;
using Newtonsoft.Json;
using System;
using System.Windows;

namespace SelneTro.StoryTimelinePT.Service.TrackItem.Impl
{
    /// <summary>
    /// 主轨道片段服务业务处理
    /// </summary>
    public class MainTrackItemService : TrackItemBaseService<StoryTimelinePT.Models.TrackItem.TrackItemBaseModel>, IMainTrackItemService
    {
        private readonly ILog _logger = Application.Current.GetService<ILog>();

        /// <summary>
        /// The pause runs inside the try, so an exception from it skips the move request and is
        /// logged.
        /// </summary>
        void IMainTrackItemService.Move(MoveVideoTrackItemDto moveVideoTrackItemDto)
        {
            try
            {
                //暂停播放器
                Common.Base.SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();

                _logger.Log(LogType.Info, $"main track item move begin:{JsonConvert.SerializeObject(moveVideoTrackItemDto)}");
                var requestEntity = new RequestEntity
                {
                    Path = "PTProject.MoveMainTrackMedia",
                    Data = moveVideoTrackItemDto.ConvertToClipMoveEntity()
                };
                Entry.Instance.CallApi(requestEntity);
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"main track move err", ex);
            }
            finally
            {
                _logger.Log(LogType.Info, $"main track move finished");
            }
        }

        /// <summary>
        /// Unlike Move, the begin log is outside the try, so an exception while serializing the DTO
        /// reaches the caller; the pause and conversion errors are caught.
        /// </summary>
        void IMainTrackItemService.Trim(TrimVideoTrackItemDto videoTrackItemTrimDto)
        {
            _logger.Log(LogType.Info, $"main track item trim begin:{JsonConvert.SerializeObject(videoTrackItemTrimDto)}");
            try
            {
                //暂停播放器
                Common.Base.SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();

                //截取
                var requestEntity = new RequestEntity
                {
                    Path = "PTProject.TrimMainTrackMedia",
                    Data = videoTrackItemTrimDto.ConvertToClipTrimEntity()
                };
                Entry.Instance.CallApi(requestEntity);
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"main track item trim err", ex);
            }
            finally
            {
                _logger.Log(LogType.Info, $"main track item trim finished");
            }

        }
    }
}

/*
 * Sends preview player commands (drag start, play, pause, stop, seek, status) through
 * Entry.Instance.CallApi as a RequestEntity path plus data, identified by a player id taken from
 * the StoryTimelinePT port name. Each method that calls the API catches and logs exceptions, so
 * failures do not reach the caller, and the status query falls back to Stop. The current frame is
 * cached locally: Seek stores its target before sending, SetCurrentFrameIndex overwrites it, and
 * GetCurrentFrameIndex reads it without asking the player.
 */
using SelneTro.Bridge;
using SelneTro.Communication;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.OperationFlow;
using SelneTro.StoryTimelinePT.Dtos.PreviewPlayer;
using Newtonsoft.Json;
using System;
using System.Windows;
using SelneTro.Models.Model.EnumType;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using SelneTro.Common.Base;

namespace SelneTro.StoryTimelinePT.Service.PreviewPlayer.Impl
{
    /// <summary>
    /// 预览播放器服务业务处理
    /// </summary>
    public class PlayerService : IPlayerService
    {
        /// <summary>
        /// 播放器ID
        /// </summary>
        private readonly string _playerId = EPort.StoryTimelinePT.ToString();
        /// <summary>
        /// Resolved from the application's services when this service is constructed.
        /// </summary>
        private readonly ILog _logger = Application.Current.GetService<ILog>();

        /// <summary>
        /// Returned by GetSourceId as this service's source identifier.
        /// </summary>
        public const string SourceId = "StoryTimelinePT";

        public const string PlayViewSourceId = "PreviewPlayerMain";

        public const string DragPlayLineSourceId = "DragPlayLine";

        /// <summary>
        /// 当前进度
        /// </summary>
        private int _currentFrameIndex;

        /// <summary>
        /// Sends the bare player id as data and ignores the response.
        /// </summary>
        void IPlayerService.DragStart()
        {
            try
            {
                _logger.Log(LogType.Info, $"preview player drag start begin");
                var requestEntity = new RequestEntity
                {
                    Path = "Preview.DragStart",
                    Data = _playerId
                };
                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"preview player drag start finished");
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"preview player drag start err", ex);
            }
        }

        /// <summary>
        /// Returns the cached frame, which changes only through Seek and SetCurrentFrameIndex in
        /// this class.
        /// </summary>
        int IPlayerService.GetCurrentFrameIndex()
        {
            return _currentFrameIndex;
        }

        /// <summary>
        /// Returns the player's status only when the response Code is 1 and its Data is a
        /// PlayStatus; any other response or an exception yields Stop, and the finished log line is
        /// reached only on that fallback path.
        /// </summary>
        PlayStatus IPlayerService.GetPlayerStatus()
        {
            try
            {
                _logger.Log(LogType.Info, $"preview player get status begin");
                var requestEntity = new RequestEntity
                {
                    Path = "Preview.PlayerStatus",
                    Data = _playerId
                };
                var responseEntity = Entry.Instance.CallApi(requestEntity);
                if (responseEntity.Code == 1 && responseEntity.Data is PlayStatus playerStatus)
                {
                    return playerStatus;
                }
                _logger.Log(LogType.Info, $"preview player get status finished");
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"preview player get status err", ex);
            }
            return PlayStatus.Stop;
        }

        string IPlayerService.GetSourceId()
        {
            return SourceId;
        }

        /// <summary>
        /// Unlike play and stop, the id is wrapped in a PauseRequestEntity instead of being sent
        /// bare.
        /// </summary>
        void IPlayerService.Pause()
        {
            try
            {
                _logger.Log(LogType.Info, $"preview player pause begin");
                var requestEntity = new RequestEntity
                {
                    Path = "Preview.Pause",
                    Data = new PauseRequestEntity
                    {
                        PlayerId = _playerId
                    }
                };
                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"preview player pause finished");
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"preview player pause err", ex);
            }
        }

        void IPlayerService.Play()
        {
            try
            {
                _logger.Log(LogType.Info, $"preview player play begin");
                var requestEntity = new RequestEntity
                {
                    Path = "Preview.Play",
                    Data = _playerId
                };
                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"preview player play finished");
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"preview player play err", ex);
            }
        }

        /// <summary>
        /// The frame is cached before the request is built, so GetCurrentFrameIndex returns the
        /// target even if the conversion or call then throws; this call logs at Debug level, not
        /// Info.
        /// </summary>
        void IPlayerService.Seek(SeekPlayerDto seekPlayerDto)
        {
            try
            {
                _logger.Log(LogType.Debug, $"preview player seek begin:{JsonConvert.SerializeObject(seekPlayerDto)}");
                //设置播放进度，修补因为预览播放的异步导致，获取进度可能会因为异步未能及时更新问题
                SetCurrentFrameIndex(seekPlayerDto.FrameIndex);
                // The player id is set after conversion, so the DTO converter does not supply it.
                var seekPreviewRequestEntity = SeekPlayerDto.ConvertToPreviewSeekRequestEntity(seekPlayerDto);
                seekPreviewRequestEntity.PlayerId = _playerId;
                var requestEntity = new RequestEntity
                {
                    Path = "Preview.Seek",
                    Data = seekPreviewRequestEntity
                };
                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Debug, $"preview player seek finished");
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"preview player err", ex);
            }
        }

        /// <summary>
        /// Overwrites the cached frame without contacting the player.
        /// </summary>
        public void SetCurrentFrameIndex(int frameIndex)
        {
            _currentFrameIndex = frameIndex;
        }

        /// <summary>
        /// Sends the bare player id, like play and drag start.
        /// </summary>
        void IPlayerService.Stop()
        {
            try
            {
                _logger.Log(LogType.Info, $"preview player stop begin");
                var requestEntity = new RequestEntity
                {
                    Path = "Preview.Stop",
                    Data = _playerId
                };
                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"preview player stop finished");
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"preview player stop err", ex);
            }
        }
    }
}

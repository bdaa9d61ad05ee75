/*
 * Exposes two audio-track operations as bridge calls: reading the maximum track count and adding a
 * track. Each builds a RequestEntity whose Path names the operation, sends it through
 * Entry.Instance.CallApi, logs before and after, and turns any exception into a fallback result.
 */
using SelneTro.Bridge;
using SelneTro.Common.Base;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.StoryTimelinePT.Models.Track;
using System.Windows;

namespace SelneTro.StoryTimelinePT.Service.Track.Impl
{
    /// <summary>
    /// 音频轨管理接口实现
    /// </summary>
    public class AudioTrackService : TrackBaseService<AudioTrackModel>, IAudioTrackService
    {
        /// <summary>
        /// Resolved from the application's service container when the service is constructed.
        /// </summary>
        private readonly ILog _logger = Application.Current.GetService<ILog>();

        public int GetMaxCount()
        {
            try
            {
                _logger.Log(LogType.Info, $"get audio track count");
                var requestEntity = new RequestEntity() { Path = "PTProject.GetAudioTrackMaxCount" };
                var responseEntity = Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"get audio track finished:");
                // A failed response, a non-int payload or an exception all yield 0, so a genuine
                // zero limit looks the same as an error.
                if (responseEntity.IsSuccess())
                {
                    return responseEntity.Data is int value ? value : 0;
                }
            }
            catch (System.Exception exception)
            {
                _logger.Log(LogType.Warn, $"get audio track err", exception);
            }

            return 0;
        }

        /// <summary>
        /// Pauses the shared player before adding; the response is never inspected, so true only
        /// means CallApi did not throw.
        /// </summary>
        bool IAudioTrackService.Add()
        {
            try
            {
                ServiceFactory.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"add audio track begin");
                var requestEntity = new RequestEntity() { Path = "PTProject.AddAudioTrack" };
                Entry.Instance.CallApi(requestEntity);

                _logger.Log(LogType.Info, $"add audio track finished");
                return true;
            }
            catch (System.Exception exception)
            {
                _logger.Log(LogType.Warn, $"add audio track err", exception);
            }
            return false;
        }
    }
}

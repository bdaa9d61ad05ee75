/*
 * Sends material-track requests through Entry.Instance.CallApi: adding a track and reading the
 * maximum track count. Both are explicit interface implementations, callable only through
 * IMaterialTrackService, and both log before and after the call and map any exception to a
 * fallback result.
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
    /// 实现素材轨管理接口
    /// </summary>
    public class MaterialTrackService : TrackBaseService<MaterialTrackModel>, IMaterialTrackService
    {
        /// <summary>
        /// Resolved from the application's service container at construction.
        /// </summary>
        private readonly ILog _logger = Application.Current.GetService<ILog>();

        /// <summary>
        /// The player is paused before the add request; since the response is ignored, true only
        /// means no exception was thrown.
        /// </summary>
        bool IMaterialTrackService.Add()
        {
            try
            {
                ServiceFactory.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"add material track begin");
                var requestEntity = new RequestEntity() { Path = "PTProject.AddMediaTrack" };
                Entry.Instance.CallApi(requestEntity);

                _logger.Log(LogType.Info, $"add material track finished");
                return true;
            }
            catch (System.Exception exception)
            {
                _logger.Log(LogType.Warn, $"add material track err", exception);
            }
            return false;
        }
        int IMaterialTrackService.GetMaxCount()
        {
            try
            {
                _logger.Log(LogType.Info, $"get material track count");
                var requestEntity = new RequestEntity() { Path = "PTProject.GetMaterialTrackMaxCount" };
                var responseEntity = Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"get material track finished:");
                // Returns the payload only when the response succeeds and carries an int; a
                // failure, another payload type or an exception each give 0.
                if (responseEntity.IsSuccess())
                {
                    return responseEntity.Data is int value ? value : 0;
                }
            }
            catch (System.Exception exception)
            {
                _logger.Log(LogType.Warn, $"get material track err", exception);
            }

            return 0;
        }
    }
}

/*
 * Sends play-line requests through Entry.Instance.CallApi: splitting clips in a batch and asking
 * whether a split may be shown at a given time. Only the split pauses the player and catches
 * exceptions; the query lets bridge failures reach the caller.
 */
using SelneTro.Bridge;
using SelneTro.Common.Base;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.StoryTimelinePT.Dtos.Track;
using Newtonsoft.Json;
using System;
using System.Windows;

namespace SelneTro.StoryTimelinePT.Service.Track.Impl
{
    public class PlayLineService : IPlayLineService
    {
        private readonly ILog _logger = Application.Current.GetService<ILog>();

        void IPlayLineService.BatchSplit(BatchSplitDto batchSplitDto)
        {
            try
            {
                ServiceFactory.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"play line service batch split begin:{JsonConvert.SerializeObject(batchSplitDto)}");
                // The DTO is converted by ConvertToBatchSplitClipEntity; any exception from
                // logging, converting or calling is logged as an error and swallowed.
                var requestEntity = new RequestEntity() { Path = "PTProject.BatchSplit", Data = BatchSplitDto.ConvertToBatchSplitClipEntity(batchSplitDto) };
                Entry.Instance.CallApi(requestEntity);

                _logger.Log(LogType.Info, $"play line service batch split finished");
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.Error, $"play line service batch split err", exception);
            }
        }
        bool IPlayLineService.CanShowSplit(int splitTime)
        {
            var requestEntity = new RequestEntity() { Path = "PTProject.CanShowSplit", Data = splitTime };
            var responseEntity = Entry.Instance.CallApi(requestEntity);
          // Code must equal 1; the && short-circuits, so on any other code the payload is not
          // cast.
          return responseEntity.Code == 1 && (bool)responseEntity.Data;
        }
      
    }
}

/*
 * Reports the currently selected track items to the bridge on the UpdatePropertyEdit route.
 * NotifyUpdateProperty reads the SelectionService selection, keeps only TrackItemBaseModel entries
 * as id-and-type DTOs, and passes them to NotifySelected, which converts each one and sends the
 * list. This path runs when NotifySelectedPropertyEdit is called and also whenever an
 * UpdateProperty message arrives through the MVVM Light messenger subscription made in the
 * constructor.
 */
using Newtonsoft.Json;
using SelneTro.Bridge;
using SelneTro.Common.Base;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.OperationFlow;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Common;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.StoryTimelinePT.Service.TrackItem.Impl
{
    /// <summary>
    /// 轨道部 公共的service
    /// </summary>
    public class CommonTrackItemService : ICommonTrackItemService
    {
        private readonly SelneTro.LogFactory.ITF.ILog _logger = System.Windows.Application.Current.GetService<SelneTro.LogFactory.ITF.ILog>();

        public CommonTrackItemService()
        {
            // Subscribes to string messages on the default messenger under the UpdateProperty
            // token. The payload s is ignored, and every such message rebuilds and resends the
            // selection notification.
            MVVMLight.Messaging.Messenger.Default.Register<string>(this, SelneTro.Models.Model.EnumType.MessageTokenType.UpdateProperty,s =>
            {
                NotifyUpdateProperty();
            });
        }

        void ICommonTrackItemService.NotifySelected(IList<TrackItemSelectedNotifyDto> trackItemSelectedNotifyDtos)
        {
            try
            {
                _logger.Log(LogType.INFO, $"track item selected notify begin:{JsonConvert.SerializeObject(trackItemSelectedNotifyDtos)}");
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.UpdatePropertyEdit",
                    Data = trackItemSelectedNotifyDtos.Select(s => s.ConvertToNotifyPropertyEditEntity()).ToList()
                };

                // The response is discarded. Any exception from conversion or the call is logged
                // by the catch and not rethrown.
                Entry.Instance.CallApi(requestEntity);

                _logger.Log(LogType.INFO, $"track item selected notify finished");
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.ERROR, $"track item selected notify  err", exception);
            }
        }

        void ICommonTrackItemService.NotifySelectedPropertyEdit()
        {
            NotifyUpdateProperty();
        }
        private void NotifyUpdateProperty()
        {
            List<TrackItemSelectedNotifyDto> selectedList = new List<TrackItemSelectedNotifyDto>();
            // Selected objects that are not TrackItemBaseModel are skipped. An empty or non-track
            // selection still sends an empty list.
            foreach (var selectable in SingletonBase<ServiceFactory>.Instance.SelectionService.GetSelected())
            {
                if (selectable is TrackItemBaseModel trackItemBaseModel)
                {
                    TrackItemSelectedNotifyDto trackItemSelectedNotifyDto = new TrackItemSelectedNotifyDto()
                    {
                        Id = trackItemBaseModel.Id,
                        TrackItemType = trackItemBaseModel.TrackItemType
                    };
                    selectedList.Add(trackItemSelectedNotifyDto);
                }
            }
            // The list is sent through the factory's CommonTrackItemService rather than through
            // this instance directly, so the send runs on whichever instance the factory holds.
            SingletonBase<ServiceFactory>.Instance.CommonTrackItemService.NotifySelected(selectedList);
        }
    }
}

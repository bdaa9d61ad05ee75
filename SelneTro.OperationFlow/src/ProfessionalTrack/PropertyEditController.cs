/*
 * Looks up each requested clip ID among all video and audio segments and sends the clips it finds
 * as a property-edit refresh event, always with ReloadEdit set. The flag for a double click is
 * copied from each request onto its edit entry.
 */
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.OperationFlow.ProfessionalTrack
{
    public class PropertyEditController : IDisposable
    {
        private Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> _actionTrackOper;

        public PropertyEditController(Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> actionTrackOper)
        {
            _actionTrackOper = actionTrackOper;
        }

        public void UpdatePropertyEdit(List<NotifyPropertyEditEntity> lstPropertyEdit)
        {
            var refreshPropertyEditEntity = new RefreshPropertyEditEntity { ReloadEdit = true };
            using (var logic = new TrackLogic())
            {
                // Video and audio segments are merged into one list, so a requested ID can match
                // either kind.
                var contentList = logic.GetSegments("").ToList();
                contentList.AddRange(logic.GetAudioSegments(""));
                foreach (var item in lstPropertyEdit)
                {
                    // The first match wins. IDs with no match, a null raw model or material marked
                    // not found are dropped without an error.
                    var content = contentList.FirstOrDefault(t => t.ID == item.Id);
                    if (content is not null && content.RawModel is not null && !content.RawModel.IsNotFound)
                    {
                        refreshPropertyEditEntity.EditItems.Add(new PropertyEditEntity(content) { DoubClick = item.DoubClick });
                    }
                }
            }
            // The event is sent even if no item survived. The task returned by the callback is not
            // awaited.
            _actionTrackOper?.Invoke(new ProfessionalTrackEventEntity
            {
                EventType = ProfessionalTrackEventType.UpdatePropertyEdit,
                EventData = refreshPropertyEditEntity
            });
        }

        /// <summary>
        /// Holds nothing that needs releasing.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

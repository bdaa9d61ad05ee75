/*
 * Carries a drag-and-drop image-add request and maps the same four fields as the batch image
 * request onto a MaterialAddEntity.
 */
using SelneTro.Models;
using SelneTro.Models.OperationFlow;
using System.Collections.Generic;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Image
{
    public class DragAddImageTrackItemDto
    {
        public List<MaterialModel> Materials { get; set; }

        public string TrackId { get; set; }

        public int BeginTime { get; set; }

        public string[] SelectedTrackItemsIds { get; set; }

        /// <summary>
        /// Materials and SelectedTrackItemsIds are shared with the entity by reference rather than
        /// copied.
        /// </summary>
        public MaterialAddEntity ConvertTMaterialAddEntity()
        {
            return new MaterialAddEntity
            {
                Materials = Materials,
                TrackId = TrackId,
                BeginTime = BeginTime,
                SelectedTrackItemsIds = SelectedTrackItemsIds
            };
        }
    }
}

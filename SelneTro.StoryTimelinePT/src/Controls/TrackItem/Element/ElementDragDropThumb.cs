/*
 * Turns a finished drag of an element item into one move request: the dragged element's model, the
 * start frame and the track under the drop point are gathered, and the element service's Move is
 * called only when each check passes.
 */
namespace SelneTro.StoryTimelinePT.Controls.TrackItem.Element
{
    using System;
    using System.Windows.Controls.Primitives;

    using SelneTro.Common.Base;
    using SelneTro.StoryTimelinePT.Controls.Draggable;
    using SelneTro.StoryTimelinePT.Dtos.TrackItem.Element;
    using SelneTro.StoryTimelinePT.Models.Track;
    using SelneTro.StoryTimelinePT.Models.TrackItem;
    using SelneTro.StoryTimelinePT.Service;

    public class ElementDragDropThumb : DragDropThumbBase<ElementTrackItem>
    {
        public override void OnDragCompletedHandler(DragCompletedEventArgs e)
        {
            ElementTrackItemModel trackItemModel = this.TargetElement.DataContext as ElementTrackItemModel;
            if (trackItemModel == null)
            {
                return;
            }

            // A start frame of -1, or a model flagged as not found, ends the drag before any track
            // lookup.
            int time = this.GetStartFrameIndex(e);
            if (trackItemModel.IsNotFound || time == -1)
            {
                return;
            }
            
            MoveElementTrackItemDto dto = new MoveElementTrackItemDto()
            {
                Time = time,
                Id = trackItemModel.Id,
                SrcTrackId = trackItemModel.TrackId,
                DestTrackId = trackItemModel.TrackId,
            };

            string destTrackId;
            TrackBaseModel destTrack = this.GetDestMaterialTrack(e, out destTrackId);
            // A found destination must be a Custom track that is not main; a null track passes
            // here, and the empty-id check below decides whether anything is sent.
            if (destTrack != null && (destTrack.TrackType != SelneTro.Models.Model.ProfessionalTrack.Enum.TrackType.Custom || destTrack.IsMain))
            {
                return;
            }

            if (!this.IsDropChanged(trackItemModel.TrackId, destTrackId, e))
            {
                return;
            }

            if (!string.IsNullOrEmpty(destTrackId))
            {
                dto.DestTrackId = destTrackId;
                SingletonBase<ServiceFactory>.Instance.ElementTrackItemService.Move(dto);
            }
        }
    }
}

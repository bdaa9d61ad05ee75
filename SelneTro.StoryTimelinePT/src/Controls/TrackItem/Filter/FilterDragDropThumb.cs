/*
 * Turns a finished drag of a filter item into one move request: it collects the dragged element's
 * model, the new start frame and the track under the drop point, and calls the filter service's
 * Move only when every check passes.
 */
namespace SelneTro.StoryTimelinePT.Controls.TrackItem.Filter
{
    using System;
    using System.Windows.Controls.Primitives;

    using SelneTro.Common.Base;
    using SelneTro.StoryTimelinePT.Controls.Draggable;
    using SelneTro.StoryTimelinePT.Dtos.TrackItem.Filter;
    using SelneTro.StoryTimelinePT.Models.Track;
    using SelneTro.StoryTimelinePT.Models.TrackItem;
    using SelneTro.StoryTimelinePT.Service;

    public class FilterDragDropThumb : DragDropThumbBase<FilterTrackItem>
    {
        public override void OnDragCompletedHandler(DragCompletedEventArgs e)
        {
            FilterTrackItemModel trackItemModel = this.TargetElement.DataContext as FilterTrackItemModel;
            if (trackItemModel == null)
            {
                return;
            }

            // A start frame of -1 or a model flagged as not found ends the drag before any track
            // is looked up.
            int time = this.GetStartFrameIndex(e);
            if (trackItemModel.IsNotFound || time == -1)
            {
                return;
            }

            MoveFilterTrackItemDto dto = new MoveFilterTrackItemDto()
            {
                Time = time,
                Id = trackItemModel.Id,
                SrcTrackId = trackItemModel.TrackId,
                DestTrackId = trackItemModel.TrackId,
            };

            string destTrackId;
            TrackBaseModel destTrack = this.GetDestMaterialTrack(e, out destTrackId);
            // A found destination has to be a Custom track that is not main, so a drop on the main
            // track is ignored.
            if (destTrack != null && (destTrack.TrackType != SelneTro.Models.Model.ProfessionalTrack.Enum.TrackType.Custom || destTrack.IsMain))
            {
                return;
            }

            if (!this.IsDropChanged(trackItemModel.TrackId, destTrackId, e))
            {
                return;
            }

            // DestTrackId still holds the source track until here; a move is sent only with a
            // non-empty destination id.
            if (!string.IsNullOrEmpty(destTrackId))
            {
                dto.DestTrackId = destTrackId;
                SingletonBase<ServiceFactory>.Instance.FilterTrackItemService.Move(dto);
            }
        }
    }
}

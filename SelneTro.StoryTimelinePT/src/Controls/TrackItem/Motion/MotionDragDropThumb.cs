/*
 * Turns a finished drag of a motion item into one move request for the motion service, sent only
 * when the frame, destination track and change checks all pass.
 */
namespace SelneTro.StoryTimelinePT.Controls.TrackItem.Motion
{
    using System;
    using System.Windows.Controls.Primitives;

    using SelneTro.Common.Base;
    using SelneTro.StoryTimelinePT.Controls.Draggable;
    using SelneTro.StoryTimelinePT.Dtos.TrackItem.Motion;
    using SelneTro.StoryTimelinePT.Models.Track;
    using SelneTro.StoryTimelinePT.Models.TrackItem;
    using SelneTro.StoryTimelinePT.Service;

    public class MotionDragDropThumb : DragDropThumbBase<MotionTrackItem>
    {
        public override void OnDragCompletedHandler(DragCompletedEventArgs e)
        {
            MotionTrackItemModel trackItemModel = this.TargetElement.DataContext as MotionTrackItemModel;
            if (trackItemModel == null)
            {
                return;
            }

            // -1 from GetStartFrameIndex means no usable start frame.
            int time = this.GetStartFrameIndex(e);
            if (trackItemModel.IsNotFound || time == -1)
            {
                return;
            }

            MoveMotionTrackItemDto dto = new MoveMotionTrackItemDto()
            {
                Time = time,
                Id = trackItemModel.Id,
                SrcTrackId = trackItemModel.TrackId,
                DestTrackId = trackItemModel.TrackId,
            };

            string destTrackId;
            TrackBaseModel destTrackModel = this.GetDestMaterialTrack(e, out destTrackId);
            // A found destination must be Custom and not main; a null track model still passes
            // when an id was returned, and the empty-id check below then decides.
            if (destTrackModel != null && (destTrackModel.TrackType != SelneTro.Models.Model.ProfessionalTrack.Enum.TrackType.Custom || destTrackModel.IsMain))
            {
                return;
            }

            // When the base class reports the drop as unchanged, nothing is sent.
            if (!this.IsDropChanged(trackItemModel.TrackId, destTrackId, e))
            {
                return;
            }

            // The DTO starts with the source track as destination and is sent only after a
            // non-empty id replaces it.
            if (!string.IsNullOrEmpty(destTrackId))
            {
                dto.DestTrackId = destTrackId;
                SingletonBase<ServiceFactory>.Instance.MotionTrackItemService.Move(dto);
            }
        }
    }
}

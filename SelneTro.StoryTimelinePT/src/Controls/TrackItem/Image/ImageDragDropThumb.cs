/*
 * Turns a finished drag of an image item into a move request, with two paths chosen by whether the
 * item's source track is the main track. Both paths need a valid start frame, a found source
 * track, a destination that is Custom or unresolved, and a drop that counts as changed. Items
 * leaving the main track for another track must also pass the track command service's check before
 * MainMove is called.
 */
namespace SelneTro.StoryTimelinePT.Controls.TrackItem.Image
{
    using System;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    using SelneTro.Common.Base;
    using SelneTro.StoryTimelinePT.Controls.Draggable;
    using SelneTro.StoryTimelinePT.Dtos.TrackItem.Image;
    using SelneTro.StoryTimelinePT.Models.Track;
    using SelneTro.StoryTimelinePT.Models.TrackItem;
    using SelneTro.StoryTimelinePT.Service;

    public class ImageDragDropThumb : DragDropThumbBase<ImageTrackItem>
    {
        public override void OnDragCompletedHandler(DragCompletedEventArgs e)
        {
            ImageTrackItemModel trackItemModel = this.TargetElement.DataContext as ImageTrackItemModel;
            if (trackItemModel == null)
            {
                return;
            }

            int time = this.GetStartFrameIndex(e);
            if (trackItemModel.IsNotFound || time == -1)
            {
                return;
            }

            // The source track's model is needed to choose between the two move paths below, so a
            // missing one ends the drag.
            MaterialTrackModel srcTrackModel = SingletonBase<ServiceFactory>.Instance.MaterialTrackService.GetTrackById(trackItemModel.TrackId);
            if (srcTrackModel == null)
            {
                return;
            }

            string destTrackId;
            TrackBaseModel destTrack = this.GetDestMaterialTrack(e, out destTrackId);
            // Unlike most other item kinds, an image may land on a main track as long as it is
            // Custom; only the type is checked.
            if (destTrack != null && destTrack.TrackType != SelneTro.Models.Model.ProfessionalTrack.Enum.TrackType.Custom)
            {
                return;
            }

            if (!this.IsDropChanged(trackItemModel.TrackId, destTrackId, e))
            {
                return;
            }

            // Items on the main track go through MainMove, all others through the plain Move.
            if (srcTrackModel.IsMain)
            {
                MainMoveImageTrackItemDto dto = new MainMoveImageTrackItemDto()
                {
                    Time = time,
                    Id = trackItemModel.Id,
                    SrcTrackId = trackItemModel.TrackId,
                    DestTrackId = trackItemModel.TrackId,
                };
                if (!string.IsNullOrEmpty(destTrackId))
                {
                    dto.DestTrackId = destTrackId;
                    // The attach-track check runs only when the destination differs from the
                    // source, so moving within the same track skips it.
                    if (dto.SrcTrackId != dto.DestTrackId && !SingletonBase<ServiceFactory>.Instance.TrackCommandService.CheckMainTrackCanMoveToAttachTrack(
                        dto.Id, 
                        dto.Time, 
                        dto.DestTrackId))
                    {
                        return;
                    }

                    SingletonBase<ServiceFactory>.Instance.ImageTrackItemService.MainMove(dto);
                }
            }
            else
            {
                MoveImageTrackItemDto dto = new MoveImageTrackItemDto()
                {
                    Time = time,
                    Id = trackItemModel.Id,
                    SrcTrackId = trackItemModel.TrackId,
                    DestTrackId = trackItemModel.TrackId,
                };

                if (!string.IsNullOrEmpty(destTrackId))
                {
                    dto.DestTrackId = destTrackId;
                    SingletonBase<ServiceFactory>.Instance.ImageTrackItemService.Move(dto);
                }
            }
        }
    }
}

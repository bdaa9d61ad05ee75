/*
 * Handles the end of a video clip drag by checking the clip's model, the drop frame, the source
 * track and the destination track, then sending one move command through the service factory.
 * Clips from the main track go through MainMove, and a move to another track must first pass an
 * attach-track check. Clips from other tracks go through an ordinary Move. Any failed check
 * returns early and nothing changes.
 */
using SelneTro.Common.Base;
using SelneTro.Controls;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.StoryTimelinePT.Controls.Draggable;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Video;
using SelneTro.StoryTimelinePT.Helper;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using SelneTro.StoryTimelinePT.Service;
using System.Windows.Controls.Primitives;

namespace SelneTro.StoryTimelinePT.Controls.TrackItem.Video
{
    /// <summary>
    /// Drag thumb for video clips. A drop becomes a main-track move or an ordinary move, depending
    /// on the source track.
    /// </summary>
    public class VideoDragDropThumb : DragDropThumbBase<VideoTrackItem>
    {
        #region 拖动完成事件

        /// <summary>
        /// 拖动完成事件
        /// </summary>
        /// <param name="e">DragCompletedEventArgs</param>
        public override void OnDragCompletedHandler(DragCompletedEventArgs e)
        {
            // Only a target bound to a VideoTrackItemModel is handled; any other data context ends
            // the drag with no change.
            if (TargetElement.DataContext is not VideoTrackItemModel trackItemBaseModel)
            {
                return;
            }

            var startFrameIndex = GetStartFrameIndex(e);
            // A start frame of -1 marks an invalid drop position.
            if (trackItemBaseModel.IsNotFound || startFrameIndex == -1)
            {
                return;
            }

            // The source track is looked up by the model's current track id, and a drop is ignored
            // if the service does not know that track.
            var srcMaterialTrackModel = SingletonBase<ServiceFactory>.Instance.MaterialTrackService
                .GetTrackById(trackItemBaseModel.TrackId);
            if (srcMaterialTrackModel == null)
            {
                return;
            }

            var destMaterialTrackModel = GetDestMaterialTrack(e, out var destTrackId);
            // A null destination, dropped outside any track, passes here; only a known
            // non-professional track rejects the drop.
            if (destMaterialTrackModel is { TrackType: not TrackType.Professional })
            {
                return;
            }

            // When IsDropChanged reports no change for the source and destination track ids and
            // this drag, no command is sent.
            if (!IsDropChanged(trackItemBaseModel.TrackId, destTrackId, e))
            {
                return;
            }

            if (srcMaterialTrackModel.IsMain)
            {
                // The destination defaults to the source track; with no destination id no move is
                // issued.
                var mainMoveVideoTrackItemDto = new MainMoveVideoTrackItemDto
                {
                    Time = startFrameIndex,
                    Id = trackItemBaseModel.Id,
                    SrcTrackId = trackItemBaseModel.TrackId,
                    DestTrackId = trackItemBaseModel.TrackId
                };
                if (!string.IsNullOrEmpty(destTrackId))
                {
                    // From here the DTO points at the real destination, so the attach check below
                    // only runs when the clip leaves its own track.
                    mainMoveVideoTrackItemDto.DestTrackId = destTrackId;

                    // 校验主轨道项能否移动到目标附属轨道
                    if (mainMoveVideoTrackItemDto.SrcTrackId != mainMoveVideoTrackItemDto.DestTrackId
                        && !SingletonBase<ServiceFactory>.Instance
                        .TrackCommandService
                        .CheckMainTrackCanMoveToAttachTrack(mainMoveVideoTrackItemDto.Id,
                            mainMoveVideoTrackItemDto.Time,
                            mainMoveVideoTrackItemDto.DestTrackId))
                    {
                        return;
                    }

                    // Reached either for a move within the same track or after the service has
                    // allowed the move to another track.
                    SingletonBase<ServiceFactory>.Instance.VideoTrackItemService.MainMove(mainMoveVideoTrackItemDto);
                    return;
                }
            }
            else
            {
                // A clip from a non-main track gets no attach-track check; like the main branch,
                // the DTO is sent only when a destination id exists.
                var moveVideoTrackItemDto = new MoveVideoTrackItemDto
                {
                    Time = startFrameIndex,
                    Id = trackItemBaseModel.Id,
                    SrcTrackId = trackItemBaseModel.TrackId,
                    DestTrackId = trackItemBaseModel.TrackId
                };
                if (!string.IsNullOrEmpty(destTrackId))
                {
                    moveVideoTrackItemDto.DestTrackId = destTrackId;
                    SingletonBase<ServiceFactory>.Instance.VideoTrackItemService.Move(moveVideoTrackItemDto);
                }
            }
        }

        #endregion
    }
}

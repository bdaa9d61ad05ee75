/*
 * Turns a finished drag of a text item into a move on the text service, splitting video text that
 * touches the main track from ordinary text. OnDragCompletedHandler gathers the start frame,
 * source track and destination, rejects the drop if any is missing or unchanged, and hands off to
 * one of two private helpers. Each helper builds the DTO and applies its own destination-type rule
 * before calling MainTrackMove or Move.
 */
namespace SelneTro.StoryTimelinePT.Controls.TrackItem.Text
{
    using System;
    using System.Windows.Controls.Primitives;

    using SelneTro.Common.Base;
    using SelneTro.StoryTimelinePT.Controls.Draggable;
    using SelneTro.StoryTimelinePT.Dtos.TrackItem.Text;
    using SelneTro.StoryTimelinePT.Models.Track;
    using SelneTro.StoryTimelinePT.Models.TrackItem;
    using SelneTro.StoryTimelinePT.Service;

    public class TextDragDropThumb : DragDropThumbBase<TextTrackItem>
    {
        public override void OnDragCompletedHandler(DragCompletedEventArgs e)
        {
            TextTrackItemModel trackItemModel = this.TargetElement.DataContext as TextTrackItemModel;
            if (trackItemModel == null)
            {
                return;
            }

            int startFrameIndex = this.GetStartFrameIndex(e);
            MaterialTrackModel srcTrackModel = SingletonBase<ServiceFactory>.Instance.MaterialTrackService.GetTrackById(trackItemModel.TrackId);
            string destTrackId;
            TrackBaseModel destTrackModel = this.GetDestMaterialTrack(e, out destTrackId);
            // Unlike the other thumbs, all lookups happen before any check, and an empty
            // destination id ends the drag here rather than after the change test.
            if (trackItemModel.IsNotFound || startFrameIndex == -1 || srcTrackModel == null || string.IsNullOrEmpty(destTrackId))
            {
                return;
            }

            if (!this.IsDropChanged(trackItemModel.TrackId,destTrackId, e))
            {
                return;
            }

            // The main-track path is taken for video text whose source or found destination is
            // main, e.g. video text dragged from the main track onto a Custom attached track; that
            // case must also pass the attach-track check.
            if (trackItemModel.IsVideoText && (srcTrackModel.IsMain || (destTrackModel != null && destTrackModel.IsMain)))
            {
                if (destTrackModel != null && !destTrackModel.IsMain && !SingletonBase<ServiceFactory>.Instance.TrackCommandService.CheckMainTrackCanMoveToAttachTrack(trackItemModel.Id, startFrameIndex, destTrackModel.Id))
                {
                    return;
                }

                this.MainTrackVideoTextMove(trackItemModel, startFrameIndex, destTrackModel, destTrackId);
            }
            else
            {
                this.NormalTextDragMove(trackItemModel, startFrameIndex, destTrackModel, destTrackId);
            }
        }

        private void NormalTextDragMove(TextTrackItemModel textTrackItemModel, int toTime, TrackBaseModel destTrack, string trackId)
        {
            MoveTextTrackItemDto dto = new MoveTextTrackItemDto()
            {
                Time = toTime,
                Id = textTrackItemModel.Id,
                SrcTrackId = textTrackItemModel.TrackId,
                DestTrackId = textTrackItemModel.TrackId,
            };
            // Ordinary text may land only on a non-main Custom track, or where no track model was
            // found.
            if (destTrack != null && (destTrack.TrackType != SelneTro.Models.Model.ProfessionalTrack.Enum.TrackType.Custom || destTrack.IsMain))
            {
                return;
            }

            dto.DestTrackId = trackId;
            SingletonBase<ServiceFactory>.Instance.TextTrackItemService.Move(dto);
        }
        
        private void MainTrackVideoTextMove(TextTrackItemModel textTrackItemModel, int toTime, TrackBaseModel destTrack, string trackId)
        {
            MoveTextTrackItemDto dto = new MoveTextTrackItemDto()
            {
                Time = toTime,
                Id = textTrackItemModel.Id,
                SrcTrackId = textTrackItemModel.TrackId,
                DestTrackId = textTrackItemModel.TrackId,
            };
            // Here only the type is checked, so a main track that is Custom is accepted.
            if (destTrack != null && destTrack.TrackType != SelneTro.Models.Model.ProfessionalTrack.Enum.TrackType.Custom)
            {
                return;
            }

            dto.DestTrackId = trackId;
            SingletonBase<ServiceFactory>.Instance.TextTrackItemService.MainTrackMove(dto);
        }
    }
}

/*
 * Drag thumb for transition items that moves a transition onto a new pair of neighbouring items.
 * Drag and drop events raised on the thumb are forwarded to the MaterialDragOverlay handlers of
 * the owning material track. When a drag ends, the item pair under the mouse is worked out from
 * the hovered item and which half of it the pointer is over, and the transition service's Move is
 * called only if the pair differs and the destination is a Custom track. Dispose detaches the four
 * forwarding handlers after the base cleanup.
 */
namespace SelneTro.StoryTimelinePT.Controls.TrackItem.Transition
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using SelneTro.Common.Base;
    using SelneTro.StoryTimelinePT.Controls.Draggable;
    using SelneTro.StoryTimelinePT.Controls.Track;
    using System.Windows.Media;
    using SelneTro.StoryTimelinePT.Dtos.TrackItem.Transition;
    using SelneTro.StoryTimelinePT.Models.Track;
    using SelneTro.StoryTimelinePT.Models.TrackItem;
    using SelneTro.StoryTimelinePT.Service;
    using SelneTro.StoryTimelinePT.UiHelper;
    using SelneTro.StoryTimelinePT.ViewModels;

    public class TransitionDragDropThumb : DragDropThumbBase<TransitionTrackItem>, IDisposable
    {
        private MaterialTrack _materialTrack;

        public TransitionDragDropThumb(MaterialTrack materialTrack)
        {
            this.Drop += this.TransitionDragDropThumb_Drop;
            this.DragEnter += this.TransitionDragDropThumb_DragEnter;
            this.DragLeave += this.TransitionDragDropThumb_DragLeave;
            this.DragOver += this.TransitionDragDropThumb_DragOver;
            // _materialTrack may be null; every forwarder uses ?. so events are then ignored.
            this._materialTrack = materialTrack;
        }

        private void TransitionDragDropThumb_Drop(object sender, DragEventArgs e)
        {
            this._materialTrack?.MaterialDragOverlay.TrackItemControl_Drop(sender, e);
        }

        private void TransitionDragDropThumb_DragEnter(object sender, DragEventArgs e)
        {
            this._materialTrack?.MaterialDragOverlay.TrackItemControl_DragEnter(sender, e);
        }

        private void TransitionDragDropThumb_DragLeave(object sender, DragEventArgs e)
        {
            this._materialTrack?.MaterialDragOverlay.TrackItemControl_DragLeave(sender, e);
        }

        private void TransitionDragDropThumb_DragOver(object sender, DragEventArgs e)
        {
            this._materialTrack?.MaterialDragOverlay.TrackItemControl_DragOver(sender, e);
        }

        public override void OnDragCompletedHandler(DragCompletedEventArgs e)
        {
            TransitionTrackItemModel trackItemModel = this.TargetElement.DataContext as TransitionTrackItemModel;
            if (trackItemModel == null)
            {
                return;
            }

            // A frame of -1 ends the drag; otherwise the value goes nowhere, since the DTO places
            // the transition by its item pair.
            int time = this.GetStartFrameIndex(e);
            if (time == -1)
            {
                return;
            }

            Tuple<string, string> trackItemIds = this.GetTransitionTrackItemIds();
            if (trackItemIds == null)
            {
                return;
            }

            MoveTransitionTrackItemDto dto = new MoveTransitionTrackItemDto()
            {
                Id = trackItemModel.Id,
                FirstTrackItemId = trackItemIds.Item1,
                SecondTrackItemId = trackItemIds.Item2,
                SrcTrackId = trackItemModel.TrackId,
                DestTrackId = trackItemModel.TrackId,
            };

            // Dropping back between the same two items is not a move, so nothing is sent.
            if (trackItemModel.FirstTrackItemId == dto.FirstTrackItemId && trackItemModel.SecondTrackItemId == dto.SecondTrackItemId)
            {
                return;
            }

            TimeLineVm destTimeLineVm;
            TrackBaseModel destTrack = this.GetDestTrack(out destTimeLineVm);
            // Unlike the other thumbs, a transition needs a found destination track, and it must
            // be Custom; a main track of that type is accepted.
            if (destTrack == null || destTrack.TrackType != SelneTro.Models.Model.ProfessionalTrack.Enum.TrackType.Custom)
            {
                return;
            }

            // The hit-tested track's id is used for the change test and the DTO, not an id from
            // GetDestMaterialTrack.
            if (!this.IsDropChanged(trackItemModel.TrackId, destTrack.Id, e))
            {
                return;
            }

            dto.DestTrackId = destTrack.Id;
            SingletonBase<ServiceFactory>.Instance.TransitionTrackItemService.Move(dto);
        }

        /// <summary>
        /// Works out which two adjacent items the transition would sit between, from the item under
        /// the mouse: a transition there gives its own pair; otherwise the left half of an item
        /// pairs it with the item ending one frame before it starts, and the right half with the
        /// item starting one frame after it ends. Only video, image and text neighbours count, and
        /// null comes back at any missing step.
        /// </summary>
        private Tuple<string, string> GetTransitionTrackItemIds()
        {
            ////检查具体由做左侧的那个素材，由哪个具体轨道承载
            TrackPanel trackPanel = VisualHelper.FindVisualParent<TrackPanel>(this.TargetElement);
            if (trackPanel == null)
            {
                return null;
            }

            Point mousePosition = Mouse.GetPosition(trackPanel);
            HitTestResult hit = System.Windows.Media.VisualTreeHelper.HitTest(trackPanel, mousePosition);
            if (hit == null)
            {
                return null;
            }

            TrackItemBase trackItem = VisualHelper.FindVisualParent<TrackItemBase>(hit.VisualHit);
            if (trackItem == null)
            {
                return null;
            }

            object destData = trackItem.DataContext;
            var destTrackItemBaseModel = destData as TrackItemBaseModel;
            if (destTrackItemBaseModel == null)
            {
                return null;
            }

            TransitionTrackItemModel destTransitionTrackItemModel = destTrackItemBaseModel as TransitionTrackItemModel;
            if (destTransitionTrackItemModel != null)
            {
                // Dropping onto another transition takes over its pair as is.
                return new Tuple<string, string>(destTransitionTrackItemModel.FirstTrackItemId, destTransitionTrackItemModel.SecondTrackItemId);
            }

            // Neighbours are searched only in the hovered item's own track, looked up by its
            // TrackId.
            MaterialTrackModel materialTrackModel = SingletonBase<ServiceFactory>
                                                        .Instance.MaterialTrackService
                                                        .GetTrackById(destTrackItemBaseModel.TrackId);
            if (materialTrackModel == null)
            {
                return null;
            }

            Point position = Mouse.GetPosition(trackItem);
            // Example: a hovered item spanning frames 100 to 199 with the pointer left of centre
            // looks for an item ending at frame 99 and returns (that id, hovered id); right of
            // centre it looks for one starting at frame 200 and returns (hovered id, that id).
            if (position.X < trackItem.ActualWidth / 2)
            {
                var startTrackItemModel = materialTrackModel.TrackItems.FirstOrDefault(s =>
                    s.TrackEndFrameIndex == destTrackItemBaseModel.TrackStartFrameIndex - 1 &&
                    (s.TrackItemType == SelneTro.Models.Model.ProfessionalTrack.Enum.TrackItemType.VideoType
                    || s.TrackItemType == SelneTro.Models.Model.ProfessionalTrack.Enum.TrackItemType.ImageType
                    || s.TrackItemType == SelneTro.Models.Model.ProfessionalTrack.Enum.TrackItemType.TextType));

                if (startTrackItemModel != null)
                {
                    return new Tuple<string, string>(startTrackItemModel.Id, destTrackItemBaseModel.Id);
                }

                return null;
            }
            else
            {
                var endTrackItemModel = materialTrackModel.TrackItems.FirstOrDefault(
                    s => s.TrackStartFrameIndex == destTrackItemBaseModel.TrackEndFrameIndex + 1 &&
                    (s.TrackItemType == SelneTro.Models.Model.ProfessionalTrack.Enum.TrackItemType.VideoType
                     || s.TrackItemType == SelneTro.Models.Model.ProfessionalTrack.Enum.TrackItemType.ImageType
                     || s.TrackItemType == SelneTro.Models.Model.ProfessionalTrack.Enum.TrackItemType.TextType));

                if (endTrackItemModel != null)
                {
                    return new Tuple<string, string>(destTrackItemBaseModel.Id, endTrackItemModel.Id);
                }

                return null;
            }
        }

        /// <summary>
        /// The handlers attached in the constructor are removed so the thumb no longer forwards to
        /// the material track.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            this.Drop -= this.TransitionDragDropThumb_Drop;

            this.DragEnter -= this.TransitionDragDropThumb_DragEnter;

            this.DragLeave -= this.TransitionDragDropThumb_DragLeave;

            this.DragOver -= this.TransitionDragDropThumb_DragOver;
        }
    }
}

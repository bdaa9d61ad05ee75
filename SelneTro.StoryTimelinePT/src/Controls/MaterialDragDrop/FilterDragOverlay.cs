/*
 * Decides whether a drag onto the current video or image track item is handled by that item
 * instead of the normal preview, reading state from the MaterialDragOverlay it wraps. When the
 * check passes, both public methods flag the track item as dragged over and hide the preview
 * StackPanel; otherwise they return false.
 */
using SelneTro.StoryTimelinePT.Controls.Track;
using SelneTro.StoryTimelinePT.Models.Track;
using System.Linq;

namespace SelneTro.StoryTimelinePT.Controls.MaterialDragDrop
{
    internal class FilterDragOverlay
    {
        private MaterialDragOverlay _materialDragOverlay;
        public FilterDragOverlay(MaterialDragOverlay materialDragOverlay)
        {
            this._materialDragOverlay = materialDragOverlay;
        }

        private bool IsFilterDragOverVideoImageTrackItem()
        {
            // Applies only while a video or image track item is set on the overlay.
            var trackItemDataModel = _materialDragOverlay.VideoImageTrackItem;
            var materialModelList = _materialDragOverlay.MaterialModelList;
            //视频轨道：拖动占位符时进行跳转。图片轨道：拖动占位符时进行跳转
            if (trackItemDataModel != null)
            {
                // Only the first dragged material decides; the others are ignored.
                var material = materialModelList?.FirstOrDefault();
                if (material != null && (material._Type == SelneTro.Models.MaterialType.Find || material._Type == SelneTro.Models.MaterialType.Recording || material._Type == SelneTro.Models.MaterialType.Image))
                {
                    // Any stored snap frame index is cleared whenever the check passes.
                    _materialDragOverlay.AutoAdsorptionFrameIndex = null;
                    return true;
                }
            }
            return false;
        }

        public bool FilterDragOverVideoImage()
        {
            if (!IsFilterDragOverVideoImageTrackItem())
            {
                return false;
            }

            var stackPanel = this._materialDragOverlay.StackPanel;
            this._materialDragOverlay.VideoImageTrackItem.DragOver = true;
            stackPanel.Visibility = System.Windows.Visibility.Hidden;
            return true;
        }

        /// <summary>
        /// Same steps as FilterDragOverVideoImage, for the drag-enter case.
        /// </summary>
        public bool DragEnterVideoImage()
        {
            if (!IsFilterDragOverVideoImageTrackItem())
            {
                return false;
            }
            this._materialDragOverlay.VideoImageTrackItem.DragOver = true;
            this._materialDragOverlay.StackPanel.Visibility = System.Windows.Visibility.Hidden;
            return true;
        }
    }
}

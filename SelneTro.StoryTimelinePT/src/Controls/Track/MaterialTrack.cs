/*
 * A track control that hands its drag-and-drop work to a MaterialDragOverlay created for itself in
 * the constructor. MaterialCount reads the overlay's material list, and drag enter, event removal
 * and disposal are all forwarded to it. Because Dispose is an explicit interface member, callers
 * must go through IDisposable to release the overlay.
 */
using System;
using System.Windows;
using SelneTro.StoryTimelinePT.Controls.MaterialDragDrop;

namespace SelneTro.StoryTimelinePT.Controls.Track
{
    public class MaterialTrack : TrackItemControl, IDisposable
    {
        private MaterialDragOverlay _materialDragOverlay;
        
        public MaterialTrack()
        {
            _materialDragOverlay = new MaterialDragOverlay(this);
        }

        public MaterialDragOverlay MaterialDragOverlay => _materialDragOverlay;

        public int MaterialCount => MaterialDragOverlay.MaterialModelList.Count;

        public void DoDragEnter(object sender, DragEventArgs e)
        {
            MaterialDragOverlay?.TrackItemControl_DragEnter(sender, e);
        }
        
        public void RemoveDragDropEvent()
        {
            _materialDragOverlay.RemoveDragDropEvent();
        }

        //实现Dispose方法
        void IDisposable.Dispose()
        {
            _materialDragOverlay.Dispose();
        }
    }
}

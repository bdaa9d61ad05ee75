/*
 * An audio track control that hands all of its drag-and-drop work to an AudioDragOverlay, which
 * the constructor builds around the track itself. The material count, drag-enter handling, event
 * removal and disposal are each forwarded to that one overlay. Dispose can only be reached through
 * an IDisposable reference.
 */
using System;
using System.Windows;
using SelneTro.StoryTimelinePT.Controls.MaterialDragDrop;

namespace SelneTro.StoryTimelinePT.Controls.Track
{
    public class AudioTrack : TrackItemControl, IDisposable
    {
        private readonly AudioDragOverlay _audioDragOverlay;

        public AudioTrack()
        {
            _audioDragOverlay = new AudioDragOverlay(this);
        }

        public AudioDragOverlay AudioDragOverlay => _audioDragOverlay;

        public int MaterialCount => AudioDragOverlay.MaterialModelList.Count;

        public void DoDragEnter(object sender, DragEventArgs e)
        {
            AudioDragOverlay?.TrackItemControl_DragEnter(sender, e);
        }

        public void RemoveDragDropEvent()
        {
            _audioDragOverlay.RemoveDragDropEvent();
        }

        //实现Dispose方法
        void IDisposable.Dispose()
        {
            _audioDragOverlay.Dispose();
        }
    }
}

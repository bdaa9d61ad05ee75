/*
 * The shell's drop entry point. It acts only on file-list drops and picks a handler from the type
 * of the element that raised the event. A TimeLineView goes to TimeLineDrop with the drop
 * position, and a MaterialMainView goes to MaterialDrop. Drops on other targets are ignored, and
 * any exception from either path is logged as a warning.
 */
using System;
using System.Windows;
using WelteTra.Modules.StoryModule;
using WelteTra.Shell;
using SelneTro.DependencyInjection;
using SelneTro.Models.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.MaterialModule;
using SelneTro.MaterialModule.ViewModels;
using SelneTro.StoryTimeline.TimeLine.Media;

namespace WelteTra.DropCenter
{
    class ShellViewDrop
    {
        internal static void Drop(object sender, System.Windows.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                HandleDropFile(e);
            }
        }

        static void HandleDropFile(DragEventArgs e)
        {
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
            var logger = ApplicationServiceExtensions.GetService<ILog>(Application.Current);
            // Uses e.Source, not sender, so the dispatch follows the element the drop originated
            // on.
            FrameworkElement target = e.Source as FrameworkElement;
            try
            {
                if (target is TimeLineView)
                {
                    MediaPanel mediaPanel = (target as TimeLineView).timeLineControl.MediaPanel;
                    // The point is taken relative to the timeline's MediaPanel, because that is
                    // the coordinate space later sent with the AddToTimeline message.
                    var p = e.GetPosition(mediaPanel);
                    TimeLineDrop.HandleDropFile(target, files, p);
                }
                else if (target is MaterialMainView)
                {
                    MaterialDrop.HandleDropFile(target, files);
                }
            }
            catch (Exception ex)
            {
                logger?.Log(LogType.Warn, "DropFile Fail.", ex);
            }
        }
    }
}

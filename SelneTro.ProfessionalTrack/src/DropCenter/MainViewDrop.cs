using SelneTro.Bll.Services;
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.MaterialModule;
using SelneTro.MaterialModule.ViewModels;
using SelneTro.Models;
using SelneTro.Models.Model;
using SelneTro.StoryTimelinePT.Views;
using SelneTro.UICommon.Dialog;
using MVVMLight.Messaging;
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using EnumType = SelneTro.Models.Model.EnumType;

namespace SelneTro.ProfessionalTrack.DropCenter
{
    internal class MainViewDrop
    {
        /// <summary>
        /// Only file drops are handled; other data formats are ignored.
        /// </summary>
        internal static void Drop(DependencyObject sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                HandleDropFile(sender, e);
            }
 
        }
        /// <summary>
        /// Sends files to the timeline or the media library depending on the element that received
        /// the drop; drops on other elements do nothing.
        /// </summary>
        static void HandleDropFile(DependencyObject dragSource, DragEventArgs e)
        {
            string[] fileDrop = (string[])e.Data.GetData(DataFormats.FileDrop);
            ILog logger = Application.Current.GetService<ILog>();
            FrameworkElement element = FindDropView(e.OriginalSource as DependencyObject);
            try
            {
                if (element is TimeLineView)
                {
                    TimeLineDrop.HandleDropFile(fileDrop, materials =>
                    {
                        Messenger.Default.Send(Tuple.Create(materials, e), EnumType.MessageTokenType.IngestTimelineClipFinish);
                    });
                }
                else if (element is MaterialMainView)
                {

                    MaterialDrop.HandleDropFile(element, fileDrop);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so a failed drop does not reach the UI
                // thread.
                logger?.Log(LogType.Error, "DropFile Fail.", ex);
            }
        }

        /// <summary>
        /// The timeline or library view that holds the element the files were dropped on, found by
        /// walking up from it; null when the drop was on neither. (At the window, e.Source is the
        /// innermost logical element under the mouse, not the view that holds it.)
        /// </summary>
        static FrameworkElement FindDropView(DependencyObject element)
        {
            while (element != null && !(element is TimeLineView) && !(element is MaterialMainView))
            {
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return element as FrameworkElement;
        }
    }
}

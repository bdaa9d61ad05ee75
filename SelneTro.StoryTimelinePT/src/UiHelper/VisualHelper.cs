/*
 * Extension helpers walk WPF visual and logical trees to find ancestors or descendants of a given
 * type, and DoEvents lets queued dispatcher work run before returning. Two DataTemplateSelectors
 * pick a template from their settable DataTemplate properties by reading the track type or track
 * item type from the bound model.
 */
using SelneTro.StoryTimelinePT.Models.Track;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace SelneTro.StoryTimelinePT.UiHelper {
    public static class VisualHelper {
        /// <summary>
        /// Analyses the visual tree to find the specified parent.
        /// </summary>
        /// <typeparam name="T">The type of the parent being found.</typeparam>
        /// <param name="obj">The child object whose ancestors are being analysed.</param>
        /// <returns>The object of type T, otherwise null.</returns>
        public static T FindVisualParent<T>(this DependencyObject obj) where T : DependencyObject {
            // Starts with obj itself, so obj is returned when it is already a T; the walk ends
            // with null once it reaches a null or non-Visual parent.
            while (obj is Visual) {
                if (obj is T correctlyTyped)
                    return correctlyTyped;
                obj = VisualTreeHelper.GetParent(obj);
            }
            return null;
        }

        /// <summary>
        /// Analyze the visual tree to find the visual children.
        /// </summary>
        /// <typeparam name="T">The type of the child being found.</typeparam>
        /// <param name="obj">The parent object whose children are being analysed.</param>
        /// <returns>The object of type T, otherwise null.</returns>
        public static IList<T> FindVisualChild<T>(this DependencyObject obj) where T : UIElement {
            // One list is shared by the whole recursion so every match lands in a single result,
            // in depth-first order.
            List<T> tTemp = new List<T>();
            FindVisualChild<T>(obj, tTemp);
            return tTemp;
        }

        /// <summary>
        /// The T children of obj, as FindVisualChild finds them.
        /// </summary>
        public static IList<T> GetChilds<T>(this DependencyObject obj) where T : UIElement => FindVisualChild<T>(obj);

        /// <summary>
        /// obj itself is never tested. A matching child is added and its own subtree is skipped, so
        /// a T nested inside another T is not returned. Example: a Grid holding a Border around
        /// TextBlock A, then TextBlock B, gives [A, B] for TextBlock.
        /// </summary>
        static void FindVisualChild<T>(DependencyObject obj, IList<T> list) where T : UIElement {
            int count = VisualTreeHelper.GetChildrenCount(obj);
            for (int i = 0; i < count; ++i) {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child is T correctlyTyped) {
                    //找到一个
                    list.Add(correctlyTyped);
                }
                else {
                    FindVisualChild<T>(child, list);
                }
            }
        }

        /// <summary>
        /// Same loop as FindVisualParent but climbs the logical tree; it still stops at the first
        /// parent that is not a Visual, so a logical parent that is a content element ends the
        /// search with null.
        /// </summary>
        public static T GetParent<T>(DependencyObject obj) where T : DependencyObject {
            while (obj is Visual) {
                if (obj is T correctlyTyped)
                    return correctlyTyped;
                obj = LogicalTreeHelper.GetParent(obj);
            }
            return null;
        }

        /// <summary>
        /// Runs a nested dispatcher loop on the current thread and queues ExitFrame at Background
        /// priority, which is below input and render priority, so pending work of higher priority
        /// is processed before the frame ends and PushFrame returns.
        /// </summary>
        public static void DoEvents() {
            DispatcherFrame frame = new DispatcherFrame();
            DispatcherOperation exitOperation = Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrame), frame);
            Dispatcher.PushFrame(frame);
            // If PushFrame came back before the queued callback ran, the callback is aborted so it
            // does not stay in the queue.
            if (exitOperation.Status != DispatcherOperationStatus.Completed) {
                exitOperation.Abort();
            }
        }

        /// <summary>
        /// state is the frame passed to BeginInvoke; setting Continue to false makes that frame's
        /// PushFrame return.
        /// </summary>
        private static object ExitFrame(object state) {
            if (state is DispatcherFrame frame)
                frame.Continue = false;
            return null;
        }
    }

    /// <summary>
    /// Chooses a template by TrackBaseModel.TrackType; null items, other model types, Unknown and
    /// any unlisted type all get null.
    /// </summary>
    public class TrackDataTemplateSelector : System.Windows.Controls.DataTemplateSelector {
        public DataTemplate MaterialTrackDataTemplate { get; set; }
        public DataTemplate AudioTrackDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            // as yields null both for a null item and for an item of another type, which the next
            // check turns into a null template.
            var trackModel = item as TrackBaseModel;
            if (trackModel == null) {
                return null;
            }

            switch (trackModel.TrackType) {
                case SelneTro.Models.Model.ProfessionalTrack.Enum.TrackType.Unknown:
                    return null;
                case SelneTro.Models.Model.ProfessionalTrack.Enum.TrackType.Material:
                    return this.MaterialTrackDataTemplate;
                case SelneTro.Models.Model.ProfessionalTrack.Enum.TrackType.Audio:
                    return this.AudioTrackDataTemplate;
                default:
                    return null;
            }
        }
    }

    public class TrackItemDataTemplateSelector : System.Windows.Controls.DataTemplateSelector {
        public DataTemplate VideoTrackItemDataTemplate { get; set; }
        public DataTemplate ImageTrackItemDataTemplate { get; set; }
        public DataTemplate AudioTrackItemDataTemplate { get; set; }
        public DataTemplate TextTrackItemDataTemplate { get; set; }
        public DataTemplate FilterTrackItemDataTemplate { get; set; }
        public DataTemplate EffectTrackItemDataTemplate { get; set; }
        public DataTemplate TransitionTrackItemDataTemplate { get; set; }
        public DataTemplate MotionTrackItemDataTemplate { get; set; }
        public DataTemplate ElementTrackItemDataTemplate { get; set; }

        /// <summary>
        /// Selects the template for a given item in container.
        /// </summary>
        /// <param name="item">The item to customize.</param>
        /// <param name="container">container item that's context will be used to apply the template.</param>
        /// <returns></returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            // Any item that is not a TrackItemBaseModel, including null, gets a null template.
            var trackItemModel = item as SelneTro.StoryTimelinePT.Models.TrackItem.TrackItemBaseModel;
            if (trackItemModel == null) {
                return null;
            }

            // Unknown gets null, but an enum value with no case here throws
            // ArgumentOutOfRangeException, unlike the track selector, which returns null. A listed
            // type whose template property was never set also yields null.
            switch (trackItemModel.TrackItemType)
            {
                case SelneTro.Models.Model.ProfessionalTrack.Enum.TrackItemType.Unknown:
                    return null;
                case SelneTro.Models.Model.ProfessionalTrack.Enum.TrackItemType.Video:
                    return this.VideoTrackItemDataTemplate;
                case SelneTro.Models.Model.ProfessionalTrack.Enum.TrackItemType.Image:
                    return this.ImageTrackItemDataTemplate;
                case SelneTro.Models.Model.ProfessionalTrack.Enum.TrackItemType.Audio:
                    return this.AudioTrackItemDataTemplate;
                case SelneTro.Models.Model.ProfessionalTrack.Enum.TrackItemType.Text:
                    return this.TextTrackItemDataTemplate;
                case SelneTro.Models.Model.ProfessionalTrack.Enum.TrackItemType.Filter:
                    return this.FilterTrackItemDataTemplate;
                case SelneTro.Models.Model.ProfessionalTrack.Enum.TrackItemType.Effect:
                    return this.EffectTrackItemDataTemplate;
                case SelneTro.Models.Model.ProfessionalTrack.Enum.TrackItemType.Transition:
                    return this.TransitionTrackItemDataTemplate;
                case SelneTro.Models.Model.ProfessionalTrack.Enum.TrackItemType.Motion:
                    return this.MotionTrackItemDataTemplate;
                case SelneTro.Models.Model.ProfessionalTrack.Enum.TrackItemType.Element:
                    return this.ElementTrackItemDataTemplate;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}

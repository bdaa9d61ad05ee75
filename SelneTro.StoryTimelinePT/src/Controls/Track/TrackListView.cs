/*
 * An items control that wraps each track in a TrackItemControl container, plus a content control
 * carrying the same track-type, item-type and selection properties. Items that already are
 * TrackItemControl instances are shown directly; any other item gets a new TrackItemControl. The
 * ItemContainerStyle is declared to target that container type.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.StoryTimelinePT.ViewModels;

namespace SelneTro.StoryTimelinePT.Controls.Track
{
    /// <summary>
    /// Tells designers and tools that ItemContainerStyle applies to TrackItemControl.
    /// </summary>
    [System.Windows.StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(TrackItemControl))]
    public class TrackListView : System.Windows.Controls.ItemsControl
    {
        public TrackListView()
            : base()
        {
        }

        /// <summary>
        /// Returning true shows the item as is, so no new container is made for it.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TrackItemControl;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TrackItemControl();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // The base preparation runs first, and the track-specific step runs only for
            // TrackItemControl containers.
            base.PrepareContainerForItemOverride(element, item);
            if (element is TrackItemControl trackItemControl)
            {
                PrepareRepeaterItem(trackItemControl, item);
            }
        }

        private void PrepareRepeaterItem(TrackItemControl trackItemBase, object item)
        {
        }
    }

    /// <summary>
    /// Defaults match TrackItemControl: TrackType Main, IsSelected false, and no item types.
    /// </summary>
    public class TrackListViewItem : System.Windows.Controls.ContentControl
    {
        public static readonly DependencyProperty TrackTypeProperty = DependencyProperty.Register(
            "TrackType", typeof(TrackType), typeof(TrackListViewItem), new PropertyMetadata(TrackType.Main));

        public TrackType TrackType
        {
            get => (TrackType)GetValue(TrackTypeProperty);
            set => SetValue(TrackTypeProperty, value);
        }

        public static readonly DependencyProperty TrackItemTypesProperty = DependencyProperty.Register(
            "TrackItemTypes", typeof(IList<TrackItemType>), typeof(TrackListViewItem), new PropertyMetadata());

        public IList<TrackItemType> TrackItemTypes
        {
            get => (IList<TrackItemType>)GetValue(TrackItemTypesProperty);
            set => SetValue(TrackItemTypesProperty, value);
        }

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected", typeof(bool), typeof(TrackListViewItem), new PropertyMetadata(false));

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }
    }
}

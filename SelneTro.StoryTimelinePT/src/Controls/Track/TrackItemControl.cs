/*
 * A Canvas-based container for one track row. It carries the track type, allowed item types,
 * selection flag and item source as dependency properties for styles and bindings. It also gives
 * callers lazy access to the enclosing TimeLineView and that view's TimeLineVm; each is looked up
 * once and then cached.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SelneTro.Models.Interfaces.ProfessionalTrack;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.StoryTimelinePT.UiHelper;
using SelneTro.StoryTimelinePT.ViewModels;
using SelneTro.StoryTimelinePT.Views;

namespace SelneTro.StoryTimelinePT.Controls.Track
{
    public class TrackItemControl : Canvas
    {
        private TimeLineView _timeLineView;
        private TimeLineVm _timeLineVm;

        /// <summary>
        /// Defaults to Main.
        /// </summary>
        public static readonly DependencyProperty TrackTypeProperty = DependencyProperty.Register(
            "TrackType", typeof(TrackType), typeof(TrackItemControl), new PropertyMetadata(TrackType.Main));

        public TrackType TrackType
        {
            get => (TrackType)GetValue(TrackTypeProperty);
            set => SetValue(TrackTypeProperty, value);
        }

        public static readonly DependencyProperty TrackItemTypesProperty = DependencyProperty.Register(
            "TrackItemTypes", typeof(IList<TrackItemType>), typeof(TrackItemControl), new PropertyMetadata());

        public IList<TrackItemType> TrackItemTypes
        {
            get => (IList<TrackItemType>)GetValue(TrackItemTypesProperty);
            set => SetValue(TrackItemTypesProperty, value);
        }

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected", typeof(bool), typeof(TrackItemControl), new PropertyMetadata(false));

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(TrackItemControl),
            new PropertyMetadata(OnSourcesPropertyChangedCallback));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        private static void OnSourcesPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public TimeLineView TimeLineView
        {
            get
            {
                // Walks up the visual tree on first read. A null result is not cached, so the
                // lookup repeats until the control sits under a TimeLineView; after that the found
                // view stays cached.
                if (_timeLineView == null)
                {
                    _timeLineView = this.FindVisualParent<TimeLineView>();
                }

                return _timeLineView;
            }
        }

        public TimeLineVm TimeLineVm
        {
            get
            {
                // Reads TimeLineView.DataContext, so a TimeLineView must be found on first read. A
                // DataContext that is not a TimeLineVm yields null and is retried next time. Once
                // found, the view model stays cached even if the DataContext later changes.
                if (_timeLineVm == null)
                {
                    _timeLineVm = TimeLineView.DataContext as TimeLineVm;
                }

                return _timeLineVm;
            }
        }
    }
}

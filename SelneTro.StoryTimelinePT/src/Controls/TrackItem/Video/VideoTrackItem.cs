/*
 * Video kind of timeline track item built on TrackItemBase. It inherits all frame, width and
 * position handling from the base. When a non-empty image path list is assigned, it marks itself
 * as containing elements. Changes to its display start or display width are forwarded, always as a
 * pair, to the VideoTrackItemModel in its DataContext. CurrentDisplayWidth is plain storage with
 * no callback.
 */
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using System.Collections.Generic;
using System.Windows;

namespace SelneTro.StoryTimelinePT.Controls.TrackItem.Video
{
    public class VideoTrackItem : TrackItemBase
    {
        /// <summary>
        /// Fixed per class; the base class uses its own abstract property to identify the item
        /// kind.
        /// </summary>
        public override TrackItemType TrackItemType => TrackItemType.Video;

        #region 标识

        /// <summary>图片集合</summary>
        public static readonly DependencyProperty ImagePathListProperty =
            DependencyProperty.Register(name: "ImagePathList",
                propertyType: typeof(IList<string>),
                ownerType: typeof(VideoTrackItem),
                typeMetadata: new PropertyMetadata(new List<string>(), OnImagePathValueChangedHandler));

        public static readonly DependencyProperty ContainElementProperty =
            DependencyProperty.Register(name: "ContainElement",
                propertyType: typeof(bool),
                ownerType: typeof(VideoTrackItem),
                typeMetadata: new PropertyMetadata(false, OnContainElementValueChangedHandler));

        /// <summary>显示起始位置</summary>
        public static readonly DependencyProperty DisplayStartWidthProperty =
            DependencyProperty.Register(name: "DisplayStartWidth",
                propertyType: typeof(double),
                ownerType: typeof(VideoTrackItem),
                typeMetadata: new PropertyMetadata(0d, OnDisplayStartWidthPropertyChangedCallback));

        /// <summary>显示宽度</summary>
        public static readonly DependencyProperty DisplayWidthProperty =
            DependencyProperty.Register(name: "DisplayWidth",
                propertyType: typeof(double),
                ownerType: typeof(VideoTrackItem),
                typeMetadata: new PropertyMetadata(0d, OnDisplayWidthPropertyChangedCallback));

        /// <summary>当前显示宽度(包含显示起始位置)</summary>
        public static readonly DependencyProperty CurrentDisplayWidthProperty =
            DependencyProperty.Register(name: "CurrentDisplayWidth",
                propertyType: typeof(double),
                ownerType: typeof(VideoTrackItem),
                typeMetadata: new PropertyMetadata(0d));

        /// <summary>
        /// Runs only when a new list instance is assigned; adding to or removing from the existing
        /// list does not fire it.
        /// </summary>
        private static void OnImagePathValueChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not VideoTrackItem videoTrackItem)
            {
                return;
            }

            var imagePathList = (IList<string>)videoTrackItem.GetValue(ImagePathListProperty);
            // A null or empty list leaves ContainElement unchanged, so once set to true it stays
            // true as far as this class is concerned.
            if (imagePathList is { Count: > 0 })
            {
                videoTrackItem.ContainElement = true;
            }
        }

        private static void OnContainElementValueChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>图片集合</summary>
        public IList<string> ImagePathList
        {
            get => (IList<string>)GetValue(ImagePathListProperty);
            set => SetValue(ImagePathListProperty, value);
        }

        /// <summary>是否包含元素</summary>
        public bool ContainElement
        {
            get => (bool)GetValue(ContainElementProperty);
            set => SetValue(ContainElementProperty, value);
        }

        #region 视图层面的动态更新

        /// <summary>显示起始位置</summary>
        public double DisplayStartWidth
        {
            get => (double)GetValue(DisplayStartWidthProperty);
            set => SetValue(DisplayStartWidthProperty, value);
        }

        private static void OnDisplayStartWidthPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not VideoTrackItem videoTrackItem)
            {
                return;
            }

            // The tick itself is not used below, but its absence stops the update, so nothing
            // reaches the model before a TrackTimeTick is attached.
            var trackTimeTick = GetTrackTimeTick(videoTrackItem);
            if (trackTimeTick == null)
            {
                return;
            }

            if (videoTrackItem.DataContext is VideoTrackItemModel videoTrackItemModel)
            {
                // Both current values are sent together, so the model always receives a full pair
                // even though only the start changed.
                videoTrackItemModel.SetDisplayStartWidthAndDisplayWidth(videoTrackItem.DisplayStartWidth, videoTrackItem.DisplayWidth);
            }
        }

        /// <summary>显示宽度</summary>
        public double DisplayWidth
        {
            get => (double)GetValue(DisplayWidthProperty);
            set => SetValue(DisplayWidthProperty, value);
        }

        private static void OnDisplayWidthPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not VideoTrackItem videoTrackItem)
            {
                return;
            }

            // Same guard as the display-start callback: no attached tick, no model update.
            var trackTimeTick = GetTrackTimeTick(videoTrackItem);
            if (trackTimeTick == null)
            {
                return;
            }

            if (videoTrackItem.DataContext is VideoTrackItemModel videoTrackItemModel)
            {
                // Setting both properties calls the model twice, first with one new and one old
                // value. Example: start 10 then width 200 sends (10, old width), then (10, 200).
                videoTrackItemModel.SetDisplayStartWidthAndDisplayWidth(videoTrackItem.DisplayStartWidth, videoTrackItem.DisplayWidth);
            }
        }

        /// <summary>当前显示宽度(包含显示起始位置)</summary>
        public double CurrentDisplayWidth
        {
            // Unlike the two display properties above, changes here are not forwarded to the
            // model.
            get => (double)GetValue(CurrentDisplayWidthProperty);
            set => SetValue(CurrentDisplayWidthProperty, value);
        }
        #endregion

        #endregion

        #region 构造方法

        public VideoTrackItem()
        {
        }

        #endregion
    }
}

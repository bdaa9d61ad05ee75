/*
 * WPF control for one audio clip on a track, exposing a background image path, a closed flag, and
 * the clip's visible start offset and width as dependency properties. Both width callbacks send
 * the current pair of values to the bound AudioTrackItemModel together, so changing either one
 * updates both on the model. A change is skipped when the control has no TrackTimeTick or its
 * DataContext is not an AudioTrackItemModel.
 */
using System.Windows;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Controls.TrackItem.Audio
{
    /// <summary>
    /// AudioTrackItemUserControl
    /// </summary>
    public class AudioTrackItem : TrackItemBase
    {
        #region Override Props

        public override TrackItemType TrackItemType => TrackItemType.Audio;

        #endregion

        #region 依赖属性

        #region AudioImagePath  音频背景图路径

        /// <summary>
        /// Defaults to an empty path.
        /// </summary>
        public static readonly DependencyProperty AudioImagePathProperty = DependencyProperty.Register(
            nameof(AudioImagePath), typeof(string), typeof(AudioTrackItem), new PropertyMetadata(string.Empty));

        public string AudioImagePath
        {
            get => (string)GetValue(AudioImagePathProperty);
            set => SetValue(AudioImagePathProperty, value);
        }

        #endregion

        #region IsAudioClosed  音频是否已经关闭

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsAudioClosedProperty = DependencyProperty.Register(
            nameof(IsAudioClosed), typeof(bool), typeof(AudioTrackItem), new PropertyMetadata(false));

        public bool IsAudioClosed
        {
            get => (bool)GetValue(IsAudioClosedProperty);
            set => SetValue(IsAudioClosedProperty, value);
        }

        #endregion

        #region DisplayStartWidth  可视区域初始宽度

        /// <summary>
        /// Changes reach the model only through the callback, which needs a time tick and an audio
        /// model.
        /// </summary>
        public static readonly DependencyProperty DisplayStartWidthProperty = DependencyProperty.Register(
            nameof(DisplayStartWidth), typeof(double), typeof(AudioTrackItem),
            new PropertyMetadata(default(double), OnDisplayStartWidthPropertyChangedCallback));

        public double DisplayStartWidth
        {
            get => (double)GetValue(DisplayStartWidthProperty);
            set => SetValue(DisplayStartWidthProperty, value);
        }

        /// <summary>
        /// Sends both widths, not just the changed one. A value set before the time tick is found
        /// is not pushed until a later change to either width.
        /// </summary>
        private static void OnDisplayStartWidthPropertyChangedCallback(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is not AudioTrackItem trackItemControl)
            {
                return;
            }

            if (GetTrackTimeTick(trackItemControl) == null)
            {
                return;
            }

            if (trackItemControl.DataContext is AudioTrackItemModel model)
            {
                model.SetDisplayStartWidthAndDisplayWidth(trackItemControl.DisplayStartWidth,
                    trackItemControl.DisplayWidth);
            }
        }

        #endregion

        #region DisplayWidth  可视区域宽度

        /// <summary>
        /// Paired with DisplayStartWidth; either change sends both values.
        /// </summary>
        public static readonly DependencyProperty DisplayWidthProperty = DependencyProperty.Register(
            nameof(DisplayWidth), typeof(double), typeof(AudioTrackItem),
            new PropertyMetadata(default(double), OnDisplayWidthPropertyChangedCallback));

        public double DisplayWidth
        {
            get => (double)GetValue(DisplayWidthProperty);
            set => SetValue(DisplayWidthProperty, value);
        }

        /// <summary>
        /// Same path as the start-width callback, so the model always receives a matching pair.
        /// </summary>
        private static void OnDisplayWidthPropertyChangedCallback(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is not AudioTrackItem trackItemControl)
            {
                return;
            }

            if (GetTrackTimeTick(trackItemControl) == null)
            {
                return;
            }

            if (trackItemControl.DataContext is AudioTrackItemModel model)
            {
                model.SetDisplayStartWidthAndDisplayWidth(trackItemControl.DisplayStartWidth,
                    trackItemControl.DisplayWidth);
            }
        }

        #endregion

        #endregion
    }
}

using SelneTro.Translation;

namespace SelneTro.StoryTimelinePT.Models.Track
{
    /// <summary>
    /// 时间刻度模型
    /// </summary>
    public class TrackTimeTickMarkerModel : TranslationViewModel
    {
        /// <summary>
        /// 当前进度
        /// </summary>
        private int _currentFrameIndex;

        /// <summary>
        /// 当前进度
        /// </summary>
        public int CurrentFrameIndex
        {
            // The frame the marker is drawn at. SetProperty notifies bindings of changes.
            get => _currentFrameIndex;
            set => SetProperty(ref _currentFrameIndex, value);
        }

        /// <summary>
        /// 是否显示
        /// </summary>
        private bool _canShow;

        /// <summary>
        /// 是否显示
        /// </summary>
        public bool CanShow
        {
            // Decides whether the marker is shown.
            get => _canShow;
            set => SetProperty(ref _canShow, value);
        }
    }
}

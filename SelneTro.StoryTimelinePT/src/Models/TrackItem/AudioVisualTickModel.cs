/*
 * Holds one tick mark of an audio visual track. Width (1 by default), canvas offset and frame
 * index raise change notifications, and PercentValue is computed from CurrentValue and MaxValue.
 */
using SelneTro.Translation;

namespace SelneTro.StoryTimelinePT.Models.TrackItem
{
    public class AudioVisualTickModel : TranslationViewModel
    {
        private double _frameIndex;

        private double _percentValue;

        public double Width
        {
            get => _width;
            set => SetProperty(ref _width, value);
        }

        public double CanvasLeft {
            get { return _canvasLeft; }
            set { SetProperty(ref _canvasLeft, value); }
        }

        public double FrameIndex
        {
            get => _frameIndex;
            set => SetProperty(ref _frameIndex, value);
        }

        private double _width = 1;

        public AudioVisualTickModel()
        {
        }

        /// <summary>
        /// The division is done in floating point, so 3 over 4 gives 0.75, and a MaxValue of 0
        /// gives infinity or NaN rather than an exception.
        /// </summary>
        public double PercentValue => CurrentValue / (double)MaxValue;

        public int CurrentValue { get; set; }

        public int MaxValue { get; set; }

        private double _canvasLeft;
    }
}

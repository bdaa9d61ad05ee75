using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace SelneTro.Controls.GifImage
{
    /// <summary>
    /// Shows an animated GIF: the frames are composed once on load and played on the UI thread;
    /// a single pass ends with <see cref="Complated"/>.
    /// </summary>
    public class GifImage : Image, IDisposable
    {
        #region Fields
        private readonly List<BitmapSource> _frames = new List<BitmapSource>();
        private readonly List<TimeSpan> _delays = new List<TimeSpan>();
        private readonly DispatcherTimer _timer = new DispatcherTimer();
        private int _index;
        private bool _repeat;
        #endregion

        #region Constructors
        public GifImage(string path)
        {
            // OnLoad reads every frame before Create returns, so the frames stay usable without
            // the file being held open.
            var decoder = BitmapDecoder.Create(new Uri(path, UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            ComposeFrames(decoder);
            // The first frame shows before StartAnimate is called; with no frames the image stays
            // empty.
            Source = _frames.Count > 0 ? _frames[0] : null;
            Stretch = Stretch.Uniform;
            _timer.Tick += OnTick;
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised when a single pass has shown its last frame.
        /// </summary>
        public event EventHandler Complated;
        #endregion

        #region Methods
        /// <summary>
        /// Plays from the first frame, over and over when <paramref name="repeat"/> is set.
        /// </summary>
        public void StartAnimate(bool repeat)
        {
            _repeat = repeat;
            _index = 0;
            // With no frames there is nothing to play, and Complated is never raised.
            if (_frames.Count == 0)
            {
                return;
            }
            Source = _frames[0];
            // Each frame stays up for its own delay, so the interval is reset on every frame.
            _timer.Interval = _delays[0];
            _timer.Start();
        }

        /// <summary>
        /// Holds the current frame.
        /// </summary>
        public void StopAnimate()
        {
            _timer.Stop();
        }

        /// <inheritdoc />
        public void Dispose()
        {
            _timer.Stop();
            _timer.Tick -= OnTick;
            _frames.Clear();
            Source = null;
        }

        private void OnTick(object sender, EventArgs e)
        {
            // The index moves on before the check, so with a single frame the first tick already
            // ends a pass.
            if (++_index >= _frames.Count)
            {
                if (!_repeat)
                {
                    _timer.Stop();
                    // Raised after the timer stops, so a handler can call StartAnimate again.
                    Complated?.Invoke(this, EventArgs.Empty);
                    return;
                }
                _index = 0;
            }
            Source = _frames[_index];
            _timer.Interval = _delays[_index];
        }

        /// <summary>
        /// Draws each frame at its offset over the picture so far; disposal 2 clears the frame's area afterwards.
        /// </summary>
        private void ComposeFrames(BitmapDecoder decoder)
        {
            if (decoder.Frames.Count == 0)
            {
                return;
            }
            // The canvas is the logical screen; without that metadata it is the first frame's
            // size.
            var width = Query(decoder.Metadata, "/logscrdesc/Width", decoder.Frames[0].PixelWidth);
            var height = Query(decoder.Metadata, "/logscrdesc/Height", decoder.Frames[0].PixelHeight);
            BitmapSource previous = null;
            foreach (var frame in decoder.Frames)
            {
                var metadata = frame.Metadata as BitmapMetadata;
                var area = new Rect(Query(metadata, "/imgdesc/Left", 0), Query(metadata, "/imgdesc/Top", 0), frame.PixelWidth, frame.PixelHeight);
                var visual = new DrawingVisual();
                using (var context = visual.RenderOpen())
                {
                    // The picture so far goes down first, so a frame smaller than the canvas
                    // paints only its own area over it.
                    if (previous != null)
                    {
                        context.DrawImage(previous, new Rect(0, 0, width, height));
                    }
                    context.DrawImage(frame, area);
                }
                // At 96 DPI one unit is one pixel, so the canvas and the frame offsets line up.
                // Frozen, the bitmap can no longer change and is shared safely.
                var composed = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                composed.Render(visual);
                composed.Freeze();
                _frames.Add(composed);
                var delay = Query(metadata, "/grctlext/Delay", 10);
                // GIF delays are in hundredths of a second; anything under 2 counts as 2. For
                // example, 0 gives 20 ms, 10 gives 100 ms, and no delay gives 100 ms.
                _delays.Add(TimeSpan.FromMilliseconds(Math.Max(2, delay) * 10));
                // Disposal 2 makes the frame's area transparent before the next frame is drawn.
                // Any other value keeps the picture as it is.
                previous = Query(metadata, "/grctlext/Disposal", 0) == 2 ? Clear(composed, area) : composed;
            }
        }

        private static BitmapSource Clear(BitmapSource picture, Rect area)
        {
            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
            {
                // The clip leaves out the frame's rectangle, so that area stays transparent in the
                // copy.
                context.PushClip(new CombinedGeometry(GeometryCombineMode.Exclude, new RectangleGeometry(new Rect(0, 0, picture.PixelWidth, picture.PixelHeight)), new RectangleGeometry(area)));
                context.DrawImage(picture, new Rect(0, 0, picture.PixelWidth, picture.PixelHeight));
            }
            var cleared = new RenderTargetBitmap(picture.PixelWidth, picture.PixelHeight, 96, 96, PixelFormats.Pbgra32);
            cleared.Render(visual);
            cleared.Freeze();
            return cleared;
        }

        /// <summary>
        /// The fallback stands in for missing metadata, a missing value, or a query the format does
        /// not support.
        /// </summary>
        private static int Query(ImageMetadata metadata, string query, int fallback)
        {
            try
            {
                var value = (metadata as BitmapMetadata)?.GetQuery(query);
                return value == null ? fallback : Convert.ToInt32(value);
            }
            catch (NotSupportedException)
            {
                return fallback;
            }
        }
        #endregion
    }
}

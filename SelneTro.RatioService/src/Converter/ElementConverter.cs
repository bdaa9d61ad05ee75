using System;
using System.Windows;

namespace SelneTro.RatioService.Converter
{
    /// <summary>
    /// <see cref="IElementConverter"/>: offsets and scales are rounded to 4 decimals, like the engine's.
    /// </summary>
    public class ElementConverter : IElementConverter
    {
        #region Fields
        /// <summary>
        /// Smallest side, in output pixels, an element may be shrunk to.
        /// </summary>
        private const double MinElementPixels = 20;

        private readonly IResolutionConverter _resolutionConverter = new ResolutionConverter();
        #endregion

        #region IElementConverter
        public Point ConverterToOffsetPercent(Size canvasSize, Size elementSize, Point leftTop)
        {
            var x = leftTop.X + elementSize.Width / 2 - canvasSize.Width / 2;
            var y = leftTop.Y + elementSize.Height / 2 - canvasSize.Height / 2;
            return new Point(Round(x / canvasSize.Width), Round(y / canvasSize.Height));
        }

        public Rect ConverterToDisplay(Size canvasSize, Size elementSize, Point offsetPercent, Point scale)
        {
            var width = elementSize.Width * scale.X;
            var height = elementSize.Height * scale.Y;
            var left = (canvasSize.Width - width) / 2 + offsetPercent.X * canvasSize.Width;
            var top = (canvasSize.Height - height) / 2 + offsetPercent.Y * canvasSize.Height;
            return new Rect(left, top, width, height);
        }

        public Point CalcElementScaleXY(Size elementSize, Size basicSize)
        {
            return new Point(Round(elementSize.Width / basicSize.Width), Round(elementSize.Height / basicSize.Height));
        }

        public Size CalcMediaBasicDisplaySize(Size canvasSize, Size mediaSize)
        {
            var stretch = mediaSize.Width < mediaSize.Height
                ? canvasSize.Height / mediaSize.Height
                : canvasSize.Width / mediaSize.Width;
            return new Size(Math.Round(mediaSize.Width * stretch, 0, MidpointRounding.ToEven),
                Math.Round(mediaSize.Height * stretch, 0, MidpointRounding.ToEven));
        }

        public Point CalcAnimationUIBasicScale(Size originalSize, Size ratioSize)
        {
            var output = _resolutionConverter.ConvertResolution(ResolutionConverter.OutputArea, ratioSize);
            return new Point(Round(originalSize.Width / output.Width), Round(originalSize.Height / output.Height));
        }

        public Point CalcAnimationMinScale(Size originalSize, Size ratioSize)
        {
            var scale = Round(MinElementPixels / Math.Min(originalSize.Width, originalSize.Height));
            return new Point(scale, scale);
        }
        #endregion

        private static double Round(double value)
        {
            return Math.Round(value, 4, MidpointRounding.AwayFromZero);
        }
    }
}

using System.Windows;

namespace SelneTro.RatioService
{
    /// <summary>
    /// Converts element layout between the edit canvas (pixels) and the engine (offset of the centre
    /// as a share of the canvas, scale against the basic size).
    /// </summary>
    public interface IElementConverter
    {
        /// <summary>
        /// Offset of the element's centre from the canvas centre, as shares of the canvas size.
        /// </summary>
        Point ConverterToOffsetPercent(Size canvasSize, Size elementSize, Point leftTop);

        /// <summary>
        /// Rectangle on the canvas of an element of basic size <paramref name="elementSize"/>.
        /// </summary>
        Rect ConverterToDisplay(Size canvasSize, Size elementSize, Point offsetPercent, Point scale);

        /// <summary>
        /// Scale of an element against its basic size.
        /// </summary>
        Point CalcElementScaleXY(Size elementSize, Size basicSize);

        /// <summary>
        /// Basic size of a media on the canvas: portrait fills the height, otherwise the width.
        /// </summary>
        Size CalcMediaBasicDisplaySize(Size canvasSize, Size mediaSize);

        /// <summary>
        /// Share of the canvas an element of <paramref name="originalSize"/> pixels fills at scale 1 in a
        /// project of the given ratio.
        /// </summary>
        Point CalcAnimationUIBasicScale(Size originalSize, Size ratioSize);

        /// <summary>
        /// Smallest scale an element may be given.
        /// </summary>
        Point CalcAnimationMinScale(Size originalSize, Size ratioSize);
    }
}

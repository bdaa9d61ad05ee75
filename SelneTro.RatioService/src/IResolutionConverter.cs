using System.Windows;

namespace SelneTro.RatioService
{
    /// <summary>
    /// Fits an aspect ratio into an area.
    /// </summary>
    public interface IResolutionConverter
    {
        /// <summary>
        /// Largest size with the ratio of <paramref name="ratioRect"/> inside <paramref name="srcRect"/>.
        /// </summary>
        Size ConvertSize(Size srcRect, Size ratioRect);

        /// <summary>
        /// As <see cref="ConvertSize"/>, in whole even pixels (a video resolution).
        /// </summary>
        Size ConvertResolution(Size srcRect, Size ratioRect);
    }
}

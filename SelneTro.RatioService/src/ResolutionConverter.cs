using System;
using System.Windows;

namespace SelneTro.RatioService
{
    /// <summary>
    /// <see cref="IResolutionConverter"/> by uniform fitting.
    /// </summary>
    internal class ResolutionConverter : IResolutionConverter
    {
        /// <summary>
        /// Area a project's output resolution is fitted into.
        /// </summary>
        internal static readonly Size OutputArea = new Size(1920, 1080);

        #region IResolutionConverter
        public Size ConvertSize(Size srcRect, Size ratioRect)
        {
            if (ratioRect.Width <= 0 || ratioRect.Height <= 0 || srcRect.Width <= 0 || srcRect.Height <= 0)
            {
                return Size.Empty;
            }
            var scale = Math.Min(srcRect.Width / ratioRect.Width, srcRect.Height / ratioRect.Height);
            return new Size(ratioRect.Width * scale, ratioRect.Height * scale);
        }

        public Size ConvertResolution(Size srcRect, Size ratioRect)
        {
            var size = ConvertSize(srcRect, ratioRect);
            if (size.IsEmpty)
            {
                return size;
            }
            return new Size(Even(size.Width), Even(size.Height));
        }
        #endregion

        private static double Even(double value)
        {
            return Math.Max(2, (int)Math.Floor(value) & ~1);
        }
    }
}

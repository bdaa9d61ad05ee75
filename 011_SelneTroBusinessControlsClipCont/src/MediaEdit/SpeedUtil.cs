using System;
using System.Globalization;

namespace SelneTro.BusinessControls.ClipContentViews.MediaEdit
{
    /// <summary>
    /// Speed and direction of a clip, read from its Resource ("speed:path"; a negative speed plays
    /// the clip backwards).
    /// </summary>
    internal static class SpeedUtil
    {
        #region Methods
        /// <summary>
        /// The speed factor; 1 when the resource carries none.
        /// </summary>
        public static double GetSpeed(object resource)
        {
            var text = Convert.ToString(resource);
            var index = string.IsNullOrEmpty(text) ? -1 : text.IndexOf(':');
            if (index > 0 && double.TryParse(text.Substring(0, index), NumberStyles.Float, CultureInfo.InvariantCulture, out var speed) && speed != 0)
            {
                return Math.Abs(speed);
            }
            return 1.0;
        }

        /// <summary>
        /// Whether the clip plays backwards.
        /// </summary>
        public static bool GetIsReverse(object resource)
        {
            var text = Convert.ToString(resource);
            return !string.IsNullOrEmpty(text) && text.StartsWith("-");
        }
        #endregion
    }
}

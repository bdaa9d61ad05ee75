using System;
using System.Globalization;
using System.Linq;
using SelneTro.Models.JsonModels;

namespace SelneTro.UICommon.Unitity.Speed
{
    /// <summary>
    /// Reads a clip's speed, direction and muting: the speed and direction stand in front of its
    /// Resource ("speed:path"; a negative speed plays backwards), the muting in its "Volume" filter.
    /// </summary>
    public static class SpeedUtil
    {
        #region Methods
        /// <summary>
        /// The speed factor; 1 when the resource carries none.
        /// </summary>
        public static double GetSpeedValue(string resource)
        {
            var index = string.IsNullOrEmpty(resource) ? -1 : resource.IndexOf(':');
            if (index > 0 && double.TryParse(resource.Substring(0, index), NumberStyles.Float, CultureInfo.InvariantCulture, out var speed) && speed != 0)
            {
                return Math.Abs(speed);
            }
            return 1.0;
        }

        /// <summary>
        /// The speed factor; 1 when the resource carries none.
        /// </summary>
        public static double GetSpeed(string resource)
        {
            return GetSpeedValue(resource);
        }

        /// <summary>
        /// Whether the clip plays backwards.
        /// </summary>
        public static bool GetIsReverse(string resource)
        {
            return !string.IsNullOrEmpty(resource) && resource.StartsWith("-");
        }

        /// <summary>
        /// Whether the clip's sound is switched off: its volume filter has the gain 0.
        /// </summary>
        public static bool IsClosedAudio(AddClipContent clipContent)
        {
            var volume = clipContent?.EffectIds?.FirstOrDefault(f => f.FilterType == "Volume");
            return volume?.Property != null && volume.Property.TryGetValue("gain", out var gain)
                && double.TryParse(Convert.ToString(gain), NumberStyles.Float, CultureInfo.InvariantCulture, out var level) && level == 0;
        }
        #endregion
    }
}

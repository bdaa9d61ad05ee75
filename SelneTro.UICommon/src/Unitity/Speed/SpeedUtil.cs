using System;
using System.Globalization;
using System.Linq;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models.Interfaces;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.Helper;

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
            return ClipHelper.GetSpeed(resource);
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
            return ClipHelper.GetIsReverse(resource);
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

        /// <summary>
        /// Whether the clip of a timeline item can take the speed the command passes: a speed other than
        /// its current one that keeps the clip at least the minimum length. Without a speed there is nothing to check.
        /// </summary>
        public static bool CanExecutedSpeed(ITimeLineItem item, object parameter)
        {
            if (!double.TryParse(Convert.ToString(parameter, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out var speed))
            {
                return true;
            }
            var clip = item?.ContentData as AddClipContent ?? (item?.ContentData as AudioClipContent)?.ClipData;
            var srcSpeed = GetSpeedValue(clip?.Resource);
            if (clip == null || speed <= 0 || speed == srcSpeed)
            {
                return false;
            }
            int.TryParse(clip.In, out var inPoint);
            int.TryParse(clip.Out, out var outPoint);
            return (outPoint - inPoint) * srcSpeed / speed >= TimeConverter.GetMinFPS();
        }
        #endregion
    }
}

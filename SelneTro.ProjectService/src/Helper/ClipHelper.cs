using SelneTro.Infrastructure.Helpers;
using SelneTro.Models.Ext;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.ProjectService.ProfessionalTrack.Logic;
using System;
using System.Globalization;
using System.Linq;

namespace SelneTro.ProjectService.Helper
{
    /// <summary>
    /// Speed and reverse of a clip, read from its resource "speed:path" (a leading "-" = reverse).
    /// </summary>
    public static class ClipHelper
    {
        #region Methods
        /// <summary>
        /// Speed of a resource (1 when it carries none).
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

        public static bool GetIsReverse(object resource)
        {
            var text = Convert.ToString(resource);
            return !string.IsNullOrEmpty(text) && text.StartsWith("-");
        }

        /// <summary>
        /// Path part of a resource.
        /// </summary>
        private static string GetPath(object resource)
        {
            var text = Convert.ToString(resource) ?? string.Empty;
            var index = text.IndexOf(':');
            return index > 0 && double.TryParse(text.Substring(0, index), NumberStyles.Float, CultureInfo.InvariantCulture, out _) ? text.Substring(index + 1) : text;
        }

        /// <summary>
        /// Resource text for a speed and direction.
        /// </summary>
        public static string BuildResource(object resource, double speed, bool reverse)
        {
            var path = GetPath(resource);
            if (speed == 1 && !reverse)
            {
                return path;
            }
            return string.Format(CultureInfo.InvariantCulture, "{0}{1}:{2}", reverse ? "-" : string.Empty, speed, path);
        }

        /// <summary>
        /// Length in frames of the whole material played at a speed (0 = the clip's own speed).
        /// </summary>
        public static int GetSpeedPropertyLength(AddClipContent clip, double speed, bool isAudio = false)
        {
            if (speed <= 0)
            {
                speed = GetSpeed(clip.Resource);
            }
            double length = clip.RawModel?.FpsLength ?? 0;
            if (length <= 0)
            {
                length = clip.EndTime - clip.BeginTime + 1;
            }
            return Math.Max(1, (int)Math.Round(length / speed));
        }

        /// <summary>
        /// The speed a material of <paramref name="length"/> frames plays at when its length at
        /// <paramref name="speed"/> is rounded to whole frames (as <see cref="GetSpeedPropertyLength(AddClipContent, double, bool)"/> rounds it).
        /// </summary>
        public static double CalculationActualSpeed(int length, double speed)
        {
            if (length <= 0 || speed <= 0)
            {
                return 1.0;
            }
            return (double)length / Math.Max(1, (int)Math.Round(length / speed));
        }

        /// <summary>
        /// Background (transform) properties of a text clip.
        /// </summary>
        public static ResizeEditPropertiesModel GetProperty(AddClipContent clip)
        {
            return ClipProperties.ReadResize(clip);
        }
        #endregion
    }

    /// <summary>
    /// Speed and reverse read from a clip's resource text.
    /// </summary>
    public static class ResourceExtensions
    {
        public static double GetSpeed(this string resource) => ClipHelper.GetSpeed(resource);

        public static bool GetIsReverse(this string resource) => ClipHelper.GetIsReverse(resource);

        /// <summary>
        /// Length of the clip's material at a speed (0 = its own speed).
        /// </summary>
        public static int GetSpeedPropertyLength(this AddClipContent clip, double speed) => ClipHelper.GetSpeedPropertyLength(clip, speed);
    }

    /// <summary>
    /// Track ids and their numbers: "Track1".. for video tracks, "AudioTrack0".. for audio tracks.
    /// </summary>
    public static class TrackIdExtensions
    {
        public static int MediaTrackToInt(this string trackId) => ToNumber(trackId, LogicBase.VideoTrackPrefix);

        public static string MediaTrackToString(this int number) => number.LevelToTrack();

        public static int AudioTrackIdToInt(this string trackId) => trackId.GetAudioTrackID();

        public static string AudioTrackIdToString(this int number) => LogicBase.AudioTrackPrefix + number;

        private static int ToNumber(string trackId, string prefix)
        {
            return trackId != null && trackId.StartsWith(prefix) && int.TryParse(trackId.Substring(prefix.Length), out var number) ? number : -1;
        }
    }
}

/*
 * Reads and rewrites the resource strings on clip and filter content, where an optional numeric
 * speed prefix and colon may come before a clip's path, a leading minus marks reverse, and
 * "timewarp" filter values carry two leading colon-separated parts before the resource. Path
 * helpers turn forward slashes into backslashes and rebase paths found under known folders onto
 * PathUtils.AppPath or PathUtils.CachePath. Getters and setters share one parsing rule, so a
 * replaced resource keeps its speed prefix or timewarp head.
 */
using System;
using System.IO;
using SelneTro.Common.Utls;
using SelneTro.Models;
using SelneTro.Models.JsonModels;

namespace SelneTro.StorageService.Helper
{
    internal static class ClipContentHelper
    {
        public static bool GetIsReverse(this AddClipContent clipContent)
        {
            return clipContent.Resource.StartsWith("-");
        }

        /// <summary>
        /// Takes the text before the first colon as the speed, using its absolute value, and
        /// otherwise returns 1.0. For example, "-2:a.mp4" gives 2 and "0.5:a.mp4" gives 0.5.
        /// "C:\a.mp4" gives 1.0 because "C" does not parse.
        /// </summary>
        public static double GetSpeed(this AddClipContent clipContent)
        {
            var resource = clipContent.Resource;
            var speed = 1.0;
            if (!string.IsNullOrEmpty(resource))
            {
                var array = resource.Split(':');
                if (array.Length > 0)
                {
                    if (double.TryParse(array[0], out var parsed))
                    {
                        if (parsed != 1.0)
                        {
                            speed = Math.Abs(parsed);
                        }
                    }
                }
            }

            return speed;
        }

        public static string GetClipResource(this AddClipContent clipContent)
        {
            return GetResourceSpeed(clipContent, out var speed);
        }

        /// <summary>
        /// Only a prefix that parses as a number is stripped. For "C:\a.mp4" the parse fails, so
        /// speed is reset to 1 and the whole drive path is returned unchanged. A colon at index 0
        /// is not treated as a separator.
        /// </summary>
        private static string GetResourceSpeed(AddClipContent clipContent, out double speed)
        {
            speed = 1;
            var resource = clipContent.Resource;
            var index = resource.IndexOf(":");
            if (index > 0)
            {
                if (!double.TryParse(resource.Substring(0, index), out speed))
                    speed = 1;
                else
                    resource = resource.Substring(index + 1);
            }

            return resource;
        }

        /// <summary>
        /// Keeps any speed prefix other than 1. For example, "2:a.mp4" with "b.mp4" becomes
        /// "2:b.mp4", while a resource with speed 1 becomes just "b.mp4".
        /// </summary>
        public static void ReplaceClipResource(this AddClipContent clipContent, string newVal)
        {
            GetResourceSpeed(clipContent, out var speed);
            if (speed != 1)
            {
                clipContent.Resource = string.Format("{0}:{1}", speed, newVal);
            }
            else
            {
                clipContent.Resource = newVal;
            }
        }

        /// <summary>
        /// The returned index points into the slash-normalized string. Replacing slashes keeps the
        /// length, so callers can use the index on either form.
        /// </summary>
        public static bool IsSystemResource(this string file, out int index)
        {
            index = -1;
            if (string.IsNullOrEmpty(file)) return false;
            file = file.Replace("/", "\\");
            var templatesIndex = file.IndexOf("Configs\\Templates\\", 0, StringComparison.Ordinal);
            if (templatesIndex < 0)
            {
                templatesIndex = file.IndexOf(@"images\defult\music-icon.png", 0, StringComparison.Ordinal);
                if (templatesIndex < 0)
                {
                    return false;
                }
            }

            index = templatesIndex;
            return true;
        }

        /// <summary>
        /// The marker must come after the start of the path (index &gt; 0). Everything up to and
        /// including the marker is dropped, and the rest is joined to PathUtils.CachePath. For
        /// example, "C:/Users/x/AppData/Local/SolreVio SelneTro/a/b.png" becomes CachePath plus
        /// "a\b.png".
        /// </summary>
        public static string ReplaceCachePath(this string file)
        {
            if (!string.IsNullOrEmpty(file))
            {
                file = file.Replace("/", "\\");
                var index = file.IndexOf(@"AppData\Local\SolreVio SelneTro\", StringComparison.Ordinal);
                if (index > 0)
                {
                    file = Path.Combine(PathUtils.CachePath, file.Substring(index)
                        .Replace(@"AppData\Local\SolreVio SelneTro\", ""));
                }
            }

            return file;
        }

        /// <summary>
        /// Keeps the path from the matched folder onward and joins it to PathUtils.AppPath, so a
        /// template path from another machine resolves under this application's own directory.
        /// </summary>
        public static string ReplaceSystemResourcePath(this string file, out bool isSystemResource)
        {
            isSystemResource = false;
            if (!string.IsNullOrEmpty(file))
            {
                if (file.IsSystemResource(out var index))
                {
                    file = file.Replace("/", "\\");
                    isSystemResource = true;
                    file = Path.Combine(PathUtils.AppPath, file.Substring(index));
                }
            }

            return file;
        }

        public static bool IsLocalCacheResource(this MaterialModel material)
        {
            if (material == null || string.IsNullOrEmpty(material.SourceFileAddress)) return false;
            var file = material.SourceFileAddress.Replace("/", "\\");
            return file.IndexOf(@"AppData\Local\SolreVio SelneTro\ElementsDirectory\") > 0;
        }

        /// <summary>
        /// Returns true whenever the "resource" key exists, even if its value is empty. A timewarp
        /// value is reduced to its third and fourth colon-separated parts, so "timewarp:a:b:c"
        /// yields "b:c".
        /// </summary>
        public static bool GetEffectResource(this AddFilterContent filterContent, out string resource)
        {
            resource = string.Empty;
            if (filterContent.Property?.TryGetValue("resource", out var val) == true)
            {
                resource = val.ToString();
                if (resource.StartsWith("timewarp"))
                {
                    var splits = resource.Split(':');
                    resource = $"{splits[2]}:{splits[3]}";
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Does nothing when the "resource" key is absent. For timewarp values it keeps the first
        /// two parts and appends the new resource, the reverse of GetEffectResource.
        /// </summary>
        public static void SetEffectResource(this AddFilterContent filterContent, string resource)
        {
            if (filterContent.Property?.TryGetValue("resource", out var val) == true)
            {
                var oldVal = val.ToString();
                if (oldVal.StartsWith("timewarp"))
                {
                    var splits = oldVal.Split(':');
                    filterContent.Property["resource"] = $"{splits[0]}:{splits[1]}:{resource}";
                }
                else
                {
                    filterContent.Property["resource"] = resource;
                }
            }
        }
    }
}

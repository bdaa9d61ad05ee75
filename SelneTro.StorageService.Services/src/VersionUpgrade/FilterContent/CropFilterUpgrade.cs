/*
 * Gives a crop filter from a project of version 5.2.0 or later a filter type of
 * FilterType.FilterEffects, stored as text, when its type is empty. Other filters, older projects
 * and filters that already have a type are unchanged.
 */
using SelneTro.Models.JsonModels;
using System;

namespace SelneTro.StorageService.Services.VersionUpgrade.FilterContent
{
    /// <summary>
    /// 可变特效upgrade
    /// </summary>
    internal class CropFilterUpgrade
    {
        /// <summary>
        /// Version comparison puts 5.2 without a build number below this value.
        /// </summary>
        private static Version MinVersion = new Version(5, 2, 0);
        public static void Upgrade(AddFilterContent filterContent, Version projectVersion)
        {
            if (filterContent.ID.EndsWith("_crop") && projectVersion >= MinVersion)
            {
                if (string.IsNullOrEmpty(filterContent.FilterType))
                {
                    filterContent.FilterType = Models.JsonModels.FilterType.FilterEffects.ToString();
                }
            }
        }
    }
}

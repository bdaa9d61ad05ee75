/*
 * Ties one filter to its clip by copying the clip's ID and track ID into it. It then lets
 * CropFilterUpgrade fill in a missing crop filter type for the project version.
 */
using SelneTro.Models.JsonModels;
using System;

namespace SelneTro.StorageService.Services.VersionUpgrade.FilterContent
{
    /// <summary>
    /// 过滤器段upgrade类（镜像，蒙版等）
    /// </summary>
    internal class FilterContentUpgrade
    {
        public static void Upgrade(AddClipContent clipContent, AddFilterContent filterContent, Version projectVersion)
        {
            filterContent.ClipID = clipContent.ID;
            filterContent.TrackID = clipContent.TrackID;
            CropFilterUpgrade.Upgrade(filterContent, projectVersion);
        }
    }
}

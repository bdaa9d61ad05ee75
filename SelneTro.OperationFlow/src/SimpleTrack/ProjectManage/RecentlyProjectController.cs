/*
 * Supplies recent-project entries for display and lets the user pick a project file.
 * GetRecentlyData asks the project manager for the top 12 entries, runs each entry's own check,
 * and replaces its display image path with a full cached path or a fallback image.
 */
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Models.Model.ProjectManagementModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace SelneTro.OperationFlow.SimpleTrack.ProjectManage
{
    public class RecentlyProjectController : IDisposable
    {
        public RecentlyProjectController()
        {

        }
        public List<RecentProjectModel> GetRecentlyData()
        {
            var none = Path.Combine(PathUtils.AppPath, "Images/defult/Photos_of_damaged.png");
            List<RecentProjectModel> list = GetService<IProjectManager>().GetTopN(12);
            // A null from GetTopN becomes an empty list, so callers always get a list.
            if (list == null)
            {
                list = new List<RecentProjectModel>();
            }

            foreach (var item in list)
            {
                item.VerifyCanUse();

                var pic = item.DisplayImg;
                // The existence test and the value kept both use the stored path combined with
                // the cache folder.
                var full = Path.Combine(PathUtils.CachePath, pic ?? string.Empty);
                pic = File.Exists(full) ? full : none;
                item.DisplayImg = pic;
            }
            return list;
        }

        internal string OpenProjectFile()
        {
            List<string> fileNames = GetService<IFileOpration>().GetFilesByCommDialog("(Project File)|*.mmm;*.tpl", false);

            // A path is returned only when exactly one file comes back; a null list or any other
            // count gives an empty string.
            return fileNames != null && fileNames.Count == 1 ? fileNames.FirstOrDefault() : string.Empty;

        }
        private T GetService<T>()
        {
            return Application.Current.GetService<T>();
        }
        public void Dispose()
        {
        }
    }
}

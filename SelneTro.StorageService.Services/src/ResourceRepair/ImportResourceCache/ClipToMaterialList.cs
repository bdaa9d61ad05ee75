/*
 * Copies the raw material of imported clips into the project's material list, so the list also
 * holds the GifGraph and AudioResource materials placed on the timeline. A clip is skipped when
 * its raw model is null or when the helper judges its source address to be a system resource.
 */
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.StorageService.Helper;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.StorageService.Services.ResourceRepair.ImportResourceCache
{
    /// <summary>
    /// 片段内素材添加到素材列表
    /// </summary>
    internal class ClipToMaterialList
    {
        /// <summary>
        /// 项目模型
        /// </summary>
        private readonly ProjectManagementModel _projectModel;

        /// <summary>
        /// 片段内容
        /// </summary>
        private readonly List<AddClipContent> _clipContents;

        public ClipToMaterialList(ProjectManagementModel projectModel, List<AddClipContent> clipContents)
        {
            _projectModel = projectModel;
            _clipContents = clipContents;
        }

        public void Repair()
        {
            // A null clip list leaves the project untouched.
            if (_clipContents != null)
            {
                foreach (var item in _clipContents)
                {
                    var material = item.RawModel;
                    if (material != null && !ClipContentHelper.IsSystemResource(material.SourceFileAddress, out _))
                    {
                        if (material._Type == MaterialType.GifGraph || material._Type == MaterialType.AudioResource)
                        {
                            // The check runs by ID against the live list. A material used by two
                            // clips is therefore added only once, because the second clip already
                            // sees the first addition.
                            if (_projectModel.MaterialModelList.All(t => t.ID != material.ID))
                            {
                                _projectModel.MaterialModelList.Add(material);
                            }
                        }
                    }
                }
            }
        }
    }
}

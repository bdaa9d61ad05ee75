/*
 * Recomputes material IDs from source paths so that the project's imported materials and the clips
 * that use them carry matching IDs. Repair first updates every entry of MaterialModelList, then
 * each eligible clip material, in both cases using the string GetMD5String returns for
 * SourceFileAddress.
 */
using SelneTro.Common.Utls;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.StorageService.Helper;
using System.Collections.Generic;


namespace SelneTro.StorageService.Services.ResourceRepair.ImportResourceCache
{
    public class RepairImportMaterialIdTool
    {
        private readonly ProjectManagementModel _projectModel;
        private readonly List<AddClipContent> _clipContents;
        public RepairImportMaterialIdTool(ProjectManagementModel projectModel, List<AddClipContent> clipContents)
        {
            _projectModel = projectModel;
            _clipContents = clipContents;
        }
        public void Repair()
        {
            RepairImportMaterialId();
            RepairClipWithImportMaterialId();
        }

        private void RepairImportMaterialId()
        {
            if (_projectModel.MaterialModelList == null)
            {
                return;
            }
            foreach (var importMaterial in _projectModel.MaterialModelList)
            {
                // Two materials with the same SourceFileAddress get the same ID, which is what
                // ties list entries to clip materials.
                var id = importMaterial.SourceFileAddress.GetMD5String();
                if (importMaterial.ID != id)
                {
                    importMaterial.ID = id;
                }
            }
        }

        private void RepairClipWithImportMaterialId()
        {
            // A null MaterialModelList skips the clip pass too, even though that pass does not
            // read the list.
            if (_projectModel.MaterialModelList == null)
            {
                return;
            }
            if (_clipContents == null)
            {
                return;
            }
            foreach (var clip in _clipContents)
            {
                var material = clip.RawModel;
                if (material == null)
                {
                    continue;
                }
                if (string.IsNullOrEmpty(material.SourceFileAddress))
                {
                    continue;
                }
                // System resources and local cache resources keep their IDs; only clips whose
                // material has a non-empty source outside both get a path-derived ID.
                if (ClipContentHelper.IsSystemResource(material.SourceFileAddress, out _))
                {
                    continue;
                }
                if (ClipContentHelper.IsLocalCacheResource(material))
                {
                    continue;
                }
                var id = material.SourceFileAddress.GetMD5String();
                if (material.ID != id)
                {
                    material.ID = id;
                }
            }
        }
    }
}

/*
 * Walks the project's material list and sends each material to an import-repair object. The repair
 * is chosen first by file extension and then by material type. GIF and AAC files get dedicated
 * repairs whatever their recorded type. Remaining GifGraph materials split into image or video
 * repairs by category, and AudioResource materials get the audio repair. Each repair works on the
 * material object in place.
 */
using System.IO;
using SelneTro.Models;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.StorageService.Services.ResourceRepair.ImportResourceCache;

namespace SelneTro.StorageService.Services.ResourceRepair.ProjectImportList
{
    /// <summary>
    /// 修复项目
    /// </summary>
    internal class ProjectMaterialListRepair
    {
        /// <summary>
        /// 项目模型
        /// </summary>
        private readonly ProjectManagementModel _projectModel;

        public ProjectMaterialListRepair(ProjectManagementModel projectModel)
        {
            _projectModel = projectModel;
        }

        public void Repair()
        {
            // The extension comes from SourceFileAddress and is lower-cased, so "intro.GIF" gives
            // ".gif". A name with no extension gives an empty string and falls through to the type
            // switch. A null address makes ToLower throw, because Path.GetExtension returns null
            // for null input.
            foreach (var item in _projectModel.MaterialModelList)
            {
                // 后缀
                string suffix = Path.GetExtension(item.SourceFileAddress).ToLower();
                // GIF图片
                if (suffix.Equals(".gif"))
                {
                    RepairGifRes(item);
                }
                // Aac音频
                else if (suffix.Equals(".aac"))
                {
                    RepairAacAudio(item);
                }
                else
                {
                    // Extension checks take priority over the stored type, so a material whose
                    // file ends in .gif or .aac never reaches this switch.
                    switch (item._Type)
                    {
                        case MaterialType.GifGraph:
                            // GifGraph materials in the Pictures category take the image repair;
                            // every other category takes the video repair.
                            if (item.Category == MediaType.Pictures)
                            {
                                var imageImport = new ImageImportMaterialRepair(item);
                                imageImport.Repair();
                            }
                            else
                            {
                                var videoImport = new VideoImportMaterialRepair(item);
                                videoImport.Repair();
                            }
                            break;
                        case MaterialType.AudioResource:
                            var audioImport = new AudioImportMaterialRepair(item);
                            audioImport.Repair();
                            break;
                        // Materials of any other type are left unchanged.
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 修复GIf资源
        /// </summary>
        /// <param name="material"></param>
        private void RepairGifRes(MaterialModel material)
        {
            var gifImport = new GifImportMaterialRepair(material);
            gifImport.Repair();
        }

        /// <summary>
        /// 修复Aac资源
        /// </summary>
        /// <param name="material"></param>
        private void RepairAacAudio(MaterialModel material)
        {
            var audioImport = new AudioAacImportMaterialRepair(material);
            audioImport.Repair();
        }
    }
}

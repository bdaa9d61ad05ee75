/*
 * Repairs a loaded project in place. It first upgrades the project's professional track data, then
 * gathers every clip, filter and transition content from the tracks into three lists, then runs a
 * fixed series of repair steps over those lists and the model. Collection happens after the
 * upgrade, so the lists hold the upgraded segment contents. The final step checks that each text
 * clip has its HTML file, and it throws if one is missing, by which point every earlier repair has
 * already changed the model.
 */
using SelneTro.Models;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.DependencyInjection;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using SelneTro.Models.JsonModels;
using SelneTro.StorageService.Services.VersionUpgrade;
using SelneTro.Common.Utls;
using SelneTro.StorageService.Services.ResourceRepair.ProjectImportList;
using SelneTro.StorageService.Services.ResourceRepair.VersionCompatibility;
using SelneTro.StorageService.Services.ResourceRepair.SystemResource;
using SelneTro.StorageService.Services.ResourceRepair.LocalCacheResource;
using SelneTro.StorageService.Services.ResourceRepair.ImportResourceCache;

namespace SelneTro.StorageService.Services.ResourceRepair
{
    /// <summary>
    /// 工程资源修复类
    /// </summary>
    class ProjectResourceRepair
    {
        readonly ILog _logger;
        public ProjectResourceRepair()
        {
            // The logger may be null when no service is registered; every use of it is
            // null-conditional.
            _logger = Application.Current.GetService<ILog>();
        }

        /// <summary>
        /// 工程资源修复
        /// </summary>
        public void Repair(ProjectManagementModel projectModel)
        {
            //工程数据升级
            new ProfessionalTrackUpgrade().Upgrade(projectModel);
            // The lists share the project's content objects, so repairs through them change the
            // project itself.
            GetProjectResource(projectModel, out var clipContents, out var filterContents, out var trans);

            //修复已添加的素材中的materialIDs
            new RepairImportMaterialIdTool(projectModel, clipContents).Repair();

            //修复大版本兼容问题
            _logger?.Log(LogType.Debug, "start VersionCompatibilityRepair.");
            new VersionCompatibilityRepair().Repair(clipContents);
            //修复已添加到工程中系统资源的路径
            _logger?.Log(LogType.Debug, "start SystemResourceRepair.");
            // Only this step and the local cache repair below receive all three lists, and this
            // one runs first. The compatibility and import cache steps around them see clips only.
            new SystemResourceRepair().Repair(clipContents, filterContents, trans);
            //修复素材导入库
            _logger?.Log(LogType.Debug, "start RepairImportResourceCache.");
            new RepairImportResourceCache().Repair(clipContents);
            //修复用户本地已添加到工程中的资源
            _logger?.Log(LogType.Debug, "start CacheResourceRepair.");
            new CacheResourceRepair().Repair(clipContents, filterContents, trans);
            //修复素材列表
            new ClipToMaterialList(projectModel, clipContents).Repair();
            //修复素材引用列表
            _logger?.Log(LogType.Debug, "start ProjectMaterialListRepair.");
            // This repair is given the project model, not the collected lists.
            new ProjectMaterialListRepair(projectModel).Repair();

            //检查html文件的存在性
            CheckHtmlFileExists(clipContents);
        }

        /// <summary>
        /// 获取工程内所有的片段
        /// </summary>
        private void GetProjectResource(ProjectManagementModel projectModel, out List<AddClipContent> clipContents, out List<AddFilterContent> filterContents, out List<TransitionContent> transitions)
        {
            // Fresh lists are created on each call. A project without professional track data
            // therefore yields three empty lists rather than null, and every repair step still
            // runs over empty input.
            clipContents = new List<AddClipContent>();
            filterContents = new List<AddFilterContent>();
            transitions = new List<TransitionContent>();
            GetProfessionalTrackData(projectModel, clipContents, filterContents, transitions);
        }

        /// <summary>
        /// 解析创作模式数据
        /// </summary>
        private void GetProfessionalTrackData(ProjectManagementModel projectModel, List<AddClipContent> clipContents, List<AddFilterContent> filterContents, List<TransitionContent> trans)
        {
            // When ProfessionalTrack is set, both Tracks and AudioTracks must be non-null, because
            // both are iterated without a check.
            if (projectModel.ProfessionalTrack != null)
            {
                // Filter, motion and transition segments are sorted by type. Every other segment
                // type counts as a clip when its content matches.
                foreach (var track in projectModel.ProfessionalTrack.Tracks)
                {
                    foreach (var segment in track.Segments)
                    {
                        switch (segment.Type)
                        {
                            case Models.MaterialType.FilterType:
                            case Models.MaterialType.MotionType:
                            case Models.MaterialType.FilterEffectsType:
                                // A filter, motion or effects segment whose content is not an
                                // AddFilterContent is dropped entirely. It does not fall through
                                // to be collected as a clip.
                                if (segment.Content is AddFilterContent filter)
                                {
                                    filterContents.Add(filter);
                                }
                                break;
                            // Transition contents collected here are passed only to the system
                            // resource and local cache repairs.
                            case Models.MaterialType.TransitionType:
                                if (segment.Content is TransitionContent tran)
                                {
                                    trans.Add(tran);
                                }
                                break;
                            default:
                                // Segments of any unlisted type are kept only when their content
                                // is an AddClipContent. Other contents, and null contents, are
                                // skipped.
                                if (segment.Content is AddClipContent clip)
                                {
                                    clipContents.Add(clip);
                                }
                                break;
                        }
                    }
                }
                // On audio tracks only clip content is collected; any other segment there is
                // skipped.
                foreach (var track in projectModel.ProfessionalTrack.AudioTracks)
                {
                    // A clip on an audio track is added alongside video track clips. Later steps
                    // cannot tell from the list which kind of track a clip came from.
                    foreach (var segment in track.Segments)
                    {
                        if (segment.Content is AddClipContent clip)
                        {
                            clipContents.Add(clip);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 检查文字片段对应的html文件是否存在
        /// </summary>
        private void CheckHtmlFileExists(List<AddClipContent> clipContents)
        {
            foreach (var clipContent in clipContents)
            {
                // A clip without a raw model fails this test and is not checked.
                if (clipContent.RawModel?._Type == Models.MaterialType.TextMaterialType)
                {
                    // The file name depends only on the clip ID, in the temp cache folder.
                    var htmlFileName = Path.Combine(PathUtils.TempFilesCachPath, $"{clipContent.ID}.HTML");
                    if (!File.Exists(htmlFileName))
                    {
                        // The loop stops at the first missing file, so any text clips after it are
                        // not checked. The exception reaches the caller of Repair.
                        throw new FileNotFoundException($"Can not find html file.[{htmlFileName}]");
                    }
                }
            }
        }
    }
}

/*
 * Loads and saves project archives. Loading checks the archive, decompresses it into a target
 * directory and picks the project file by extension. It then deserializes the file with the
 * BinaryFormatter-backed serializer and copies loose .html and _svg.png files into the shared temp
 * files cache. Saving rebuilds a per-project directory under the project temp cache. It moves the
 * autosave file there and copies the Webvtt content's HTML back out of that same cache. It then
 * compresses the directory's top-level files to the save path and deletes the directory. So
 * PathUtils.TempFilesCachPath is the state shared between load and save.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;

using SelneTro.Common.Base;
using SelneTro.Common.Factory;
using SelneTro.Common.Model;
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;

namespace SelneTro.StorageService.Services.ProjectStorage
{
    /// <summary>
    /// 工程目录存储服务.
    /// </summary>
    class ProjectPersist
    {
        /// <summary>
        /// The logger is resolved once at construction and may be null, so every log call uses the
        /// null-conditional operator.
        /// </summary>
        private readonly ILog _logger;

        public ProjectPersist()
        {
            // The logger is taken from the current WPF Application's service registration, so this
            // class needs a running Application.
            _logger = Application.Current.GetService<ILog>();
        }

        /// <summary>
        /// 解压工程文件.
        /// </summary>
        /// <param name="projectZipFile"></param>
        /// <param name="desDirectory"></param>
        /// <param name="projectModel"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public bool UnzipProject(string projectZipFile, string desDirectory, out ProjectManagementModel projectModel, out string error)
        {
            // Both outs are set first so that every early return leaves a defined value. When
            // Unzip itself fails, error stays empty and the reason appears only in the log.
            projectModel = null;
            error = string.Empty;
            if (!File.Exists(projectZipFile))
            {
                error = "open project fail. the file path [" + projectZipFile + "] is not find";
                _logger?.Log(LogType.Info, error);
                return false;
            }

            _logger?.Log(LogType.Info, $"start unzip project[{projectZipFile}]");
            string projectFile;
            // The returned path is the chosen project file inside desDirectory, or empty on
            // failure.
            bool readProjectRet = Unzip(projectZipFile, desDirectory, out projectFile);
            if (!readProjectRet)
            {
                return false;
            }

            _logger?.Log(LogType.Info, $"start DeSerializeProject project[{projectZipFile}]");
            //解压项目文件&时间轴数据
            readProjectRet = this.DeSerializeProject(projectFile, out projectModel, out error);
            if (!readProjectRet)
            {
                return false;
            }

            _logger?.Log(LogType.Info, $"start CopyToTempFilesCache [{desDirectory}]");
            // Cache copying happens only after deserialization has succeeded.
            this.CopyToTempFilesCache(desDirectory);

            return true;
        }

        /// <summary>
        /// 反序列化工程对象.
        /// </summary>
        /// <param name="projectFile"></param>
        /// <param name="projectModel"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        private bool DeSerializeProject(string projectFile, out ProjectManagementModel projectModel, out string error)
        {
            projectModel = null;
            error = string.Empty;
            // If no serializer is available, the error text carries only the provider name.
            ISerializer serializer = SerializerFactory.GetSerilizer(SerializerProviderType.BinaryFormatter, _logger);
            if (serializer == null)
            {
                error = "Common.Model.SerializerProviderType.BinaryFormatter";
                return false;
            }
            _logger?.Log(LogType.Info, $"Begin DeSerialize project file[{projectFile}].");
            // Success is reported once a serializer is available, and the deserialized value is
            // passed on as is.
            projectModel = serializer.DeSerialize<ProjectManagementModel>(projectFile);
            _logger?.Log(LogType.Info, $"End DeSerialize project file[{projectFile}].");
            return true;
        }

        private void CopyToTempFilesCache(string desDirectory)
        {
            //老版本有这些溢出文件
            MoveSvgHtml(desDirectory);
        }

        private void MoveSvgHtml(string desDirectory)
        {
            // Only the top level of desDirectory is searched, and copies overwrite any same-named
            // files already in the cache.
            var allHtmlFile = Directory.GetFiles(desDirectory, "*.html");//老版本的html与新版本的html位置不一样，需要copy到正确的路径下
            for (int i = 0; i < allHtmlFile.Length; ++i)
            {
                string oldFileName = Path.GetFileName(allHtmlFile[i]);
                string tempHtmlFilePath = Path.Combine(PathUtils.TempFilesCachPath, oldFileName);
                File.Copy(allHtmlFile[i], tempHtmlFilePath, true);
            }

            // Of the PNG files, only those whose names end in "_svg.png" (case-sensitive) are
            // copied.
            var svgPngs = Directory.GetFiles(desDirectory, "*.png").Where(t => t.EndsWith("_svg.png")).ToArray();
            for (int i = 0; i < svgPngs.Count(); ++i)
            {
                string tempHtmlFilePath = Path.Combine(PathUtils.TempFilesCachPath, Path.GetFileName(svgPngs[i]));
                File.Copy(svgPngs[i], tempHtmlFilePath, true);
            }
        }

        /// <summary>
        /// 目录目功能
        /// </summary>
        /// <param name="projectZipFile">项目.umm的路径</param>
        /// <param name="desDirectory">解压的目录</param>
        /// <param name="csharpProject">解压的工程文件路径</param>
        /// <returns></returns>
        private bool Unzip(string projectZipFile, string desDirectory, out string csharpProject)
        {
            csharpProject = string.Empty;
            if (!Directory.Exists(desDirectory))
            {
                Directory.CreateDirectory(desDirectory);
            }
            Exception outerException;
            // DeCompressMulti reports success through its return value and any failure cause
            // through outerException.
            if (CompressUtl.DeCompressMulti(projectZipFile, desDirectory, out outerException))
            {
                // Project files are chosen by extension in priority order: .mmm first, then .tpl,
                // then .mmmpt. For example, an archive holding a.tpl and b.mmm yields b.mmm. All
                // three searches look only at the top level.
                var prjFiles = Directory.GetFiles(desDirectory, "*.mmm", SearchOption.TopDirectoryOnly);

                if (prjFiles.Length == 0)
                {
                    //兼容老版本模版项目
                    prjFiles = Directory.GetFiles(desDirectory, "*.tpl");
                }

                if (prjFiles.Length == 0)
                {
                    //兼容老版本导出的项目
                    prjFiles = Directory.GetFiles(desDirectory, "*.mmmpt");
                }


                if (prjFiles.Length == 0)
                {
                    _logger?.Log(LogType.Info, $"ProjectZipFile not exist projectExt file.");
                    return false;
                }

                // When several files share the winning extension, the first one GetFiles returns
                // is used.
                csharpProject = prjFiles[0];
                return true;
            }

            // A failure without an exception returns false without logging.
            if (outerException != null)
            {
                _logger?.Log(LogType.Error, $"DeCompressMulti ProjectFile fail.{outerException.Message}", outerException);
            }

            return false;
        }

        /// <summary>
        /// 保存指定csharpProject对象到csharpProjectFile指定路径
        /// </summary>
        /// <param name="savePath">工程文件路径</param>
        /// <param name="projectModel">需保存的对象</param>
        /// <param name="error">错误信</param>
        /// <returns>成功返回True, 否则返回False</returns>
        public bool ZipProject(string savePath, ProjectManagementModel projectModel, out string error)
        {
            // A null model fails with a message. Any other failure shows only as a false return,
            // with error left empty.
            error = string.Empty;
            if (projectModel == null)
            {
                error = "CsharpProject object is null.";
                return false;
            }

            return this.ProjectFileCompress(savePath, projectModel);
        }

        private bool ProjectFileCompress(string savePath, ProjectManagementModel projectModel)
        {
            // The working directory is named after the project Id. Clearing it first keeps files
            // from an earlier save out of the archive.
            string projectTempDirectory = Path.Combine(PathUtils.ProjectTempCachPath, projectModel.Id);

            if (Directory.Exists(projectTempDirectory))
                Directory.Delete(projectTempDirectory, true);
            Directory.CreateDirectory(projectTempDirectory);

            // The autosave file is moved, not copied, so it no longer sits in AutoSaveDirectory
            // after a save. Exceptions from this step are not caught and propagate to the caller.
            File.Move(Path.Combine(projectModel.AutoSaveDirectory, projectModel.AutoSaveName), Path.Combine(projectTempDirectory, projectModel.AutoSaveName));
            CopyHtmlFromTempFilesCache(savePath, projectModel, projectTempDirectory);

            // Only the top-level files of the working directory go into the archive, and the
            // directory is then removed whatever the result.
            bool result = CompressUtl.CompressMulti(Directory.GetFiles(projectTempDirectory), savePath);
            if (Directory.Exists(projectTempDirectory))
                Directory.Delete(projectTempDirectory, true);

            return result;
        }

        private void CopyHtmlFromTempFilesCache(string savePath, ProjectManagementModel projectModel, string projectTempDirectory)
        {
            // A save path ending in ".tpl" takes its HTML from operation-log filters. Any other
            // path takes it from the track segments.
            if (savePath.EndsWith(".tpl"))
            {
                CopyTplProjectHtmlFromTempFile(projectModel, projectTempDirectory);
            }
            else
            {
                CopyProjectHtmlFromTempFile(projectModel, projectTempDirectory);
            }
        }

        private void CopyTplProjectHtmlFromTempFile(ProjectManagementModel projectModel, string projectTempDirectory)
        {
            // Only the first operation log's filters are examined. Without them, nothing is
            // copied.
            var filters = projectModel?._OperationLogs?.FirstOrDefault()?._filters;
            if (filters == null)
                return;

            foreach (var filter in filters)
            {
                // A filter counts only if its title is "webvfxfilter" and its raw material is of
                // type Webvtt.
                if (filter.Title == "webvfxfilter" && filter.RawModel != null && filter.RawModel._Type == MaterialType.Webvtt)
                {
                    // Cache files are located by the filter ID with a ".HTML" or
                    // "_fullscreen.HTML" suffix.
                    string sourceHTMLPath = Path.Combine(PathUtils.TempFilesCachPath, filter.ID + ".HTML");
                    string sourceFullscreenHTMLPath = Path.Combine(PathUtils.TempFilesCachPath, filter.ID + "_fullscreen.HTML");
                    string sourceSvgPngPath = Path.Combine(PathUtils.TempFilesCachPath, filter.ID + "_svg.png");

                    if (File.Exists(sourceHTMLPath))
                    {
                        string destHTMLPath = Path.Combine(projectTempDirectory, filter.ID + ".HTML");
                        // A failed copy is logged and skipped, so the archive is still written,
                        // just without that file.
                        try
                        {
                            File.Copy(sourceHTMLPath, destHTMLPath, true);
                            // Setting attributes to Normal clears flags such as read-only on the
                            // copied file.
                            File.SetAttributes(destHTMLPath, FileAttributes.Normal);
                        }
                        catch (Exception e)
                        {
                            _logger?.Log(LogType.Error, $"copy {sourceHTMLPath} to {destHTMLPath} fail.", e);
                        }
                    }

                    if (File.Exists(sourceFullscreenHTMLPath))
                    {
                        string destFullscreenHTMLPath = Path.Combine(projectTempDirectory, filter.ID + "_fullscreen.HTML");
                        try
                        {
                            File.Copy(sourceFullscreenHTMLPath, destFullscreenHTMLPath, true);
                            File.SetAttributes(destFullscreenHTMLPath, FileAttributes.Normal);
                        }
                        catch (Exception e)
                        {
                            _logger?.Log(LogType.Error, $"copy {sourceFullscreenHTMLPath} to {destFullscreenHTMLPath} fail.", e);
                        }
                    }
                }
            }

        }

        private void CopyProjectHtmlFromTempFile(ProjectManagementModel projectModel, string projectTempDirectory)
        {
            // The exact Type string "ProfessionalTrack Mode" selects professional tracks; any
            // other value selects the simple timeline.
            if (projectModel.Type == "ProfessionalTrack Mode")
            {
                CopyProfessionalTrackHtmlFromTempFile(projectModel, projectTempDirectory);
            }
            else
            {
                CopySimpleProjectHtmlFromTempFile(projectModel, projectTempDirectory);
            }
        }

        private void CopySimpleProjectHtmlFromTempFile(ProjectManagementModel projectModel, string projectTempDirectory)
        {
            var operationLog = projectModel?._OperationLogs?.FirstOrDefault();
            if (operationLog?.Tracks == null)
                return;

            // The foreach casts each track to AddTrackContent and each segment to AddClipContent.
            foreach (AddTrackContent track in operationLog.Tracks)
            {
                foreach (AddClipContent segment in track.Segments)
                {
                    MoveTextFromTempFile(segment, projectTempDirectory);
                }
            }
        }

        private void CopyProfessionalTrackHtmlFromTempFile(ProjectManagementModel projectModel, string projectTempDirectory)
        {
            var professionalTrackModel = projectModel?.ProfessionalTrack;
            if(professionalTrackModel?.Tracks == null)
                return;

            foreach (var track in professionalTrackModel.Tracks)
            {
                foreach (Segment segment in track.Segments)
                {
                    // Each segment's Content is cast with as, so content that is not a ContentBase
                    // arrives as null.
                    MoveTextFromTempFile(segment.Content as ContentBase, projectTempDirectory);
                }
            }

        }

        /// <summary>
        /// Copies, not moves, the HTML and fullscreen HTML for Webvtt content from the cache into
        /// the working directory, so the cache keeps them for later saves. Content of any other
        /// type is ignored.
        /// </summary>
        private void MoveTextFromTempFile(ContentBase content, string projectTempDirectory)
        {
            if (content.RawModel == null || content.RawModel._Type != MaterialType.Webvtt)
            {
                return;
            }

            string sourceHTMLPath = Path.Combine(PathUtils.TempFilesCachPath, content.ID + ".HTML");
            string sourceFullscreenHTMLPath = Path.Combine(PathUtils.TempFilesCachPath, content.ID + "_fullscreen.HTML");
            string sourceSvgPngPath = Path.Combine(PathUtils.TempFilesCachPath, content.ID + "_svg.png");

            if (File.Exists(sourceHTMLPath))
            {
                // Copy failures are logged and do not stop the save, as with the filter path
                // above.
                string destHTMLPath = Path.Combine(projectTempDirectory, content.ID + ".HTML");
                try
                {
                    File.Copy(sourceHTMLPath, destHTMLPath, true);
                    File.SetAttributes(destHTMLPath, FileAttributes.Normal);
                }
                catch (Exception e)
                {
                    _logger?.Log(LogType.Error, $"copy {sourceHTMLPath} to {destHTMLPath} fail.", e);
                }
            }

            if (File.Exists(sourceFullscreenHTMLPath))
            {
                string destFullscreenHTMLPath = Path.Combine(projectTempDirectory, content.ID + "_fullscreen.HTML");
                try
                {
                    File.Copy(sourceFullscreenHTMLPath, destFullscreenHTMLPath, true);
                    File.SetAttributes(destFullscreenHTMLPath, FileAttributes.Normal);
                }
                catch (Exception e)
                {
                    _logger?.Log(LogType.Error, $"copy {sourceFullscreenHTMLPath} to {destFullscreenHTMLPath} fail.", e);
                }
            }
        }
    }
}

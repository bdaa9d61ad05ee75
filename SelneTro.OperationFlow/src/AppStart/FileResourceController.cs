/*
 * Manages the file side of the local cache. It copies four bundled folders from the app directory
 * into the cache, runs the dump-file startup check through DMPService, and removes temporary XML
 * files. It also deletes leftover HTML files from the temp cache folder.
 */
using SelneTro.Bll.Services;
using SelneTro.Common.Utls;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory.ITF;
using System;
using System.IO;
using UtilsClass = SelneTro.Common.Utls;
using SelneTro.OperationFlow.AppStart;
namespace SelneTro.OperationFlow.AppStart
{
    internal class FileResourceController
    {
        /// <summary>
        /// 构造
        /// </summary>
        public FileResourceController()
        {
        }
        /// <summary>
        /// 初始化依赖文件缓存
        /// </summary>
        /// <param name="logger"></param>
        internal void InitCacheResource(ILog logger)
        {
            // Each call copies one app folder into its cache counterpart using the shared
            // FileSystem.CopyFolder helper.
            UtilsClass.FileSystem.CopyFolder(PathUtils.TplMaterialAppPath, PathUtils.TplMaterialCachPath, logger);
            UtilsClass.FileSystem.CopyFolder(PathUtils.TempFilesAppPath, PathUtils.TempFilesCachPath, logger);
            UtilsClass.FileSystem.CopyFolder(PathUtils.PhotoalbumAppPath, PathUtils.PhotoalbumCachePath, logger);
            UtilsClass.FileSystem.CopyFolder(PathUtils.ResCacheAppPath, PathUtils.ResCachePath, logger);
        }
        /// <summary>
        /// 检测dump文件，上传日志
        /// </summary>
        /// <param name="logger"></param>
        internal void UploadDumpFile(ILog logger, IUserOperateData userOperate)
        {
            DMPService dmp = new DMPService(logger, userOperate);
            // The startup check receives both the logger and the user-operation service given to
            // this method.
            dmp.StartupCheckLog();
        }

        /// <summary>
        /// 删除临时文件xml文件
        /// </summary>
        internal void DeleteTempXmlFile()
        {
            PathUtils.DeleteTempXmlFile();
        }

        /// <summary>
        /// 删除图标批处理html文件
        /// </summary>
        internal void DeleteTempHtmlFile()
        {
            try
            {
                // Skips silently when the temp cache folder does not exist.
                if (Directory.Exists(PathUtils.TempFilesCachPath))
                {
                    DeleteFile(Directory.GetFiles(PathUtils.TempFilesCachPath, "*.html"));
                }
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="paths"></param>
        private void DeleteFile(string[] paths)
        {
            for (int index = 0; index < paths.Length; index = index + 1)
            {
                // Files ending in htmlediter.html are kept; every other .html match is deleted.
                if (File.Exists(paths[index]) && !paths[index].EndsWith("htmlediter.html"))
                {
                    File.Delete(paths[index]);
                }
            }
        }
    }
}

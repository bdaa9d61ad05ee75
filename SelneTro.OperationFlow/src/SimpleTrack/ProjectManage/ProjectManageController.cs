/*
 * Answers whether a project file is a template, judged by its extension, and resolves the project
 * manager and logger from the running WPF application's services when constructed.
 */
using System;
using System.IO;
using System.Windows;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory.ITF;

namespace SelneTro.OperationFlow.SimpleTrack.ProjectManage
{
    public class ProjectManageController : IDisposable
    {
        private IProjectManager _ProjectManage = null;
        private ILog _Logger = null;
        public ProjectManageController()
        {
            // Application.Current must exist when the controller is built.
            _ProjectManage = this.GetService<IProjectManager>();
            _Logger = this.GetService<ILog>();
        }

        /// <summary>
        /// 验证工程文件是不是模板文件
        /// </summary>
        /// <param name="projectFile"></param>
        /// <returns></returns>
        public bool CheckTemplateProject(string projectFile)
        {
            // Only the last extension counts and case is ignored: "demo.TPL" is a template,
            // "demo.tpl.bak" is not.
            string projectExtension = Path.GetExtension(projectFile);
            string tplExtension = ".tpl";

            return projectExtension.Equals(tplExtension, StringComparison.OrdinalIgnoreCase);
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

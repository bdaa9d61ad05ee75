/*
 * Keeps open projects in memory, keyed by project ID, and records which ID is current. Map access
 * and setting the current ID take one lock. When an ID is absent, Get logs an info message outside
 * the lock and returns null.
 */
using ITF = SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.Models.Model.ProjectManagementModel;
using System.Collections.Generic;
using System.Windows;

namespace SelneTro.StorageService.Services
{
    internal class WorkProjectManager
    {
        private readonly Dictionary<string, ProjectManagementModel> _dicWorkProject;
        private readonly ITF.ILog _logger;

        /// <summary>
        /// The lock is static, so every instance shares it even though each instance has its own
        /// map.
        /// </summary>
        private static object _lockObject = new object();
        public string CurrentProjectId { get; private set; }
        public WorkProjectManager()
        {
            _dicWorkProject = new Dictionary<string, ProjectManagementModel>();
            // The logger is resolved from the running WPF Application at construction, so an
            // application must exist by then.
            _logger = Application.Current.GetService<ITF.ILog>();
        }

        public ProjectManagementModel Get(string projectId)
        {
            // A null or empty ID returns null without logging.
            if (!string.IsNullOrEmpty(projectId))
            {
                ProjectManagementModel value;
                bool found;
                lock (_lockObject)
                {
                    found = _dicWorkProject.TryGetValue(projectId, out value);
                }
                if (found)
                {
                    return value;
                }
                else
                {
                    _logger.Log(LogType.Info, $"Can`t find project[{projectId}] in WorkProjectManager", null);
                }
            }

            return null;
        }

        public void Remove(string projectId)
        {
            lock (_lockObject)
            {
                // A null ID makes ContainsKey throw ArgumentNullException, while an unknown ID
                // does nothing.
                if (_dicWorkProject.ContainsKey(projectId))
                {
                    _dicWorkProject.Remove(projectId);
                }
            }
        }

        public void Add(string projectId, ProjectManagementModel projectModel)
        {
            lock (_lockObject)
            {
                // The indexer set replaces any model already stored under this ID.
                _dicWorkProject[projectId] = projectModel;
            }
        }

        public void SetCurrentProject(string projectId)
        {
            lock (_lockObject)
            {
                // The ID is not checked against the map.
                CurrentProjectId = projectId;
            }
        }
    }
}

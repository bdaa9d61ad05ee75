/*
 * Base for editing commands. Subclasses supply Execute and UnExecute, each returning a
 * CommandModel, plus AfterExecuteCmd and AfterCPPCmd, the latter receiving a message string. The
 * constructor resolves the logger, project manager, user-operation data and analytics service from
 * the application container. The current project and its id are read through the project manager
 * on each access, so they follow whichever project is current.
 */
using SelneTro.Bll.UndoRedo;
using SelneTro.Communication;
using SelneTro.DependencyInjection;
using SelneTro.GAService.ITF;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model.ProjectManagementModel;
using System.Windows;
using SelneTro.Models;

namespace SelneTro.OperationFlow.SimpleTrack
{
    public abstract class BaseCommand : IExecuteCommand
    {
        #region 属性

        protected ILog _logger;
        protected IUserOperateData _userOperate;
        protected IGAService _gAService;

        /// <summary>
        /// Is Attach batch update
        /// </summary>
        public bool IsBatchUpdate { get; set; }

        private IProjectManager _projectManager;

        /// <summary>
        /// Get current project
        /// </summary>
        protected ProjectManagementModel CurrentProject => _projectManager?.CurrentProject;

        /// <summary>
        /// Get ProjectID
        /// </summary>
        protected string ProjectID => CurrentProject?.Id;

        #endregion
        #region Construct
        public BaseCommand()
        {
            _logger = Application.Current.GetService<ILog>();
            _projectManager = Application.Current.GetService<IProjectManager>();
            _userOperate = Application.Current.GetService<IUserOperateData>();
            _gAService = Application.Current.GetService<IGAService>();
        }
        #endregion
        #region Protected Method

        /// <summary>
        /// refresh project save
        /// </summary>
        protected void RefreshProject()
        {
            // Marks the current project as changed. With no current project this dereference
            // throws NullReferenceException, so call it only while a project is open.
            CurrentProject.Changed = true;
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Execute command
        /// </summary>
        /// <returns></returns>
        public abstract void AfterExecuteCmd();

        /// <summary>
        /// PC exe command
        /// </summary>
        /// <returns></returns>
        public abstract void AfterCPPCmd(string msg);

        /// <summary>
        /// Execute command
        /// </summary>
        /// <returns></returns>
        public abstract CommandModel Execute();

        /// <summary>
        /// Execute command
        /// </summary>
        /// <returns></returns>
        public abstract CommandModel UnExecute();

        public void BeginTransaction()
        {

        }

        /// <summary>
        /// Virtual so subclasses can release their own resources. The base implementation does
        /// nothing.
        /// </summary>
        public virtual void Dispose()
        {
        }

        public void EndTransaction()
        {

        }
        #endregion
    }
}

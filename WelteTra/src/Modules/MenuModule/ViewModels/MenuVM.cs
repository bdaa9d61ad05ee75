/*
 * Wires the application menu to its handlers by assigning new CommandBase objects to the static
 * AppCommands and ProjectCommands holders. The most recently constructed MenuVM therefore owns
 * those commands. Most project commands only publish a Messenger message with a token, and the
 * subscribers do the actual work. The other handlers open windows, start external processes, send
 * feedback or shut the application down. The exit path runs both from the menu command and from a
 * FileExit message.
 */
using WelteTra.AppStart;
using WelteTra.Modules.MenuModule.Views;
using WelteTra.Services;
using WelteTra.Utils;
using SelneTro.Bll;
using SelneTro.Common;
using SelneTro.Common.Base;
using SelneTro.Common.Utls;
using SelneTro.Communication.ITF;
using SelneTro.Config;
using SelneTro.Feedback;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Base;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.RatioModel;
using SelneTro.MVVM;
using SelneTro.RegistModule.ITF;
using SelneTro.Translation;
using SelneTro.UICommon.Dialog;
using SelneTro.UICommon.ITF;
using MVVMLight.Messaging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace WelteTra.Modules.MenuModule.ViewModels
{
    public class MenuVM : ViewModelBase
    {
        private readonly IDialogService m_dialogService;
        private IUserOperateData m_userOperateData;
        private ILimitRuleDialogService m_limitRuleDialogService;
        private ILog m_logger;
        private IProjectManager m_projectManager;
        private IFileOpration m_fileOpration;
        private IPCContainer m_ipcContainer;
        private IShowModalBox _showModalBox;
        /// <summary>
        /// Loaded once in the constructor and exposed read-only for binding. DoCmdNewProject
        /// expects one of these models as its command parameter.
        /// </summary>
        private IList<AspectRatioModel> _AspectRatioList;

        public IList<AspectRatioModel> AspectRatioList
        {
            get
            {
                return _AspectRatioList;
            }
        }

        public MenuVM(IDialogService dialogService,
            IUserOperateData in_userOperateData,
            ILimitRuleDialogService in_limitRuleDialogService,
            ILog in_logger,
            IProjectManager in_projectManager,
            IFileOpration in_fileOpration,
            IPCContainer in_ipcContainer,
            IShowModalBox showModalBox)
        {
            m_dialogService = dialogService;
            m_userOperateData = in_userOperateData;
            m_limitRuleDialogService = in_limitRuleDialogService;
            m_logger = in_logger;
            m_projectManager = in_projectManager;
            m_fileOpration = in_fileOpration;
            m_ipcContainer = in_ipcContainer;
            _showModalBox = showModalBox;
            InitAspectRatio();

            // These are static properties, so constructing another MenuVM replaces every handler
            // assigned here.
            AppCommands.CheckForUpdateCommand = new CommandBase(DoCmdCheckForUpdate);
            AppCommands.AboutCommand = new CommandBase(DoCmdAbout);
            AppCommands.FeedbackCommand = new CommandBase(DoCmdFeedback);
            AppCommands.ExitCommand = new CommandBase(DoCmdExit);
            AppCommands.ManualCommand = new CommandBase(DoCmdManual);
            AppCommands.EnterLicenseKeyCommand = new CommandBase(DoLincenseCommand);
            AppCommands.ImportFromPCCommand = new CommandBase(ImportFromPCCommand);

            ProjectCommands.NewProjectCommand = new CommandBase(DoCmdNewProject);
            ProjectCommands.SaveProjectCommand = new CommandBase(DoCmdSaveProject);
            ProjectCommands.OpenProjectCommand = new CommandBase(DoCmdOpenProject);
            ProjectCommands.SaveProjectAsCommand = new CommandBase(DoCmdSaveProjectAs);
            ProjectCommands.ProfessionalTrackCommand = new CommandBase(DoProfessionalTrack);
            // A FileExit message reuses the menu exit path, and its payload becomes obj. The
            // payload's type therefore decides how the cancel check in DoCmdExit reads it.
            Messenger.Default.Register<object>(this, MessageTokenType.FileExit, (args) =>
             {
                 DoCmdExit(args);
             });
        }

        private void InitAspectRatio()
        {
            _AspectRatioList = ApiClient.GetAspectRatioModelList();
        }

        private void DoCmdSaveProjectAs(object obj)
        {
            // Sends only an empty string; the subscriber to ProjectSaveAs chooses the target.
            Messenger.Default.Send<string>(string.Empty, MessageTokenType.ProjectSaveAs);
        }

        private void DoProfessionalTrack(object obj)
        {
        }

        /// <summary>
        /// 保存工程命令
        /// </summary>
        /// <param name="obj"></param>
        private void DoCmdSaveProject(object obj)
        {
            // Forwards the command parameter unchanged to the ProjectSave subscribers.
            Messenger.Default.Send<object>(obj, MessageTokenType.ProjectSave);
        }

        /// <summary>
        /// 打开工程命令
        /// </summary>
        /// <param name="obj"></param>
        private void DoCmdOpenProject(object obj)
        {
            // Anything other than exactly one returned path, including null or an empty list, ends
            // the command without sending a message.
            List<string> deviceIndepdentfolderPaths = m_fileOpration.GetFilesByCommDialog("(file)|*.mmm", false);
            if (deviceIndepdentfolderPaths == null || deviceIndepdentfolderPaths.Count != 1)
            {
                return;
            }

            // Sends the single path, with false as the tuple's second item.
            Messenger.Default.Send<Tuple<string, bool>>(Tuple.Create(deviceIndepdentfolderPaths.First(), false), MessageTokenType.ProjectLoad);
        }

        /// <summary>
        /// 新建工程命令
        /// </summary>
        /// <param name="obj"></param>
        private void DoCmdNewProject(object obj)
        {
            // The parameter must be an AspectRatioModel. With any other value, model is null and
            // reading model.Name below throws.
            AspectRatioModel model = obj as AspectRatioModel;

            // When command collection is on, the recorded list is cleared first, so the record
            // starts with this project creation.
            if (PathUtils.IsCollectCmds)
            { m_userOperateData.ClearCommandList(); }

            // The operation text embeds the ratio's name; a model named X gives "aspect ratio[X]".
            m_userOperateData.GeneralOperate("aspect ratio[" + model.Name + "]",
                "create aspect ratio project by menu",
                false);
            Messenger.Default.Send<AspectRatioModel>(model, MessageTokenType.NewProject);
        }

        private void DoCmdManual(object obj)
        {
            // The built-in address is only a fallback. A help_url key in the running executable's
            // appSettings replaces it, whatever its value.
            var url = "https://vendor.example/help-mm/overview.html?en-from=mmm2.0-free";
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            var helpKey = "help_url";
            if (config.AppSettings.Settings.AllKeys.Contains(helpKey))
            {
                url = config.AppSettings.Settings[helpKey].Value;
            }
            System.Diagnostics.Process.Start(url);
        }

        private void DoCmdAbout(object obj)
        {
            // ShowDialog blocks this handler until the About window closes.
            AboutWindow aboutWindow = new AboutWindow();
            aboutWindow.ShowDialog();
        }

        private void DoCmdFeedback(object obj)
        {
            // Uses the same override pattern with the feedback_url key. Here an empty result is
            // logged and the command stops.
            var url = "https://vendor.example/feedback/mm/user-feedback.html?en-from=mmm2.3-free";
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (config != null && config.AppSettings.Settings.AllKeys.Contains("feedback_url"))
            {
                url = config.AppSettings.Settings["feedback_url"].Value;
            }
            if (string.IsNullOrEmpty(url))
            {
                m_logger.Log(LogType.INFO, "feedback url is empty", null);
                return;
            }

            // Only the exact value "1" enables the upload path. Any other value, such as "true",
            // leads to the browser path instead.
            bool isWriteUserData = false;
            if (config.AppSettings.Settings.AllKeys.Contains("IsWriteUserData"))
            {
                isWriteUserData = config.AppSettings.Settings["IsWriteUserData"].Value == "1" ? true : false;
            }

            if (isWriteUserData)
            {
                // The upload sends the cache folder together with the log and backup folders,
                // using FTP settings from FTPUtl. A failure is only logged; the user sees no
                // message.
                string[] otherpaths = new string[] { PathUtils.LogPath, PathUtils.BackupPath };

                FeedbackManage fmr = new FeedbackManage(url);
                fmr.SoftwareSign = "mm";
                fmr.FtpUrl = FTPUtl.Rpt_Url;
                fmr.FtpUser = FTPUtl.Rpt_User;
                fmr.FtpPwd = FTPUtl.Rpt_Pwd;

                try
                {
                    fmr.Feedback(PathUtils.CachePath, otherpaths);
                }
                catch (Exception ex)
                {
                    m_logger.Log(LogType.ERROR, "request feedback fail", ex);
                }
            }
            else
            {
                // Appends the flag as a query parameter. A URL ending "page" becomes
                // "page?attachid=false", and one ending "page?a=1" becomes
                // "page?a=1&attachid=false".
                string splitter = "?";
                if (url.Contains(splitter) == true)
                {
                    splitter = "&";
                }
                System.Diagnostics.Process.Start(url + splitter + "attachid=false");
            }
        }

        private void DoCmdCheckForUpdate(object obj)
        {
            // Delegates to the ApplicationUpdate singleton, passing the main window as the owner
            // argument.
            SingletonBase<ApplicationUpdate>.Instance.ShowCheckUpdateWindow(Application.Current.MainWindow);
        }

        private void DoCmdExit(object obj)
        {
            // A null parameter is logged as an exit from the menu.
            if (obj == null)
            {
                m_logger.Log(LogType.INFO, "file exit menu close selnetro", null);
            }

            bool cancel = false;
            // MVVM Light's Messenger delivers synchronously. By the check below, any ProjectSave
            // subscriber that marked obj as handled or cancelled has already done so.
            Messenger.Default.Send<object>(obj, MessageTokenType.ProjectSave);

            if (obj != null)
            {
                // A non-null obj must be an ExecutedRoutedEventArgs or a CancelEventArgs; for any
                // other type the cast yields null and reading Cancel throws. On a routed command,
                // Handled being true counts as a cancel.
                cancel = (obj is ExecutedRoutedEventArgs) ? (obj as ExecutedRoutedEventArgs).Handled : (obj as CancelEventArgs).Cancel;
            }

            // Shutdown runs in order: notify subscribers, delete the project file, clear
            // ProjectProcess, then stop AppContextManager.
            if (!cancel)
            {
                Messenger.Default.Send<string>(string.Empty, MessageTokenType.CloseSelnetro);
                ApiClient.DeleteProjectFile();
                ProjectProcess.Instance.Clear();
                SingletonBase<AppContextManager>.Instance.Stop();
            }
        }

        private void DoLincenseCommand(object param)
        {
            // Requests the license window with a null payload.
            Messenger.Default.Send<object>(null, MessageTokenType.ShowLicenseWindow);
        }

        private void ImportFromPCCommand(object param)
        {
            // Requests the import with an empty-string payload.
            Messenger.Default.Send<string>("", MessageTokenType.ImportFromPC);
        }
    }
}

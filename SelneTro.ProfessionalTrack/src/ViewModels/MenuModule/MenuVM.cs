/*
 * Backs the main window's menu by binding File, Help and Language entries to commands that call
 * the project API, file and message dialogs, the browser and analytics. New, open, walkthrough and
 * closing share one guard: if the project has unsaved changes, the user is asked whether to save.
 * A project that has never been saved gets a path picked from the last-used project folder, with a
 * default name that does not clash with existing files. The constructor resolves services, creates
 * the commands, registers messenger handlers so other windows can request open, create or save,
 * and fills the aspect-ratio and language lists. Language switching updates both the translation
 * system and the bound selection flags.
 */
using MVVMLight.Messaging;
using SelneTro.Bridge;
using SelneTro.Common.Utls;
using SelneTro.Communication;
using SelneTro.Config.ITF;
using SelneTro.GAService.Models;
using SelneTro.GAService.Models.Help;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.Base;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.RatioModel;
using SelneTro.Models.OperationFlow;
using SelneTro.ProfessionalTrack.Utils;
using SelneTro.ProfessionalTrack.Services;
using SelneTro.ProfessionalTrack.Views;
using SelneTro.TemplateModulePT.Views;
using SelneTro.Translation;
using SelneTro.UICommon;
using SelneTro.UICommon.Dialog;
using SelneTro.Common.Base;
using SelneTro.Feedback;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using SelneTro.GAService.Models.Project;
using SelneTro.GAService.Models.Register;
using SelneTro.Config.Model;
using SelneTro.UICommon.ITF;
using System.Configuration;
using SelneTro.ProfessionalTrack.ViewModels;
using SelneTro.GAService.ITF;
using SelneTro.DependencyInjection;
using App = System.Windows.Application;

namespace SelneTro.ProfessionalTrack.ViewModels.MenuModule
{
    /// <summary>
    /// View model for the menu: the string properties carry translation keys in their attributes,
    /// the commands are created in the constructor, and the lists and language flags feed the menu
    /// items.
    /// </summary>
    public class MenuVM : TranslationViewModel
    {
        #region Variables
        /// <summary>
        /// Built once in the constructor by wrapping each aspect ratio model returned by the API in
        /// a display model.
        /// </summary>
        private IList<AspectRatioDisplayModel> _AspectRatioList;
        /// <summary>
        /// Installed languages, read once in the constructor; the English, Japanese and German
        /// lookups search this list by key.
        /// </summary>
        private IList<SelneTro.Translation.Language> _LanguageList;
        private SelneTro.Translation.Language _CurrentLanguage;

        /// <summary>
        /// Shows the open and save file dialogs; callers treat a null or empty result as a cancel.
        /// </summary>
        private IFileOpration _fileOpration;

        private IDialogService _DialogService;

        /// <summary>
        /// Resolved last in the constructor; stores the folder of the most recent save under the
        /// key LastSaveProjectPath.
        /// </summary>
        private IUserConfig _userConfig;
        private ILog _logger;

        /// <summary>
        /// Prefix of generated project names, and the text stripped when existing names are parsed
        /// for their number.
        /// </summary>
        private const string ProjectDefaultName = "Untitled";
        /// <summary>
        /// Receives a behavior record for most menu actions and rewrites help and feedback URLs
        /// through ConvertToUrl.
        /// </summary>
        protected IGAService _gAService;
        #endregion

        #region Text
        /// <summary>
        /// Each text property below is tied to a translation key through its attribute and only has
        /// a private setter.
        /// </summary>
        [TranslationAttribute("MenuView_More")]
        public string More_Name { get; private set; }

        [TranslationAttribute("MenuView_File")]
        public string File_Name { get; private set; }

        [TranslationAttribute("Common_New_Project")]
        public string New_Project_Name { get; private set; }

        [TranslationAttribute("Common_Open_Project")]
        public string Open_Project_Name { get; private set; }

        [TranslationAttribute("MenuView_Save_Project")]
        public string Save_Project_Name { get; private set; }

        [TranslationAttribute("MenuView_Save_Project_as")]
        public string Save_Project_as_Name { get; private set; }

        [TranslationAttribute("MenuView_Save_as_Template")]
        public string Save_as_Template_Name { get; private set; }

        [TranslationAttribute("MenuView_Open_Template")]
        public string Open_Template_Name { get; private set; }

        [TranslationAttribute("MenuView_Import_Media")]
        public string Import_Media_Name { get; private set; }

        [TranslationAttribute("MenuView_Import_From_PC")]
        public string Import_From_PC_Name { get; private set; }

        [TranslationAttribute("Common_Exit")]
        public string Exit_Name { get; private set; }

        [TranslationAttribute("MenuView_Help")]
        public string Help_Name { get; private set; }

        [TranslationAttribute("MenuView_Walkthrough")]
        public string Walkthrough_Name { get; private set; }

        [TranslationAttribute("MenuView_Video_Tutorials")]
        public string Video_Tutorials_Name { get; private set; }

        [TranslationAttribute("MenuView_Manual")]
        public string Manual_Name { get; private set; }

        [TranslationAttribute("MenuView_Check_for_Update")]
        public string Check_for_Update_Name { get; private set; }

        [TranslationAttribute("MenuView_Enter_License_Key")]
        public string Enter_License_Key_Name { get; private set; }

        [TranslationAttribute("Common_About")]
        public string About_Name { get; private set; }

        [TranslationAttribute("MenuView_Feedback")]
        public string Feedback_Name { get; private set; }

        [TranslationAttribute("MenuView_Log_File_Location")]
        public string Log_File_Location_Name { get; private set; }

        [TranslationAttribute("MenuView_Language")]
        public string Language_Name { get; private set; }

        [TranslationAttribute("MenuView_Language_English")]
        public string Language_English_Name { get; private set; }

        [TranslationAttribute("MenuView_Language_Japanese")]
        public string Language_Japanese_Name { get; private set; }

        [TranslationAttribute("MenuView_Language_German")]
        public string Language_German_Name { get; private set; }
        #endregion

        #region Command
        /// <summary>
        /// Bound by the menu view; every command is created in the constructor and calls the
        /// matching Do method with the command parameter.
        /// </summary>
        public System.Windows.Input.ICommand SaveProjectCommand { get; set; }
        public System.Windows.Input.ICommand SaveProjectAsCommand { get; set; }
        public System.Windows.Input.ICommand OpenProjectCommand { get; set; }
        public System.Windows.Input.ICommand ExitCommand { get; set; }
        public System.Windows.Input.ICommand ImportFromPCCommand { get; set; }
        public System.Windows.Input.ICommand ManualCommand { get; set; }
        public System.Windows.Input.ICommand EnterLicenseKeyCommand { get; set; }
        public System.Windows.Input.ICommand SaveAsTemplateCommand { get; set; }
        public System.Windows.Input.ICommand OpenTemplateCommand { get; set; }
        public System.Windows.Input.ICommand CheckForUpdateCommand { get; set; }
        public System.Windows.Input.ICommand AboutCommand { get; set; }
        public System.Windows.Input.ICommand FeedbackCommand { get; set; }
        public System.Windows.Input.ICommand OpenLogFileLocationCommand { get; set; }
        public System.Windows.Input.ICommand WalkthroghCommand { get; set; }
        public System.Windows.Input.ICommand VideoTutorialsCommand { get; set; }
        public System.Windows.Input.ICommand SwitchLanguageCommand { get; set; }
        #endregion

        #region Properties
        public IList<AspectRatioDisplayModel> AspectRatioList
        {
            get
            {
                return _AspectRatioList;
            }
        }
        public IList<SelneTro.Translation.Language> LanguageList
        {
            get
            {
                return _LanguageList;
            }
        }
        /// <summary>
        /// The three Is*Selected flags are derived from this value, so a change raises
        /// notifications for them as well; setting the same instance again raises nothing.
        /// </summary>
        public SelneTro.Translation.Language CurrentLanguage
        {
            get
            {
                return _CurrentLanguage;
            }
            set
            {
                if (_CurrentLanguage != value)
                {
                    _CurrentLanguage = value;
                    OnPropertyChanged(nameof(CurrentLanguage));
                    OnPropertyChanged(nameof(IsEnglishSelected));
                    OnPropertyChanged(nameof(IsJapaneseSelected));
                    OnPropertyChanged(nameof(IsGermanSelected));
                }

            }
        }

        /// <summary>
        /// Finds an installed language by key; returns null when the list is null or the key is not
        /// installed.
        /// </summary>
        public SelneTro.Translation.Language EnglishLanguage => LanguageList?.FirstOrDefault(l => l.Key == "english");
        public SelneTro.Translation.Language JapaneseLanguage => LanguageList?.FirstOrDefault(l => l.Key == "japanese");
        public SelneTro.Translation.Language GermanLanguage => LanguageList?.FirstOrDefault(l => l.Key == "german");

        /// <summary>
        /// Drive the check marks on the language items; all three are false while CurrentLanguage
        /// is null.
        /// </summary>
        public bool IsEnglishSelected => CurrentLanguage != null && CurrentLanguage.Key == "english";
        public bool IsJapaneseSelected => CurrentLanguage != null && CurrentLanguage.Key == "japanese";
        public bool IsGermanSelected => CurrentLanguage != null && CurrentLanguage.Key == "german";




        #endregion

        /// <summary>
        /// Order matters: commands first, then services, then messenger handlers, then the lists;
        /// _userConfig is resolved last, and only the commands use it.
        /// </summary>
        public MenuVM()
        {
            // The new-project command is set on ProjectCommands rather than on a property of this
            // class.
            ProjectCommands.NewProjectCommand = new CommandBase(new Action<object>(DoCmdNewProject));
            SaveProjectCommand = new CommandBase(new Action<object>(DoCmdSaveProject));
            SaveProjectAsCommand = new CommandBase(new Action<object>(DoCmdSaveProjectAs));
            OpenProjectCommand = new CommandBase((param) => { DoCmdOpenProject(param); });
            ExitCommand = new CommandBase((param) => { DoExitCommand(param); });
            ImportFromPCCommand = new CommandBase((param) => { DoImportFromPCCommand(param); });
            ManualCommand = new CommandBase((param) => { DoManualCommand(param); });
            EnterLicenseKeyCommand = new CommandBase((param) => { DoEnterLicenseKeyCommand(param); });
            SaveAsTemplateCommand = new CommandBase((param) => { DoSaveAsTemplateCommand(param); });
            OpenTemplateCommand = new CommandBase((param) => { DoOpenTemplateCommand(param); });
            CheckForUpdateCommand = new CommandBase((param) => { DoCmdCheckForUpdate(param); });
            AboutCommand = new CommandBase((param) => { DoCmdAbout(param); });
            FeedbackCommand = new CommandBase((param) => { DoCmdFeedback(param); });
            OpenLogFileLocationCommand = new CommandBase((param) => { DoOpenLogFileLocationCommand(param); });
            // Passes the method group directly; it has the same effect as the lambdas used for the
            // other commands.
            WalkthroghCommand = new CommandBase(DoWalkthroghCommand);
            VideoTutorialsCommand = new CommandBase((param) => { DoVideoTutorialsCommand(param); });
            SwitchLanguageCommand = new CommandBase((param) => { DoSwitchLanguage(param); });

            // Services come from the running application; the logger, dialog and analytics
            // services are later used with null checks.
            _fileOpration = App.Current.GetService<IFileOpration>();
            _DialogService = App.Current.GetService<IDialogService>();
            _logger = App.Current.GetService<ILog>();
            _gAService = App.Current.GetService<IGAService>();

            // The project window asks for a file to open as a (path, isAutoSave) tuple;
            // projectWindow is true so that a failed open falls back to a new project.
            Messenger.Default.Register<Tuple<string, bool>>(this, MessageTokenType.ProjectWindowToMainWindowOpenProjectFile, (tup) =>
            {
                var projectFile = tup.Item1;
                var isAutoSave = tup.Item2;
                OpenProject(projectFile, true, isAutoSave);
            });
            // A new-project request from the project window creates the project directly, without
            // the unsaved-changes prompt that CreateNewProject shows.
            Messenger.Default.Register<AspectRatioModel>(this, MessageTokenType.ProjectWindowToMainWindownNewProject, ratioModel =>
            {
                ApiClient.CreateProject(ratioModel);
            });
            // A save request sent by message takes the same path as the menu item, including the
            // refresh message afterwards.
            Messenger.Default.Register<string>(this, MessageTokenType.CommondCmdSaveProject, DoCmdSaveProject);
            InitAspectRatio();
            InitLanguageList();

            // Assigned after the lists are built; GetLastSaveProjectPath copes with a null value
            // by using the default folder.
            _userConfig = App.Current.GetService<IUserConfig>();
        }

        /// <summary>
        /// Keeps the API's order; an empty API list leaves an empty, non-null list for binding.
        /// </summary>
        private void InitAspectRatio()
        {
            IList<AspectRatioModel> aspectRatioList = ApiClient.GetAspectRatioModelList();
            _AspectRatioList = new List<AspectRatioDisplayModel>();
            foreach (var item in aspectRatioList)
            {
                _AspectRatioList.Add(new AspectRatioDisplayModel(item));
            }
        }

        /// <summary>
        /// Writes the backing field directly, so no property change is raised at construction time.
        /// </summary>
        private void InitLanguageList()
        {
            _LanguageList = LanguageExtend.GetInstallLanguage(Application.Current);
            _CurrentLanguage = LanguageExtend.GetCurrentLanguage(Application.Current);
        }

        /// <summary>
        /// Discards the bool result of CreateNewProject; only DoWalkthroghCommand looks at it.
        /// </summary>
        private void DoCmdNewProject(object obj)
        {
            CreateNewProject(obj);
        }

        /// <summary>
        /// 创建工程
        /// </summary>
        /// <param name="obj"></param>
        private bool CreateNewProject(object obj = null)
        {
            //1、判断当前工程数据是否已经被修改，被修改需要提示保存。
            if (ApiClient.ProjectChanged() && ApiClient.GetTotalFrame(EPort.MediaMakePort) > 0)
            {
                // The prompt is shown only when the project has changed and the media port holds
                // at least one frame; a changed but empty project is replaced without asking.
                bool? dialogResult = _DialogService?.ShowMessageDialog(new DialogOptions()
                {
                    DialogTitle = LanguageExtend._T("DialogView_Save_Project_Title"),
                    Buttons = ButtonType.OkCancel,
                    DialogMessage = LanguageExtend._T("MenuView_Project_Modified_Save")
                });
                // A null result means the dialog was closed without a choice or there is no dialog
                // service; creation is aborted and false returned.
                if (!dialogResult.HasValue)
                {
                    return false;
                }
                // Only an OK answer saves; a Cancel answer (false) falls through and the unsaved
                // work is replaced by the new project.
                if (dialogResult.Value == true)
                {
                    //2、判断当前工程是否是新工程(第一次保存走另存为，之后都是正常保存)，如果是则提示保存路径。
                    bool isNewProject = ApiClient.IsNewProject();
                    // Stays empty for a project that already has a file; SaveProject then receives
                    // an empty string.
                    string savePath = string.Empty;
                    if (isNewProject)
                    {
                        savePath = ChoiceNewProjectSavePath();
                        if (string.IsNullOrEmpty(savePath))
                        {
                            return false;
                        }
                        // The chosen folder becomes the start folder for the next save dialog.
                        SaveLastSaveProjectPath(Path.GetDirectoryName(savePath));
                    }
                    // If the save does not go through, the current project is kept and no new one
                    // is created.
                    if (!ApiClient.SaveProject(savePath))
                    {
                        return false;
                    }
                }
            }
            // A null parameter gives a default AspectRatioModel; otherwise the parameter is
            // expected to be an AspectRatioDisplayModel from AspectRatioList.
            AspectRatioModel aspectRatioModel = obj == null ? new AspectRatioModel() : (obj as AspectRatioDisplayModel).AspectRatioModel;
            // Records the ratio as text, e.g. RatioX 16 and RatioY 9 give "16:9".
            _gAService?.RecordBehavior(new MenuAspectRatio($"{aspectRatioModel.RatioX}:{aspectRatioModel.RatioY}"));
            ApiClient.CreateProject(aspectRatioModel);
            // True tells DoWalkthroghCommand that a new project now exists.
            return true;
        }



        /// <summary>
        /// 获取最后一次工程的工作目录
        /// </summary>
        private string GetLastSaveProjectPath()
        {
            //1、获得应用程序配置的目录
            string lastSaveProjectPath = _userConfig?.Get<string>("LastSaveProjectPath");
            // Falls back to a Projects folder under the user's Documents folder when nothing is
            // stored or the stored folder no longer exists.
            if (string.IsNullOrEmpty(lastSaveProjectPath) || !Directory.Exists(lastSaveProjectPath))
            {
                lastSaveProjectPath = System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                     "SolreVio SelneTro",
                     "Projects");
            }
            // A creation error is only logged; the path is still returned and the save dialog is
            // opened with it.
            if (!Directory.Exists(lastSaveProjectPath))
            {
                try
                {
                    Directory.CreateDirectory(lastSaveProjectPath);
                }
                catch (Exception ex)
                {
                    _logger?.Log(LogType.Warning, "GetLastSaveProjectPath CreateDirectory fail[" + lastSaveProjectPath + "].", ex);
                }
            }
            return lastSaveProjectPath;
        }


        /// <summary>
        /// 保存最后一次工程的工作目录
        /// </summary>
        private void SaveLastSaveProjectPath(string lastSaveProjectPath)
        {
            _userConfig?.Set<string>("LastSaveProjectPath", lastSaveProjectPath);
        }

        /// <summary>
        /// 生成不重名的默认工程名
        /// </summary>
        private string GenerateUntitledProjectName(string lastSaveProjectPath)
        {
            // Scans existing .mmm files for names starting with the prefix and returns one past
            // the highest number, e.g. Untitled.mmm and Untitled(2).mmm give Untitled(3).mmm, and
            // an empty folder gives Untitled.mmm.
            string fileName = "Untitled.mmm";
            int fileNo = 0;

            // An error while listing files is logged and whatever number was reached so far is
            // used.
            try
            {
                if (Directory.Exists(lastSaveProjectPath))
                {
                    foreach (string file in Directory.EnumerateFiles(lastSaveProjectPath, "*.mmm"))
                    {
                        // Stripping the prefix and every parenthesis leaves "" for Untitled, "2"
                        // for Untitled(2), and non-numeric text such as " copy" that is ignored.
                        string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(file);
                        if (fileNameWithoutExtension.StartsWith(ProjectDefaultName))
                        {
                            //去掉下标Untitled(1) 剩下数字(1)再次提取数值。那么当前文件下面有Untitled() Untitled(2) Untitled(3),可以直接返回(3)
                            fileNameWithoutExtension = fileNameWithoutExtension.Replace(ProjectDefaultName, "").Replace("(", "").Replace(")", "");
                            // A bare Untitled counts as number 0, so the next free name is at
                            // least Untitled(1); this only applies while no higher number has been
                            // seen.
                            if (String.IsNullOrEmpty(fileNameWithoutExtension) && fileNo == 0)
                            {
                                fileNo++;
                            }
                            // Keeps fileNo at one past the largest number found, whatever order
                            // the files are listed in; e.g. Untitled(5) seen before Untitled(2)
                            // still ends at 6.
                            if (int.TryParse(fileNameWithoutExtension, out int tempNo) && tempNo >= fileNo)
                            {
                                fileNo = tempNo;
                                fileNo++;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger?.Log(LogType.Warning, "GenerateUntitledProjectName fail." + ex.Message, ex);
            }
            // fileNo stays 0 only when no Untitled file exists, and then the plain default name is
            // used.
            if (fileNo != 0)
            {
                return $"{ProjectDefaultName}({fileNo}).mmm";
            }
            return fileName;
        }

        /// <summary>
        /// 为新工程选择保存工作目录
        /// </summary>
        private string ChoiceNewProjectSavePath()
        {
            // Combines the remembered folder and a non-clashing default name into the save dialog;
            // the result is the full path or empty on cancel.
            string lastSaveProjectPath = GetLastSaveProjectPath();
            string defaultName = GenerateUntitledProjectName(lastSaveProjectPath);
            return _fileOpration.SaveFileByCommDialog(lastSaveProjectPath, "Project File|*.mmm", LanguageExtend._T("MenuView_Save_Project"), defaultName, ".mmm");
        }

        /// <summary>
        /// 保存工程
        /// </summary>
        private void DoCmdSaveProject(object obj)
        {
            // The refresh message is sent even when SaveProject returned early because nothing
            // changed or the dialog was cancelled.
            SaveProject();
            RefreshProjectInfo();
        }
        private void SaveProject()
        {
            //1、判断当前工程数据是否已经被修改过，没有修改的话直接忽略。
            if (!(ApiClient.ProjectChanged()))
            {
                return;
            }

            //2、判断当前工程是否是新工程(第一次保存走另存为，之后都是正常保存)，如果是则提示保存路径。
            bool isNewProject = ApiClient.IsNewProject();
            // Stays empty for a project that already has a file; the API is then called with an
            // empty path.
            string savePath = string.Empty;
            if (isNewProject)
            {
                savePath = ChoiceNewProjectSavePath();
                if (string.IsNullOrEmpty(savePath))
                {
                    return;
                }
                // The folder is remembered before the save runs and is kept even if the save does
                // not go through.
                SaveLastSaveProjectPath(Path.GetDirectoryName(savePath));
            }

            //3、保存工程
            ApiClient.SaveProject(savePath);
        }

        /// <summary>
        /// 工程另存为
        /// </summary>
        private void DoCmdSaveProjectAs(object obj)
        {
            //1、判断当前工程数据是否已经被修改。如果没有被修改或没有添加任何针对直接返回。
            if (!(ApiClient.GetTotalFrame(EPort.MediaMakePort) > 0 || ApiClient.ProjectChanged()))
            {
                // Unlike Save, Save As also runs for an unchanged project, as long as the media
                // port holds at least one frame.
                return;
            }

            //5、工程文件另存为
            string savePath = ChoiceNewProjectSavePath();
            if (string.IsNullOrEmpty(savePath))
            {
                return;
            }
            // After the save-as, the refresh message is sent and the chosen folder is remembered
            // for the next dialog.
            ApiClient.SaveAsProject(savePath);
            RefreshProjectInfo();
            SaveLastSaveProjectPath(Path.GetDirectoryName(savePath));
        }

        /// <summary>
        /// 打开工程
        /// </summary>
        private void DoCmdOpenProject(object obj)
        {
            //1、打开文件选择工程文件，选择后如果没有选择工程则直接返回。
            List<string> files = _fileOpration.GetFilesByCommDialog("(file)|*.mmm;", false);
            // The file is chosen before the unsaved-changes prompt, so cancelling the file dialog
            // leaves the current project untouched; anything other than exactly one file is
            // ignored.
            if (files == null || files.Count != 1)
            {
                return;
            }

            //2、判断当前工程是否被修改，如果已经被修改提示保存
            if (ApiClient.ProjectChanged() && ApiClient.GetTotalFrame(EPort.MediaMakePort) > 0)
            {
                bool? dialogResult = _DialogService?.ShowMessageDialog(new DialogOptions()
                {
                    DialogTitle = LanguageExtend._T("DialogView_Save_Project_Title"),
                    Buttons = ButtonType.OkCancel,
                    DialogMessage = LanguageExtend._T("MenuView_Project_Modified_Save")
                });
                // Closing the prompt without a choice aborts the open; a Cancel answer (false)
                // opens the file without saving.
                if (!dialogResult.HasValue)
                {
                    return;
                }
                if (dialogResult.Value == true)
                {
                    //3、判断当前工程是否是新工程(第一次保存走另存为，之后都是正常保存)，如果是则提示保存路径。
                    bool isNewProject = ApiClient.IsNewProject();
                    string savePath = string.Empty;
                    if (isNewProject)
                    {
                        savePath = ChoiceNewProjectSavePath();
                        if (string.IsNullOrEmpty(savePath))
                        {
                            return;
                        }
                        SaveLastSaveProjectPath(Path.GetDirectoryName(savePath));
                    }

                    // If the save does not go through, the open is abandoned so the unsaved work
                    // is kept.
                    if (!ApiClient.SaveProject(savePath))
                    {
                        return;
                    }
                }
            }

            // projectWindow is false here, so a failed open from the menu leaves the state as it
            // is instead of starting a new project.
            _gAService?.RecordBehavior(new MenuOpenProject());
            OpenProject(files[0], false);
        }

        /// <summary>
        /// Runs the asynchronous open inside a loading-wait box; projectWindow decides whether a
        /// failed open is followed by a fresh project.
        /// </summary>
        private void OpenProject(string projectFile, bool projectWindow, bool isAutoSave = false)
        {
            Loading.ShowSTAThreadLoadingWait(App.Current.GetService<IShowModalBox>(), async () =>
            {
                var response = await ApiClient.OpenProject(projectFile, isAutoSave);
                // A null response counts as a failure but shows no message; a non-success code
                // shows the server's message text.
                if (response == null || response.Code != (int)ProjectReponseCodeType.Success)
                {
                    if (response != null)
                    {
                        _DialogService?.ShowMessageDialog(new DialogOptions()
                        {
                            Buttons = ButtonType.Ok,
                            DialogMessage = response.Msg
                        });
                    }
                    if (projectWindow)
                    {
                        // The fallback goes through the application dispatcher, and then through
                        // DoCmdNewProject, which uses the default aspect ratio and may itself
                        // prompt to save.
                        await App.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            DoCmdNewProject(null);
                        }));
                    }
                }

            }, LanguageExtend._T("MenuView_Preparing_Projects"));
        }

        private void DoExitCommand(object obj)
        {
            // Exit only logs and sends the shell close message; the unsaved-changes check is done
            // in ClosingCheckProjectSave.
            _logger?.Log(LogType.Info, "MenuApplication_Closing selnetro.", null);
            Messenger.Default.Send<string>(string.Empty, MessageTokenType.Shell_CloseCommand);
        }


        /// <summary>
        /// 检测工程是否已经保存
        /// </summary>
        /// <returns>true 取消退出</returns>
        public bool ClosingCheckProjectSave(System.ComponentModel.CancelEventArgs e)
        {
            //1、判断当前工程数据是否已经被修改
            if (!ApiClient.ProjectChanged())
            {
                // An unchanged project closes without a prompt; unlike the other prompts, this
                // check ignores the frame count.
                return false;
            }

            //2、判断当前工程是否是新工程(第一次保存走另存为，之后都是正常保存)，如果是则提示保存路径。
            bool isNewProject = ApiClient.IsNewProject();
            //3、判断当前工程数据是否已经被修改
            bool? dialogResult = _DialogService?.ShowMessageDialog(new DialogOptions()
            {
                DialogTitle = LanguageExtend._T("DialogView_Save_Project_Title"),
                Buttons = ButtonType.OkCancel,
                DialogMessage = LanguageExtend._T("MenuView_Project_Modified_Save")
            });
            // The OK answer is the only path that goes on to save; every cancel or failed save
            // below returns true so the caller can stop the close.
            if (!dialogResult.HasValue)
            {
                return true;//取消退出
            }
            if (!dialogResult.Value)
            {
                return false;//不保存直接退出
            }
            string savePath = string.Empty;
            //3、判断当前工程是否是新工程(第一次保存走另存为，之后都是正常保存)，如果是则提示保存路径。
            if (isNewProject)
            {
                savePath = ChoiceNewProjectSavePath();
                if (string.IsNullOrEmpty(savePath))
                {
                    return true;//取消退出
                }
                SaveLastSaveProjectPath(Path.GetDirectoryName(savePath));
            }

            //4、保存工程
            if (!ApiClient.SaveProject(savePath))
            {
                return true;//取消退出
            }
            return false;
        }

        private void DoImportFromPCCommand(object obj)
        {
            // Sends an empty string on the import message; the import itself is handled by whoever
            // listens for that token.
            Messenger.Default.Send<string>("", MessageTokenType.ImportFromPCFram);
        }

        #region 菜单帮助
        private void DoManualCommand(object obj)
        {
            // A null language is treated as "en", and any alias other than "ja" or "de" also takes
            // the default branch.
            var language = LanguageExtend.GetCurrentLanguage(Application.Current);
            string lang = (language == null) ? "en" : language.Alias;
            string manualUrl;
            switch (lang)
            {
                case "en":
                default:
                    manualUrl = "https://videoapp.example/help";
                    break;
                case "ja":
                    manualUrl = "https://videoapp.example/help";
                    break;
                case "de":
                    manualUrl = "https://videoapp.example/de/hilfe";
                    break;
            }
            // The URL is rewritten by the analytics service with an empty second argument before
            // it is opened.
            manualUrl = _gAService.ConvertToUrl(manualUrl, "");
            SelneTro.Common.Utls.SystemWebBrowserUtil.Open(manualUrl);
            _gAService.RecordBehavior(new HelpManualGAModel());
        }
        private void DoEnterLicenseKeyCommand(object obj)
        {
            _gAService?.RecordBehavior(new RegisterMenuHelpLicense());
            // Only sends the EnterLicense action to the upgrade view; the license entry itself
            // happens in that view.
            Messenger.Default.Send<object>(LimitUpgradeAction.EnterLicense, MessageTokenType.LimitFeatureUpgradeView);
        }
        private void DoSaveAsTemplateCommand(object obj)
        {
            // Needs at least one frame in the media port; unlike Save, unsaved changes are not
            // checked.
            if ((ApiClient.GetTotalFrame(EPort.MediaMakePort) < 1))
            {
                return;
            }

            //5、工程文件另存为
            string savePath = _fileOpration.SaveFileByCommDialog(null, "Project File|*.template", "Save Template", null, ".template");
            if (string.IsNullOrEmpty(savePath))
            {
                return;
            }
            ApiClient.SaveAsTemplate(savePath);
        }

        private async void DoOpenTemplateCommand(object obj)
        {
            List<string> templateFileList = _fileOpration.GetFilesByCommDialog("(file)|*.template", false);
            if (templateFileList == null)
            {
                return;
            }
            // Proceeds only with exactly one non-empty path.
            if (templateFileList.Count != 1 || string.IsNullOrEmpty(templateFileList[0]))
            {
                return;
            }
            ProjectProcess.Instance.Stop();//模板可能会调用工程计算时长，停止计算
            IShowModalBox showModalBox = App.Current.GetService<IShowModalBox>();
            var view = new TemplateModulePT.Views.TemplateEditView(templateFileList[0]);
            // The Closing handler disposes the editor and restarts project processing, pairing
            // with the Stop above; processing stays stopped until the editor closes.
            view.Closing += (s, e) =>
            {
                view.Dispose();
                ProjectProcess.Instance.Start();
            };
            // Awaits the modal editor; the method is async void, so the command returns at this
            // await.
            await showModalBox.ShowModalBoxAsync(view);
        }

        private void DoCmdCheckForUpdate(object obj)
        {
            // Opens the update window owned by the main window, then records the action.
            ServiceFactory.Instance.ApplicationUpdateService.ShowCheckUpdateWindow(Application.Current.MainWindow);
            _gAService.RecordBehavior(new HelpCheckForUpdate());
        }

        private void DoCmdAbout(object obj)
        {
            // Modal about window owned by the main window; the command blocks until it closes.
            new AboutWindow()
            {
                Owner = Application.Current.MainWindow
            }.ShowDialog();
        }

        /// <summary>
        /// feedback
        /// </summary>
        /// <param name="obj"></param>
        private void DoCmdFeedback(object obj)
        {
            // This default is replaced in every branch of the switch below.
            string feedBack_UserUrl = "https://videoapp.example/feedback/mm/user-feedback.html";
            var language = LanguageExtend.GetCurrentLanguage(Application.Current);
            string lang = (language == null) ? "en" : language.Alias;
            // Same alias rule as the manual: null or any alias other than "ja" or "de" uses the
            // default page.
            switch (lang)
            {
                case "en":
                default:
                    feedBack_UserUrl = "https://videoapp.example/feedback/mm/user-feedback.html";
                    break;
                case "ja":
                    feedBack_UserUrl = "https://videoapp.example/jp/feedback/mm/user-feedback.html";
                    break;
                case "de":
                    feedBack_UserUrl = "https://videoapp.example/de/feedback/mm/user-feedback.html";
                    break;
            }
            // Rewritten by the analytics service with "feedback" as the second argument; an empty
            // result stops the command below.
            feedBack_UserUrl = _gAService.ConvertToUrl(feedBack_UserUrl, "feedback");

            // Reads the executable's own appSettings to find out whether user data should be
            // uploaded with the feedback.
            var cfa = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (String.IsNullOrEmpty(feedBack_UserUrl))
            {
                _logger?.Log(LogType.Info, "feedback url is empty", null);
                return;
            }
            bool needReadUserData = false; //是否需要上传用户数据
            // Only the exact value "1" turns uploading on; a missing key or any other value leaves
            // the browser path.
            if (cfa.AppSettings.Settings.AllKeys.Contains("IsWriteUserData"))
            {
                needReadUserData = (cfa.AppSettings.Settings["IsWriteUserData"].Value == "1");
            }

            if (needReadUserData)
            {
                // The log and backup folders are sent along with the cache folder; the upload
                // settings are taken from FTPUtl.
                string[] otherFiles = new string[] { PathUtils.LogPath, PathUtils.BackupPath };
                FeedbackManage feedback = new FeedbackManage(feedBack_UserUrl)
                {
                    SoftwareSign = "mm",
                    FtpUrl = FTPUtl.Rpt_Url,
                    FtpUser = FTPUtl.Rpt_User,
                    FtpPwd = FTPUtl.Rpt_Pwd//上传文件以及数据
                };
                try
                {
                    // Any error from the upload is logged and not shown; the behavior record below
                    // is still written.
                    feedback.Feedback(PathUtils.CachePath, otherFiles);
                }
                catch (Exception ex)
                {
                    _logger?.Log(LogType.Exception, "request feedback fail", ex);
                }
            }
            else
            {
                // Adds the attachid=false flag with the right separator, e.g. a URL without a
                // query gets "?attachid=false" and one that already has "?" gets
                // "&attachid=false".
                string joinSy = "?";
                if (feedBack_UserUrl.Contains(joinSy))
                {
                    joinSy = "&";
                }
                SelneTro.Common.Utls.SystemWebBrowserUtil.Open(feedBack_UserUrl + joinSy + "attachid=false");
            }
            // Recorded after either branch, but not when the URL was empty.
            _gAService.RecordBehavior(new HelpFeedbackGAModel());
        }

        private void DoOpenLogFileLocationCommand(object obj)
        {
            try
            {
                // Explorer is opened only when the log folder exists; a missing folder or an error
                // starting the process is only logged.
                string logDirectory = PathUtils.LogPath;
                if (Directory.Exists(logDirectory))
                {
                    System.Diagnostics.Process.Start("explorer.exe", logDirectory);
                }
                else
                {
                    _logger?.Log(LogType.Warning, "Failed to open log file location:" + logDirectory + ".", null);
                }
            }
            catch (Exception ex)
            {
                _logger?.Log(LogType.Exception, "Failed to open log file location.", ex);
            }
        }

        private void DoWalkthroghCommand(object obj)
        {
            // Starts from a default-ratio project through the same save prompt; the walkthrough
            // message is sent only when CreateNewProject returns true, with the command parameter
            // passed on.
            if (CreateNewProject(null))
            {
                Messenger.Default.Send<object>(obj, MessageTokenType.OpenWalkthroghImportFormPC);
                _gAService.RecordBehavior(new HelpWalkthroughGaModel());
            }
        }
        private void DoVideoTutorialsCommand(object obj)
        {
            // The tutorials URL comes from the read-only AppConfig; with no config nothing opens
            // and nothing is recorded.
            var appConfig = App.Current.GetService<IReadonlyConfig>()?.Get<AppConfig>();
            if (appConfig != null)
            {
                SelneTro.Common.Utls.SystemWebBrowserUtil.Open(appConfig.VideoTutorialsUrl);
                _gAService.RecordBehavior(new HelpVideoTutorialsGAModel());
            }
        }
        #endregion

        private void RefreshProjectInfo()
        {
            // Sends an empty string on the refresh token; it is called after saves from the menu
            // and from the save message.
            Messenger.Default.Send<string>(string.Empty, MessageTokenType.RefreshMaterialDownloadState);
        }



        private void DoSwitchLanguage(object obj)
        {
            // Parameters that are not a Language are ignored; the translation system is switched
            // first, then the bound property raises the flag notifications.
            if (obj is SelneTro.Translation.Language language)
            {
                LanguageExtend.SetCurrentLanguage(Application.Current, language);
                CurrentLanguage = language;
            }
        }

    }
}

/*
 * View model for the project start window. It lists recent projects, broadcasts search text,
 * offers aspect ratios, and opens or creates projects by messaging the main window. The
 * constructor wires services, builds commands, loads recent projects synchronously through
 * Entry.Instance.CallApi, and fills the aspect-ratio list with 16:9 selected by default. The open
 * and new commands only set _ProjectFile and _AutoSave and send
 * ProjectWindowToMainWindowOpenProject. CloseProject later reads that state to send either the
 * file to open or the chosen ratio for a new project. Changes to the promotion toggle and the
 * aspect ratio are recorded through the GA service and IUserOperateData.
 */
using WelteTra.Utils;
using WelteTra.Views;
using SelneTro.Bll.Services;
using SelneTro.Bridge;
using SelneTro.GAService.ITF;
using SelneTro.GAService.Models.App;
using SelneTro.GAService.Models.Project;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Base;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.Model.RatioModel;
using SelneTro.TemplateModule;
using SelneTro.Translation;
using SelneTro.UICommon.Dialog;
using SelneTro.UICommon.EnumType;
using SelneTro.UICommon.ITF;
using MVVMLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace WelteTra.ViewModels
{
    public class ProjectWindowVM : TranslationViewModel
    {
        private RecentProjectModel _SelectedItem;

        /// <summary>
        /// 搜索内容
        /// </summary>
        private string _SearchText;

        private ILog _Logger;

        private IGAService _gAService;

        /// <summary>
        /// 弹窗业务处理
        /// </summary>
        private IDialogService _DialogService;

        private IFileOpration _FileOperation;

        /// <summary>
        /// 弹窗菜单
        /// </summary>
        private IShowModalBox _ShowModalBox;

        private SynchronizationContext _Context;

        private string _ProjectFile;

        private bool _AutoSave;

        private List<AspectRatioDisplayModel> _aspectRatioDisplayList;
        private AspectRatioDisplayModel _SelectedAspectRatio;
        private IUserOperateData _UserOperateData;

        [Translation("ProjectWindow_Aspect_Ratio")]
        public string Aspect_Ratio_Name { get; private set; }

        [Translation("Common_New_Project")]
        public string New_Project_Name { get; private set; }

        [Translation("Common_Open_Project")]
        public string Open_Project_Name { get; private set; }

        [Translation("ProjectWindow_Promotion")]
        public string Promotion_Name { get; private set; }

        [Translation("ProjectWindow_Hide_promotion")]
        public string Hide_promotion_Name { get; private set; }

        [Translation("ProjectWindow_Display_promotion")]
        public string Display_promotion_Name { get; private set; }

        /// <summary>
        /// 工程库
        /// </summary>
        [Translation("ProjectWindow_Project_library")]
        public string Project_library_Name { get; private set; }

        [Translation("ProjectWindow_Large_Icons")]
        public string Large_Icons_Name { get; private set; }

        /// <summary>
        /// 详细
        /// </summary>
        [Translation("ProjectWindow_Details")]
        public string Details_Name { get; private set; }

        /// <summary>
        /// 名称
        /// </summary>
        [Translation("Common_Name")]
        public string Name_Header { get; private set; }

        /// <summary>
        /// 修改日期
        /// </summary>
        [Translation("ProjectWindow_Date_Modified_Header")]
        public string Date_Modified_Header { get; private set; }

        /// <summary>
        /// 大小
        /// </summary>
        [Translation("ProjectWindow_Size_Header")]
        public string Size_Header { get; private set; }

        /// <summary>
        /// 类别
        /// </summary>
        [Translation("ProjectWindow_Type_Header")]
        public string Type_Header { get; private set; }

        /// <summary>
        /// 搜索
        /// </summary>
        [Translation("Common_Search")]
        public string SearchToolTip { get; private set; }

        /// <summary>
        /// The default of true is replaced in InitData with the inverse of
        /// UserPreferencesService.ShowAD.
        /// </summary>
        private bool _IsPromotion = true;

        public bool IsPromotion
        {
            get { return _IsPromotion; }
            set
            {
                if (value != _IsPromotion)
                {
                    _IsPromotion = value;
                    OnPropertyChanged(nameof(IsPromotion));
                    // The preference is stored inverted: IsPromotion true saves ShowAD as false.
                    // The click is recorded only when the value actually changes.
                    UserPreferencesService.ShowAD = !value;

                    RecodeADAction();
                }
            }
        }

        /// <summary>
        /// 搜索内容
        /// </summary>
        public string SearchTxt
        {
            get { return _SearchText; }
            set
            {
                if (value == _SearchText)
                {
                    return;
                }

                _SearchText = value;
                OnPropertyChanged(() => SearchTxt);
            }

        }

        /// <summary>
        /// 选中项
        /// </summary>
        public RecentProjectModel SelectedItem
        {
            get { return _SelectedItem; }
            set
            {
                if (value != _SelectedItem)
                {
                    _SelectedItem = value;
                    OnPropertyChanged(() => SelectedItem);
                }
            }
        }

        /// <summary>
        /// AspectRatiox
        /// </summary>
        public IList<AspectRatioDisplayModel> AspectRatioList
        {
            get { return _aspectRatioDisplayList; }
        }

        /// <summary>
        /// SelectedAspectRatio
        /// </summary>
        public AspectRatioDisplayModel SelectedAspectRatio
        {
            get { return _SelectedAspectRatio; }
            set
            {
                // SetProperty returns true only for a new value, so picking the same ratio again
                // records nothing.
                if (SetProperty(ref _SelectedAspectRatio, value, nameof(SelectedAspectRatio)))
                {
                    RecordOperateOfAspectRatio();
                }
            }
        }

        /// <summary>
        /// 数据集合
        /// </summary>
        public ObservableCollection<RecentProjectModel> ItemDatas { get; private set; }

        /// <summary>
        /// 当前窗口
        /// </summary>
        internal Window CurrentWindow { private get; set; }

        /// <summary>
        /// 搜索命令
        /// </summary>
        public ICommand SearchCmd { get; private set; }

        public ICommand OpenProject { get; private set; }

        public ICommand CmdOpenProjectLeft { get; private set; }

        public ICommand CmdNewProject { get; private set; }

        public ICommand CmdMovieTemplate { get; private set; }

        /// <summary>
        /// The order matters. InitData must create ItemDatas and capture the current
        /// SynchronizationContext before LoadData fills the list, and InitAspectRatio records the
        /// default ratio last. _Context is whatever context is current on the thread that builds
        /// this object.
        /// </summary>
        public ProjectWindowVM(ILog logger, IDialogService dialogService, IFileOpration fileOpration, IShowModalBox showModalBox
            , IUserOperateData userOperateData, IGAService gAService)
        {
            _Logger = logger;
            _DialogService = dialogService;
            _FileOperation = fileOpration;
            _ShowModalBox = showModalBox;
            _UserOperateData = userOperateData;
            _gAService = gAService;
            InitData();
            InitCommand();
            LoadData();
            InitAspectRatio();
        }

        private void DoCmdMovieTemplate(object obj)
        {
            // Clearing _ProjectFile makes CloseProject treat the result as a new project with the
            // selected aspect ratio. The template window is then shown without awaiting it.
            _ProjectFile = string.Empty;
            Messenger.Default.Send(string.Empty, MessageTokenType.ProjectWindowToMainWindowOpenProject);

            TemplateMainWindow templateMainWindow = new TemplateMainWindow(false);
            _ShowModalBox.ShowModalBoxAsync(templateMainWindow);
        }

        private void DoCmdNewProject(object obj)
        {
            // An empty _ProjectFile means CloseProject will send the selected aspect ratio to the
            // main window for a new project.
            _ProjectFile = string.Empty;
            Messenger.Default.Send(string.Empty, MessageTokenType.ProjectWindowToMainWindowOpenProject);
        }

        private void DoCmdOpenProjectLeft(object obj)
        {
            // The dialog filter lists only *.mmm files. A null result, or any count other than
            // exactly one file, does nothing.
            List<string> fileNames = _FileOperation.GetFilesByCommDialog("(Project File)|*.mmm;", false);

            if (fileNames == null || fileNames.Count != 1)
            {
                return;
            }

            OpenProjectFile(fileNames.FirstOrDefault(), false);
        }

        /// <summary>
        /// The checks run in order: there must be a selection, its CanUse flag must hold (checking
        /// it may prompt the user and remove the entry), and its SavePath must exist on disk. A
        /// missing file shows an error naming the project.
        /// </summary>
        private void DoCmdOpenProject(object obj)
        {
            if (null == SelectedItem)
            {
                return;
            }

            if (!VerifyRecentProject(SelectedItem))
            {
                return;
            }

            if (File.Exists(SelectedItem.SavePath))
            {
                OpenProjectFile(SelectedItem.SavePath, SelectedItem.IsAutoSave);
                return;
            }

            ShowMsg(LanguageExtend._T("ProjectWindow_OpenProject_Error", SelectedItem.Name, Environment.NewLine));
        }

        private void DoCmdSearch(object obj)
        {
            // Searching only broadcasts the text. Whoever receives ProjectWindowToProjectItems
            // does the filtering.
            Messenger.Default.Send(SearchTxt, MessageTokenType.ProjectWindowToProjectItems);
        }

        private void RecodeADAction()
        {
            _gAService?.RecordBehavior(new AdActionBtnClick(_IsPromotion));
        }

        private void InitAspectRatio()
        {
            IList<AspectRatioModel> aspectRatioList = ApiClient.GetAspectRatioModelList();
            _aspectRatioDisplayList = new List<AspectRatioDisplayModel>();
            foreach (AspectRatioModel aspectRatio in aspectRatioList)
            {
                _aspectRatioDisplayList.Add(new AspectRatioDisplayModel(aspectRatio));
            }
            // The field is set directly, bypassing the setter, so the default is recorded once by
            // the explicit call below.
            _SelectedAspectRatio = _aspectRatioDisplayList.FirstOrDefault(t => t.RatioX == 16 && t.RatioY == 9);
            RecordOperateOfAspectRatio();
        }

        private void RecordOperateOfAspectRatio()
        {
            _UserOperateData.GeneralOperate($"aspect ratio[" + _SelectedAspectRatio.Name + "]", "project set aspect ratio", false);
        }

        private void InitData()
        {
            SearchTxt = string.Empty;
            ItemDatas = new ObservableCollection<RecentProjectModel>();
            // Setting the backing field directly keeps the setter from writing the preference back
            // or recording a click during construction.
            _IsPromotion = !UserPreferencesService.ShowAD;
            _Context = SynchronizationContext.Current;
        }

        private void InitCommand()
        {
            SearchCmd = new CommandBase(DoCmdSearch);
            OpenProject = new CommandBase(DoCmdOpenProject);
            CmdOpenProjectLeft = new CommandBase(DoCmdOpenProjectLeft);
            CmdNewProject = new CommandBase(DoCmdNewProject);
            CmdMovieTemplate = new CommandBase(DoCmdMovieTemplate);
        }

        private void LoadData()
        {
            List<RecentProjectModel> rectentProjects = GetRecentProjects();

            AddRecentProject(rectentProjects);
        }

        /// <summary>
        /// Fetches recent projects on a thread-pool thread, then posts the list to the captured
        /// context, so ItemDatas is changed on the thread that captured it.
        /// </summary>
        private Task AsynLoadData()
        {
            return Task.Run(() =>
            {
                List<RecentProjectModel> rectentProjects = GetRecentProjects();

                _Context.Post(obj =>
                {
                    List<RecentProjectModel> objects = obj as List<RecentProjectModel>;
                    AddRecentProject(objects);
                }, rectentProjects);
            });
        }

        private void AddRecentProject(List<RecentProjectModel> rectentProjects)
        {
            // Clearing first makes the list mirror the latest load. A null result leaves the list
            // empty.
            ItemDatas.Clear();
            rectentProjects?.ForEach(k =>
            {
                ItemDatas.Add(k);
            });
        }

        private List<RecentProjectModel> GetRecentProjects()
        {
            ResponseEntity resp = Entry.Instance.CallApi(new RequestEntity
            {
                Path = "RecentProject.LoadRecentProject"
            });
            // A null response, or Data that is not a List<RecentProjectModel>, yields null.
            return resp?.Data as List<RecentProjectModel>;
        }

        /// <summary>
        /// Returns the entry's CanUse flag. When the entry is unusable, an error dialog explains
        /// this, and on OK the entry leaves ItemDatas and its project folder is deleted with all
        /// its contents. A failed deletion is only logged.
        /// </summary>
        private bool VerifyRecentProject(RecentProjectModel recentProjectModel)
        {
            bool verify = recentProjectModel != null && recentProjectModel.CanUse;
            if (verify == false)
            {
                string info = LanguageExtend._T("ProjectWindow_Project_Missing_Error", recentProjectModel.Name, Environment.NewLine);

                bool? isTrue = _DialogService.ShowView(new InfoMessageView(info), new DialogOptions { DialogTitle = LanguageExtend._T("Common_Error"), Buttons = ButtonType.OK });

                if (isTrue.GetValueOrDefault())
                {
                    // The folder removed is the one holding CppSavePath, not SavePath.
                    string projectDirectory = Path.GetDirectoryName(recentProjectModel.CppSavePath);

                    ItemDatas.Remove(recentProjectModel);

                    if (Directory.Exists(projectDirectory))
                    {
                        try
                        {
                            Directory.Delete(projectDirectory, true);
                        }
                        catch (Exception e)
                        {
                            _Logger.Log(LogType.Error, $"delete recent project[{recentProjectModel.SavePath}] directory[{projectDirectory}] fail", e);
                        }
                    }
                }
            }

            return verify;
        }

        private void OpenProjectFile(string projectFile, bool autoSave)
        {
            // _ProjectFile is reset before the check, so a project that needs a template never
            // keeps a path.
            _ProjectFile = string.Empty;
            _AutoSave = autoSave;
            // A failed call or a response without a bool is treated as not needing a template.
            bool projectIsNeedLoadTemplate = (Entry.Instance.CallApi(new RequestEntity()
            {
                Path = "ProjectManage.CheckTemplateProject",
                Data = projectFile
            })?.Data as bool?) ?? false;

            // The main window gets the same message either way. The only difference is whether
            // _ProjectFile holds the path that CloseProject will later send.
            if (projectIsNeedLoadTemplate)
            {
                Messenger.Default.Send(string.Empty, MessageTokenType.ProjectWindowToMainWindowOpenProject);
            }
            else
            {
                _ProjectFile = projectFile;
                Messenger.Default.Send(string.Empty, MessageTokenType.ProjectWindowToMainWindowOpenProject);
            }

        }

        private void ShowMsg(string msg)
        {
            // Send blocks until the dialog code has run on the captured context, unlike Post.
            _Context.Send(message =>
            {
                _DialogService.ShowMessageDialog(new DialogOptions { DialogTitle = LanguageExtend._T("Common_Error"), Buttons = ButtonType.OK, DialogMessage = message.ToString() });
            }, msg);
        }


        /// <summary>
        /// 关闭当前窗口
        /// </summary>
        internal void CloseProject()
        {
            // A non-empty _ProjectFile is sent together with the auto-save flag as a tuple for
            // opening. Otherwise the selected ratio is recorded as text, such as "16:9" for RatioX
            // 16 and RatioY 9, and its model is sent for a new project.
            if (!string.IsNullOrEmpty(_ProjectFile))
            {
                _gAService?.RecordBehavior(new PopupOpenProject());
                Messenger.Default.Send(Tuple.Create<string, bool>(_ProjectFile, _AutoSave), MessageTokenType.ProjectWindowToMainWindowOpenProjectFile);
            }
            else
            {
                _gAService?.RecordBehavior(new PopupAspectRatioModel($"{SelectedAspectRatio.AspectRatioModel.RatioX}:{SelectedAspectRatio.AspectRatioModel.RatioY}"));
                Messenger.Default.Send(SelectedAspectRatio.AspectRatioModel, MessageTokenType.ProjectWindowToMainWindownNewProject);
            }
        }
    }
}

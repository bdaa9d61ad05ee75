/*
 * Holds the bindable state for the update-check window and the update-error window. Each label
 * property carries a Translation key, and nothing in these class bodies assigns it. The window's
 * code-behind is the only writer shown for the other CheckUpdateWindowVM properties. It picks a
 * panel by making one Visibility flag Visible and collapsing the rest. It also fills the progress,
 * version and description fields as the check and download move on.
 */
using SelneTro.Translation;
using System.Collections.Generic;
using System.Windows;

namespace WelteTra.Modules.MenuModule.ViewModels
{
    /// <summary>
    /// 检查更新窗口
    /// </summary>
    public class CheckUpdateWindowVM : TranslationViewModel
    {
        /// <summary>
        /// Read-only labels for the update window. The private setters are not called anywhere in
        /// this class.
        /// </summary>
        [Translation("CheckUpdateWindow_Window_Title")]
        public string Window_Title_Name { get; private set; }

        [Translation("Common_Would_You_Like_Upgrade")]
        public string Would_You_Like_Upgrade_Name { get; private set; }

        [Translation("Common_Whats_New")]
        public string Whats_New_Name { get; private set; }

        [Translation("Common_Yes")]
        public string Yes_Name { get; private set; }

        [Translation("CheckUpdateWindow_No")]
        public string No_Name { get; private set; }

        [Translation("Common_Updating")]
        public string Updating_Name { get; private set; }

        [Translation("Common_Cancel")]
        public string Cancel_Name { get; private set; }

        [Translation("Common_Latest_Version")]
        public string Latest_Version_Message_Name { get; private set; }

        [Translation("Common_OK")]
        public string OK_Name { get; private set; }

        [Translation("CheckUpdateWindow_Checking_Wait")]
        public string Checking_Wait_Name { get; private set; }

        [Translation("CheckUpdateWindow_Install_Now")]
        public string Install_Now_Name { get; private set; }

        [Translation("CheckUpdateWindow_Remind_Me_Later")]
        public string Remind_Me_Later_Name { get; private set; }

        /// <summary>
        /// The window assigns the whole list from the update response. Adding or removing items in
        /// the same List&lt;T&gt; raises no change notification, because List&lt;T&gt; is not an
        /// observable collection.
        /// </summary>
        private List<string> _upgradeInfos;
        public List<string> UpgradeInfos
        {
            get => _upgradeInfos;
            set
            {
                SetProperty(ref _upgradeInfos, value);
            }
        }

        /// <summary>
        /// Visibility.Visible is the enum's zero value, so all these flags start as Visible. The
        /// window's constructor collapses every one except CheckingUpdateVisible before it binds
        /// this view model.
        /// </summary>
        private Visibility _findUpdateVisible;
        public Visibility FindUpdateVisible
        {
            get => _findUpdateVisible;
            set
            {
                SetProperty(ref _findUpdateVisible, value);
            }
        }

        private Visibility _noUpdateVisible;
        public Visibility NoUpdateVisible
        {
            get => _noUpdateVisible; set
            {
                SetProperty(ref _noUpdateVisible, value);
            }
        }

        private Visibility _downLoadUpdateVisible;
        public Visibility DownLoadUpdateVisible
        {
            get => _downLoadUpdateVisible;
            set
            {
                SetProperty(ref _downLoadUpdateVisible, value);
            }
        }

        private Visibility _checkingUpdateVisible;
        public Visibility CheckingUpdateVisible { get => _checkingUpdateVisible; set => SetProperty(ref _checkingUpdateVisible, value); }

        private Visibility _downLoadFullVisible;
        public Visibility DownLoadFullVisible { get => _downLoadFullVisible; set => SetProperty(ref _downLoadFullVisible, value); }

        /// <summary>
        /// Receives the raw percentage from the download progress callback. No clamping is done
        /// here.
        /// </summary>
        private int _updateProgress;
        public int UpdateProgress { get => _updateProgress; set => SetProperty(ref _updateProgress, value); }

        /// <summary>
        /// Holds the release notes while the found-update panel is shown. After the download
        /// finishes, it holds the translated downloaded message instead.
        /// </summary>
        private string _updateDescription;
        public string UpdateDescription
        {
            get => _updateDescription;
            set
            {
                SetProperty(ref _updateDescription, value);
            }
        }

        /// <summary>
        /// Version display string, set together with UpdateDescription by the window's panel
        /// methods.
        /// </summary>
        private string _versionInfo;
        public string VersionInfo
        {
            get => _versionInfo;
            set
            {
                SetProperty(ref _versionInfo, value);
            }
        }

        private string _checkingError;
        public string CheckingError
        {
            get => _checkingError;
            set
            {
                SetProperty(ref _checkingError, value);
            }
        }
    }

    /// <summary>
    /// 更新错误窗口
    /// </summary>
    public class UpdateErrorWinVM : TranslationViewModel
    {
        /// <summary>
        /// Labels for the update-error dialog. This view model holds no state besides these
        /// translated strings.
        /// </summary>
        [Translation("Common_Error")]
        public string Window_Title_Name { get; private set; }

        [Translation("UpdateErrorWin_Download_Failed_Title")]
        public string Download_Failed_Title_Name { get; private set; }

        [Translation("Common_Check_Connection")]
        public string Check_Connection_Message_Name { get; private set; }

        [Translation("UpdateErrorWin_If_Problem_Persits_Prefix")]
        public string If_Problem_Persits_Prefix_Name { get; private set; }

        [Translation("Common_Our_Website")]
        public string Our_Website_Link_Name { get; private set; }

        [Translation("Common_To_Get_Latest_Version")]
        public string To_Get_Latest_Version_Name { get; private set; }

        [Translation("Common_Retry")]
        public string Retry_Name { get; private set; }
    }
}

/*
 * Backs the update-check window with two kinds of bindable state: fixed text properties tagged
 * with Translation keys, and mutable properties whose setters go through SetProperty with an
 * explicit property name. The five Visibility properties are independent values, and nothing here
 * keeps them mutually exclusive, so whoever drives the window must collapse one section when
 * showing another. UpdateProgress, UpdateDescription, VersionInfo, CheckingError and UpgradeInfos
 * carry the data shown in those sections. Nothing here validates values or chooses a state;
 * callers set every property.
 */
using SelneTro.Translation;
using System;
using System.Collections.Generic;
using System.Windows;

namespace SelneTro.ProfessionalTrack.ViewModels
{
    public class CheckUpdateWindowVM : TranslationViewModel
    {
        /// <summary>
        /// Replacing the list through the setter is the only change this class reports. Items added
        /// to the existing List&lt;String&gt; raise no notification, because List&lt;T&gt; has no
        /// change events.
        /// </summary>
        private List<String> _upgradeInfos;
        /// <summary>
        /// default(Visibility) is Visible, so all five sections start visible until a caller
        /// collapses them.
        /// </summary>
        private Visibility _findUpdateVisible;
        private Visibility _noUpdateVisible;
        private Visibility _downLoadUpdateVisible;
        private Visibility _checkingUpdateVisible;
        private Visibility _downLoadFullVisible;
        /// <summary>
        /// Stored as given; nothing here clamps it to a percentage range.
        /// </summary>
        private int _updateProgress;
        private String _updateDescription;
        private String _versionInfo;
        private String _checkingError;
        [Translation("CheckUpdateWindow_Window_Title")]
        public String Window_Title_Name { get; private set; }
        [Translation("Common_Would_You_Like_Upgrade")]
        public String Would_You_Like_Upgrade_Name { get; private set; }
        [Translation("Common_Whats_New")]
        public String Whats_New_Name { get; private set; }
        [Translation("Common_Yes")]
        public String Yes_Name { get; private set; }
        [Translation("CheckUpdateWindow_No")]
        public String No_Name { get; private set; }
        [Translation("Common_Updating")]
        public String Updating_Name { get; private set; }
        [Translation("Common_Cancel")]
        public String Cancel_Name { get; private set; }
        [Translation("Common_Latest_Version")]
        public String Latest_Version_Message_Name { get; private set; }
        [Translation("Common_OK")]
        public String OK_Name { get; private set; }
        [Translation("CheckUpdateWindow_Checking_Wait")]
        public String Checking_Wait_Name { get; private set; }
        [Translation("CheckUpdateWindow_Install_Now")]
        public String Install_Now_Name { get; private set; }
        [Translation("CheckUpdateWindow_Remind_Me_Later")]
        public String Remind_Me_Later_Name { get; private set; }

        public List<String> UpgradeInfos
        {
            get { return _upgradeInfos; }
            // The name passed to SetProperty must match the property name exactly. A rename that
            // leaves the string behind stops bindings from updating.
            set { SetProperty(ref _upgradeInfos, value, "UpgradeInfos"); }
        }

        public Visibility FindUpdateVisible
        {
            get { return _findUpdateVisible; }
            set { SetProperty(ref _findUpdateVisible, value, "FindUpdateVisible"); }
        }

        public Visibility NoUpdateVisible
        {
            get { return _noUpdateVisible; }
            set { SetProperty(ref _noUpdateVisible, value, "NoUpdateVisible"); }
        }

        public Visibility DownLoadUpdateVisible
        {
            get { return _downLoadUpdateVisible; }
            set { SetProperty(ref _downLoadUpdateVisible, value, "DownLoadUpdateVisible"); }
        }

        public Visibility CheckingUpdateVisible
        {
            get { return _checkingUpdateVisible; }
            set { SetProperty(ref _checkingUpdateVisible, value, "CheckingUpdateVisible"); }
        }

        public Visibility DownLoadFullVisible
        {
            get { return _downLoadFullVisible; }
            set { SetProperty(ref _downLoadFullVisible, value, "DownLoadFullVisible"); }
        }

        public int UpdateProgress
        {
            get { return _updateProgress; }
            set { SetProperty(ref _updateProgress, value, "UpdateProgress"); }
        }

        public String UpdateDescription
        {
            get { return _updateDescription; }
            set { SetProperty(ref _updateDescription, value, "UpdateDescription"); }
        }

        public String VersionInfo
        {
            get { return _versionInfo; }
            set { SetProperty(ref _versionInfo, value, "VersionInfo"); }
        }

        public String CheckingError
        {
            get { return _checkingError; }
            set { SetProperty(ref _checkingError, value, "CheckingError"); }
        }
    }
}

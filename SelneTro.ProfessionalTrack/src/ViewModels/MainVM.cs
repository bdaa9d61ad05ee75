/*
 * Drives the main window's title bar and registration indicators from an API call, and relays two
 * app-wide messages. The constructor subscribes to one message that toggles PropertyEditEnable and
 * another that asks for registration info to be refreshed. Both the initial load and each refresh
 * go through UpdateAppName, which queries registration state and passes it to UpdateAppTitle and
 * UpdateLimitDay. Those two methods reset their outputs first, then fill them by tier:
 * unregistered, registered ultimate, or registered with a day countdown. SaveProjectCmd only
 * broadcasts a save request.
 */
using SelneTro.Bridge;
using SelneTro.Common.Utls;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;
using SelneTro.MVVM;
using SelneTro.Translation;
using SelneTro.UICommon.EnumType;
using MVVMLight.Messaging;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using Logger = SelneTro.LogFactory.LogType;

namespace SelneTro.ProfessionalTrack.ViewModels
{
    public class MainVM : TranslationViewModel
    {
        private string _title;
        private string _limitVersionInfo;

        private bool _propertyEditEnable = true;
        private Visibility _registerMenuVisibility = Visibility.Collapsed;
        private Visibility _limitDaysTitleVisibility = Visibility.Collapsed;
        /// <summary>
        /// Feeds LimitSuffix. It is written only by UpdateLimitDay, just before LimitDays, and
        /// keeps its last value when date parsing fails.
        /// </summary>
        private int _daysLeft;
        private string _limitDays;

        private ILog _logger;

        [Translation("MainView_Import_Media_Files")]
        public string Import_Media_Files_Name { get; private set; }

        [Translation("MainView_Import_materials")]
        public string Import_materials_Name { get; private set; }

        [Translation("MainView_Drag_to_edit")]
        public string Drag_to_edit_Name { get; private set; }

        [Translation("MainView_Drag_to_add_filter")]
        public string Drag_to_add_filter_Name { get; private set; }

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value, "Title"); }
        }

        public bool PropertyEditEnable
        {
            get => _propertyEditEnable;
            set => SetProperty(ref _propertyEditEnable, value);
        }

        public Visibility RegisterMenuVisibility
        {
            get { return _registerMenuVisibility; }
            set { SetProperty(ref _registerMenuVisibility, value, "RegisterMenuVisibility"); }
        }

        public Visibility LimitDaysVisibility
        {
            get { return _limitDaysTitleVisibility; }
            set { SetProperty(ref _limitDaysTitleVisibility, value, "LimitDaysVisibility"); }
        }

        public string LimitVersionInfo
        {
            get { return _limitVersionInfo; }
            set { SetProperty(ref _limitVersionInfo, value, "LimitVersionInfo"); }
        }

        public string LimitDays
        {
            get { return _limitDays; }
            set
            {
                SetProperty(ref _limitDays, value, "LimitDays");
                // LimitSuffix has no backing field and depends on _daysLeft, so its change is
                // raised by hand whenever LimitDays is set.
                OnPropertyChanged("LimitSuffix");
            }
        }

        [Translation("MainView_LimitPrefix")]
        public string LimitPrefix { get; private set; }
        [Translation(null)]
        public string LimitSuffix
        {
            get
            {
                // More than one day picks MainView_LimitSuffix; exactly one, zero or a negative
                // count picks MainView_LimitSuffix2.
                if (_daysLeft > 1)
                    return LanguageExtend._T("MainView_LimitSuffix");
                else
                    return LanguageExtend._T("MainView_LimitSuffix2");
            }
        }

        /// <summary>
        /// The expression body builds a new RelayCommand on every read of the property.
        /// </summary>
        public ICommand SaveProjectCmd => new RelayCommand(SaveProjectCmdHandler);

        public MainVM()
        {
            // Every use of _logger is null-conditional, so a missing ILog only skips logging.
            _logger = SelneTro.DependencyInjection.ApplicationServiceExtensions.GetService<ILog>(Application.Current);

            Messenger.Default.Register<bool>(this, TimeLineTokenType.PropertyEditsModuleEnable, (param) =>
                  {
                      PropertyEditEnable = param;
                  });

            UpdateAppName();

            // The bool payload is ignored; any UpdateRegisterInfo message triggers a fresh
            // registration query.
            Messenger.Default.Register<bool>(this, MessageTokenType.UpdateRegisterInfo, (param) =>
             {
                 UpdateAppName();
             });
        }


        private void UpdateAppName()
        {
            var em = Entry.Instance;
            var rs = new RequestEntity { Path = "Register.IsRegister" };
            // If CallApi returns null, or its Data is not a RegisterResponseEntity, md is null and
            // every displayed value keeps its previous state.
            var md = em.CallApi(rs)?.Data as RegisterResponseEntity;
            if (md != null)
            {
                // Registered products hide the register menu; unregistered ones show it.
                RegisterMenuVisibility = md.IsRegister ? Visibility.Collapsed : Visibility.Visible;
                UpdateAppTitle(md);
                UpdateLimitDay(md);
            }
        }

        private void UpdateAppTitle(RegisterResponseEntity entity)
        {
            // Cleared first so an ultimate suffix from an earlier call does not survive a change
            // to another tier.
            LimitVersionInfo = "";
            // Unregistered titles join ProductName, VersionInfo and ProductVersion with spaces and
            // end in a space. Registered titles are ProductName and ProductVersion followed by " -
            // ", and only ultimate editions add VersionInfo in parentheses as LimitVersionInfo.
            if (!entity.IsRegister)
            {
                Title = entity.ProductName + " " + entity.VersionInfo + " " + entity.ProductVersion + " ";
            }
            else
            {
                if (entity.IsUltimate)
                {
                    Title = entity.ProductName + " " + entity.ProductVersion + " - ";
                    LimitVersionInfo = "(" + entity.VersionInfo + ")";
                }
                else
                {
                    Title = entity.ProductName + " " + entity.ProductVersion + " - ";
                }
            }
        }

        private void UpdateLimitDay(RegisterResponseEntity entity)
        {
            // Hidden by default. Only a registered, non-ultimate entity whose two dates both parse
            // as yyyyMMdd shows the countdown.
            LimitDaysVisibility = Visibility.Collapsed;
            if (entity.IsRegister && !entity.IsUltimate)
            {
                if (DateTime.TryParseExact(entity.UsableDate, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime vDate) &&
                    DateTime.TryParseExact(entity.CurretnDate, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime cDate))
                {
                    LimitDaysVisibility = Visibility.Visible;
                    // Both dates parse to midnight, so TotalDays is whole: a usable date ten days
                    // after the current date gives 10, and a past usable date gives a negative
                    // count. _daysLeft is set before LimitDays because the LimitDays setter raises
                    // the LimitSuffix change that reads it.
                    _daysLeft = (int)(vDate - cDate).TotalDays;
                    // Padded with a space on each side, e.g. " 10 ".
                    LimitDays = $" {_daysLeft} ";
                }
                else
                {
                    _logger?.Log(Logger.Debug, "Show LimitDays TryParseExact Error. UsableDate=" + entity.UsableDate + ",CurretnDate=" + entity.CurretnDate);
                }
            }
        }

        private void SaveProjectCmdHandler()
        {
            // The payload is an empty string; the token carries the request.
            Messenger.Default.Send("", MessageTokenType.CommondCmdSaveProject);
        }
    }
}

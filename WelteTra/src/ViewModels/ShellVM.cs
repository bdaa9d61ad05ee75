/*
 * Holds the main shell's bindable state: a busy overlay, the product version text, the preview's
 * visibility flag and offsets, whether property editing is enabled, and whether the registration
 * menu shows. The constructor builds the version string once from the running assembly. It then
 * asks the bridge API for the registration state and subscribes to two messenger tokens. One token
 * sets PropertyEditEnable from the bool it carries, and the other queries registration again. Most
 * setters raise a change only when the value really changes. IsBusy also updates
 * BusyControlVisibility.
 */
using SelneTro.Bridge;
using SelneTro.Common.Utls;
using SelneTro.Models.Model.EnumType;
using SelneTro.MVVM;
using SelneTro.Translation;
using SelneTro.UICommon.EnumType;
using MVVMLight.Messaging;
using System.Diagnostics;
using System.Reflection;
using System.Windows;

namespace WelteTra.ViewModels
{
    /// <summary>
    /// Shell state: busy overlay, version text, preview placement, and visibility of the
    /// registration menu.
    /// </summary>
    public class ShellVM : ViewModelBase
    {
        private bool _isBusy;
        private string _busyContent;
        private Visibility _busyControlVisibility;
        private string productVersion;
        private bool _PreviewVisibilty;
        private double _PreviewHorizontalOffset;
        private double _PreviewVerticalOffset;
        /// <summary>
        /// Starts true, so property editing is allowed until a PropertyEditEnable message sends
        /// false.
        /// </summary>
        private bool _propertyEditEnable = true;

        public bool PropertyEditEnable
        {
            get
            {
                return _propertyEditEnable;
            }

            set
            {
                SetProperty(ref _propertyEditEnable, value, nameof(PropertyEditEnable));
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                // Visibility is set before the equality check, so setting the same value still
                // brings the overlay back in line with IsBusy.
                BusyControlVisibility = value ? Visibility.Visible : Visibility.Collapsed;

                if (_isBusy == value)
                {
                    return;
                }

                _isBusy = value;

                OnPropertyChanged(() => IsBusy);
            }
        }

        public string BusyContent
        {
            get { return _busyContent; }
            set
            {
                if (value == _busyContent)
                {
                    return;
                }

                _busyContent = value;
                OnPropertyChanged(() => BusyContent);
            }
        }

        /// <summary>
        /// BusyControlVisibility has a public setter of its own, so it can disagree with IsBusy
        /// until IsBusy is next assigned.
        /// </summary>
        public Visibility BusyControlVisibility
        {
            get { return _busyControlVisibility; }
            set
            {
                if (_busyControlVisibility == value)
                {
                    return;
                }

                _busyControlVisibility = value;
                OnPropertyChanged(() => BusyControlVisibility);
            }
        }

        private Visibility _RegisterMenuVisibility = Visibility.Collapsed;
        public Visibility RegisterMenuVisibility
        {
            get
            {
                return _RegisterMenuVisibility;
            }
            set
            {
                SetProperty(ref _RegisterMenuVisibility, value, nameof(RegisterMenuVisibility));
            }
        }

        /// <summary>
        /// This is a bool flag, not a Visibility value, so a view binding it to Visibility needs a
        /// conversion.
        /// </summary>
        public bool PreviewVisibilty
        {
            get
            {
                return _PreviewVisibilty;
            }
            set
            {
                SetProperty(ref _PreviewVisibilty, value, nameof(PreviewVisibilty));
            }
        }

        /// <summary>
        /// The offsets are stored as given, with no range check.
        /// </summary>
        public double PreviewHorizontalOffset
        {
            get
            {
                return _PreviewHorizontalOffset;
            }
            set
            {
                SetProperty(ref _PreviewHorizontalOffset, value, nameof(PreviewHorizontalOffset));
            }
        }

        public double PreviewVerticalOffset
        {
            get
            {
                return _PreviewVerticalOffset;
            }
            set
            {
                SetProperty(ref _PreviewVerticalOffset, value, nameof(PreviewVerticalOffset));
            }
        }

        /// <summary>
        /// The constructor writes the backing field directly, so the first value raises no change
        /// notification.
        /// </summary>
        public string ProductVersion
        {
            get
            {
                return productVersion;
            }

            set
            {
                SetProperty(ref productVersion, value, nameof(ProductVersion));
            }
        }

        public ShellVM()
        {
            // _isBusy already defaults to false, so this returns early without a notification. The
            // setter still moves BusyControlVisibility from the enum's default, Visible, to
            // Collapsed. The next line then finds nothing to change.
            IsBusy = false;
            BusyControlVisibility = Visibility.Collapsed;

            // The version comes from the executing assembly's file info.
            FileVersionInfo vi = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            // A zero build part is left out: 8.8.0 shows as "8.8", and 8.8.3 as "8.8.3".
            if (vi.ProductBuildPart == 0)
            {
                productVersion = string.Format("{0}.{1}", vi.ProductMajorPart, vi.ProductMinorPart);
            }
            else
            {

                productVersion = string.Format("{0}.{1}.{2}", vi.ProductMajorPart, vi.ProductMinorPart, vi.ProductBuildPart);
            }
            // Runs now and again on every RegisterStateChanged message, whatever bool the message
            // carries.
            UpdateAppName();
            // Each registration names this instance as recipient and a token, so only bool
            // messages sent with that token reach these handlers.
            Messenger.Default.Register<bool>(this, TimeLineTokenType.PropertyEditEnable, (param) => { this.PropertyEditEnable = param; });
            Messenger.Default.Register<bool>(this, MessageTokenType.RegisterStateChanged, param =>
            {
                UpdateAppName();
            });
        }

        /// <summary>
        /// Calls the bridge synchronously on whatever thread runs it. From the message handler,
        /// that is the thread that sent RegisterStateChanged.
        /// </summary>
        private void UpdateAppName()
        {
            ResponseEntity resp = Entry.Instance.CallApi(new RequestEntity
            {
                Path = "Register.IsRegister"
            });
            // If the response is missing or has another type, the menu keeps its current
            // visibility, which starts collapsed.
            var isRetister = resp?.Data as SelneTro.Models.OperationFlow.RegisterResponseEntity;
            if (isRetister != null)
            {
                // The registration menu is shown only to unregistered users.
                this.RegisterMenuVisibility = isRetister.IsRegister ? Visibility.Collapsed : Visibility.Visible;
            }
        }
    }
}

/*
 * Holds the export dialog's state and runs one export at a time. The constructor loads the aspect
 * ratio and export settings, picks My Videos and a timestamped file name, and selects the first
 * platform. That selection cascades: the platform picks its last size, and the size recomputes the
 * size estimate. Export checks the target, registers the progress and end callbacks, then starts
 * the back end. Those callbacks are marshalled to the UI thread, and a successful end raises
 * RequestClose(true). Cancel either stops a running export or closes the window with false.
 */
using SelneTro.Common.Utls;
using SelneTro.ExportService;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.RatioModel;
using SelneTro.MVVM;
using SelneTro.Translation;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using EPort = SelneTro.Communication.EPort;

namespace SelneTro.ExportModule.ViewModels
{
    /// <summary>
    /// The export settings (format, resolution, frame rate, path) of the player's project and the
    /// export itself: progress, time taken, cancel.
    /// </summary>
    public class ExportFromWPFVM : TranslationViewModel
    {
        #region Translation
        [Translation(LanguageContents.ExportFromWPF_Export)]
        public string Export_Text { get; private set; }
        [Translation(LanguageContents.ExportFromWPF_Name)]
        public string Name_Text { get; private set; }
        [Translation(LanguageContents.ExportFromWPF_Save_To)]
        public string Save_To_Text { get; private set; }
        [Translation(LanguageContents.ExportFromWPF_Format)]
        public string Format_Text { get; private set; }
        [Translation(LanguageContents.ExportFromWPF_Resolution)]
        public string Resolution_Text { get; private set; }
        [Translation(LanguageContents.ExportFromWPF_Frame_Rate)]
        public string Frame_Rate_Text { get; private set; }
        [Translation(LanguageContents.ExportFromWPF_Duration)]
        public string Duration_Text { get; private set; }
        [Translation(LanguageContents.ExportFromWPF_Size)]
        public string Size_Text { get; private set; }
        [Translation(LanguageContents.ExportFromWPF_Exporting)]
        public string Exporting_Text { get; private set; }
        [Translation(LanguageContents.ExportFromWPF_Used_Time)]
        public string Used_Time_Text { get; private set; }
        [Translation(LanguageContents.Common_Cancel)]
        public string Cancel_Text { get; private set; }
        #endregion

        #region Fields
        private readonly EPort _ePort;
        private readonly bool _isTemplateExport;
        private readonly AspectRatioModel _aspectRatio;
        private readonly ExportConfig _config;
        private string _fileName;
        private string _saveFolder;
        private ExportConfigPlatformType _selectedPlatformType;
        private TypeItem _selectedTypeItem;
        private double _exportSize;
        private bool _isExporting;
        private double _percentage;
        private string _takeTime;
        /// <summary>
        /// Set by CancelRunningExport so that OnExportError stays silent for errors a cancel
        /// causes. It is reset at the start of each export.
        /// </summary>
        private bool _cancelled;
        #endregion

        #region Constructor
        /// <param name="ePort">port of the player whose project is exported</param>
        /// <param name="duration">the project's length, "hh:mm:ss:ff"</param>
        /// <param name="isTemplateExport">the movie of the template editor, whose music is cut at the movie's end</param>
        public ExportFromWPFVM(EPort ePort, string duration, bool isTemplateExport)
        {
            _ePort = ePort;
            _isTemplateExport = isTemplateExport;
            // Assigned before SelectedPlatformType below, because the size estimate in the
            // SelectedTypeItem setter reads Duration.
            Duration = duration;
            _aspectRatio = ApiClient.GetAspectRatioModel();
            // An empty ExportConfig has no platforms. Selection then stays null and the Export
            // command stays disabled.
            _config = ApiClient.LoadExportConfig(_aspectRatio) ?? new ExportConfig();
            _saveFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
            // Local time to the second, e.g. "Video_" plus 14 digits. This passes CheckSavePath's
            // name rules.
            _fileName = $"Video_{DateTime.Now:yyyyMMddHHmmss}";
            // Export is enabled only while idle and with a size chosen. The IsExporting setter
            // forces a requery so the button state follows.
            ExportCommand = new RelayCommand(Export, () => !IsExporting && SelectedTypeItem != null);
            CancelCommand = new RelayCommand(Cancel);
            // Set last so the cascade (size list, chosen size, size estimate) runs with _config
            // and Duration already set.
            SelectedPlatformType = PlatformTypes.FirstOrDefault();
        }
        #endregion

        #region Properties
        /// <summary>Asks the window to close with the given result.</summary>
        public event Action<bool> RequestClose;

        /// <summary>Asks the window to show a message.</summary>
        public event Action<string> ShowMessage;

        public string Duration { get; }

        public double FrameRate => _config.FrameRate;

        public IList<ExportConfigPlatformType> PlatformTypes => _config.PlatformTypes;

        public ExportConfigPlatformType SelectedPlatformType
        {
            get => _selectedPlatformType;
            set
            {
                // Only a real change refreshes the size list and resets the size. Re-selecting the
                // same platform keeps the user's chosen size.
                if (SetProperty(ref _selectedPlatformType, value))
                {
                    OnPropertyChanged(nameof(TypeItems));
                    // Defaults to the last listed size of the new platform, or null when it has
                    // none.
                    SelectedTypeItem = value?.TypeItems.LastOrDefault();
                }
            }
        }

        public IList<TypeItem> TypeItems => _selectedPlatformType?.TypeItems;

        public TypeItem SelectedTypeItem
        {
            get => _selectedTypeItem;
            set
            {
                if (SetProperty(ref _selectedTypeItem, value))
                {
                    // The timecode is turned into invariant seconds, the form CalcExportSize
                    // parses first.
                    ExportSize = ApiClient.CalcExportSize(value, ToSeconds(Duration));
                }
            }
        }

        /// <summary>Estimated size in MB.</summary>
        public double ExportSize
        {
            get => _exportSize;
            private set => SetProperty(ref _exportSize, value);
        }

        public string FileName
        {
            get => _fileName;
            set => SetProperty(ref _fileName, value);
        }

        public string SaveFolder
        {
            get => _saveFolder;
            set => SetProperty(ref _saveFolder, value);
        }

        public bool IsExporting
        {
            get => _isExporting;
            private set
            {
                if (SetProperty(ref _isExporting, value))
                {
                    // CommandManager.InvalidateRequerySuggested makes WPF re-run every command's
                    // CanExecute, so Export is greyed out during an export and enabled again after
                    // it.
                    SystemState.IsExporting = value;
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        public double Percentage
        {
            get => _percentage;
            private set => SetProperty(ref _percentage, value);
        }

        public string TakeTime
        {
            get => _takeTime;
            private set => SetProperty(ref _takeTime, value);
        }

        /// <summary>The file written by the export.</summary>
        public string ExportFullName { get; private set; }

        public ICommand ExportCommand { get; }

        public ICommand CancelCommand { get; }
        #endregion

        #region Export
        private void Export()
        {
            // The returned error is a translation key, translated only when shown. fullName is the
            // folder plus the file name plus the format's extension.
            var error = CheckSavePath(SaveFolder, FileName, SelectedPlatformType?.Format, ExportSize, out var fullName);
            if (error != null)
            {
                ShowMessage?.Invoke(error._T());
                return;
            }
            // CheckSavePath has already required a rooted folder. Creating a folder that exists
            // does nothing.
            Directory.CreateDirectory(SaveFolder);
            ExportFullName = fullName;
            // Progress, time and the cancel flag are reset before IsExporting turns on, so the
            // view never shows the previous run's numbers.
            _cancelled = false;
            Percentage = 0;
            TakeTime = "00:00:00";
            IsExporting = true;
            // The callbacks are registered before starting, so early events are not lost. Progress
            // and time are wrapped in OnUI here, while the completion and error handlers marshal
            // themselves.
            ApiClient.SetExportEvent(OnExportComplete, OnExportError, p => OnUI(() => Percentage = p), t => OnUI(() => TakeTime = t));
            // The first audio encoder and the first encoder of the platform's first video family
            // are used. A false return means nothing started, so the busy state is undone at once.
            if (!ApiClient.ExportAsync(fullName, SelectedPlatformType, SelectedTypeItem, _config.AudioDecoders.FirstOrDefault(),
                SelectedPlatformType?.VideoDecoders.FirstOrDefault()?.Items.FirstOrDefault(), ExportSize, Duration, _ePort, _aspectRatio, _isTemplateExport, _isTemplateExport))
            {
                IsExporting = false;
                ShowMessage?.Invoke(LanguageContents.ExportManager_Export_Error._T());
            }
        }

        /// <summary>
        /// Cancels a running export, else closes the window.
        /// </summary>
        private void Cancel()
        {
            if (IsExporting)
            {
                CancelRunningExport();
                return;
            }
            RequestClose?.Invoke(false);
        }

        /// <summary>
        /// Stops the running export; the window stays until the back end reports the end.
        /// </summary>
        internal void CancelRunningExport()
        {
            // The flag is set before the cancel request, so an error reported because of the
            // cancel is already suppressed.
            _cancelled = true;
            ApiClient.CancelExport();
        }

        private void OnExportComplete(bool success)
        {
            OnUI(() =>
            {
                // The export is no longer running whether it succeeded, failed or was cancelled.
                // Only success closes the window; otherwise it stays open for another try.
                IsExporting = false;
                if (success)
                {
                    ApiClient.CheckingExportComplete();
                    RequestClose?.Invoke(true);
                }
            });
        }

        private void OnExportError(string error)
        {
            OnUI(() =>
            {
                // After a user cancel the back end's error is expected, so no message box is
                // shown.
                if (!_cancelled)
                {
                    ShowMessage?.Invoke($"{LanguageContents.ExportManager_Export_Error._T()}\n{error}");
                }
            });
        }

        private static void OnUI(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            // With no application dispatcher, or when already on the UI thread, the action runs
            // inline. Otherwise it is queued with BeginInvoke and runs later without blocking the
            // caller.
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.BeginInvoke(action);
            }
        }
        #endregion

        #region Rules
        /// <summary>
        /// The translation key of what is wrong with the target, or null; <paramref name="fullName"/>
        /// is the file to write.
        /// </summary>
        private static string CheckSavePath(string folder, string fileName, string format, double sizeMB, out string fullName)
        {
            fullName = null;
            // The checks run in order and the first failure wins: name, name length, folder, full
            // path length, free space.
            if (string.IsNullOrWhiteSpace(fileName) || fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                return LanguageContents.ExportFromWPF_File_Name_Not_Valid;
            }
            if (fileName.Length > 100)
            {
                return LanguageContents.ExportFromWPFVM_Path_Too_Long_100_Error;
            }
            // A relative folder such as "Videos" is rejected, because Path.Combine would then
            // produce a path relative to the working directory.
            if (string.IsNullOrWhiteSpace(folder) || folder.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || !Path.IsPathRooted(folder))
            {
                return LanguageContents.ExportFromWPF_Invalid_Path_Chosen;
            }
            // A platform with no format falls back to the "mp4" extension.
            fullName = Path.Combine(folder, $"{fileName}.{format ?? "mp4"}");
            // For example, a 40-character folder plus a 100-character name plus ".mp4" gives 145
            // characters and passes. Anything of 248 characters or more is refused.
            if (fullName.Length >= 248)
            {
                return LanguageContents.ExportFromWPFVM_Path_Too_Long_248_Error;
            }
            var root = Path.GetPathRoot(folder);
            // DriveInfo accepts only drive roots, so UNC paths starting with \\ skip the
            // free-space check.
            var drive = root.StartsWith(@"\\") ? null : new DriveInfo(root);
            // A drive that is not ready also skips the check. The estimate in MB is turned into
            // bytes, e.g. 38.03 MB needs about 39.9 million free bytes.
            if (drive != null && drive.IsReady && drive.AvailableFreeSpace < sizeMB * 1024 * 1024)
            {
                return LanguageContents.ExportFromWPF_Insufficient_Disk_Space;
            }
            return null;
        }

        /// <summary>
        /// Seconds ("ss.fff") of the player's timecode "hh:mm:ss:ff", the form the size estimate reads.
        /// </summary>
        private static string ToSeconds(string timecode)
        {
            var parts = (timecode ?? string.Empty).Split(':');
            double seconds = 0;
            // Only four all-integer parts are converted. Anything else, including null, gives "0",
            // and therefore a size estimate of 0.
            if (parts.Length == 4 && parts.All(p => int.TryParse(p, out _)))
            {
                // For example, "00:01:30:12" gives 90 seconds plus 12 frames divided by
                // FrameUtil.DefaultFps.
                seconds = int.Parse(parts[0]) * 3600 + int.Parse(parts[1]) * 60 + int.Parse(parts[2]) + int.Parse(parts[3]) / (double)FrameUtil.DefaultFps;
            }
            // Invariant culture keeps '.' as the decimal separator that CalcExportSize parses
            // with.
            return seconds.ToString(CultureInfo.InvariantCulture);
        }
        #endregion
    }
}

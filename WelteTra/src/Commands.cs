/*
 * Holds the application's global command slots. AppCommands and ProjectCommands expose settable
 * ICommand properties that stay null until code assigns them, and bindings read whatever has been
 * assigned. ExportCommands instead owns one fixed RoutedCommand that is resolved through command
 * bindings.
 */
using System.Windows;
using System.Windows.Input;

namespace WelteTra
{
    public static class AppCommands
    {
        public static ICommand ExitCommand { get; set; }
        public static ICommand ManualCommand { get; set; }
        public static ICommand CheckForUpdateCommand { get; set; }
        public static ICommand AboutCommand { get; set; }
        public static ICommand FeedbackCommand { get; set; }
        public static ICommand ChangeSkinCommand { get; set; }

        public static ICommand ImportFromPCCommand { get; set; }

        public static ICommand EnterLicenseKeyCommand { get; set; }
    }

    public static class ExportCommands
    {
        public static RoutedCommand ExportCommand { get { return exportCommand; } }
        /// <summary>
        /// Created once by the static initializer, named "Export" and owned by ExportCommands; the
        /// property is read-only, so every binding shares this instance.
        /// </summary>
        private static RoutedCommand exportCommand = new RoutedCommand("Export", typeof(ExportCommands));
    }

    public static class ProjectCommands
    {
        public static ICommand NewProjectCommand { get; set; }
        public static ICommand OpenProjectCommand { get; set; }
        public static ICommand SaveProjectCommand { get; set; }
        public static ICommand SaveProjectAsCommand { get; set; }

        public static ICommand ProfessionalTrackCommand { get; set; }
    }
}

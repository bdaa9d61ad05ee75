using System.Windows.Input;
using SelneTro.Translation;

namespace SelneTro.ProfessionalTrack.ViewModels.MenuModule
{
    public static class ProjectCommands
    {
        /// <summary>
        /// This is null until assigned, so bindings get no command before that.
        /// </summary>
        public static ICommand NewProjectCommand { get; set; }
    }
}

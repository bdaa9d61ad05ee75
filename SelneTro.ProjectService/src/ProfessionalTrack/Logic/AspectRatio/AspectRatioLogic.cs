/*
 * Reads and sets the aspect ratio of the project manager's current project, and does nothing when
 * there is no application, manager or project. It also compares ratios by proportion rather than
 * by instance.
 */
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Models.Model.RatioModel;
using System;
using System.Windows;

namespace SelneTro.ProjectService.ProfessionalTrack.Logic.AspectRatio
{
    /// <summary>
    /// Aspect ratio of the current project.
    /// </summary>
    public class AspectRatioLogic : IDisposable
    {
        #region Methods
        /// <summary>
        /// Looked up on every access, so it always follows whichever project is current at that
        /// moment.
        /// </summary>
        private static Models.ProjectManagementModel Project => Application.Current?.GetService<IProjectManager>()?.CurrentProject;

        public AspectRatioModel CurrentAspectRatio() => Project?.AspectRatio;

        public void SetAspectRatio(AspectRatioModel aspectRatio)
        {
            var project = Project;
            if (project != null)
            {
                project.AspectRatio = aspectRatio;
            }
        }

        /// <summary>
        /// True when the project already has this ratio (same X:Y proportion).
        /// </summary>
        public bool IsRatioEquals(AspectRatioModel aspectRatio)
        {
            var current = CurrentAspectRatio();
            if (current == null || aspectRatio == null)
            {
                // Two nulls count as equal, but a null never equals a real ratio.
                return current == aspectRatio;
            }
            // Cross-multiplying compares proportions. For example, 16:9 equals 32:18 because 16×18
            // and 9×32 both give 288.
            return Math.Abs(current.RatioX * aspectRatio.RatioY - current.RatioY * aspectRatio.RatioX) < 1e-6;
        }

        public void Dispose()
        {
        }
        #endregion
    }
}

using System;

namespace SelneTro.Models.Model.ProjectManagementModel
{
    /// <summary>
    /// Callbacks the simple-mode preview edit registers with the edit controller.
    /// </summary>
    public class EditRegisterRequestEntity : IDisposable
    {
        /// <summary>
        /// Shows new edit elements: (edit elements, selected elements).
        /// </summary>
        public Action<object, object> UpdateEditAction { get; set; }
        /// <summary>
        /// Shows the background image at the given path (empty clears it).
        /// </summary>
        public Action<string> UpdateEditBackgroundAction { get; set; }
        /// <summary>
        /// Speed of a clip resource.
        /// </summary>
        public Func<string, double> GetSpeedValueFunc { get; set; }
        /// <summary>
        /// Whether a clip resource plays reversed.
        /// </summary>
        public Func<string, bool> GetRevertFunc { get; set; }

        public void Dispose()
        {
            UpdateEditAction = null;
            UpdateEditBackgroundAction = null;
            GetSpeedValueFunc = null;
            GetRevertFunc = null;
        }
    }
}

using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SelneTro.Models.Model.PropertyEditModel
{
    /// <summary>
    /// Screenshots of the edited elements, which the engine writes into a folder one file per
    /// element, named after the element id.
    /// </summary>
    public static class EditBackgroundYuv
    {
        /// <summary>
        /// The screenshots found in a folder; none when the folder does not exist.
        /// </summary>
        public static List<EditProducers> FindEditProducers(string directory)
        {
            if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
            {
                return new List<EditProducers>();
            }
            return Directory.GetFiles(directory)
                .Select(t => new EditProducers { Id = Path.GetFileNameWithoutExtension(t), ImagePath = t })
                .ToList();
        }
    }
}

using System;
using System.IO;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Project
{
    /// <summary>
    /// Checks that a project can be saved into a folder.
    /// </summary>
    public static class DirectoryPermissions
    {
        /// <summary>
        /// Whether a file can be created in the folder (it is created when missing).
        /// </summary>
        public static bool CheckDirectoryPermissions(string directory)
        {
            try
            {
                Directory.CreateDirectory(directory);
                var probe = Path.Combine(directory, Guid.NewGuid().ToString("N") + ".tmp");
                File.WriteAllText(probe, string.Empty);
                File.Delete(probe);
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                return false;
            }
        }
    }
}

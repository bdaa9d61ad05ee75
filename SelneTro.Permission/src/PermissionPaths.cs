using System;
using System.IO;

namespace SelneTro.Permission
{
    /// <summary>
    /// Folder of the permission files, beside the Language.ini the back end reads.
    /// </summary>
    internal static class PermissionPaths
    {
        public static string DataFolder => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SolreVio SelneTro", "Permission");
    }
}

using Newtonsoft.Json;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using System;
using System.IO;

namespace SelneTro.Permission
{
    /// <summary>
    /// Stores the free-trial counters in a small JSON file in the user's local app data.
    /// </summary>
    public class SecurityRoleManager : ISecurityRole
    {
        #region fields
        private readonly ILog _logger;
        private readonly string _filePath;
        private readonly object _lock = new object();
        private RoleData _data;
        #endregion

        public SecurityRoleManager(ILog logger)
        {
            _logger = logger;
            _filePath = Path.Combine(PermissionPaths.DataFolder, "role.json");
            // The counters are read once here. Later changes come only from AddExportCount, so
            // edits made to the file while the app runs are not seen.
            _data = Read();
        }

        #region ISecurityRole
        public int ExportCount
        {
            get { lock (_lock) { return _data.ExportCount; } }
        }

        public void AddExportCount()
        {
            lock (_lock)
            {
                // The increment and the write happen under the same lock, so concurrent callers
                // each persist a distinct count.
                _data.ExportCount++;
                Save();
            }
        }
        #endregion

        #region private
        private RoleData Read()
        {
            try
            {
                if (File.Exists(_filePath))
                {
                    // A file holding the JSON literal null deserializes to null, so a zero record
                    // is used. Read or parse failures are logged and also start from zero.
                    return JsonConvert.DeserializeObject<RoleData>(File.ReadAllText(_filePath)) ?? new RoleData();
                }
            }
            catch (Exception ex)
            {
                _logger?.Log(LogType.Error, "read role data fail.", ex);
            }
            return new RoleData();
        }

        private void Save()
        {
            // Creates the data folder on the first save; it does nothing when the folder exists.
            Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
            File.WriteAllText(_filePath, JsonConvert.SerializeObject(_data));
        }

        private class RoleData
        {
            public int ExportCount { get; set; }
        }
        #endregion
    }
}

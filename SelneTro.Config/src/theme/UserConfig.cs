using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SelneTro.Config.ITF;

namespace SelneTro.Config.theme
{
    /// <summary>
    /// The user's settings, a JSON object in UserConfig.json of the user's data folder.
    /// </summary>
    public class UserConfig : IUserConfig
    {
        #region Fields
        private readonly object _lock = new object();
        private readonly string _file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SolreVio SelneTro", "UserConfig.json");
        #endregion

        #region IUserConfig
        /// <summary>
        /// The value saved under <paramref name="key"/>, or the default when none is saved.
        /// </summary>
        public T Get<T>(string key)
        {
            lock (_lock)
            {
                var token = Read()[key];
                return token == null ? default(T) : token.ToObject<T>();
            }
        }

        /// <summary>
        /// Saves <paramref name="value"/> under <paramref name="key"/>, creating the file when missing.
        /// </summary>
        public void Set<T>(string key, T value)
        {
            lock (_lock)
            {
                var settings = Read();
                settings[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                Directory.CreateDirectory(Path.GetDirectoryName(_file));
                File.WriteAllText(_file, settings.ToString(Formatting.Indented));
            }
        }
        #endregion

        #region Private
        private JObject Read()
        {
            try
            {
                return File.Exists(_file) ? JObject.Parse(File.ReadAllText(_file)) : new JObject();
            }
            catch (Exception)
            {
                return new JObject();
            }
        }
        #endregion
    }
}

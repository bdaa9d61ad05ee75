using System;
using System.Collections.Concurrent;
using System.IO;
using Newtonsoft.Json;
using SelneTro.Config.ITF;

namespace SelneTro.Config.theme
{
    /// <summary>
    /// Reads the settings of a type from Configs/&lt;type name&gt;.json of the install folder once and
    /// keeps them.
    /// </summary>
    public class CachedConfigContext : IReadonlyConfig
    {
        #region Fields
        private readonly ConcurrentDictionary<Type, object> _cache = new ConcurrentDictionary<Type, object>();
        private readonly string _configFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configs");
        #endregion

        #region IReadonlyConfig
        /// <summary>
        /// The settings of type <typeparamref name="T"/>, or null when the file is missing or unreadable.
        /// </summary>
        public T Get<T>() where T : class
        {
            return (T)_cache.GetOrAdd(typeof(T), type =>
            {
                var file = Path.Combine(_configFolder, type.Name + ".json");
                try
                {
                    return File.Exists(file) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(file)) : null;
                }
                catch (Exception)
                {
                    return null;
                }
            });
        }
        #endregion
    }
}

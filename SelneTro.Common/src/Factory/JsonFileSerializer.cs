using Newtonsoft.Json;
using SelneTro.Common.Base;
using System.IO;
using System.Text;

namespace SelneTro.Common.Factory
{
    /// <summary>
    /// Reads and writes objects as UTF-8 JSON files.
    /// </summary>
    internal class JsonFileSerializer : ISerializer
    {
        #region Fields
        /// <summary>
        /// Auto writes a type name only where the runtime type differs from the declared one, so
        /// derived objects read back as themselves. Replace keeps collections filled by
        /// constructors from gaining duplicates.
        /// </summary>
        private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };
        #endregion

        #region ISerializer
        public void Serialize<T>(T obj, string filePath)
        {
            // Serialises against T, so type names are added relative to T. Any existing file is
            // overwritten.
            File.WriteAllText(filePath, JsonConvert.SerializeObject(obj, typeof(T), _settings), Encoding.UTF8);
        }

        public T DeSerialize<T>(string filePath)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(filePath, Encoding.UTF8), _settings);
        }
        #endregion
    }
}

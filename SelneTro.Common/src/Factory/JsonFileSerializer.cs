/*
 * Writes objects as UTF-8 JSON text and reads them back with shared settings. Type names are
 * written only where a runtime type differs from the declared one, and on reading each such name
 * must pass the nested binder or the read throws.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SelneTro.Common.Base;
using System;
using System.IO;
using System.Linq;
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
        /// Replace makes reading overwrite collections and objects a constructor already filled
        /// instead of adding to them. Ignore skips a reference loop instead of failing the write.
        /// </summary>
        private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            SerializationBinder = new WrittenTypesBinder()
        };
        #endregion

        #region ISerializer
        public void Serialize<T>(T obj, string filePath)
        {
            // Passing typeof(T) makes T the declared root type, so a derived object given as its
            // base T gets a type name at the root and reads back as the derived type.
            File.WriteAllText(filePath, JsonConvert.SerializeObject(obj, typeof(T), _settings), Encoding.UTF8);
        }

        public T DeSerialize<T>(string filePath)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(filePath, Encoding.UTF8), _settings);
        }
        #endregion

        #region WrittenTypesBinder
        /// <summary>
        /// Reads back only the types these files are written with: the models of SelneTro.Models and
        /// the system's plain values and generic collections of them; a file naming any other type
        /// is not read.
        /// </summary>
        private class WrittenTypesBinder : DefaultSerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // The base binder turns the name into a Type; the check decides whether it is
                // kept.
                var type = base.BindToType(assemblyName, typeName);
                if (!IsWrittenType(type))
                {
                    throw new JsonSerializationException("Type is not allowed in this file: " + typeName);
                }
                return type;
            }

            private static bool IsWrittenType(Type type)
            {
                if (type.IsArray)
                {
                    return IsWrittenType(type.GetElementType());
                }
                if (type.IsGenericType && !type.IsGenericTypeDefinition)
                {
                    // A closed generic passes only if both its definition and every argument pass.
                    // For example, List<model> passes through the System.Collections.Generic rule
                    // and the SelneTro.Models rule.
                    return IsWrittenType(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(IsWrittenType);
                }
                if (type.Assembly.GetName().Name == "SelneTro.Models")
                {
                    return true;
                }
                if (type.Namespace == "System")
                {
                    // In System only structs such as int or DateTime, plus string and object,
                    // pass; other System classes are refused.
                    return type.IsValueType || type == typeof(string) || type == typeof(object);
                }
                return type.IsPublic && (type.Namespace == "System.Collections.Generic" || type.Namespace == "System.Collections.ObjectModel");
            }
        }
        #endregion
    }
}

using SelneTro.Common.Base;
using SelneTro.Common.Model;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using System;

namespace SelneTro.Common.Factory
{
    /// <summary>
    /// Hands out the serializer for a file format.
    /// </summary>
    public static class SerializerFactory
    {
        #region Methods
        /// <summary>
        /// Returns the serializer of <paramref name="type"/>, or null for an unknown format. The project
        /// models are plain classes (not [Serializable], some hold WPF values), so the BinaryFormatter
        /// kinds write typed JSON as well.
        /// </summary>
        public static ISerializer GetSerilizer(SerializerProviderType type, ILog logger)
        {
            switch (type)
            {
                case SerializerProviderType.JSON:
                case SerializerProviderType.BinaryFormatter:
                case SerializerProviderType.BinaryFormatterSerializer:
                    return new JsonFileSerializer();
                default:
                    logger?.Log(LogType.Error, $"Unknown serializer type {type}");
                    return null;
            }
        }
        #endregion
    }
}

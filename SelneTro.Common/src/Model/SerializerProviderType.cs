namespace SelneTro.Common.Model
{
    /// <summary>
    /// File formats a serializer can write.
    /// </summary>
    public enum SerializerProviderType
    {
        JSON,
        BinaryFormatter,
        BinaryFormatterSerializer
    }
}

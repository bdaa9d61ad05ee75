namespace SelneTro.Common.Base
{
    /// <summary>
    /// Writes an object to a file and reads it back.
    /// </summary>
    public interface ISerializer
    {
        /// <summary>
        /// Writes <paramref name="obj"/> to <paramref name="filePath"/>, replacing the file.
        /// </summary>
        void Serialize<T>(T obj, string filePath);

        /// <summary>
        /// Reads a <typeparamref name="T"/> from <paramref name="filePath"/>.
        /// </summary>
        T DeSerialize<T>(string filePath);
    }
}

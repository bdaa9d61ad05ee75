namespace SelneTro.Infrastructure.Interfaces
{
    /// <summary>
    /// Where thumbnails of imported files are kept.
    /// </summary>
    public interface IThumb
    {
        /// <summary>
        /// The thumbnail folder, created when missing.
        /// </summary>
        string ThumbPath { get; }
    }
}

namespace SelneTro.Infrastructure.Interfaces
{
    /// <summary>
    /// The skin (theme) manager registered at start; callers only hand it around.
    /// </summary>
    public interface ISkinManger
    {
    }
}

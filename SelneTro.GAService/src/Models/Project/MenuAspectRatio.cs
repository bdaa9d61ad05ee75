namespace SelneTro.GAService.Models.Project
{
    /// <summary>Analytics event MenuAspectRatio: a new project made from the menu with this ratio ("16:9").</summary>
    public class MenuAspectRatio
    {
        public MenuAspectRatio(string aspectRatio) { AspectRatio = aspectRatio; }

        public string AspectRatio { get; }
    }
}

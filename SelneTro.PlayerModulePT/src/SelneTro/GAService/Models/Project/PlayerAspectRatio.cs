namespace SelneTro.GAService.Models.Project
{
    /// <summary>Analytics event PlayerAspectRatio: the project ratio picked in the player, "x:y".</summary>
    public class PlayerAspectRatio
    {
        public PlayerAspectRatio(string aspectRatio) { AspectRatio = aspectRatio; }

        public string AspectRatio { get; }
    }
}

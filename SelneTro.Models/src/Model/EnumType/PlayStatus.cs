namespace SelneTro.Models.Model.EnumType
{
    /// <summary>
    /// Status of a player.
    /// </summary>
    public enum PlayStatus
    {
        Play,
        Playing,
        Stop,
        Pause,
        NotPlay,
        Paused,
        Pausing,
        Work,
    }
}

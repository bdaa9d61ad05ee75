namespace SelneTro.Models.Model.EnumType
{
    /// <summary>
    /// Status of a player.
    /// </summary>
    public enum PlayStatus
    {
        Play,
        Stop,
        Paused,

        #region 别名
        // The parts name the states the player reports differently: each name below is the same
        // state as the one it is set to.
        /// <summary>same as <see cref="Play"/></summary>
        Playing = Play,
        /// <summary>same as <see cref="Play"/>: the player is running</summary>
        Work = Play,
        /// <summary>same as <see cref="Paused"/></summary>
        Pausing = Paused,
        /// <summary>same as <see cref="Play"/>: the timeline pauses, seeks and resumes a player it reads as Pause</summary>
        Pause = Play,
        /// <summary>same as <see cref="Play"/>: the timeline resumes a player it read as NotPlay after a play-line drag</summary>
        NotPlay = Play,
        #endregion
    }
}

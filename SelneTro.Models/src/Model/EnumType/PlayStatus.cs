namespace SelneTro.Models.Model.EnumType
{
    /// <summary>
    /// Status of a player.
    /// </summary>
    public enum PlayStatus
    {
        Play,
        Stop,
        Pause,
        NotPlay,

        #region 别名
        // The parts name the states the player reports differently: each name below is the same
        // state as the one it is set to.
        /// <summary>same as <see cref="Play"/></summary>
        Playing = Play,
        /// <summary>same as <see cref="Play"/>: the player is running</summary>
        Work = Play,
        /// <summary>same as <see cref="Pause"/></summary>
        Pausing = Pause,
        /// <summary>same as <see cref="Pause"/></summary>
        Paused = Pause,
        #endregion
    }
}

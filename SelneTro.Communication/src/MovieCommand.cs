/*
 * String constants: the action names that fill the action field of a CommandModel's actions, and
 * the operation names written to the user operation log.
 */
namespace SelneTro.Communication
{
    /// <summary>
    /// Action names of engine commands.
    /// </summary>
    public static class MovieCommand
    {
        /// <summary>
        /// Each value equals its constant's name, so the engine receives exactly these strings in
        /// the JSON.
        /// </summary>
        public const string AddClip = "AddClip";
        public const string AddFilter = "AddFilter";
        public const string SetTransitionProperty = "SetTransitionProperty";
        public const string CheckOpenGlInfo = "CheckOpenGlInfo";
        public const string SnapPic = "SnapPic";
        public const string MovieClipAdd = "MovieClipAdd";
        public const string MovieTrackAdd = "MovieTrackAdd";
        public const string MovieReplaceAudio = "MovieReplaceAudio";
        public const string MovieReset = "MovieReset";
        public const string MoviePlay = "MoviePlay";
        public const string MoviePause = "MoviePause";
        public const string MovieGetCurrent = "MovieGetCurrent";
    }

    /// <summary>
    /// Operation names written to the user operation log.
    /// </summary>
    public static class OperateCommand
    {
        /// <summary>
        /// These are log labels only; none of them is sent to the engine as an action.
        /// </summary>
        public const string None = "None";
        public const string Insert = "Insert";
        public const string Import = "Import";
        public const string Add = "Add";
        public const string Use = "Use";
    }
}

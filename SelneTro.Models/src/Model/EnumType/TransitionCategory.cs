namespace SelneTro.Models.Model.EnumType
{
    /// <summary>
    /// Kinds of track a transition is on (AddTransitionContent.TrackType).
    /// </summary>
    public static class TransitionCategory
    {
        public const string AudioCrossfadeProperty = "AudioCrossfadeProperty";
        public const string Dissolve = "Dissolve";
        public const string Video = "Video";
        public const string MeidaTransition = "MeidaTransition";
    }
}

namespace SelneTro.Models.Model.EnumType
{
    /// <summary>
    /// Messenger tokens of the professional timeline.
    /// </summary>
    public static class ProfessionalTrackMessageTokenType
    {
        public const string SetTimelineSelectedItem = "SetTimelineSelectedItem";
        public const string PreviewSelectItemChanged = "PreviewSelectItemChanged";
    }
}

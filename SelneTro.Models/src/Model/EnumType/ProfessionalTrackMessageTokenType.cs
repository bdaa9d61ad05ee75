namespace SelneTro.Models.Model.EnumType
{
    /// <summary>
    /// Messenger tokens of the professional timeline.
    /// </summary>
    public static class ProfessionalTrackMessageTokenType
    {
        public const string SetTimelineSelectedItem = "SetTimelineSelectedItem";
        /// <summary>
        /// The canvas editor's name of <see cref="SetTimelineSelectedItem"/>: the element picked on
        /// the preview is selected on the timeline.
        /// </summary>
        public const string PreviewSelectItemChanged = SetTimelineSelectedItem;
    }
}

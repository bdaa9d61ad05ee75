namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Template
{
    /// <summary>
    /// Trims a media of a template.
    /// </summary>
    public class TrimTemplateMediaEntity
    {
        public string ClipId { get; set; }
        public int Duration { get; set; }
        public int InVal { get; set; }
        public string TrackId { get; set; }
    }
}

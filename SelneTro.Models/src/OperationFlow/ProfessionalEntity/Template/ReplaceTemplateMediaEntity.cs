namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Template
{
    /// <summary>
    /// Replaces a media of a template.
    /// </summary>
    public class ReplaceTemplateMediaEntity
    {
        public string Id { get; set; }
        public MaterialModel Material { get; set; }
        public int TrimLeft { get; set; }
        public int TrimRight { get; set; }
    }
}

namespace SelneTro.TemplateService.ITF
{
    /// <summary>
    /// Template store registered at start-up (no member is called yet).
    /// </summary>
    public interface ITemplateRepository
    {
    }
}

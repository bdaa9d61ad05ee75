namespace SelneTro.TemplateService.ITF
{
    /// <summary>
    /// Template store registered at start-up; nothing calls a member of it.
    /// </summary>
    public interface ITemplateRepository
    {
    }
}

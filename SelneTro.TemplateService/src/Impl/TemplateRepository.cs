using SelneTro.LogFactory.ITF;
using SelneTro.TemplateService.ITF;

namespace SelneTro.TemplateService.Impl
{
    /// <summary>
    /// Template store registered at start-up as <see cref="ITemplateRepository"/>.
    /// </summary>
    public class TemplateRepository : ITemplateRepository
    {
        public TemplateRepository(ILog logger)
        {
        }
    }
}

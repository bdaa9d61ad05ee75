using SelneTro.DataCache.Interfaces;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory.ITF;

namespace SelneTro.DataCache
{
    /// <summary>
    /// Registers the data caches (system fonts) in the service collection.
    /// </summary>
    public class CacheFactory
    {
        public CacheFactory(IServiceCollection services, ILog logger)
        {
            services.AddSingleton<ISystemFont>(new SystemFontCache(logger));
        }
    }
}

/*
 * Transition cache marker; no overrides, so the inherited source-file existence check applies.
 */
using SelneTro.Common.Utls;

namespace SelneTro.StorageService.Services.MaterialNotFound.LocalCacheResource
{
    class CacheTransitionMark : BaseNotFoundMark
    {
        public CacheTransitionMark(Models.MaterialModel material) : base(material)
        {
        }
    }
}

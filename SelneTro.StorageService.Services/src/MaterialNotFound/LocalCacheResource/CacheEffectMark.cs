/*
 * Effect cache marker; reuses the base class's source-file existence test as it stands.
 */
using SelneTro.Common.Utls;

namespace SelneTro.StorageService.Services.MaterialNotFound.LocalCacheResource
{
    class CacheEffectMark : BaseNotFoundMark
    {
        public CacheEffectMark(Models.MaterialModel material) : base(material)
        {
        }
    }
}

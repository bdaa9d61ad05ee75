/*
 * Filter cache marker; behaves exactly like the base class's source-file existence check.
 */
using SelneTro.Common.Utls;

namespace SelneTro.StorageService.Services.MaterialNotFound.LocalCacheResource
{
    class CacheFilterMark : BaseNotFoundMark
    {
        public CacheFilterMark(Models.MaterialModel material) : base(material)
        {
        }
    }
}

/*
 * Animation cache marker; adds nothing to the base check of SourceFileAddress on disk.
 */
using SelneTro.Common.Utls;

namespace SelneTro.StorageService.Services.MaterialNotFound.LocalCacheResource
{
    class CacheAnimationMark : BaseNotFoundMark
    {
        public CacheAnimationMark(Models.MaterialModel material) : base(material)
        {
        }
    }
}

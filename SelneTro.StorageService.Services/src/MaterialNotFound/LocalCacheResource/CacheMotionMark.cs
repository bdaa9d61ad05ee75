/*
 * Motion cache marker; hands the material to the base class and inherits its existence check.
 */
using SelneTro.Common.Utls;
using SelneTro.Models;

namespace SelneTro.StorageService.Services.MaterialNotFound.LocalCacheResource
{
    class CacheMotionMark : BaseNotFoundMark
    {
        public CacheMotionMark(MaterialModel material) : base(material)
        {
        }
    }
}

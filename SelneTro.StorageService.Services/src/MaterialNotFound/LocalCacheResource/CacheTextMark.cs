/*
 * Text cache marker; the base class's check of SourceFileAddress on disk applies unchanged.
 */
using SelneTro.Common.Utls;
using SelneTro.Models;

namespace SelneTro.StorageService.Services.MaterialNotFound.LocalCacheResource
{
    class CacheTextMark : BaseNotFoundMark
    {
        public CacheTextMark(MaterialModel material) : base(material)
        {
        }
    }
}

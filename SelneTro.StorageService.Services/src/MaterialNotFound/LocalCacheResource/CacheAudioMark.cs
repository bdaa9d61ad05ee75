/*
 * Audio cache marker; only passes the material to the base existence check, with no overrides.
 */
using SelneTro.Common.Utls;
using SelneTro.Models;

namespace SelneTro.StorageService.Services.MaterialNotFound.LocalCacheResource
{
    class CacheAudioMark : BaseNotFoundMark
    {
        public CacheAudioMark(MaterialModel material) : base(material)
        {
        }
    }
}

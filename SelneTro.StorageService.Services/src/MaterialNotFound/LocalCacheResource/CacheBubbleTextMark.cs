/*
 * Bubble-text cache marker; forwards the material to the base class and keeps its file check.
 */
using SelneTro.Common.Utls;
using SelneTro.Models;

namespace SelneTro.StorageService.Services.MaterialNotFound.LocalCacheResource
{
    class CacheBubbleTextMark : BaseNotFoundMark
    {
        public CacheBubbleTextMark(MaterialModel material) : base(material)
        {
        }
    }
}

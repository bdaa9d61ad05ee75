/*
 * Video import marker; relies entirely on the inherited source-file existence check.
 */
using SelneTro.Models;

namespace SelneTro.StorageService.Services.MaterialNotFound.ImportResource
{
    class ImportVideoMark : BaseNotFoundMark
    {
        public ImportVideoMark(MaterialModel material) : base(material)
        {
        }
    }
}

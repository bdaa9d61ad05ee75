/*
 * Picture import marker; uses the inherited source-file existence check without any change.
 */
using SelneTro.Models;

namespace SelneTro.StorageService.Services.MaterialNotFound.ImportResource
{
    class ImportImageMark : BaseNotFoundMark
    {
        public ImportImageMark(MaterialModel material) : base(material)
        {
        }
    }
}

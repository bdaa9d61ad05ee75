/*
 * Audio import marker; inherits the base source-file existence check with no override.
 */
using SelneTro.Models;

namespace SelneTro.StorageService.Services.MaterialNotFound.ImportResource
{
    class ImportAudioMark : BaseNotFoundMark
    {
        public ImportAudioMark(MaterialModel material) : base(material)
        {
        }
    }
}

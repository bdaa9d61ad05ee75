using SelneTro.Models;
using SelneTro.Models.Model.DrawingCanvas;

namespace SelneTro.StorageService.Services.MaterialNotFound.ImportResource
{
    class ImportVideoMark : BaseNotFoundMark
    {
        public ImportVideoMark(MaterialModel material) : base(material)
        {
        }
    }
}

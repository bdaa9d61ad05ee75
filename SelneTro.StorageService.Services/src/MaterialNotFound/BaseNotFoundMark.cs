/*
 * Decides whether a material's source file is missing and records the answer on the material. An
 * empty SourceFileAddress counts as missing and returns true; otherwise IsNotFound becomes the
 * negation of File.Exists and is returned.
 */
using System.IO;
using SelneTro.Models;

namespace SelneTro.StorageService.Services.MaterialNotFound
{
    class BaseNotFoundMark
    {
        protected MaterialModel Material { get; set; }

        public BaseNotFoundMark(MaterialModel material)
        {
            Material = material;
        }

        public virtual bool Mark()
        {
            if (Material == null || string.IsNullOrEmpty(Material.SourceFileAddress))
            {
                Material.IsNotFound = true;

                return true;
            }

            Material.IsNotFound = !File.Exists(Material.SourceFileAddress);

            return Material.IsNotFound;
        }
    }
}

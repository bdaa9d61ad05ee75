using SelneTro.Models;
using SelneTro.Models.Interfaces;
using System.Collections.Generic;

namespace SelneTro.ElementsManager.ITF
{
    /// <summary>
    /// The user's imported media list, kept between runs.
    /// </summary>
    public interface IMediaService
    {
        List<MaterialModel> LoadData();

        void SaveData(List<MaterialModel> materials);

        void Clear();

        /// <summary>Categories of the media library (My Album, Videos, Pictures, Music).</summary>
        List<ICategory> GetMaterialCategorys();
    }
}

using SelneTro.Common.WebService;
using SelneTro.Models;
using SelneTro.Models.Interfaces;
using SelneTro.Models.Model.ResourceUpdateModels;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SelneTro.ElementsManager.ITF
{
    /// <summary>
    /// The material library's system and online materials (effects, transitions, texts, music...).
    /// </summary>
    public interface IElementsService
    {
        /// <summary>Categories and materials of one resource type, from the online or shipped config.</summary>
        Tuple<List<ICategory>, List<MaterialModel>> LoadMaterials(ResourceTypes resourceType);

        /// <summary>Points the material at its local resource; false when it is not downloaded.</summary>
        bool ResolveMaterialResource(MaterialModel material, ResourceTypes resourceType);

        /// <summary>Downloads an online material; progress gets (total bytes, percent).</summary>
        Task<bool> DownLoadAsync(IWebService webService, MaterialModel material, Action<int, int> progress, CancellationToken token = default);

        /// <summary>Fetches the online material configs that changed since the last run.</summary>
        Task InitiateOnlineVersion(string url, string appVersion);

        /// <summary>Fetches the online trending config.</summary>
        Task InitOnlineTrendingConfig(string url, string appVersion);
    }
}

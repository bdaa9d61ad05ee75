/*
 * Request to download the listed materials of one resource kind.
 */
using System.Collections.Generic;
using SelneTro.Models.CustomerListBoxModel;
using SelneTro.Models.Model.ResourceUpdateModels;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Transition
{
    /// <summary>
    /// Downloads materials.
    /// </summary>
    public class MaterialDownloadEntity
    {
        /// <summary>
        /// Proxies of the materials to download.
        /// </summary>
        public List<MaterialModelProxy> DnldItems { get; set; }
        public ResourceTypes Type { get; set; }
    }
}

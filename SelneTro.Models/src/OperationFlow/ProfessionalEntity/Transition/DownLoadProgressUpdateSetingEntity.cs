using System;
using SelneTro.Models.Model.ResourceUpdateModels;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Transition
{
    /// <summary>
    /// Registers the listener of download progress of a resource kind.
    /// </summary>
    public class DownLoadProgressUpdateSetingEntity
    {
        public Action<DownloadEventHandleModel> DownLoadProgressUpdate { get; set; }
        public ResourceTypes Type { get; set; }
    }
}

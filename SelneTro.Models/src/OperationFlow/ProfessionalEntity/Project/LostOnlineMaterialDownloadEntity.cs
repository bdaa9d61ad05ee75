/*
 * Request to download the online materials a project lacks, holding the list, a cancellation token
 * and callbacks for progress and completion.
 */
using System;
using System.Threading;
using System.Collections.Generic;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Project
{
    /// <summary>
    /// Downloads the online materials a project misses.
    /// </summary>
    public class LostOnlineMaterialDownloadEntity
    {
        public Action ConfigDownloadCompletionHandle { get; set; }
        public Action<string, bool, int, int> DownloadEventHandle { get; set; }
        public Action DownloadQueueCompletionHandle { get; set; }
        public List<MaterialModel> LostOnlineMaterials { get; set; }
        /// <summary>
        /// Lets the caller cancel the pending downloads.
        /// </summary>
        public CancellationToken Token { get; set; }
    }
}

/*
 * Bundles three callbacks for a download: completion with sender and event args, failure with its
 * exception, and integer progress.
 */
using System;

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Listeners of the update download.
    /// </summary>
    public class UpdateRequestEntity
    {
        public Action<object, EventArgs> DownloadCompleteAction { get; set; }
        public Action<Exception> DownloadErrorAction { get; set; }
        public Action<int> UpdateProgressAction { get; set; }
    }
}

/*
 * Reports the download state of one material: flags for requested, in progress and finished, plus
 * a progress value and the resource kind.
 */
namespace SelneTro.Models.Model.ResourceUpdateModels
{
    /// <summary>
    /// Download progress of a material.
    /// </summary>
    public class DownloadEventHandleModel
    {
        public MaterialModel MaterialModel { get; set; }
        public bool IsDownload { get; set; }
        public bool IsDownloading { get; set; }
        public int ProgressValue { get; set; }
        public ResourceTypes ResourceType { get; set; }
        public bool DownloadComplete { get; set; }
    }
}

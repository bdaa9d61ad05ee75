using SelneTro.Models.Interfaces;

namespace SelneTro.ElementsManager.Impl
{
    /// <summary>
    /// A category of the material library.
    /// </summary>
    public class MaterialCategory : ICategory
    {
        public string CategoryName { get; set; }
        public bool IsSelected { get; set; }
        public int Count { get; set; }
        public bool IsLastClickItem { get; set; }
        public bool LastTimeSelectionStatus { get; set; }
        /// <summary>The category that lists everything.</summary>
        public bool Default { get; set; }
        public bool IsDownload { get; set; }
        public bool IsDownloading { get; set; }
        public bool IsFilter { get; set; }
    }
}

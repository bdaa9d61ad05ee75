/*
 * Exposes a category's read-only name, Default and download/filter flags, plus settable selection,
 * click-tracking and Count state, mirroring the list-item state of IListBoxItemData.
 */
namespace SelneTro.Models.Interfaces
{
    /// <summary>
    /// A category of the material library.
    /// </summary>
    public interface ICategory
    {
        string CategoryName { get; }
        bool IsSelected { get; set; }
        int Count { get; set; }
        bool IsLastClickItem { get; set; }
        bool LastTimeSelectionStatus { get; set; }
        bool Default { get; }
        bool IsDownload { get; }
        bool IsDownloading { get; }
        bool IsFilter { get; }
    }
}

namespace SelneTro.Models.CustomerListBoxModel
{
    /// <summary>
    /// State of an item of a material list box.
    /// </summary>
    public interface IListBoxItemData
    {
        bool IsSelected { get; set; }
        bool IsLastClickItem { get; set; }
        bool LastTimeSelectionStatus { get; set; }
        bool IsImport { get; }
        bool IsDownload { get; }
        bool IsDownloading { get; }
        bool IsFilter { get; }
        bool IsNotFound { get; }
    }
}

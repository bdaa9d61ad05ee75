/*
 * Wraps one MaterialModel, fixed at construction, with state that belongs to its place in a list;
 * MaterialListView reads RealData from it to start drags and send previews. Only IsSelected,
 * IsDownload and DnldProgress raise PropertyChanged, each on every set even when the value is
 * unchanged. The other flags are plain auto properties, so a binding to them does not refresh when
 * they change.
 */
using System.ComponentModel;

namespace SelneTro.Models.CustomerListBoxModel
{
    /// <summary>
    /// A material as an item of a material list box: the material plus its list state. Selection,
    /// download state and download progress notify the list, which shows them.
    /// </summary>
    public class MaterialModelProxy : IListBoxItemData, INotifyPropertyChanged
    {
        #region fields
        private bool _isSelected;
        private bool _isDownload;
        private double _dnldProgress;
        #endregion

        public MaterialModelProxy(MaterialModel realData)
        {
            RealData = realData;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region Properties

        public MaterialModel RealData { get; }

        /// <summary>
        /// Both read-through properties tolerate a null material: CategoryName then gives null and
        /// IsSystem gives false.
        /// </summary>
        public string CategoryName => RealData?.Category;

        public bool IsSystem => RealData?.IsSystem ?? false;

        public bool IsSelected
        {
            get => _isSelected;
            set { _isSelected = value; OnPropertyChanged(nameof(IsSelected)); }
        }
        public bool IsLastClickItem { get; set; }
        public bool LastTimeSelectionStatus { get; set; }
        public bool IsPlaying { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsImport { get; set; }
        public bool IsImportAdd { get; set; }
        public bool IsDownload
        {
            get => _isDownload;
            set { _isDownload = value; OnPropertyChanged(nameof(IsDownload)); }
        }
        /// <summary>
        /// IsDownloading, IsFilter and IsNotFound meet IListBoxItemData's getters with public
        /// setters that notify nobody.
        /// </summary>
        public bool IsDownloading { get; set; }
        public bool IsFilter { get; set; }
        public bool IsNotFound { get; set; }
        /// <summary>
        /// Download progress in percent.
        /// </summary>
        public double DnldProgress
        {
            get => _dnldProgress;
            set { _dnldProgress = value; OnPropertyChanged(nameof(DnldProgress)); }
        }
        public int CurrentFrameNo { get; set; }
        public int TotalFrameNo { get; set; }

        #endregion

        /// <summary>
        /// Does nothing when no one is subscribed.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

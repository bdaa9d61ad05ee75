namespace SelneTro.Models.CustomerListBoxModel
{
    /// <summary>
    /// A material as an item of a material list box: the material plus its list state.
    /// </summary>
    public class MaterialModelProxy : IListBoxItemData
    {
        public MaterialModelProxy(MaterialModel realData)
        {
            RealData = realData;
        }

        #region Properties

        public MaterialModel RealData { get; }

        public string CategoryName => RealData?.Category;

        public bool IsSystem => RealData?.IsSystem ?? false;

        public bool IsSelected { get; set; }
        public bool IsLastClickItem { get; set; }
        public bool LastTimeSelectionStatus { get; set; }
        public bool IsPlaying { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsImport { get; set; }
        public bool IsImportAdd { get; set; }
        public bool IsDownload { get; set; }
        public bool IsDownloading { get; set; }
        public bool IsFilter { get; set; }
        public bool IsNotFound { get; set; }
        /// <summary>
        /// Download progress in percent.
        /// </summary>
        public double DnldProgress { get; set; }
        public int CurrentFrameNo { get; set; }
        public int TotalFrameNo { get; set; }

        #endregion
    }
}

namespace SelneTro.Models.Model.ResourceUpdateModels
{
    /// <summary>
    /// Sort direction.
    /// </summary>
    public enum SortByType
    {
        Ascending,
        Descending,
    }
}

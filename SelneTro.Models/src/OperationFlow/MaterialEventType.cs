namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Kinds of material library event.
    /// </summary>
    public enum MaterialEventType
    {
        LoadCategory,
        LoadCategoryItems,
        Category,
        CategoryItem,
        LoadCategroyItem,
        MaterialSelect,
        MaterialUnSelect,
        ClearMaterialSelect,
        DataAny,
    }
}

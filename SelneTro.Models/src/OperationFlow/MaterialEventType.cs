namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Kinds of material library event.
    /// </summary>
    public enum MaterialEventType
    {
        LoadCategory,
        LoadCategoryItems,
        MaterialSelect,
        MaterialUnSelect,
        ClearMaterialSelect,

        // The material controllers send the categories as LoadCategory or Category and the items as
        // LoadCategoryItems, CategoryItem or LoadCategroyItem; the text panel waits for DataAny.
        Category = LoadCategory,
        CategoryItem = LoadCategoryItems,
        LoadCategroyItem = LoadCategoryItems,
        DataAny = LoadCategoryItems,
    }
}

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Kinds of material category.
    /// </summary>
    public enum MaterialCategoryType
    {
        Media,
        Audio,
        BackgroundMusic,
        VideoAndImage,
        Picture,
        AnimationCategory,
        Effect,
        Bubble,
        EffectCategory,
        Filter,
        MediaCategory,
        Motion,
        Title,
        Transition,
        Text_Bubble,
    }
}

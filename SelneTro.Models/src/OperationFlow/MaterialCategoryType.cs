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

        // The text panel names the speech bubbles' category Text_Bubble, the back end Bubble.
        Text_Bubble = Bubble,
    }
}

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Kinds of material category.
    /// </summary>
    public enum MaterialCategoryType
    {
        Media,
        Audio,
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
        // The template editor names its media tab's category VideoAndImage and its audio tab's
        // BackgroundMusic, the back end Media and Audio.
        VideoAndImage = Media,
        BackgroundMusic = Audio,
    }
}

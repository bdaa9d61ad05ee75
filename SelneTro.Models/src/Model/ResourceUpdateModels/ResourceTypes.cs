namespace SelneTro.Models.Model.ResourceUpdateModels
{
    /// <summary>
    /// Kinds of downloadable resource.
    /// </summary>
    public enum ResourceTypes
    {
        Effect,
        Transition,
        Bubble,
        Animation,
        Audio,
        Caption,
        Element,
        Text,
        Block,
        Music,
        Elements,
        VisualEffect,
        TextBubble,
        Null,
        Media,
        Motion,
        Title,
    }
}

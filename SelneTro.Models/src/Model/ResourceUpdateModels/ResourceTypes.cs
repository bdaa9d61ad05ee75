namespace SelneTro.Models.Model.ResourceUpdateModels
{
    /// <summary>
    /// Kinds of downloadable resource.
    /// </summary>
    public enum ResourceTypes
    {
        Effect,
        Transition,
        Animation,
        Audio,
        Caption,
        Element,
        Text,
        Block,
        Music,
        Elements,
        VisualEffect,
        Null,
        Media,
        Motion,
        Title,

        // The text panel asks for the speech bubbles as Bubble, the lost-resource check as
        // TextBubble, the back end keeps them as Caption; one kind is one value.
        Bubble = Caption,
        TextBubble = Caption,
    }
}

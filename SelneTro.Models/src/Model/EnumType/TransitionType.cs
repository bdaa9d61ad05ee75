namespace SelneTro.Models.Model.EnumType
{
    /// <summary>
    /// Placement and kind of a transition (names as the parts use them).
    /// </summary>
    public enum TransitionType
    {
        None,
        Right,
        In,
        Out,
        交叉,
        CrossFade,
        前,
        后,
        Center,
        Crossover,
        Life,
        OVERLAP,
        DISSOLVE,
        Pin,
        Left,
        OutPoint,
        InPoint,
        FadeIn,
        FadeOut,
        Mix,
        Over,
        AB,
        BC,
        Normal,
        DoubleTransition,
        PrepositionTransition,
        FollowTransition,
        MERGE,
        DIVERGING,
        COMBINING,
    }
}

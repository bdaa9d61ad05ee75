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

        // One mode is one value: the timeline's drop (TransitionDragOverlay) writes 交叉/前/后, the
        // property panel's reset (TransitionPropertyEditVm) CrossFade, and the edit and delete
        // (TransitionEditCommand, BasicDeleteTransitionCommand) read In (the transition before the
        // cut, 后 at clip A's end) and Out (after the cut, 前 at clip B's start); apply to all
        // (TransitionEditApplyAllCommand) reads them as DIVERGING and COMBINING.
        CrossFade = 交叉,
        前 = Out,
        后 = In,
        DIVERGING = In,
        COMBINING = Out,
    }
}

namespace SelneTro.UICommon.EnumType
{
    /// <summary>
    /// Messenger tokens of the timeline and the views that follow its selection.
    /// </summary>
    public enum TimeLineTokenType
    {
        BlockPreviewBackAnimationComplete,
        CurrentSelectedClip,
        DoubleClickTrackItem,
        EditTrackItem,
        ExecuteReverse,
        ExecuteSpeed,
        ExecuteSplitSections,
        ExecuteTrim,
        GetKeyBoardEvent,
        JumpToEditSession,
        MainTrackItemSelectChange,
        NotifyMainTrackItemSelectChange,
        PropertyEditEnable,
        PropertyEditsModuleEnable,
        SelectedTrackItem,
        SelectionSelectedChange,
        ShowDialog,
        ShowWaitDialog,
        StoryTimeSelectedItem,
        TimeLineFocus,
        TimeLinetActiveCaptionItem,
        TrackItemDoubleClick,
        TrackItemSelectList
    }
}

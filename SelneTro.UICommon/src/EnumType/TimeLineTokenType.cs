namespace SelneTro.UICommon.EnumType
{
    /// <summary>
    /// Messenger tokens of the timeline and the views that follow its selection.
    /// </summary>
    public enum TimeLineTokenType
    {
        BlockPreviewBackAnimationComplete,
        CurrentSelectedClip,
        EditTrackItem,
        ExecuteReverse,
        ExecuteSpeed,
        ExecuteSplitSections,
        ExecuteTrim,
        MainTrackItemSelectChange,
        PropertyEditEnable,
        PropertyEditsModuleEnable,
        ShowDialog,
        ShowWaitDialog,
        StoryTimeSelectedItem,
        TimeLineFocus,
        TimeLinetActiveCaptionItem,
        TrackItemDoubleClick,
        TrackItemSelectList,

        // The timeline sends these under one name and its receivers register under another; each
        // name below is the message it is set to.
        /// <summary>the selection list: the player's preview overlay and the timeline's speed menu</summary>
        SelectedTrackItem = TrackItemSelectList,
        /// <summary>same as <see cref="TrackItemSelectList"/></summary>
        SelectionSelectedChange = TrackItemSelectList,
        /// <summary>a double-click on a clip's edge</summary>
        DoubleClickTrackItem = TrackItemDoubleClick,
        /// <summary>a double-click on a clip's body</summary>
        JumpToEditSession = TrackItemDoubleClick,
        /// <summary>the main track's selection changed: the clips redraw their relation line</summary>
        NotifyMainTrackItemSelectChange = MainTrackItemSelectChange,
        /// <summary>the timeline takes the keyboard focus</summary>
        GetKeyBoardEvent = TimeLineFocus,
    }
}

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Events of the professional timeline.
    /// </summary>
    public enum ProfessionalTrackEventType
    {
        SetSelection,
        AddAudio,
        TransitionAdd,
        TransitionDelete,
        TextAdd,
        TextDelete,
        TrackMotionAdd,
        TrackMotionDelete,
        ClipMotionDelete,
        PTSelectOverlay,
        MaterialSelectCounterEvent,
        None,
        WindowLoaded,
        PlayingLine140msTick,
        RefreshPlayingTime,
        TrackItemSelectChange,
        StartSetMediaMute,
        EndSetMediaMute,
        TrackMediaStopped,
        ManualControlProgress,
        EndBatchAdd,
        ScrollByMouseDrag,
        UpdatePreviewEdit,
        ClipMotionAdd,
        SetAspectRatio,
        LoadTimelineSelectionEvent,
        ClipSelect,
        UpdateMaterialCategory,
        UpdateMaterialCategoryItems,
        GraphicSelectedChange,
        RefreshHtmlObjectEdit,
        ResourcesCheck,
        PlayMainShadow,
        PlayScreenShot,
        TrackMarkReachedChange,
        AutoControlPlayPosition,
        AutoControlPauseState,
        StartBatchAdd,
        AddStoryClip,
        DeleteStoryClip,
        CleanStoryTimeline,
        AnimationAdd,
        AnimationDelete,
        TrackAdd,
        TrackDelete,
        UpdateTrackItemBeginEndTime,
        AudioDelete,
        TrackFilterAdd,
        TrackFilterDelete,
        ClipFilterAdd,
        ClipFilterDelete,
        AfterSetMediaMute,
        NotifyTotalFramesChanged,
        ClipEffectAdd,
        ClipEffectDelete,
        TrackEffectAdd,
        TrackEffectDelete,
        LockTrackEffect,
        SetTotalTimeAndSeek,
        SeekTime,
        SelectedMaterial,
        SwitchEditView,
        UpdateSwitchPreviewEditView,
        UpdateClipContent,
        SendMaterial,
        FreshMaterialPanel,
        SelectElementChgEvent,

        #region 别名
        // The parts name some events differently from the back end that raises them: each name
        // below is the same event as the one it is set to.
        /// <summary>the player's name of <see cref="UpdatePreviewEdit"/></summary>
        EditUpdate = UpdatePreviewEdit,
        /// <summary>the template editor's name of <see cref="UpdatePreviewEdit"/></summary>
        PreviewEditLoad = UpdatePreviewEdit,
        /// <summary>the player's name of <see cref="UpdateSwitchPreviewEditView"/></summary>
        PreviewEditUpdate = UpdateSwitchPreviewEditView,
        /// <summary>the player's name of <see cref="SwitchEditView"/></summary>
        PreviewEditChanged = SwitchEditView,
        /// <summary>the commands' name of <see cref="SwitchEditView"/></summary>
        SwitchPlayAndEditView = SwitchEditView,
        /// <summary>the mute command's name of <see cref="AfterSetMediaMute"/></summary>
        OperationClipAudio = AfterSetMediaMute,
        /// <summary>the clip-audio command's name of <see cref="AfterSetMediaMute"/></summary>
        PTAfterSetMediaMute = AfterSetMediaMute,
        /// <summary>the lock command's name of <see cref="LockTrackEffect"/></summary>
        UpdateTrackLock = LockTrackEffect,
        /// <summary>the add-track commands' name of <see cref="TrackAdd"/></summary>
        ShowTrackPanel = TrackAdd,
        /// <summary>the delete-track commands' name of <see cref="TrackDelete"/></summary>
        HiddeTrackPanel = TrackDelete,
        /// <summary>the delete-empty-tracks command's name of <see cref="SetSelection"/></summary>
        SetSelections = SetSelection,
        /// <summary>the delete-track command's name of <see cref="SetSelection"/></summary>
        SelectedSegment = SetSelection,
        /// <summary>the crop command's name of <see cref="SetSelection"/></summary>
        SelectedEvent = SetSelection,
        /// <summary>the main-track speed command's name of <see cref="SetSelection"/></summary>
        Speed = SetSelection,
        /// <summary>the media speed command's name of <see cref="SetSelection"/></summary>
        AddSelection = SetSelection,
        /// <summary>the audio speed command's name of <see cref="SetSelection"/></summary>
        SelectionChange = SetSelection,
        /// <summary>the commands' name of <see cref="UpdateTrackItemBeginEndTime"/></summary>
        UpdateBeginEndTime = UpdateTrackItemBeginEndTime,
        /// <summary>the commands' name of <see cref="NotifyTotalFramesChanged"/></summary>
        TotalTimeChanged = NotifyTotalFramesChanged,
        /// <summary>the commands' name of <see cref="GraphicSelectedChange"/> (the property panel's refresh)</summary>
        RefreshPropertyEdit = GraphicSelectedChange,
        /// <summary>the player's name of <see cref="SetAspectRatio"/></summary>
        AspectRatioChanged = SetAspectRatio,
        /// <summary>the property editor's name of <see cref="SetAspectRatio"/></summary>
        SetTimelineSelectionChange = SetAspectRatio,
        /// <summary>the template player's name of <see cref="SetAspectRatio"/></summary>
        ChangeAspectRatio = SetAspectRatio,
        /// <summary>the text reset command's name of <see cref="SetSelection"/></summary>
        ChangeTextSelected = SetSelection,
        /// <summary>the split command's name of <see cref="SetSelection"/></summary>
        RebuildSelectedClip = SetSelection,
        /// <summary>the media add/delete commands' name of <see cref="AddStoryClip"/></summary>
        ClipAddEvent = AddStoryClip,
        /// <summary>the media add/delete commands' name of <see cref="DeleteStoryClip"/></summary>
        ClipDeleteEvent = DeleteStoryClip,
        /// <summary>the add-sticker command's name of <see cref="AnimationAdd"/></summary>
        AddAnimation = AnimationAdd,
        /// <summary>the add-sticker command's name of <see cref="AnimationDelete"/></summary>
        DeleteAnimation = AnimationDelete,
        /// <summary>the delete-sticker command's name of <see cref="AnimationAdd"/></summary>
        TimeLineAnimationAdd = AnimationAdd,
        /// <summary>the delete-sticker command's name of <see cref="AnimationDelete"/></summary>
        TimeLineAnimationDelete = AnimationDelete,
        /// <summary>the audio add/delete commands' name of <see cref="AudioDelete"/></summary>
        DeleteAudio = AudioDelete,
        /// <summary>the add-clip-effect command's name of <see cref="ClipEffectAdd"/></summary>
        AddClipEffect = ClipEffectAdd,
        /// <summary>the add-clip-effect command's name of <see cref="ClipEffectDelete"/></summary>
        DeleteClipEffect = ClipEffectDelete,
        /// <summary>the delete-clip-effect command's name of <see cref="ClipEffectAdd"/></summary>
        ClipAddEffect = ClipEffectAdd,
        /// <summary>the delete-clip-effect command's name of <see cref="ClipEffectDelete"/></summary>
        ClipDelEffect = ClipEffectDelete,
        /// <summary>the track-effect commands' name of <see cref="TrackEffectAdd"/></summary>
        TrackAddEffect = TrackEffectAdd,
        /// <summary>the track-effect commands' name of <see cref="TrackEffectDelete"/></summary>
        TrackDelEffect = TrackEffectDelete,
        /// <summary>the clip-filter commands' name of <see cref="ClipFilterAdd"/></summary>
        AddClipFilter = ClipFilterAdd,
        /// <summary>the clip-filter commands' name of <see cref="ClipFilterDelete"/></summary>
        DeleteClipFilter = ClipFilterDelete,
        /// <summary>the track-filter commands' name of <see cref="TrackFilterAdd"/></summary>
        TrackAddClip = TrackFilterAdd,
        /// <summary>the track-filter commands' name of <see cref="TrackFilterDelete"/></summary>
        TrackDeleteClip = TrackFilterDelete,
        /// <summary>the add-clip-motion command's name of <see cref="ClipMotionAdd"/></summary>
        AddClipMotion = ClipMotionAdd,
        /// <summary>the add-clip-motion command's (on undo) name of <see cref="ClipMotionDelete"/></summary>
        RedoClipMotion = ClipMotionDelete,
        /// <summary>the commands' name of <see cref="PlayScreenShot"/> (the cover screenshot at a frame)</summary>
        PublishPlayViewScreenshot = PlayScreenShot,
        /// <summary>the sticker move/trim commands' name of <see cref="SetSelection"/></summary>
        SetSelect = SetSelection,
        /// <summary>the track-motion move/trim commands' name of <see cref="SetSelection"/></summary>
        UpdateSelection = SetSelection,
        /// <summary>the track-effect move/trim and audio edit commands' name of <see cref="SetSelection"/></summary>
        TrackChanged = SetSelection,
        /// <summary>the track-filter move/trim commands' name of <see cref="SetSelection"/></summary>
        SelectedItemChanged = SetSelection,
        /// <summary>the main-track trim and image edit commands' name of <see cref="SetSelection"/></summary>
        DataSelected = SetSelection,
        /// <summary>the main-to-overlay move and image duration commands' name of <see cref="SetSelection"/></summary>
        RefreshTimeLine = SetSelection,
        /// <summary>the clip animation and key-frame commands' name of <see cref="SetSelection"/></summary>
        RefreshSelectionElements = SetSelection,
        /// <summary>the image basic and colour commands' name of <see cref="SetSelection"/></summary>
        DeselectAll = SetSelection,
        /// <summary>the video basic and colour commands' name of <see cref="SetSelection"/></summary>
        MultiSelectClip = SetSelection,
        /// <summary>the filter apply commands' name of <see cref="SetSelection"/></summary>
        Selects = SetSelection,
        /// <summary>the transition apply commands' name of <see cref="SetSelection"/></summary>
        SelectionUpdate = SetSelection,
        /// <summary>the template editor's name of <see cref="UpdateMaterialCategory"/></summary>
        ResetTrackMediaCategory = UpdateMaterialCategory,
        /// <summary>the template editor's name of <see cref="UpdateMaterialCategoryItems"/></summary>
        ResetTrackMediaCategoryItem = UpdateMaterialCategoryItems,
        /// <summary>the template editor's name of <see cref="AddStoryClip"/></summary>
        AddTrackMedia = AddStoryClip,
        /// <summary>the template editor's name of <see cref="DeleteStoryClip"/></summary>
        DeleteTrackMedia = DeleteStoryClip,
        /// <summary>the open's name of <see cref="ResourcesCheck"/> (the online materials a project misses)</summary>
        NotifyNotFoundMaterials = ResourcesCheck,
        /// <summary>the restore command's name of <see cref="CleanStoryTimeline"/> (the timeline emptied before a project is restored)</summary>
        Initialize = CleanStoryTimeline,
        /// <summary>the selection event's name of <see cref="GraphicSelectedChange"/> (the property panel's refresh)</summary>
        UpdatePropertyEdit = GraphicSelectedChange,
        /// <summary>the commands' name of <see cref="RefreshHtmlObjectEdit"/></summary>
        RefreshHTMLObjectEdit = RefreshHtmlObjectEdit,
        /// <summary>the text edit command's name of <see cref="SetSelection"/></summary>
        OperationSelected = SetSelection,
        /// <summary>the media canvas edit and media move commands' name of <see cref="SetSelection"/></summary>
        HandleSelection = SetSelection,
        /// <summary>the sticker canvas edit command's name of <see cref="SetSelection"/></summary>
        RefreshSelection = SetSelection,
        /// <summary>the property editor's name of <see cref="SwitchEditView"/> (whether the canvas edit view shows)</summary>
        SetEditContainerShowStatus = SwitchEditView,
        #endregion
    }
}

namespace SelneTro.Models.Model.EnumType
{
    /// <summary>
    /// Messenger tokens of the application.
    /// </summary>
    public static class MessageTokenType
    {
        /// <summary>
        /// A token is its string value: two names with the same text reach the same handlers. A new
        /// value must not repeat an existing one unless it is meant as an alias.
        /// </summary>
        public const string ProjectWindowToMainWindowOpenProject = "ProjectWindowToMainWindowOpenProject";
        // The timeline sends the speed help popup under HelpVideo; the player shows it under PreviewHelp.
        public const string HelpVideo = PreviewHelp;
        public const string ShowHelpVideoToken = "ShowHelpVideoToken";
        public const string AfterImportFiles = "AfterImportFiles";
        /// <summary>
        /// Carries a Tuple of file paths and a callback that takes the imported materials. The
        /// Messenger matches payload type as well as token, so senders must use that exact tuple.
        /// </summary>
        public const string IngestMaterialSharedItemFinish = "IngestMaterialSharedItemFinish";
        public const string MaterialDragTrack = "MaterialDragTrack";
        public const string PlayMainShadow = "PlayMainShadow";
        public const string PrepareElementAdd = "PrepareElementAdd";
        public const string PrepareMediaAdd = "PrepareMediaAdd";
        public const string PrepareTextAdd = "PrepareTextAdd";
        public const string ProjectSave = "ProjectSave";
        public const string RefreshMaterialDownloadState = "RefreshMaterialDownloadState";
        public const string AddToTimeline = "AddToTimeline";
        public const string AfterChangeAspectRatio = "AfterChangeAspectRatio";
        // The timeline takes its material messages off under these names (TimeLineVm.5
        // MessengerUnRegister); they are the messages it registered (TimeLineVm.4 MessengerRegister).
        public const string ApplyEffectToCurrentSource = PrepareEffectAdd;
        public const string ApplyFilterToAllSource = FilterApplyToAll;
        public const string ApplyFilterToCurrentSource = PrepareFilterAdd;
        public const string ApplyFilterToSelectedSource = FilterApplySelected;
        public const string ApplyMotionToCurrentSource = PrepareMotionAdd;
        public const string ApplyTransitionToAllSource = TransitionApplyToAll;
        public const string ApplyTransitionToCurrentSource = PrepareTransitionAdd;
        public const string ApplyTransitionToSelectedSource = TransitionApplySelected;
        public const string CloseSelnetro = "CloseSelnetro";
        public const string CommondCmdSaveProject = "CommondCmdSaveProject";
        // The player sends the end of a play-line drag under DrageStop; the timeline re-pushes the
        // selection to the property panel under UpdateProperty.
        public const string DrageStop = UpdateProperty;
        public const string Edit_ChangeSelectionByPlay = "Edit_ChangeSelectionByPlay";
        public const string FileExit = "FileExit";
        /// <summary>
        /// The Filters tab gets this pair as its apply-to-selected and apply-to-all tokens; the
        /// Transitions tab gets the Transition pair.
        /// </summary>
        public const string FilterApplySelected = "FilterApplySelected";
        public const string FilterApplyToAll = "FilterApplyToAll";
        public const string HelpPreview = "HelpPreview";
        public const string ImportFromPC = "ImportFromPC";
        /// <summary>
        /// MaterialVM imports on ImportFromPCFram, not on ImportFromPC; the two values differ.
        /// </summary>
        public const string ImportFromPCFram = "ImportFromPCFram";
        public const string LimitFeatureUpgradeView = "LimitFeatureUpgradeView";
        public const string MaterialPreview = "MaterialPreview";
        public const string NewProject = "NewProject";
        public const string OnCheckingOnlineRendered = "OnCheckingOnlineRendered";
        public const string OpenWalkthroghImportFormPC = "OpenWalkthroghImportFormPC";
        public const string PlayerEndResize = "PlayerEndResize";
        public const string PlayWindowSelectKey = "PlayWindowSelectKey";
        /// <summary>
        /// The Prepare...Add tokens are the tabs' add tokens, and Media and Audio share
        /// PrepareMediaAdd.
        /// </summary>
        public const string PrepareEffectAdd = "PrepareEffectAdd";
        public const string PrepareFilterAdd = "PrepareFilterAdd";
        public const string PrepareMotionAdd = "PrepareMotionAdd";
        public const string PrepareTransitionAdd = "PrepareTransitionAdd";
        /// <summary>
        /// Also receives everything sent under HelpVideo.
        /// </summary>
        public const string PreviewHelp = "PreviewHelp";
        public const string PreviewMaterial = "PreviewMaterial";
        public const string PreviewPlayerTotalTime = "PreviewPlayerTotalTime";
        public const string ProjectInfoKeyUp = "ProjectInfoKeyUp";
        public const string ProjectLoad = "ProjectLoad";
        public const string ProjectSaveAs = "ProjectSaveAs";
        public const string ProjectWindowToMainWindownNewProject = "ProjectWindowToMainWindownNewProject";
        public const string ProjectWindowToMainWindowOpenProjectFile = "ProjectWindowToMainWindowOpenProjectFile";
        public const string ProjectWindowToProjectItems = "ProjectWindowToProjectItems";
        public const string RegisterStateChanged = "RegisterStateChanged";
        public const string ResizeEnd = "ResizeEnd";
        public const string ShowLicenseWindow = "ShowLicenseWindow";
        public const string SkinChange = "SkinChange";
        public const string TakeCrop = "TakeCrop";
        public const string TransitionApplySelected = "TransitionApplySelected";
        public const string TransitionApplyToAll = "TransitionApplyToAll";
        /// <summary>
        /// Also receives every DrageStop.
        /// </summary>
        public const string UpdateProperty = "UpdateProperty";
        public const string UpdateRegisterInfo = "UpdateRegisterInfo";
        public const string Application_Closing_Token = "Application_Closing_Token";
        /// <summary>
        /// Carries a Tuple of materials and DragEventArgs, which MaterialVM passes on unchanged
        /// under MaterialDragTrack.
        /// </summary>
        public const string IngestTimelineClipFinish = "IngestTimelineClipFinish";
        public const string RefreshLib = "RefreshLib";
        /// <summary>
        /// Any string sent here saves the material library.
        /// </summary>
        public const string SaveMediaData_Token = "SaveMediaData_Token";
        public const string SaveTextEdit = "SaveTextEdit";
        public const string Shell_CloseCommand = "Shell_CloseCommand";
    }
}

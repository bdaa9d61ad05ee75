/*
 * Gives each piece of UI text an identifying string constant, covering windows, dialogs, menus,
 * tooltips, message boxes and online material category labels. Most constants get their own
 * identifier as their value through nameof, so Common_OK holds the text "Common_OK". Others are
 * assigned a Common_ constant and so carry that shared value instead: CropView_OK_Name,
 * SettingsView_OK and AboutWindow_OK all equal "Common_OK". Every member is a compile-time const
 * on a struct with no instance fields, so nothing is constructed, no state is shared and no call
 * order applies. Because C# copies const values into each consuming assembly at build time, a
 * changed value reaches those assemblies only after they are rebuilt.
 */
namespace SelneTro.Translation
{
    /// <summary>
    /// all the content will display in the UI, including view/window/dialog/messageBox
    /// </summary>
    public struct LanguageContents
    {
        // Common
        public const string Generic_Minimize = nameof(Generic_Minimize);
        /// <summary>
        /// A nameof constant's value is exactly its own identifier text, so this one holds
        /// "Generic_Maximize". Renaming the constant, even with an automatic refactoring, changes
        /// its value as well. Any stored data or lookup table written against the old text would
        /// then stop matching, although the code still compiles.
        /// </summary>
        public const string Generic_Maximize = nameof(Generic_Maximize);
        public const string Generic_Restore = nameof(Generic_Restore);
        /// <summary>
        /// Generic_Close and Common_Close further down are different constants with different
        /// values, "Generic_Close" and "Common_Close". Export_promptForm_Close aliases
        /// Common_Close. No constant in this struct is assigned any Generic_ value.
        /// </summary>
        public const string Generic_Close = nameof(Generic_Close);

        /// <summary>
        /// The Common_ constants form the shared base set. Many screen-specific constants below are
        /// assigned one of these instead of nameof, so they end up holding the Common_ identifier
        /// text rather than their own name. Changing a Common_ value changes every alias of it at
        /// the same time.
        /// </summary>
        public const string Common_OK = nameof(Common_OK);
        /// <summary>
        /// Eight constants in this struct are assigned Common_Cancel, across the offline
        /// registration, export error, settings, dialog, both update-check windows, resources-check
        /// and raw-data-loading sections. All eight compare equal to "Common_Cancel".
        /// </summary>
        public const string Common_Cancel = nameof(Common_Cancel);
        /// <summary>
        /// Common_Yes is aliased by DialogViewMode_Yes_Button, CheckUpdateWindow_Yes and
        /// CheckUpdateWindowPT_Yes. Common_No is aliased by DialogViewMode_No_Button and
        /// CheckUpdateWindowPT_No, but not by CheckUpdateWindow_No, which keeps its own name as its
        /// value.
        /// </summary>
        public const string Common_Yes = nameof(Common_Yes);
        public const string Common_No = nameof(Common_No);
        public const string Common_Delete = nameof(Common_Delete);
        public const string Common_Exit = nameof(Common_Exit);
        public const string Common_Register = nameof(Common_Register);
        /// <summary>
        /// Both ProjectWindow_New_Project and MenuView_New_Project are assigned this constant, so
        /// the project window and the file menu carry the identical value "Common_New_Project". The
        /// open-project constants pair up the same way with Common_Open_Project.
        /// </summary>
        public const string Common_New_Project = nameof(Common_New_Project);
        public const string Common_Open_Project = nameof(Common_Open_Project);
        public const string Common_Upgrade = nameof(Common_Upgrade);
        public const string Common_Reset = nameof(Common_Reset);
        public const string Common_Retry = nameof(Common_Retry);
        /// <summary>
        /// Only Export_promptForm_Close is assigned this constant. The other close-style constants
        /// in the struct use their own names.
        /// </summary>
        public const string Common_Close = nameof(Common_Close);
        public const string Common_Continue = nameof(Common_Continue);
        public const string Common_About = nameof(Common_About);
        public const string Common_Settings = nameof(Common_Settings);
        /// <summary>
        /// Five constants alias Common_Error: DialogService_Error_Title, DialogView_Error_Title,
        /// UpdateErrorWin_Window_Title, UpdateErrorWinPT_Window_Title and Dialog_Title_Error. All
        /// five therefore hold "Common_Error".
        /// </summary>
        public const string Common_Error = nameof(Common_Error);
        public const string Common_Tips = nameof(Common_Tips);
        public const string Common_Export = nameof(Common_Export);
        /// <summary>
        /// Common_Loading is aliased by MaterialModule_Loading, PropertyEdit_Loading and
        /// ResourcesCheckWindow_Loading, so all three hold "Common_Loading".
        /// </summary>
        public const string Common_Loading = nameof(Common_Loading);
        /// <summary>
        /// Within this struct, Common_Check_Connection is assigned only to
        /// UpdateErrorWinPT_Check_Connection_Message. UpdateErrorWin_Check_Connection_Message is a
        /// separate nameof constant with its own value.
        /// </summary>
        public const string Common_Check_Connection = nameof(Common_Check_Connection);
        /// <summary>
        /// Common_Resolution and Common_Frame_Rate are each aliased by the settings view, the
        /// property editor and the export form. The resolution and frame-rate constants of those
        /// three sections are therefore equal strings.
        /// </summary>
        public const string Common_Resolution = nameof(Common_Resolution);
        public const string Common_Frame_Rate = nameof(Common_Frame_Rate);
        public const string Common_Stop = nameof(Common_Stop);
        public const string Common_Restore = nameof(Common_Restore);
        public const string Common_Mute = nameof(Common_Mute);
        public const string Common_Unmute = nameof(Common_Unmute);
        public const string Common_Play = nameof(Common_Play);
        public const string Common_Pause = nameof(Common_Pause);
        /// <summary>
        /// ProjectWindow_Name_Header and ResourcesCheckWindow_Name_Header both alias Common_Name.
        /// PropertyEdit_Name and ExportFromWPF_Name are separate nameof constants and hold their
        /// own identifiers.
        /// </summary>
        public const string Common_Name = nameof(Common_Name);
        public const string Common_Search = nameof(Common_Search);
        public const string Common_Duration = nameof(Common_Duration);
        /// <summary>
        /// The What's New, updating, latest-version and would-you-like-upgrade values are reused by
        /// the CheckUpdateWindow and CheckUpdateWindowPT sections. The two sections do not alias
        /// the same subset, so check each constant before assuming the two windows share a value.
        /// </summary>
        public const string Common_Whats_New = nameof(Common_Whats_New);
        public const string Common_Updating = nameof(Common_Updating);
        public const string Common_Updating_is_detected = nameof(Common_Updating_is_detected);
        public const string Common_Latest_Version = nameof(Common_Latest_Version);
        public const string Common_Would_You_Like_Upgrade = nameof(Common_Would_You_Like_Upgrade);
        /// <summary>
        /// RegisterController_Thank_You_For_Registration_Message and
        /// ProductRegisterCommand_Thank_You_For_Registration_Message both alias this constant, so
        /// the two registration paths use one identical value.
        /// </summary>
        public const string Common_Thank_You_For_Registration = nameof(Common_Thank_You_For_Registration);
        public const string Common_Our_Website = nameof(Common_Our_Website);
        public const string Common_To_Get_Latest_Version = nameof(Common_To_Get_Latest_Version);

        // Project Window
        public const string ProjectWindow_Aspect_Ratio = nameof(ProjectWindow_Aspect_Ratio);
        /// <summary>
        /// This constant is assigned the const Common_New_Project rather than nameof, so its value
        /// is "Common_New_Project", not "ProjectWindow_New_Project". A switch statement over these
        /// values cannot list an alias and its Common_ source as two case labels. The compiler sees
        /// them as the same constant and rejects the duplicate.
        /// </summary>
        public const string ProjectWindow_New_Project = Common_New_Project;
        public const string ProjectWindow_Open_Project = Common_Open_Project;
        public const string ProjectWindow_Promotion = nameof(ProjectWindow_Promotion);
        public const string ProjectWindow_Hide_promotion = nameof(ProjectWindow_Hide_promotion);
        public const string ProjectWindow_Display_promotion = nameof(ProjectWindow_Display_promotion);
        public const string ProjectWindow_Project_library = nameof(ProjectWindow_Project_library);
        public const string ProjectWindow_Large_Icons = nameof(ProjectWindow_Large_Icons);
        public const string ProjectWindow_Details = nameof(ProjectWindow_Details);
        /// <summary>
        /// The name column header is an alias of Common_Name. The date-modified, size and type
        /// headers beside it hold their own names.
        /// </summary>
        public const string ProjectWindow_Name_Header = Common_Name;
        public const string ProjectWindow_Date_Modified_Header = nameof(ProjectWindow_Date_Modified_Header);
        public const string ProjectWindow_Size_Header = nameof(ProjectWindow_Size_Header);
        public const string ProjectWindow_Type_Header = nameof(ProjectWindow_Type_Header);
        /// <summary>
        /// The open-failure and missing-project error constants are independent nameof values and
        /// alias nothing.
        /// </summary>
        public const string ProjectWindow_OpenProject_Error = nameof(ProjectWindow_OpenProject_Error);
        public const string ProjectWindow_Project_Missing_Error = nameof(ProjectWindow_Project_Missing_Error);

        //CropWindow
        public const string CropView_Window_Title = nameof(CropView_Window_Title);
        public const string CropView_Play_ToolTip = nameof(CropView_Play_ToolTip);
        public const string CropView_Pause_ToolTip = nameof(CropView_Pause_ToolTip);
        /// <summary>
        /// CropView_Stop_ToolTip equals "Common_Stop", the same value as FullScreen_Stop_ToolTip.
        /// </summary>
        public const string CropView_Stop_ToolTip = Common_Stop;
        public const string CropView_Ratio_Name = nameof(CropView_Ratio_Name);
        public const string CropView_Reset_Name = nameof(CropView_Reset_Name);
        public const string CropView_OK_Name = Common_OK;
        public const string CropView_Original_Ratio = nameof(CropView_Original_Ratio);

        // MainWindow
        public const string MainView_Import_Media_Files = nameof(MainView_Import_Media_Files);
        public const string MainView_Import_materials = nameof(MainView_Import_materials);
        public const string MainView_Drag_to_edit = nameof(MainView_Drag_to_edit);
        public const string MainView_Drag_to_add_filter = nameof(MainView_Drag_to_add_filter);
        /// <summary>
        /// The limit prefix, suffix and second suffix are three separate values. Changing one does
        /// not affect the others.
        /// </summary>
        public const string MainView_LimitPrefix = nameof(MainView_LimitPrefix);
        public const string MainView_LimitSuffix = nameof(MainView_LimitSuffix);
        public const string MainView_LimitSuffix2 = nameof(MainView_LimitSuffix2);

        // MenuView
        public const string MenuView_More = nameof(MenuView_More);

        // MenuView-File
        public const string MenuView_File = nameof(MenuView_File);
        /// <summary>
        /// The file-menu section reuses the Common_ new-project, open-project and exit values. The
        /// save, save-as, template and import entries keep their own names.
        /// </summary>
        public const string MenuView_New_Project = Common_New_Project;
        public const string MenuView_Open_Project = Common_Open_Project;
        public const string MenuView_Save_Project = nameof(MenuView_Save_Project);
        public const string MenuView_Save_Project_as = nameof(MenuView_Save_Project_as);
        public const string MenuView_Save_as_Template = nameof(MenuView_Save_as_Template);
        public const string MenuView_Open_Template = nameof(MenuView_Open_Template);
        public const string MenuView_Import_Media = nameof(MenuView_Import_Media);
        public const string MenuView_Import_From_PC = nameof(MenuView_Import_From_PC);
        /// <summary>
        /// MenuView_Exit and DialogViewMode_Exit_Button both equal "Common_Exit".
        /// </summary>
        public const string MenuView_Exit = Common_Exit;

        // MenuView-Help
        public const string MenuView_Help = nameof(MenuView_Help);
        public const string MenuView_Walkthrough = nameof(MenuView_Walkthrough);
        public const string MenuView_Video_Tutorials = nameof(MenuView_Video_Tutorials);
        public const string MenuView_Manual = nameof(MenuView_Manual);
        public const string MenuView_Check_for_Update = nameof(MenuView_Check_for_Update);
        public const string MenuView_Enter_License_Key = nameof(MenuView_Enter_License_Key);
        /// <summary>
        /// Common_About is aliased here and by both AboutWindow_Window_Title and
        /// AboutWindow_Title_Text, so the menu entry, the window title and the title text all hold
        /// "Common_About".
        /// </summary>
        public const string MenuView_About = Common_About;
        public const string MenuView_Feedback = nameof(MenuView_Feedback);
        public const string MenuView_Log_File_Location = nameof(MenuView_Log_File_Location);
        public const string MenuView_Preparing_Projects = nameof(MenuView_Preparing_Projects);
        public const string MenuView_Project_Modified_Save = nameof(MenuView_Project_Modified_Save);

        // MenuView-Register
        public const string RegistMenuView_Register = Common_Register;

        // MenuView-Language
        public const string MenuView_Language = nameof(MenuView_Language);
        /// <summary>
        /// Each language entry is its own nameof constant, so the English, Japanese and German menu
        /// items hold three distinct values.
        /// </summary>
        public const string MenuView_Language_English = nameof(MenuView_Language_English);
        public const string MenuView_Language_Japanese = nameof(MenuView_Language_Japanese);
        public const string MenuView_Language_German = nameof(MenuView_Language_German);

        // register view
        public const string RegisterView_Register_Window_Title = nameof(RegisterView_Register_Window_Title);
        public const string RegisterView_Visit_Online_Store = nameof(RegisterView_Visit_Online_Store);
        public const string RegisterView_License_Key = nameof(RegisterView_License_Key);
        public const string RegisterView_Please_Enter_License_Key_Here = nameof(RegisterView_Please_Enter_License_Key_Here);
        public const string RegisterView_Register = Common_Register;

        // Offline register window
        public const string OfflineRegisterView_Offline_Activation = nameof(OfflineRegisterView_Offline_Activation);
        public const string OfflineRegisterView_Unable_To_Connect_To_Server = nameof(OfflineRegisterView_Unable_To_Connect_To_Server);
        public const string OfflineRegisterView_Please_Follow_Steps = nameof(OfflineRegisterView_Please_Follow_Steps);
        public const string OfflineRegisterView_Step_1 = nameof(OfflineRegisterView_Step_1);
        public const string OfflineRegisterView_Submit_License_Info = nameof(OfflineRegisterView_Submit_License_Info);
        /// <summary>
        /// OfflineRegisterView_URL_1 and OfflineRegisterView_URL_2 hold only their own identifier
        /// text. They contain no address.
        /// </summary>
        public const string OfflineRegisterView_URL_1 = nameof(OfflineRegisterView_URL_1);
        public const string OfflineRegisterView_URL_2 = nameof(OfflineRegisterView_URL_2);
        public const string OfflineRegisterView_License_Information = nameof(OfflineRegisterView_License_Information);
        public const string OfflineRegisterView_Step_2 = nameof(OfflineRegisterView_Step_2);
        public const string OfflineRegisterView_Copy_Activation_Code = nameof(OfflineRegisterView_Copy_Activation_Code);
        public const string OfflineRegisterView_Activate = nameof(OfflineRegisterView_Activate);
        /// <summary>
        /// Of the offline activation constants, only OfflineRegisterView_Cancel aliases a Common_
        /// value.
        /// </summary>
        public const string OfflineRegisterView_Cancel = Common_Cancel;

        // Time limit view
        public const string TimeLimitView_Free_Limitation_Title = nameof(TimeLimitView_Free_Limitation_Title);
        public const string TimeLimitView_Free_Edition_Message = nameof(TimeLimitView_Free_Edition_Message);
        public const string TimeLimitView_Unlock_Message = nameof(TimeLimitView_Unlock_Message);
        /// <summary>
        /// The time-limit, export-info and checking-dialog sections each route their upgrade or OK
        /// button through the Common_ constant. Their messages keep their own names.
        /// </summary>
        public const string TimeLimitView_Upgrade = Common_Upgrade;
        public const string TimeLimitView_Keep_Trying = nameof(TimeLimitView_Keep_Trying);

        // Checking Dialog
        public const string CheckingDialog_Window_Title = nameof(CheckingDialog_Window_Title);
        public const string CheckingDialog_License_Expired_Message = nameof(CheckingDialog_License_Expired_Message);
        public const string CheckingDialog_Click_Here = nameof(CheckingDialog_Click_Here);
        public const string CheckingDialog_To_Get_New_Copy = nameof(CheckingDialog_To_Get_New_Copy);
        public const string CheckingDialog_Contact = nameof(CheckingDialog_Contact);
        public const string CheckingDialog_For_Help = nameof(CheckingDialog_For_Help);
        public const string CheckingDialog_OK = Common_OK;

        //ExportInfoView
        public const string ExportInfoView_Export_Limitation = nameof(ExportInfoView_Export_Limitation);
        public const string ExportInfoView_Free_Edition_Limit = nameof(ExportInfoView_Free_Edition_Limit);
        public const string ExportInfoView_Purchase_To_Unlock = nameof(ExportInfoView_Purchase_To_Unlock);
        public const string ExportInfoView_Upgrade = Common_Upgrade;

        // ExportingErrorWindow:
        public const string ExportingErrorWindow_Window_Title = nameof(ExportingErrorWindow_Window_Title);
        public const string ExportingErrorWindow_Error_Message = nameof(ExportingErrorWindow_Error_Message);
        public const string ExportingErrorWindow_Try_Again = nameof(ExportingErrorWindow_Try_Again);
        /// <summary>
        /// In the exporting-error window, only the cancel constant is shared. The title, error
        /// message and try-again constants are distinct values.
        /// </summary>
        public const string ExportingErrorWindow_Cancel = Common_Cancel;

        // Export_promptForm
        public const string Export_promptForm_Window_Title = Common_Export;
        public const string Export_promptForm_Success_Message = nameof(Export_promptForm_Success_Message);
        public const string Export_promptForm_Find_Target = nameof(Export_promptForm_Find_Target);
        public const string Export_promptForm_Close = Common_Close;

        // ExportManager
        public const string ExportManager_Export_Error = nameof(ExportManager_Export_Error);

        // Settings View
        public const string SettingsView_Window_Title = Common_Settings;
        public const string SettingsView_Quality = nameof(SettingsView_Quality);
        public const string SettingsView_Best = nameof(SettingsView_Best);
        public const string SettingsView_Better = nameof(SettingsView_Better);
        public const string SettingsView_Good = nameof(SettingsView_Good);
        public const string SettingsView_Video = nameof(SettingsView_Video);
        public const string SettingsView_Encoder = nameof(SettingsView_Encoder);
        public const string SettingsView_Resolution = Common_Resolution;
        public const string SettingsView_Bit_Rate = nameof(SettingsView_Bit_Rate);
        public const string SettingsView_Frame_Rate = Common_Frame_Rate;
        public const string SettingsView_Default = nameof(SettingsView_Default);
        public const string SettingsView_OK = Common_OK;
        public const string SettingsView_Cancel = Common_Cancel;

        // MediaMaterialVM:
        public const string MediaMaterialVM_Import_File_Error_Message = nameof(MediaMaterialVM_Import_File_Error_Message);

        // MaterialModule
        public const string MaterialModule_Media_Header = nameof(MaterialModule_Media_Header);
        /// <summary>
        /// The eight category header constants are distinct from the eight matching search
        /// constants below. For example, MaterialModule_Audio_Header and
        /// MaterialModule_Search_Audio hold different values.
        /// </summary>
        public const string MaterialModule_Audio_Header = nameof(MaterialModule_Audio_Header);
        public const string MaterialModule_Text_Header = nameof(MaterialModule_Text_Header);
        public const string MaterialModule_Transitions_Header = nameof(MaterialModule_Transitions_Header);
        public const string MaterialModule_Effects_Header = nameof(MaterialModule_Effects_Header);
        public const string MaterialModule_Filters_Header = nameof(MaterialModule_Filters_Header);
        public const string MaterialModule_Elements_Header = nameof(MaterialModule_Elements_Header);
        public const string MaterialModule_Motion_Header = nameof(MaterialModule_Motion_Header);

        public const string MaterialModule_Search_Audio = nameof(MaterialModule_Search_Audio);
        public const string MaterialModule_Search_Filters = nameof(MaterialModule_Search_Filters);
        public const string MaterialModule_Search_Text = nameof(MaterialModule_Search_Text);
        public const string MaterialModule_Search_Motion = nameof(MaterialModule_Search_Motion);
        public const string MaterialModule_Search_Elements = nameof(MaterialModule_Search_Elements);
        public const string MaterialModule_Search_Effects = nameof(MaterialModule_Search_Effects);
        public const string MaterialModule_Search_Transitions = nameof(MaterialModule_Search_Transitions);
        public const string MaterialModule_Search_Media = nameof(MaterialModule_Search_Media);
        /// <summary>
        /// MaterialModule_Search_No_Results is one value shared by name only. No per-category
        /// variant exists among these constants.
        /// </summary>
        public const string MaterialModule_Search_No_Results = nameof(MaterialModule_Search_No_Results);

        public const string MaterialModule_Import_Media_Files = nameof(MaterialModule_Import_Media_Files);
        /// <summary>
        /// The category names My Album, Videos, Music and Pictures are their own values.
        /// MaterialModule_Category_Music is separate from Online_Material_Music_Music further down.
        /// </summary>
        public const string MaterialModule_Category_My_Album = nameof(MaterialModule_Category_My_Album);
        public const string MaterialModule_Category_Videos = nameof(MaterialModule_Category_Videos);
        public const string MaterialModule_Category_Music = nameof(MaterialModule_Category_Music);
        public const string MaterialModule_Category_Pictures = nameof(MaterialModule_Category_Pictures);
        public const string MaterialModule_Download_YouTube_Videos = nameof(MaterialModule_Download_YouTube_Videos);
        /// <summary>
        /// The whitespace before Common_Loading has no effect: MaterialModule_Loading still equals
        /// "Common_Loading".
        /// </summary>
        public const string MaterialModule_Loading = 	Common_Loading;

        // MaterialMainView
        public const string MaterialMainView_Click_Filters = nameof(MaterialMainView_Click_Filters);

        // FullScreen
        public const string FullScreen_Play_ToolTip = 	Common_Play;
        public const string FullScreen_Pause_ToolTip = 	Common_Pause;
        public const string FullScreen_Step_Backward_One_Frame_ToolTip = nameof(FullScreen_Step_Backward_One_Frame_ToolTip);
        public const string FullScreen_Step_Forward_One_Frame_ToolTip = nameof(FullScreen_Step_Forward_One_Frame_ToolTip);
        public const string FullScreen_Stop_ToolTip = 	Common_Stop;
        public const string FullScreen_Volume_ToolTip = nameof(FullScreen_Volume_ToolTip);
        /// <summary>
        /// FullScreen_Restore_ToolTip and PlayerMainView_Restore_ToolTip both equal
        /// "Common_Restore", which differs from Generic_Restore.
        /// </summary>
        public const string FullScreen_Restore_ToolTip = Common_Restore;

        // PreviewPlayer
        public const string PreviewPlayer_Not_Found_Title = nameof(PreviewPlayer_Not_Found_Title);
        public const string PreviewPlayer_Speed_Help_Text = nameof(PreviewPlayer_Speed_Help_Text);

        // PlayerMainView
        public const string PlayerMainView_Player_Header = nameof(PlayerMainView_Player_Header);
        public const string PlayerMainView_Template = nameof(PlayerMainView_Template);
        public const string PlayerMainView_Export = Common_Export;
        public const string PlayerMainView_Full_Screen_ToolTip = nameof(PlayerMainView_Full_Screen_ToolTip);
        public const string PlayerMainView_Restore_ToolTip = 	Common_Restore;
        public const string PlayerMainView_Play_And_Preview = nameof(PlayerMainView_Play_And_Preview);
        public const string PlayerMainView_Export_Video = nameof(PlayerMainView_Export_Video);

        // PropertyEdit
        public const string PropertyEdit_LUT_None = nameof(PropertyEdit_LUT_None);
        public const string PropertyEdit_Basic = nameof(PropertyEdit_Basic);
        public const string PropertyEdit_Color = nameof(PropertyEdit_Color);
        public const string PropertyEdit_Image_Property = nameof(PropertyEdit_Image_Property);
        public const string PropertyEdit_Video_Property = nameof(PropertyEdit_Video_Property);
        public const string PropertyEdit_Text_Property = nameof(PropertyEdit_Text_Property);
        public const string PropertyEdit_Audio = nameof(PropertyEdit_Audio);
        public const string PropertyEdit_Speed = nameof(PropertyEdit_Speed);
        public const string PropertyEdit_Filters = nameof(PropertyEdit_Filters);
        public const string PropertyEdit_Effects = nameof(PropertyEdit_Effects);
        public const string PropertyEdit_Motion = nameof(PropertyEdit_Motion);
        /// <summary>
        /// PropertyEdit_Duration and ExportFromWPF_Duration both equal "Common_Duration".
        /// </summary>
        public const string PropertyEdit_Duration = Common_Duration;
        public const string PropertyEdit_Apply_To_All = nameof(PropertyEdit_Apply_To_All);
        public const string PropertyEdit_Flip = nameof(PropertyEdit_Flip);
        public const string PropertyEdit_Flip_Horizontal_ToolTip = nameof(PropertyEdit_Flip_Horizontal_ToolTip);
        public const string PropertyEdit_Flip_Vertical_ToolTip = nameof(PropertyEdit_Flip_Vertical_ToolTip);
        public const string PropertyEdit_Rotate = nameof(PropertyEdit_Rotate);
        public const string PropertyEdit_Scale = nameof(PropertyEdit_Scale);
        /// <summary>
        /// The reset value and the delete tooltip alias Common_Reset and Common_Delete.
        /// TrackItem_Delete and DialogViewMode_Delete_Button share the same delete value, while
        /// TimeLineView_Delete_ToolTip keeps its own.
        /// </summary>
        public const string PropertyEdit_Reset = Common_Reset;
        public const string PropertyEdit_Delete_ToolTip = 	Common_Delete;
        public const string PropertyEdit_Contrast = nameof(PropertyEdit_Contrast);
        public const string PropertyEdit_Saturation = nameof(PropertyEdit_Saturation);
        public const string PropertyEdit_Brightness = nameof(PropertyEdit_Brightness);
        public const string PropertyEdit_3D_LUT = nameof(PropertyEdit_3D_LUT);
        public const string PropertyEdit_Speed_Label = nameof(PropertyEdit_Speed_Label);
        /// <summary>
        /// PropertyEdit_Reverse, PropertyEdit_Reverse_Speed and TimeLineView_Reverse are three
        /// distinct values.
        /// </summary>
        public const string PropertyEdit_Reverse = nameof(PropertyEdit_Reverse);
        public const string PropertyEdit_Reverse_Speed = nameof(PropertyEdit_Reverse_Speed);
        public const string PropertyEdit_Fade_In = nameof(PropertyEdit_Fade_In);
        public const string PropertyEdit_Fade_Out = nameof(PropertyEdit_Fade_Out);
        public const string PropertyEdit_Volume = nameof(PropertyEdit_Volume);
        /// <summary>
        /// The mute and unmute tooltips are separate values. Each is shared by the property editor
        /// and the track context menu, so PropertyEdit_Mute_ToolTip equals TrackItem_Mute_ToolTip.
        /// </summary>
        public const string PropertyEdit_Mute_ToolTip = Common_Mute;
        public const string PropertyEdit_Unmute_ToolTip = Common_Unmute;
        public const string PropertyEdit_Text_Editor = nameof(PropertyEdit_Text_Editor);
        public const string PropertyEdit_Line_Spacing_ToolTip = nameof(PropertyEdit_Line_Spacing_ToolTip);
        public const string PropertyEdit_Bold_ToolTip = nameof(PropertyEdit_Bold_ToolTip);
        public const string PropertyEdit_Italic_ToolTip = nameof(PropertyEdit_Italic_ToolTip);
        public const string PropertyEdit_Align_Left_ToolTip = nameof(PropertyEdit_Align_Left_ToolTip);
        public const string PropertyEdit_Align_Center_ToolTip = nameof(PropertyEdit_Align_Center_ToolTip);
        public const string PropertyEdit_Align_Right_ToolTip = nameof(PropertyEdit_Align_Right_ToolTip);
        public const string PropertyEdit_Text_Color_ToolTip = nameof(PropertyEdit_Text_Color_ToolTip);
        public const string PropertyEdit_Text_HighLight_Color_ToolTip = nameof(PropertyEdit_Text_HighLight_Color_ToolTip);
        public const string PropertyEdit_Opacity = nameof(PropertyEdit_Opacity);
        public const string PropertyEdit_Bubble = nameof(PropertyEdit_Bubble);
        /// <summary>
        /// The loading constant with leading whitespace still equals "Common_Loading".
        /// </summary>
        public const string PropertyEdit_Loading = 	Common_Loading;
        public const string PropertyEdit_Name = nameof(PropertyEdit_Name);
        /// <summary>
        /// The per-kind property panel titles, from filter through project, are all independent
        /// nameof values.
        /// </summary>
        public const string PropertyEdit_Filter_Property = nameof(PropertyEdit_Filter_Property);
        public const string PropertyEdit_Effect_Property = nameof(PropertyEdit_Effect_Property);
        public const string PropertyEdit_Motion_Property = nameof(PropertyEdit_Motion_Property);
        public const string PropertyEdit_Transition_Property = nameof(PropertyEdit_Transition_Property);
        public const string PropertyEdit_Music_Property = nameof(PropertyEdit_Music_Property);
        public const string PropertyEdit_Elements_Property = nameof(PropertyEdit_Elements_Property);
        public const string PropertyEdit_Project_Property = nameof(PropertyEdit_Project_Property);
        public const string PropertyEdit_Project_Info = nameof(PropertyEdit_Project_Info);
        public const string PropertyEdit_Project_Name = nameof(PropertyEdit_Project_Name);
        public const string PropertyEdit_Project_Files_Location = nameof(PropertyEdit_Project_Files_Location);
        /// <summary>
        /// The project panel's resolution and frame-rate constants alias the shared Common_ values,
        /// the same ones used by settings and export.
        /// </summary>
        public const string PropertyEdit_Resolution = 	Common_Resolution;
        public const string PropertyEdit_Frame_Rate = 	Common_Frame_Rate;
        public const string PropertyEdit_Color_Space = nameof(PropertyEdit_Color_Space);
        public const string PropertyEdit_Transition_Mode = nameof(PropertyEdit_Transition_Mode);
        public const string PropertyEdit_Overlap = nameof(PropertyEdit_Overlap);
        /// <summary>
        /// PropertyEdit_Prefix and PropertyEdit_Postfix are two separate values that alias nothing.
        /// </summary>
        public const string PropertyEdit_Prefix = nameof(PropertyEdit_Prefix);
        public const string PropertyEdit_Postfix = nameof(PropertyEdit_Postfix);

        /// <summary>
        /// The three empty-selection and lost-clip messages hold their own names.
        /// </summary>
        public const string PropertyEdit_No_Material_Selected = nameof(PropertyEdit_No_Material_Selected);
        public const string PropertyEdit_Choose_One_Clip = nameof(PropertyEdit_Choose_One_Clip);
        public const string PropertyEdit_Clips_Lost = nameof(PropertyEdit_Clips_Lost);

        // Timeline View
        public const string TimeLineView_MediaTrack_ToolTip = nameof(TimeLineView_MediaTrack_ToolTip);
        public const string TimeLineView_AudioTrack_ToolTip = nameof(TimeLineView_AudioTrack_ToolTip);
        public const string TimeLineView_Undo_ToolTip = nameof(TimeLineView_Undo_ToolTip);
        public const string TimeLineView_Redo_ToolTip = nameof(TimeLineView_Redo_ToolTip);
        public const string TimeLineView_Delete_ToolTip = nameof(TimeLineView_Delete_ToolTip);
        public const string TimeLineView_Split_ToolTip = nameof(TimeLineView_Split_ToolTip);
        public const string TimeLineView_Crop_ToolTip = nameof(TimeLineView_Crop_ToolTip);
        public const string TimeLineView_Slow = nameof(TimeLineView_Slow);
        public const string TimeLineView_Fast = nameof(TimeLineView_Fast);
        public const string TimeLineView_Normal = nameof(TimeLineView_Normal);
        public const string TimeLineView_Reverse = nameof(TimeLineView_Reverse);
        public const string TimeLineView_Zoom_To_Fit_ToolTip = nameof(TimeLineView_Zoom_To_Fit_ToolTip);
        public const string TimeLineView_Zoom_Out_ToolTip = nameof(TimeLineView_Zoom_Out_ToolTip);
        public const string TimeLineView_Zoom_In_ToolTip = nameof(TimeLineView_Zoom_In_ToolTip);
        /// <summary>
        /// The add-track and delete-track tooltips, along with their menu entries for video, audio,
        /// empty and selected tracks, are distinct values.
        /// </summary>
        public const string TimeLineView_Add_Tracks_ToolTip = nameof(TimeLineView_Add_Tracks_ToolTip);
        public const string TimeLineView_Add_Video_Track = nameof(TimeLineView_Add_Video_Track);
        public const string TimeLineView_Add_Audio_Track = nameof(TimeLineView_Add_Audio_Track);
        public const string TimeLineView_Delete_Tracks_ToolTip = nameof(TimeLineView_Delete_Tracks_ToolTip);
        public const string TimeLineView_Delete_Empty_Track = nameof(TimeLineView_Delete_Empty_Track);
        public const string TimeLineView_Delete_Selected_Track = nameof(TimeLineView_Delete_Selected_Track);
        public const string TimeLineView_Drag_Drop_Guidance = nameof(TimeLineView_Drag_Drop_Guidance);
        /// <summary>
        /// Each group/ungroup and enable/disable snap pair uses two separate values, one for each
        /// state.
        /// </summary>
        public const string TimeLineView_Ungroup_Clips_ToolTip = nameof(TimeLineView_Ungroup_Clips_ToolTip);
        public const string TimeLineView_Group_Clips_ToolTip = nameof(TimeLineView_Group_Clips_ToolTip);
        public const string TimeLineView_Disable_Snap_ToolTip = nameof(TimeLineView_Disable_Snap_ToolTip);
        public const string TimeLineView_Enable_Snap_ToolTip = nameof(TimeLineView_Enable_Snap_ToolTip);
        public const string TimeLineView_Delete_Selected_Dialog_Title = nameof(TimeLineView_Delete_Selected_Dialog_Title);
        public const string TimeLineView_Delete_Selected_Dialog_Message = nameof(TimeLineView_Delete_Selected_Dialog_Message);
        /// <summary>
        /// TimeLineView_Track_limit_Message holds its own name and aliases nothing.
        /// </summary>
        public const string TimeLineView_Track_limit_Message = nameof(TimeLineView_Track_limit_Message);

        // Track Context Menu
        public const string TrackItem_Edit = nameof(TrackItem_Edit);
        public const string TrackItem_Delete = Common_Delete;
        public const string TrackItem_Copy = nameof(TrackItem_Copy);
        public const string TrackItem_Paste = nameof(TrackItem_Paste);
        public const string TrackItem_Mute_ToolTip = Common_Mute;
        public const string TrackItem_Unmute_ToolTip = Common_Unmute;
        public const string TrackItem_Split_ToolTip = nameof(TrackItem_Split_ToolTip);
        public const string TrackItem_Mute_Audio = nameof(TrackItem_Mute_Audio);
        public const string TrackItem_Unmute_Audio = nameof(TrackItem_Unmute_Audio);

        // Dialog
        public const string DialogService_Error_Title = Common_Error;

        /// <summary>
        /// DialogViewMode_Confirm_Cancel_Title and DialogViewMode_Default_Title hold their own
        /// names. Every DialogViewMode_ button constant aliases a Common_ value.
        /// </summary>
        public const string DialogViewMode_Confirm_Cancel_Title = nameof(DialogViewMode_Confirm_Cancel_Title);
        public const string DialogViewMode_OK_Button = Common_OK;
        public const string DialogViewMode_Yes_Button = Common_Yes;
        public const string DialogViewMode_No_Button = Common_No;
        public const string DialogViewMode_Cancel_Button = Common_Cancel;
        public const string DialogViewMode_Continue_Button = Common_Continue;
        public const string DialogViewMode_Exit_Button = Common_Exit;
        public const string DialogViewMode_Delete_Button = Common_Delete;

        public const string DialogViewMode_Default_Title = nameof(DialogViewMode_Default_Title);

        public const string DialogView_Save_Project_Title = nameof(DialogView_Save_Project_Title);
        /// <summary>
        /// DialogView_Tip_Title holds "DialogView_Tip_Title", while Dialog_Title_Tip and
        /// ResourcesCheckWindow_Window_Title hold "Common_Tips". The two tip titles are different
        /// strings.
        /// </summary>
        public const string DialogView_Tip_Title = nameof(DialogView_Tip_Title);
        public const string DialogView_Error_Title = Common_Error;
        public const string DialogView_Warning_Title = nameof(DialogView_Warning_Title);
        public const string DialogView_Export_Title = Common_Export;

        /// <summary>
        /// The startup timeout message is its own value, separate from the graphics and Opengl
        /// messages below.
        /// </summary>
        public const string AppContext_Startup_Timeout_Message = nameof(AppContext_Startup_Timeout_Message);

        public const string AppContext_Unsupported_Graphics_Message = nameof(AppContext_Unsupported_Graphics_Message);
        /// <summary>
        /// The three Opengl messages are separate values numbered 1 to 3. Nothing in this struct
        /// joins them.
        /// </summary>
        public const string AppContext_Unsupported_Opengl_Message1 = nameof(AppContext_Unsupported_Opengl_Message1);
        public const string AppContext_Unsupported_Opengl_Message2 = nameof(AppContext_Unsupported_Opengl_Message2);
        public const string AppContext_Unsupported_Opengl_Message3 = nameof(AppContext_Unsupported_Opengl_Message3);

        // CheckUpdateWindow:
        public const string CheckUpdateWindow_Window_Title = nameof(CheckUpdateWindow_Window_Title);
        public const string CheckUpdateWindow_Would_You_Like_Upgrade = Common_Would_You_Like_Upgrade;
        public const string CheckUpdateWindow_Whats_New = Common_Whats_New;
        public const string CheckUpdateWindow_Yes = Common_Yes;
        /// <summary>
        /// CheckUpdateWindow_No holds "CheckUpdateWindow_No", while CheckUpdateWindow_Yes holds
        /// "Common_Yes". A change to the Common_No value reaches CheckUpdateWindowPT_No but not
        /// this constant.
        /// </summary>
        public const string CheckUpdateWindow_No = nameof(CheckUpdateWindow_No);
        public const string CheckUpdateWindow_Updating = Common_Updating;
        public const string CheckUpdateWindow_Cancel = Common_Cancel;
        public const string CheckUpdateWindow_Latest_Version_Message = Common_Latest_Version;
        public const string CheckUpdateWindow_OK = Common_OK;
        
        

        public const string CheckUpdateWindow_Checking_Wait = nameof(CheckUpdateWindow_Checking_Wait);
        public const string CheckUpdateWindow_Install_Now = nameof(CheckUpdateWindow_Install_Now);
        public const string CheckUpdateWindow_Remind_Me_Later = nameof(CheckUpdateWindow_Remind_Me_Later);
        public const string CheckUpdateWindow_Version_Downloaded_Message = nameof(CheckUpdateWindow_Version_Downloaded_Message);
        public const string CheckUpdateWindow_Unable_Check_Update = nameof(CheckUpdateWindow_Unable_Check_Update);
        /// <summary>
        /// CheckUpdateWindow_Download_Failed and UpdateErrorWin_Download_Failed_Title are
        /// independent values.
        /// </summary>
        public const string CheckUpdateWindow_Download_Failed = nameof(CheckUpdateWindow_Download_Failed);

        // UpdateErrorWin:
        public const string UpdateErrorWin_Window_Title = Common_Error;
        public const string UpdateErrorWin_Download_Failed_Title = nameof(UpdateErrorWin_Download_Failed_Title);
        public const string UpdateErrorWin_Check_Connection_Message = nameof(UpdateErrorWin_Check_Connection_Message);
        /// <summary>
        /// UpdateErrorWin_If_Problem_Persits_Prefix is a nameof value, so its spelling is also its
        /// value. Correcting the identifier would change the value as well.
        /// </summary>
        public const string UpdateErrorWin_If_Problem_Persits_Prefix = nameof(UpdateErrorWin_If_Problem_Persits_Prefix);
        public const string UpdateErrorWin_Our_Website_Link = Common_Our_Website;
        public const string UpdateErrorWin_To_Get_Latest_Version = Common_To_Get_Latest_Version;
        public const string UpdateErrorWin_Retry = Common_Retry;

        /// <summary>
        /// Export_promptForm_File_Missing_Corrupt_Error belongs by prefix to the export prompt but
        /// sits in this later run of constants. Its value is still its own name.
        /// </summary>
        public const string Export_promptForm_File_Missing_Corrupt_Error = nameof(Export_promptForm_File_Missing_Corrupt_Error);
        public const string ExportFromWPFVM_Path_Too_Long_248_Error = nameof(ExportFromWPFVM_Path_Too_Long_248_Error);
        public const string ExportFromWPFVM_Path_Too_Long_100_Error = nameof(ExportFromWPFVM_Path_Too_Long_100_Error);
        /// <summary>
        /// The export form's incomplete-abort, invalid file name, invalid path and disk-space
        /// messages are standalone values.
        /// </summary>
        public const string ExportFromWPFVM_Export_Incomplete_Abort_Message = nameof(ExportFromWPFVM_Export_Incomplete_Abort_Message);
        public const string ExportFromWPF_File_Name_Not_Valid = nameof(ExportFromWPF_File_Name_Not_Valid);
        public const string ExportFromWPF_Invalid_Path_Chosen = nameof(ExportFromWPF_Invalid_Path_Chosen);
        public const string ExportFromWPF_Insufficient_Disk_Space = nameof(ExportFromWPF_Insufficient_Disk_Space);
        public const string ExportFromWPF_Duration = Common_Duration;
        /// <summary>
        /// ExportFromWPF_Size and ExportFromWPF_Name hold their own names. They do not equal
        /// ProjectWindow_Size_Header or Common_Name.
        /// </summary>
        public const string ExportFromWPF_Size = nameof(ExportFromWPF_Size);
        public const string ExportFromWPF_Name = nameof(ExportFromWPF_Name);
        public const string ExportFromWPF_Save_To = nameof(ExportFromWPF_Save_To);
        public const string ExportFromWPF_Format = nameof(ExportFromWPF_Format);
        public const string ExportFromWPF_Resolution = Common_Resolution;
        public const string ExportFromWPF_Frame_Rate = Common_Frame_Rate;
        public const string ExportFromWPF_Trim_Audio_To_Video_Length = nameof(ExportFromWPF_Trim_Audio_To_Video_Length);
        /// <summary>
        /// The free-edition limitation title and its two text parts are three separate values.
        /// </summary>
        public const string ExportFromWPF_Free_Edition_Limitations = nameof(ExportFromWPF_Free_Edition_Limitations);
        public const string ExportFromWPF_Free_Limit_Text_1 = nameof(ExportFromWPF_Free_Limit_Text_1);
        public const string ExportFromWPF_Free_Limit_Text_2 = nameof(ExportFromWPF_Free_Limit_Text_2);
        public const string ExportFromWPF_Exporting = nameof(ExportFromWPF_Exporting);
        public const string ExportFromWPF_Used_Time = nameof(ExportFromWPF_Used_Time);
        /// <summary>
        /// ExportFromWPF_PC and ExportFromWPF_Device hold their own names.
        /// </summary>
        public const string ExportFromWPF_PC = nameof(ExportFromWPF_PC);
        public const string ExportFromWPF_Device = nameof(ExportFromWPF_Device);
        public const string ExportFromWPF_Export = Common_Export;
        /// <summary>
        /// ResourcesCheckWindowVM_Check_Internet_Connection_Message differs from both
        /// Common_Check_Connection and UpdateErrorWin_Check_Connection_Message.
        /// </summary>
        public const string ResourcesCheckWindowVM_Check_Internet_Connection_Message = nameof(ResourcesCheckWindowVM_Check_Internet_Connection_Message);
        public const string DirectoryPermissions_Write_Protected_Error = nameof(DirectoryPermissions_Write_Protected_Error);
        /// <summary>
        /// The three transition-placement messages hold their own names.
        /// </summary>
        public const string TransitionTrackItem_Select_Clip_Message = nameof(TransitionTrackItem_Select_Clip_Message);
        public const string TransitionTrackItem_Cannot_Apply_Subtracks_Message = nameof(TransitionTrackItem_Cannot_Apply_Subtracks_Message);
        public const string TransitionTrackItem_No_Continues_Clip_Message = nameof(TransitionTrackItem_No_Continues_Clip_Message);
        /// <summary>
        /// RegisterController_Thank_You_Title is a standalone value. The message beneath it aliases
        /// the shared thank-you value.
        /// </summary>
        public const string RegisterController_Thank_You_Title = nameof(RegisterController_Thank_You_Title);
        public const string RegisterController_Thank_You_For_Registration_Message = Common_Thank_You_For_Registration;
        public const string RegisterController_Invalid_Activation_Code_Message = nameof(RegisterController_Invalid_Activation_Code_Message);
        /// <summary>
        /// Each activation-failure case has its own nameof value, so one failure's message can
        /// change without touching another. Thank-you is the only case in this list that aliases a
        /// Common_ value.
        /// </summary>
        public const string ProductRegisterCommand_Offline_Check_Connection_Message = nameof(ProductRegisterCommand_Offline_Check_Connection_Message);
        public const string ProductRegisterCommand_Product_Expired_Message = nameof(ProductRegisterCommand_Product_Expired_Message);
        public const string ProductRegisterCommand_License_Key_Expired_Message = nameof(ProductRegisterCommand_License_Key_Expired_Message);
        public const string ProductRegisterCommand_License_Key_Already_Activated_Message = nameof(ProductRegisterCommand_License_Key_Already_Activated_Message);
        public const string ProductRegisterCommand_License_Key_Disabled_Message = nameof(ProductRegisterCommand_License_Key_Disabled_Message);
        public const string ProductRegisterCommand_Invalid_Version_Code_Message = nameof(ProductRegisterCommand_Invalid_Version_Code_Message);
        public const string ProductRegisterCommand_Invalid_Upgrading_Type_Message = nameof(ProductRegisterCommand_Invalid_Upgrading_Type_Message);
        public const string ProductRegisterCommand_Upgrading_Service_Expired_Message = nameof(ProductRegisterCommand_Upgrading_Service_Expired_Message);
        public const string ProductRegisterCommand_Invalid_Parameters_Message = nameof(ProductRegisterCommand_Invalid_Parameters_Message);
        public const string ProductRegisterCommand_Failed_To_Encrypt_Message = nameof(ProductRegisterCommand_Failed_To_Encrypt_Message);
        public const string ProductRegisterCommand_Failed_To_Decrypt_Message = nameof(ProductRegisterCommand_Failed_To_Decrypt_Message);
        public const string ProductRegisterCommand_Server_Error_Message = nameof(ProductRegisterCommand_Server_Error_Message);
        /// <summary>
        /// ProductRegisterCommand_Invalid_License_Or_Activation_Code_Message is separate from both
        /// RegisterController_Invalid_Activation_Code_Message and
        /// ProductRegisterCommand_Invalid_License_Key_Message.
        /// </summary>
        public const string ProductRegisterCommand_Invalid_License_Or_Activation_Code_Message = nameof(ProductRegisterCommand_Invalid_License_Or_Activation_Code_Message);
        public const string ProductRegisterCommand_Thank_You_For_Registration_Message = Common_Thank_You_For_Registration;
        public const string ProductRegisterCommand_License_Disabled_Contact_Message = nameof(ProductRegisterCommand_License_Disabled_Contact_Message);
        public const string ProductRegisterCommand_License_Server_Unbound_Message = nameof(ProductRegisterCommand_License_Server_Unbound_Message);
        public const string ProductRegisterCommand_Product_Out_Of_Date_Message = nameof(ProductRegisterCommand_Product_Out_Of_Date_Message);
        public const string ProductRegisterCommand_License_Key_Out_Of_Date_Message = nameof(ProductRegisterCommand_License_Key_Out_Of_Date_Message);
        public const string ProductRegisterCommand_Invalid_License_Key_Message = nameof(ProductRegisterCommand_Invalid_License_Key_Message);


        // CheckUpdateWindowPT
        public const string CheckUpdateWindowPT_Window_Title = nameof(CheckUpdateWindowPT_Window_Title);
        public const string CheckUpdateWindowPT_Would_You_Like_Upgrade = nameof(CheckUpdateWindowPT_Would_You_Like_Upgrade);
        public const string CheckUpdateWindowPT_Whats_New = nameof(CheckUpdateWindowPT_Whats_New);
        public const string CheckUpdateWindowPT_Yes = Common_Yes;
        public const string CheckUpdateWindowPT_No = Common_No;
        public const string CheckUpdateWindowPT_Updating = Common_Updating;
        public const string CheckUpdateWindowPT_Cancel = Common_Cancel;
        public const string CheckUpdateWindowPT_Latest_Version_Message = Common_Latest_Version;
        public const string CheckUpdateWindowPT_OK = Common_OK;
        
        

        public const string CheckUpdateWindowPT_Checking_Wait = nameof(CheckUpdateWindowPT_Checking_Wait);
        public const string CheckUpdateWindowPT_Install_Now = nameof(CheckUpdateWindowPT_Install_Now);
        public const string CheckUpdateWindowPT_Remind_Me_Later = nameof(CheckUpdateWindowPT_Remind_Me_Later);
        /// <summary>
        /// CheckUpdateWindowPT_Version_Downloaded_Message is assigned
        /// Common_Would_You_Like_Upgrade. It therefore holds the same value as
        /// CheckUpdateWindow_Would_You_Like_Upgrade, not a downloaded-specific name like
        /// CheckUpdateWindow_Version_Downloaded_Message.
        /// </summary>
        public const string CheckUpdateWindowPT_Version_Downloaded_Message = Common_Would_You_Like_Upgrade;

        // UpdateErrorWinPT
        public const string UpdateErrorWinPT_Window_Title = Common_Error;
        public const string UpdateErrorWinPT_Download_Failed_Title = nameof(UpdateErrorWinPT_Download_Failed_Title);
        public const string UpdateErrorWinPT_Check_Connection_Message = Common_Check_Connection;
        public const string UpdateErrorWinPT_If_Problem_Persits_Prefix = nameof(UpdateErrorWinPT_If_Problem_Persits_Prefix);
        public const string UpdateErrorWinPT_Our_Website_Link = Common_Our_Website;
        public const string UpdateErrorWinPT_To_Get_Latest_Version = Common_To_Get_Latest_Version;
        public const string UpdateErrorWinPT_Retry = Common_Retry;

        // ResourcesCheckWindow
        public const string ResourcesCheckWindow_Window_Title = Common_Tips;
        public const string ResourcesCheckWindow_Missing_Media_Message = nameof(ResourcesCheckWindow_Missing_Media_Message);
        public const string ResourcesCheckWindow_Name_Header = Common_Name;
        public const string ResourcesCheckWindow_Type_Header = nameof(ResourcesCheckWindow_Type_Header);
        public const string ResourcesCheckWindow_Loading = Common_Loading; 
        public const string ResourcesCheckWindow_Download = nameof(ResourcesCheckWindow_Download);
        public const string ResourcesCheckWindow_Cancel = Common_Cancel;

        public const string AboutWindow_Window_Title = Common_About;
        public const string AboutWindow_Title_Text = Common_About;
        public const string AboutWindow_Latest_Product_Info = nameof(AboutWindow_Latest_Product_Info);
        public const string AboutWindow_Additional_Copyrights = nameof(AboutWindow_Additional_Copyrights);
        public const string AboutWindow_OK = Common_OK;

        // dialog
        public const string Dialog_Title_Error = Common_Error;
        public const string Dialog_Title_Tip = Common_Tips;

        // Cancel BTN
        public const string LoadRawData_BtnCancel = Common_Cancel;

        // AdvancedColorPicker
        public const string AdvancedColorPicker_Window_Title = nameof(AdvancedColorPicker_Window_Title);
        public const string PresetColorPicker_Theme_Colors = nameof(PresetColorPicker_Theme_Colors);
        public const string PresetColorPicker_Standard_Colors = nameof(PresetColorPicker_Standard_Colors);
        public const string PresetColorPicker_More_Colors = nameof(PresetColorPicker_More_Colors);

        // MaterialListBox
        public const string MaterialListBox_Media_not_found = nameof(MaterialListBox_Media_not_found);
        public const string MaterialListBox_Apply_To_All = nameof(MaterialListBox_Apply_To_All);
        public const string MaterialListBox_Apply_To_Selected_Clips = nameof(MaterialListBox_Apply_To_Selected_Clips);
        public const string MaterialListBox_Download_All = nameof(MaterialListBox_Download_All);
        /// <summary>
        /// The sort menu's type, date-created, ascending and descending options are four
        /// independent values.
        /// </summary>
        public const string MaterialListBox_Sort_By = nameof(MaterialListBox_Sort_By);
        public const string MaterialListBox_Type = nameof(MaterialListBox_Type);
        public const string MaterialListBox_Date_Created = nameof(MaterialListBox_Date_Created);
        public const string MaterialListBox_Ascending = nameof(MaterialListBox_Ascending);
        public const string MaterialListBox_Descending = nameof(MaterialListBox_Descending);

        //Online Meta data
        public const string Online_Material_Music_Trending = nameof(Online_Material_Music_Trending);
        public const string Online_Material_Music_Music = nameof(Online_Material_Music_Music);
        public const string Online_Material_Music_Upbeat_Positive = nameof(Online_Material_Music_Upbeat_Positive);
        public const string Online_Material_Music_Chill = nameof(Online_Material_Music_Chill);
        public const string Online_Material_Music_Romantic = nameof(Online_Material_Music_Romantic);
        public const string Online_Material_Music_Classic = nameof(Online_Material_Music_Classic);
        public const string Online_Material_Music_Happy = nameof(Online_Material_Music_Happy);
        public const string Online_Material_Music_Hip_Hop = nameof(Online_Material_Music_Hip_Hop);
        /// <summary>
        /// Words that repeat across groups are separate constants, each with a distinct value.
        /// Examples are Love in music, effects and elements, and Travel in music and elements.
        /// </summary>
        public const string Online_Material_Music_Love = nameof(Online_Material_Music_Love);
        public const string Online_Material_Music_Travel = nameof(Online_Material_Music_Travel);
        public const string Online_Material_Music_Vlog = nameof(Online_Material_Music_Vlog);
        public const string Online_Material_Music_Sound_Effects = nameof(Online_Material_Music_Sound_Effects);
        public const string Online_Material_Music_Comedy = nameof(Online_Material_Music_Comedy);
        public const string Online_Material_Music_Horror = nameof(Online_Material_Music_Horror);
        public const string Online_Material_Music_Foley = nameof(Online_Material_Music_Foley);
        public const string Online_Material_Music_Ambience = nameof(Online_Material_Music_Ambience);
        public const string Online_Material_Music_Fight = nameof(Online_Material_Music_Fight);
        public const string Online_Material_Music_Transition = nameof(Online_Material_Music_Transition);
        public const string Online_Material_Music_Animal_Sound = nameof(Online_Material_Music_Animal_Sound);
        public const string Online_Material_Music_Voice = nameof(Online_Material_Music_Voice);

        /// <summary>
        /// Online_Material_Text_Default is distinct from SettingsView_Default.
        /// </summary>
        public const string Online_Material_Text_All = nameof(Online_Material_Text_All);
        public const string Online_Material_Text_Trending = nameof(Online_Material_Text_Trending);
        public const string Online_Material_Text_Caption = nameof(Online_Material_Text_Caption);
        public const string Online_Material_Text_Default = nameof(Online_Material_Text_Default);
        public const string Online_Material_Text_Credits = nameof(Online_Material_Text_Credits);
        public const string Online_Material_Text_Title = nameof(Online_Material_Text_Title);

        /// <summary>
        /// Each transition group member, from All through Reveals, holds its own identifier.
        /// </summary>
        public const string Online_Material_Transition_All = nameof(Online_Material_Transition_All);
        public const string Online_Material_Transition_Trending = nameof(Online_Material_Transition_Trending);
        public const string Online_Material_Transition_Light = nameof(Online_Material_Transition_Light);
        public const string Online_Material_Transition_Wipe = nameof(Online_Material_Transition_Wipe);
        public const string Online_Material_Transition_Advanced = nameof(Online_Material_Transition_Advanced);
        public const string Online_Material_Transition_Diagonals = nameof(Online_Material_Transition_Diagonals);
        public const string Online_Material_Transition_Iris = nameof(Online_Material_Transition_Iris);
        public const string Online_Material_Transition_PagePeel = nameof(Online_Material_Transition_PagePeel);
        public const string Online_Material_Transition_Reveals = nameof(Online_Material_Transition_Reveals);

        /// <summary>
        /// Online_Material_Effect_Nature and Online_Material_Elements_Nature are different values
        /// despite the shared word.
        /// </summary>
        public const string Online_Material_Effect_All = nameof(Online_Material_Effect_All);
        public const string Online_Material_Effect_Trending = nameof(Online_Material_Effect_Trending);
        public const string Online_Material_Effect_Pyrotechnics = nameof(Online_Material_Effect_Pyrotechnics);
        public const string Online_Material_Effect_Love = nameof(Online_Material_Effect_Love);
        public const string Online_Material_Effect_Overlay = nameof(Online_Material_Effect_Overlay);
        public const string Online_Material_Effect_Nature = nameof(Online_Material_Effect_Nature);
        public const string Online_Material_Effect_Photo_Collage = nameof(Online_Material_Effect_Photo_Collage);
        public const string Online_Material_Effect_Opening_Closing = nameof(Online_Material_Effect_Opening_Closing);
        public const string Online_Material_Effect_AR_Stickers = nameof(Online_Material_Effect_AR_Stickers);
        public const string Online_Material_Effect_Distortion = nameof(Online_Material_Effect_Distortion);
        public const string Online_Material_Effect_Glitch = nameof(Online_Material_Effect_Glitch);
        public const string Online_Material_Effect_Particle = nameof(Online_Material_Effect_Particle);

        /// <summary>
        /// The filter group's members each hold their own identifier.
        /// </summary>
        public const string Online_Material_Filter_All = nameof(Online_Material_Filter_All);
        public const string Online_Material_Filter_Trending = nameof(Online_Material_Filter_Trending);
        public const string Online_Material_Filter_LUT = nameof(Online_Material_Filter_LUT);
        public const string Online_Material_Filter_Artistic = nameof(Online_Material_Filter_Artistic);
        public const string Online_Material_Filter_Common = nameof(Online_Material_Filter_Common);
        public const string Online_Material_Filter_Instagram_Like = nameof(Online_Material_Filter_Instagram_Like);
        public const string Online_Material_Filter_Motion_Blur = nameof(Online_Material_Filter_Motion_Blur);

        public const string Online_Material_Elements_All = nameof(Online_Material_Elements_All);
        public const string Online_Material_Elements_Trending = nameof(Online_Material_Elements_Trending);
        public const string Online_Material_Elements_Technology = nameof(Online_Material_Elements_Technology);
        public const string Online_Material_Elements_Web = nameof(Online_Material_Elements_Web);
        public const string Online_Material_Elements_Love = nameof(Online_Material_Elements_Love);
        public const string Online_Material_Elements_Props = nameof(Online_Material_Elements_Props);

        /// <summary>
        /// The elements group continues after the blank line. Festival through Travel belong to the
        /// same Online_Material_Elements_ set as All through Props.
        /// </summary>
        public const string Online_Material_Elements_Festival = nameof(Online_Material_Elements_Festival);
        public const string Online_Material_Elements_Business = nameof(Online_Material_Elements_Business);
        public const string Online_Material_Elements_Arrow = nameof(Online_Material_Elements_Arrow);
        public const string Online_Material_Elements_Basic = nameof(Online_Material_Elements_Basic);
        public const string Online_Material_Elements_Cover = nameof(Online_Material_Elements_Cover);
        public const string Online_Material_Elements_Emoji = nameof(Online_Material_Elements_Emoji);
        public const string Online_Material_Elements_Shape = nameof(Online_Material_Elements_Shape);
        public const string Online_Material_Elements_Mood = nameof(Online_Material_Elements_Mood);
        public const string Online_Material_Elements_Explosion = nameof(Online_Material_Elements_Explosion);
        public const string Online_Material_Elements_Food = nameof(Online_Material_Elements_Food);
        public const string Online_Material_Elements_Nature = nameof(Online_Material_Elements_Nature);
        public const string Online_Material_Elements_Pets = nameof(Online_Material_Elements_Pets);
        public const string Online_Material_Elements_Sports = nameof(Online_Material_Elements_Sports);
        public const string Online_Material_Elements_Travel = nameof(Online_Material_Elements_Travel);

        /// <summary>
        /// The motion group holds five values. Pan_only, Zoom_in and Zoom_out keep their mixed
        /// casing in both name and value.
        /// </summary>
        public const string Online_Material_Motion_All = nameof(Online_Material_Motion_All);
        public const string Online_Material_Motion_Trending = nameof(Online_Material_Motion_Trending);
        public const string Online_Material_Motion_Pan_only = nameof(Online_Material_Motion_Pan_only);
        public const string Online_Material_Motion_Zoom_in = nameof(Online_Material_Motion_Zoom_in);
        public const string Online_Material_Motion_Zoom_out = nameof(Online_Material_Motion_Zoom_out);

        // AspectRatio List
        public const string AspectRatio_List_16_9 = nameof(AspectRatio_List_16_9);
        public const string AspectRatio_List_9_16 = nameof(AspectRatio_List_9_16);
        public const string AspectRatio_List_4_3 = nameof(AspectRatio_List_4_3);
        public const string AspectRatio_List_1_1 = nameof(AspectRatio_List_1_1);

        // Webview
        public const string Webview_Copy = nameof(Webview_Copy);
        public const string Webview_Paste = nameof(Webview_Paste);
        public const string Webview_Cut = nameof(Webview_Cut);
    }
}

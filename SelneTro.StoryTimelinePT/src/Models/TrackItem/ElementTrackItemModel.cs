/*
 * Models an element clip on the timeline, with localized menu and tooltip labels and a mute
 * header. ConvertToElementTrackItemModel sets the time tick model, runs the shared base conversion
 * from AddClipContent and then sets the display name. ConvertToCopyPaste turns the item's
 * ClipContent into animation clipboard data.
 */
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.Translation;

namespace SelneTro.StoryTimelinePT.Models.TrackItem;

public class ElementTrackItemModel : TrackItemBaseModel
{
    #region Translation
    /// <summary>
    /// This class never assigns these labels; each one carries its resource key in its Translation
    /// attribute.
    /// </summary>
    [Translation("TrackItem_Edit")]
    public string Edit_Name { get; private set; }
    [Translation("Common_Delete")]
    public string Delete_Name { get; private set; }
    [Translation("TrackItem_Copy")]
    public string Copy_Name { get; private set; }
    [Translation("TrackItem_Paste")]
    public string Paste_Name { get; private set; }

    [Translation("Common_Mute")]
    public string Mute_ToolTip { get; private set; }
    [Translation("Common_Unmute")]
    public string Unmute_ToolTip { get; private set; }
    [Translation("TrackItem_Split_ToolTip")]
    public string Split_ToolTip { get; private set; }
    #endregion

    #region 字段
    private string _muteHeaderKey;
    #endregion

    #region 字段属性
    /// <summary>
    /// The setter announces MuteHeader, the computed text that bindings read, rather than the key
    /// itself.
    /// </summary>
    public string MuteHeaderKey
    {
        get => _muteHeaderKey;
        set
        {
            _muteHeaderKey = value;
            OnPropertyChanged(nameof(MuteHeader));
        }
    }
    [Translation]
    public string MuteHeader => MuteHeaderKey._T();
    /// <summary>
    /// element轨片段类型
    /// </summary>
    public override TrackItemType TrackItemType => TrackItemType.ElementTrackItemModel;
    #endregion

    #region 静态创建
    public static ElementTrackItemModel ConvertToElementTrackItemModel(AddClipContent clipContent, double framePerUnit,TrackTimeTickModel trackTimeTickModel)
    {
        var elementTrackItemModel = new ElementTrackItemModel
        {
            TrackTimeTickModel = trackTimeTickModel
        };
        ConvertToTrackItemModel(ref elementTrackItemModel,clipContent,framePerUnit);
        // Name is set after the base conversion, so RawModel.DisplayName is the value that remains
        // even if the base conversion also sets a name.
        elementTrackItemModel.Name = clipContent.RawModel.DisplayName;
   
        return elementTrackItemModel;
    }

    /// <summary>
    /// Element clips are copied as animation clipboard entries through
    /// CopyPasteAnimation.ConvertFrom.
    /// </summary>
    public static SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste.CopyPasteAnimation ConvertToCopyPaste(ElementTrackItemModel trackItem)
    {
        return SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste.CopyPasteAnimation.ConvertFrom(trackItem.ClipContent);
    }
    #endregion
}

/*
 * Models a filter clip on the timeline. Unlike the other clip models, it is built from an
 * AddFilterContent rather than an AddClipContent. It keeps that object in FilterContent, and
 * copy-paste reads from FilterContent instead of ClipContent.
 */
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.Translation;

namespace SelneTro.StoryTimelinePT.Models.TrackItem;

public class FilterTrackItemModel : TrackItemBaseModel
{
    #region Translation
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
    /// Raising the change for MuteHeader instead of for the key lets bindings on the computed text
    /// refresh.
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
    /// filter
    /// </summary>
    public AddFilterContent FilterContent { get; set; }

    /// <summary>
    /// 轨道类型 
    /// </summary>
    public override TrackItemType TrackItemType => TrackItemType.FilterTrackItemModel;
    #endregion

    #region 静态创建
    /// <summary>
    /// No shared base conversion runs here. Id, name, track, frame range, duration and the
    /// not-found flag are mapped one by one, and every other base field is left as construction set
    /// it. For example, BeginTime 30 and EndTime 90 give TrackStartFrameIndex 30 and
    /// TrackEndFrameIndex 90.
    /// </summary>
    public static FilterTrackItemModel ConvertToEffectTrackItemModel(AddFilterContent filterContent, double framePerUnit,TrackTimeTickModel trackTimeTickModel)
    {
        return new FilterTrackItemModel
        {
            Id = filterContent.ID,
            Name = filterContent.RawModel.DisplayName,
            TrackId = filterContent.TrackID,
            FilterContent = filterContent,
            TrackStartFrameIndex = filterContent.BeginTime,
            TrackEndFrameIndex = filterContent.EndTime,
            SourceTotalFrames = filterContent.Duration,
            IsNotFound = filterContent.RawModel.IsNotFound,
            TrackTimeTickModel = trackTimeTickModel
        };
    }

    /// <summary>
    /// Builds a CopyPasteFilter from the stored filter record.
    /// </summary>
    public static SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste.CopyPasteFilter ConvertToCopyPaste(FilterTrackItemModel trackItem)
    {
        return SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste.CopyPasteFilter.ConvertFrom(trackItem.FilterContent);
    }

    #endregion
}

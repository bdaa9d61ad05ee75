/*
 * Models a generic material clip on the timeline. It adds only localized menu and tooltip labels
 * and a mute header to the base item, and it reports its type as MaterialTrackItemModel.
 */
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.Translation;

namespace SelneTro.StoryTimelinePT.Models.TrackItem;

public class MaterialTrackItemModel:TrackItemBaseModel
{

    #region Translation
    /// <summary>
    /// These labels are never assigned in this class; each label's resource key sits in its
    /// Translation attribute.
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
    /// The setter announces MuteHeader, not the key itself, because bindings read the computed
    /// header text.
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
    /// Track轨片段类型
    /// </summary>
    public override TrackItemType TrackItemType => TrackItemType.MaterialTrackItemModel;
    #endregion
}

/*
 * Builds the timeline display item for a motion effect from an AddFilterContent, and turns such an
 * item back into a copy-paste entity. ConvertToMotionTrackItemModel copies the id, track, frame
 * range, source length and not-found flag from the content. It also keeps the content object
 * itself in FilterContent, which ConvertToCopyPaste later reads, so an item built any other way
 * needs FilterContent set before it can be copied. The item also carries translated menu labels
 * and a mute header whose text follows MuteHeaderKey.
 */
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.Translation;

namespace SelneTro.StoryTimelinePT.Models.TrackItem
{
    public class MotionTrackItemModel : TrackItemBaseModel
    {
        /// <summary>
        /// 编辑
        /// </summary>
        [Translation("TrackItem_Edit")]
        public string Edit_Name { get; private set; }
        /// <summary>
        /// 删除
        /// </summary>
        [Translation("Common_Delete")]
        public string Delete_Name { get; private set; }
        /// <summary>
        /// 复制
        /// </summary>
        [Translation("TrackItem_Copy")]
        public string Copy_Name { get; private set; }
        /// <summary>
        /// 粘贴
        /// </summary>
        [Translation("TrackItem_Paste")]
        public string Paste_Name { get; private set; }
        /// <summary>
        /// 静音
        /// </summary>
        [Translation("Common_Mute")]
        public string Mute_ToolTip { get; private set; }
        /// <summary>
        /// 取消静音
        /// </summary>
        [Translation("Common_Unmute")]
        public string Unmute_ToolTip { get; private set; }
        /// <summary>
        /// 分割（S）
        /// </summary>
        [Translation("TrackItem_Split_ToolTip")]
        public string Split_ToolTip { get; private set; }
        private string _muteHeaderKey;
        public string MuteHeaderKey
        {
            get => _muteHeaderKey;
            // Setting the key raises a change notice for MuteHeader rather than MuteHeaderKey, so
            // bindings to the header re-read it, and MuteHeader translates the current key on
            // every read.
            set
            {
                _muteHeaderKey = value;
                OnPropertyChanged(nameof(MuteHeader));
            }
        }
        [Translation]
        public string MuteHeader => LanguageExtend._T(MuteHeaderKey);
        public AddFilterContent FilterContent { get; set; }
        public override TrackItemType TrackItemType => TrackItemType.Motion;
        /// <summary>
        /// 将返回的特效转换为对应的轨道显示实体
        /// </summary>
        public static MotionTrackItemModel ConvertToMotionTrackItemModel(AddFilterContent filterContent, double framePerUnit, TrackTimeTickModel trackTimeTickModel)
        {
            // The track span is taken as given: an effect with BeginTime 30 and EndTime 90 shows
            // from frame 30 to frame 90, while SourceTotalFrames holds the raw model's FpsLength.
            MotionTrackItemModel trackItemModel = new MotionTrackItemModel()
            {
                Id = filterContent.ID,
                Name = filterContent.RawModel.DisplayName,
                TrackId = filterContent.TrackID,
                FilterContent = filterContent,
                TrackStartFrameIndex = filterContent.BeginTime,
                TrackEndFrameIndex = filterContent.EndTime,
                SourceTotalFrames = filterContent.RawModel.FpsLength,
                IsNotFound = filterContent.RawModel.IsNotFound,
                TrackTimeTickModel = trackTimeTickModel,
            };

            return trackItemModel;
        }

        public static CopyPasteMotion ConvertToCopyPaste(MotionTrackItemModel trackItem)
        {
            // Only FilterContent is passed on, so display fields changed on this item alone do not
            // reach the copy.
            var copyTrackItem = CopyPasteMotion.ConvertFrom(trackItem.FilterContent);
            return copyTrackItem;
        }
    }
}

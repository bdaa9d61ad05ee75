/*
 * Describes a transition placed between two clips on the timeline and builds it from a
 * TransitionChangeEntity. ConvertToTransitionTrackItemModel reads every field from the entity's
 * TransitionContent except the thumbnail, which comes from the entity itself. It also records the
 * ids of the two clips the transition joins. The frame span is taken directly from BeginTime and
 * EndTime, and no time-tick model is attached during conversion. The mute header is looked up by
 * its key on each read and refreshed through a change notice when MuteHeaderKey is set.
 */
using SelneTro.Common.Utls;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.Translation;

namespace SelneTro.StoryTimelinePT.Models.TrackItem
{
    public class TransitionTrackItemModel : TrackItemBaseModel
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
            set
            {
                _muteHeaderKey = value;
                // The notice targets MuteHeader, the translated text, so views bound to it re-read
                // the header.
                OnPropertyChanged(nameof(MuteHeader));
            }
        }
        [Translation]
        public string MuteHeader => LanguageExtend._T(MuteHeaderKey);
        public override TrackItemType TrackItemType => TrackItemType.Transition;
        /// <summary>
        /// Holds the content's ClipAID; SecondTrackItemId below holds ClipBID, and together they
        /// identify the two clips on either side of the transition.
        /// </summary>
        public string FirstTrackItemId { get; set; }

        public string SecondTrackItemId { get; set; }

        /// <summary>
        /// Taken from the TransitionChangeEntity itself rather than from its TransitionContent.
        /// </summary>
        public string ThumbImage { get; set; }

        public static TransitionTrackItemModel ConvertToTransitionTrackItemModel(TransitionChangeEntity transitionChangeEntity)
        {
            // SourceTotalFrames is the raw model's FpsLength, while the track span is BeginTime to
            // EndTime. So a transition placed from frame 100 to frame 125 covers 25 frames on the
            // track whatever FpsLength holds.
            TransitionTrackItemModel transitionTrackItemModel = new TransitionTrackItemModel()
            {
                Id = transitionChangeEntity.TransitionContent.ID,
                Name = transitionChangeEntity.TransitionContent.Title,
                TrackId = transitionChangeEntity.TransitionContent.TrackID,
                FirstTrackItemId = transitionChangeEntity.TransitionContent.ClipAID,
                SecondTrackItemId = transitionChangeEntity.TransitionContent.ClipBID,
                TrackStartFrameIndex = transitionChangeEntity.TransitionContent.BeginTime,
                TrackEndFrameIndex = transitionChangeEntity.TransitionContent.EndTime,
                SourceTotalFrames = transitionChangeEntity.TransitionContent.RawModel.FpsLength,
                ThumbImage = transitionChangeEntity.ThumbImage
            };
            return transitionTrackItemModel;
        }
    }
}

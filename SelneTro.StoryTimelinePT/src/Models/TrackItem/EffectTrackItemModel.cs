/*
 * Represents an effect placed on a track as a track item, built from an AddFilterContent rather
 * than the clip content used by other items. The conversion fills the base timing fields from the
 * filter's times and keeps the source object in FilterContent, which is later the input for
 * building copy/paste data. It also exposes translated labels for its menu and tooltips, plus a
 * mute header whose translation key can be swapped at run time.
 */
using Microsoft.Win32;
using SelneTro.Common.Base;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.MVVM;
using SelneTro.StoryTimelinePT.Dtos.TrackItem;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.StoryTimelinePT.Service;
using SelneTro.Translation;

namespace SelneTro.StoryTimelinePT.Models.TrackItem
{
    public class EffectTrackItemModel : TrackItemBaseModel
    {

        public override SelneTro.Models.Model.ProfessionalTrack.Enum.TrackItemType TrackItemType => SelneTro.Models.Model.ProfessionalTrack.Enum.TrackItemType.EffectTrackItem;

        public AddFilterContent FilterContent { get; set; }

        [Translation.Translation("TrackItem_Edit")]
        public string Edit_Name { get; private set; }

        [Translation.Translation("Common_Delete")]
        public string Delete_Name { get; private set; }


        [Translation.Translation("TrackItem_Copy")]
        public string Copy_Name { get; private set; }

        [Translation.Translation("TrackItem_Paste")]
        public string Paste_Name { get; private set; }

        [Translation.Translation("Common_Mute")]
        public string Mute_ToolTip { get; private set; }

        [Translation.Translation("Common_Unmute")]
        public string Unmute_ToolTip { get; private set; }

        [Translation.Translation("TrackItem_Split_ToolTip")]
        public string Split_ToolTip { get; private set; }

        private string _muteHeaderKey;
        public string MuteHeaderKey
        {
            get => _muteHeaderKey;
            // The setter raises a change for MuteHeader rather than for this property, so bindings
            // re-read the translated text. It does so even when the key is unchanged.
            set
            {
                _muteHeaderKey = value;
                OnPropertyChanged("MuteHeader");
            }
        }

        [Translation.Translation(null)]
        public string MuteHeader => LanguageExtend._T(MuteHeaderKey);

        /// <summary>
        /// BeginTime and EndTime become the track start and end frames, and Duration becomes
        /// SourceTotalFrames. The source in/out frames, FramePerUnit and ClipContent keep their
        /// defaults, unlike in the clip conversion in the base class.
        /// </summary>
        public static EffectTrackItemModel ConvertToEffectTrackItemModel(AddFilterContent filterContent, double framePerUnit, TrackTimeTickModel trackTimeTickModel)
        {
            return new EffectTrackItemModel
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

        public static CopyPasteEffect ConvertToCopyPaste(EffectTrackItemModel trackItem)
        {
            return CopyPasteEffect.ConvertFrom(trackItem.FilterContent);
        }
	}
}

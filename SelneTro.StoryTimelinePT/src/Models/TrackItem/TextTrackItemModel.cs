/*
 * Represents a subtitle clip on the timeline and converts between it and the copy-paste entities.
 * ConvertToTextTrackItemModel first fills the text-specific fields from a TextAddEntity, then lets
 * the shared base converter fill the common ones, and sets Name last. ConvertToCopyPaste picks a
 * media or a text copy entity depending on whether the item sits on Track1. It then duplicates the
 * item's cached HTML files under the copy's Id, so that Id must be final before the files are
 * written. The mute header text follows MuteHeaderKey through a change notice.
 */
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.Translation;
using System.IO;

namespace SelneTro.StoryTimelinePT.Models.TrackItem
{
    public class TextTrackItemModel : TrackItemBaseModel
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
                // The notice is raised for MuteHeader, the translated text, so bindings refresh it
                // when the key changes.
                OnPropertyChanged(nameof(MuteHeader));
            }
        }
        [Translation]
        public string MuteHeader => LanguageExtend._T(MuteHeaderKey);
        public override TrackItemType TrackItemType => TrackItemType.TextAdd;
        private string _htmlFilePath;
        /// <summary>
        /// 描述当前字幕保存在缓存中的html文件路径
        /// </summary>
        public string HtmlFilePath
        {
            get => _htmlFilePath;
            // SetProperty stores the path and raises the change notice for bindings.
            set => SetProperty(ref _htmlFilePath, value);
        }

        /// <summary>
        /// 将字幕时间轴实体转换为时间轴轨道字幕实体
        /// </summary>
        /// <param name="textAddEntity">字幕时间轴实体</param>
        /// <param name="framePerUnit">每帧几个像素</param>
        /// <returns></returns>
        public static TextTrackItemModel ConvertToTextTrackItemModel(TextAddEntity textAddEntity, double framePerUnit, TrackTimeTickModel trackTimeTickModel)
        {
            var model = textAddEntity.ClipContent.RawModel;

            // Track1 is treated as the main track: an item there gets IsMain set and is later
            // copied as media instead of text.
            var trackItemModel = new TextTrackItemModel()
            {
                IsMain = textAddEntity.ClipContent.TrackID == "Track1",
                HtmlFilePath = textAddEntity.HtmlFile,
                IsNotFound = model.IsNotFound,
                IsVideoText = model.IsVideoText(),
                ThumImagePath = model.ThumImagePath,
                TrackTimeTickModel = trackTimeTickModel,
            };
            // The shared converter receives the item by ref after the initializer has run. Name is
            // assigned afterwards, so the raw model's DisplayName is the value that remains.
            TrackItemBaseModel.ConvertToTrackItemModel(ref trackItemModel, textAddEntity.ClipContent, framePerUnit);
            trackItemModel.Name = model.DisplayName;
            return trackItemModel;

        }

        public static CopyPasteContent ConvertToCopyPaste(TextTrackItemModel trackItem)
        {
            CopyPasteContent copyTrackItem = null;
            // A main-track copy gets the suffix "_copy", so item "abc" yields copy "abc_copy".
            // Copies from other tracks keep whatever Id CopyPasteText.ConvertFrom gives them.
            if (trackItem.TrackId == "Track1")
            {
                copyTrackItem = CopyPasteMedia.ConvertFrom<CopyPasteMedia>(trackItem.ClipContent);
                copyTrackItem.Id = trackItem.Id + "_copy";
            }
            else
            {
               copyTrackItem = CopyPasteText.ConvertFrom(trackItem.ClipContent);
            }

            // The cache holds <Id>.HTML and possibly <Id>_fullscreen.HTML. The first is copied
            // without a check, so File.Copy throws if it is missing, while the fullscreen file is
            // copied only when it exists. Both copies overwrite any existing file with the copy's
            // name.
            var filePath = Path.Combine(PathUtils.TempFilesCachPath, $"{trackItem.Id}.HTML");
            var fullFilePath = Path.Combine(PathUtils.TempFilesCachPath, $"{trackItem.Id}_fullscreen.HTML");
            File.Copy(filePath, Path.Combine(PathUtils.TempFilesCachPath, $"{copyTrackItem.Id}.HTML"), true);
            if (File.Exists(fullFilePath))
            {
                File.Copy(fullFilePath, Path.Combine(PathUtils.TempFilesCachPath, $"{copyTrackItem.Id}_fullscreen.HTML"), true);
            }
            return copyTrackItem;
        }

        /// <summary>
        /// Filled from the raw model during conversion, as is ThumImagePath below.
        /// </summary>
        public bool IsVideoText { get; set; }

        public string ThumImagePath { get; set; }
    }
}

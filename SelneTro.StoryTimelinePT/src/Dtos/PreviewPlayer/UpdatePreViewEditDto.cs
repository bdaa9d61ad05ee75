/*
 * Holds the preview edit state: the current frame index, the single selected id, and the
 * screenshot and edit-view flags. Each field is copied under the same name into a new
 * PtUpdatePreviewEditEntity.
 */
namespace SelneTro.StoryTimelinePT.Dtos.PreviewPlayer
{
    public class UpdatePreViewEditDto
    {
        public int CurrentFrameIndex { get; set; }

        public string SingleSelectedId { get; set; }

        public bool Screenshot { get; set; }

        public bool ShowEditView { get; set; }
        /// <summary>
        /// Builds a fresh entity on each call from the current property values.
        /// </summary>
        public SelneTro.Models.OperationFlow.PtUpdatePreviewEditEntity ConvertToPtUpdatePreviewEditEntity()
        {
            return new SelneTro.Models.OperationFlow.PtUpdatePreviewEditEntity()
            {
                CurrentFrameIndex = CurrentFrameIndex,
                SingleSelectedId = SingleSelectedId,
                Screenshot = Screenshot,
                ShowEditView = ShowEditView
            };
        }
    }
}

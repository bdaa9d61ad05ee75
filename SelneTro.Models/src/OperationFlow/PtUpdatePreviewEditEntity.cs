namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Updates the preview edit at a frame.
    /// </summary>
    public class PtUpdatePreviewEditEntity
    {
        public int CurrentFrameIndex { get; set; }
        public string SingleSelectedId { get; set; }
        public bool Screenshot { get; set; }
        public bool ShowEditView { get; set; }
    }
}

/*
 * Declares preview-player control: reading the frame index and play status, seeking, pausing, and
 * updating or switching the edit view. The screenshot argument defaults to false.
 */
using SelneTro.Models.Model.EnumType;

namespace SelneTro.PropertyEditModulePT.Service.Preview
{
    public interface IPreviewService
    {
        int GetCurrentFrameIndex();
        void Seek(int frameIndex);
        void Pause();
        void UpdatePreviewEdit(int frameIndex, string singleSelectedId, bool screenshot = false);
        void SwitchPreviewEdit(bool isEdit);
        PlayStatus GetPlayerStatus();
    }
}

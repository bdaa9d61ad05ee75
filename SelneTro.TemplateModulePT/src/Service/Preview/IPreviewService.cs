/*
 * Contract for preview players identified by a string id. It covers creating a player, opening a
 * movie for a play handle at given sizes and a profile, and per-source status and progress
 * callbacks. It also covers resizing and aspect ratio, and transport commands such as play, pause,
 * seek, volume and single-frame steps.
 */
namespace SelneTro.TemplateModulePT.Service.Preview
{
    using System;
    using System.Drawing;
    using System.Threading.Tasks;
    using SelneTro.Communication;
    using SelneTro.Models;
    using SelneTro.Models.Model;
    using SelneTro.Models.Model.EnumType;
    using SelneTro.Models.Model.RatioModel;

    public interface IPreviewService
    {
        /// <summary>
        /// Returns the new player's id, defaulting to the EPort.二进制端口 port.
        /// </summary>
        string CreatePreview(EPort ePort = EPort.二进制端口);

        void OpenMovie(string playerId, int playHandle, Size viewSize, Size fullScreenBound,
            string profile = "atsc_450p_25");

        /// <summary>
        /// Callbacks are registered per player id and player source; RemovePreviewEvent takes the
        /// same pair.
        /// </summary>
        void AddPreviewPlayerEvent(string playerId, Action<PlayStatus> statusChange,
            Action<PlayProgressInfo> progressChanged, string playerSource, Action commandCompleted = null);

        void RemovePreviewEvent(string playerId, string playerSource);

        void SetPreviewAspectRatio(string playerId, System.Windows.Size viewBox,
            AspectRatioModel ratioModel);
        System.Windows.Size ConverterRect(System.Windows.Size srcSize,
            System.Windows.Size ratioSize);
        /// <summary>
        /// 修改窗口大小
        /// </summary>
        /// <param name="forceRefresh">强制刷新</param>
        System.Threading.Tasks.Task ResizeWin(string playerId, int width, int height, bool forceRefresh = false);
        void DragStart(string playerId);
        void Play(string playerId);
        void Pause(string playerId);
        void Stop(string playerId);
        /// <summary>
        /// Moves to a frame index for the given player source.
        /// </summary>
        void Seek(string playerId, int frame, string playerSource);
        bool SetVolume(string playerId, double volume);
        /// <summary>
        /// Steps one frame, calling execFinish when supplied.
        /// </summary>
        void UpFrame(string playerId, Action execFinish = null);
        void NextFrame(string playerId, Action execFinish = null);
        void PreviewMaterial(string playerId, MaterialModel material);

        void UpdateTotalFrame(string playerId, int frame);
    }
}

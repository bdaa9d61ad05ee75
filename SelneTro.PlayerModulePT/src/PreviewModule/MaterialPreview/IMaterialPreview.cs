/*
 * Contract for a material preview: it takes a file operation and a display size, can create an
 * attach track, and turns a material model into a command.
 */
using SelneTro.Communication;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Models;

namespace SelneTro.PlayerModulePT.PreviewModule.MaterialPreview
{
    /// <summary>
    /// 素材预览接口
    /// </summary>
    internal interface IMaterialPreview
    {
        void SetFileOperation(IFileOpration fileOpration);

        void SetDisplay(int displayWidth, int displayHeight);

        bool CreateAttachTrack();

        /// <summary>
        /// 获取素材预览执行的命令
        /// </summary>
        CommandModel GetCommand(MaterialModel materialModel);
    }
}

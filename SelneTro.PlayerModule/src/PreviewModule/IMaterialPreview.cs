/*
 * Contract for previewing one material: it receives a file-operation helper and display size,
 * creates an attach track reporting success, and maps a MaterialModel to its CommandModel.
 */
using SelneTro.Communication;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Models;

namespace SelneTro.PlayerModule.PreviewModule
{
    interface IMaterialPreview
    {
        void SetFileOperation(IFileOpration fileOpration);

        void SetDisplay(int displayWidth, int displayHeight);

        bool CreateAttachTrack();

        /// <summary>
        /// 材料对应的指令
        /// </summary>
        /// <param name="materialModel"></param>
        /// <returns></returns>
        CommandModel GetCommand(MaterialModel materialModel);

    }
}

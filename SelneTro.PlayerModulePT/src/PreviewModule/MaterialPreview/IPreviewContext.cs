using SelneTro.Models;

namespace SelneTro.PlayerModulePT.PreviewModule.MaterialPreview
{
    /// <summary>
    /// /根据素材类型创建素材预览
    /// </summary>
    public interface IPreviewContext
    {
        /// <summary>
        /// 使用指定视图句柄，统一指定预览界限大小
        /// </summary>
        void OpenMovie(int playHandle, int width, int height);

        /// <summary>
        /// 创建播放命令预览
        /// </summary>
        /// <param name="materialModel">素材模型</param>
        void Display(MaterialModel materialModel);

        /// <summary>
        /// 预览素材
        /// </summary>
        void Display(string resource, string display);

        /// <summary>
        /// 固定界面大小
        /// </summary>
        void Resize(int width, int height);

        /// <summary>
        /// 停止预览
        /// </summary>
        void Stop();
    }
}

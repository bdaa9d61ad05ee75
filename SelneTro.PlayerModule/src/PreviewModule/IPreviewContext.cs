using SelneTro.Communication;
using SelneTro.Models;

namespace SelneTro.PlayerModule.PreviewModule
{
    /// <summary>
    /// Contract for a preview surface that can open, show material or temporary content, resize and
    /// stop.
    /// </summary>
    public interface IPreviewContext
    {
        /// <summary>
        /// 打开要播放的视频
        /// </summary>
        /// <param name="playHandle">播放窗口的句柄</param>
        /// <param name="width">播放窗口的宽度</param>
        /// <param name="height">播放窗口的高度</param>
        void OpenMovie(int playHandle, int width, int height);

        /// <summary>
        /// 播放从素材区中选择的素材内容
        /// </summary>
        /// <param name="materialModel"></param>
        void Display(MaterialModel materialModel);

        /// <summary>
        /// 播放插件生成的临时内容
        /// </summary>
        /// <param name="resource">素材资源存放的路径</param>
        /// <param name="display">展示的内容，如："text:【名称】" 或 "subtitle:【名称】"</param>
        void Display(string resource, string display);

        /// <summary>
        /// The width and height are the new size of the play window.
        /// </summary>
        void Resize(int width, int height);

        void Stop();
    }
}

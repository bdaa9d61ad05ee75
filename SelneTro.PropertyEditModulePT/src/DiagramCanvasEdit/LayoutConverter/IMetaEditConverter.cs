using System.Windows;
using System.Windows.Controls;

namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.LayoutConverter
{
    /// <summary>
    /// 负责处理画布真实物理尺寸、元数据尺寸、显示尺寸。
    /// 物理尺寸绝对不变，其他计算在其上处理定位
    /// </summary>
    interface IMetaEditConverter
    {
        /// <summary>
        /// 获取基础底数尺寸
        /// </summary>
        /// <returns></returns>
        Size GetBasicSize();
        /// <summary>
        /// 获取缩放点
        /// </summary>
        /// <param name="canvasSize"></param>
        /// <returns></returns>
        Point GetScalePoint(Size canvasSize);
        /// <summary>
        /// 将相对坐标转换为显示的区域Rect坐标
        /// </summary>
        /// <param name="canvasSize">当前画布实际显示的UI尺寸</param>
        /// <param name="metaSize">当素材本身的真实尺寸（如果是视频的话，应是正常播放的视频尺寸）</param>
        /// <param name="offsetPercentPoint">偏移百分比坐标</param>
        /// <returns>对应画布实际Rect区域</returns>
        Rect ConverterToDisplay(Size canvasSize, Size metaSize, Point offsetPercentPoint);

        /// <summary>
        /// 将相对坐标转换为显示的区域百分比坐标
        /// </summary>
        /// <param name="canvasSize">当前画布实际显示的UI尺寸</param>
        /// <param name="metaSize">当素材本身的真实尺寸（如果是视频的话，应是正常播放的视频尺寸）</param>
        /// <param name="locationPoint">偏移坐标</param>
        /// <returns>对应画布实际百分比偏移百分比坐标</returns>
        Point ConverterToOffsetPercent(Size canvasSize, Size metaSize, Point locationPoint);


        /// <summary>
        /// Converts a canvas size and a material size to the basic size.
        /// </summary>
        Size ConverterToBasicSize(Size canvasSize, Size metaSize);

        /// <summary>
        /// Gives the basic point for a material size relative to its source material size.
        /// </summary>
        Point ConverterToBasicPoint(Size canvasSize, Size metaSize, Size srcMetaSize);
    }
}

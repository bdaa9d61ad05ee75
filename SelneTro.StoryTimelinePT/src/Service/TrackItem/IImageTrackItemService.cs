using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel.Image;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Image;
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Service.TrackItem
{
    /// <summary>
    /// 图片轨道服务接口
    /// </summary>
    /// <seealso cref="SelneTro.StoryTimelinePT.Service.TrackItem.ITrackItemBaseService{SelneTro.StoryTimelinePT.Models.TrackItem.ImageTrackItemModel}" />
    public interface IImageTrackItemService : ITrackItemBaseService<ImageTrackItemModel>
    {
        /// <summary>
        /// 批量添加图片轨道元素
        /// </summary>
        /// <param name="batchAddImageTrackItemDto">图片轨道元素数据传输对象</param>
        void BatchAdd(BatchAddImageTrackItemDto batchAddImageTrackItemDto);

        /// <summary>
        /// 裁剪
        /// </summary>
        /// <param name="trimImageTrackItemDto">裁剪图片轨道元素数据传输对象</param>
        void Trim(TrimImageTrackItemDto trimImageTrackItemDto);

        /// <summary>
        /// 移动
        /// </summary>
        /// <param name="moveImageTrackItemDto">移动图片轨道元素数据传输对象</param>
        void Move(MoveImageTrackItemDto moveImageTrackItemDto);

        /// <summary>
        /// 拖拽视频素材添加
        /// </summary>
        /// <param name="dragAddImageTrackItemDto">添加图片轨道元素数据传输对象</param>
        void DragAdd(DragAddImageTrackItemDto dragAddImageTrackItemDto);

        /// <summary>
        /// 主轨道图片裁剪
        /// </summary>
        /// <param name="mainTrimImageTrackItemDto"></param>
        void MainTrim(MainTrimImageTrackItemDto mainTrimImageTrackItemDto);

        /// <summary>
        /// 主轨道图片移动
        /// </summary>
        /// <param name="mainMoveImageTrackItemDto"></param>
        void MainMove(MainMoveImageTrackItemDto mainMoveImageTrackItemDto);

        /// <summary>
        /// 设置主轨道图片显示属性
        /// </summary>
        /// <param name="clipContent">The clip content.</param>
        /// <param name="srcProperties">The source properties.</param>
        /// <param name="destProperties">The dest properties.</param>
        void SetMainTrackImageBasicProperties(AddClipContent clipContent,
            ImageBasicPropertiesModel srcProperties, ImageBasicPropertiesModel destProperties);

        /// <summary>
        /// 设置附加轨道图片显示属性
        /// </summary>
        /// <param name="clipContent">The clip content.</param>
        /// <param name="srcProperties">The source properties.</param>
        /// <param name="destProperties">The dest properties.</param>
        void SetAttachTrackImageBasicProperties(AddClipContent clipContent,
            ImageBasicPropertiesModel srcProperties, ImageBasicPropertiesModel destProperties);
    }
}

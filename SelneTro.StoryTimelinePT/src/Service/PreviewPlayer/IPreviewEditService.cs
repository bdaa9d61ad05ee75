using System;
using SelneTro.Models.OperationFlow;

namespace SelneTro.StoryTimelinePT.Service.PreviewPlayer
{
    /// <summary>
    /// 预览编辑服务
    /// </summary>
    public interface IPreviewEditService
    {
        /// <summary>
        /// 更新预览编辑时第几帧显示
        /// </summary>
        /// <param name="updatePreViewEditDto">更新预览编辑时第几帧显示</param>
        void UpdateSwitchPreviewEditView(PtUpdatePreviewEditEntity updatePreViewEditDto); 

        /// <summary>
        /// 更新预览编辑第几帧显示
        /// </summary>
        /// <param name="frameIndex">第几帧显示</param>
        /// <param name="singleSelectedId">已选中的操作对象</param>
        /// <param name="screenshot">是否截图</param>
        void UpdatePreviewEdit(int frameIndex, String singleSelectedId = null,bool screenshot=false);

        /// <summary>
        /// 切换预览编辑
        /// </summary>
        /// <param name="isEdit">是否为预览编辑状态</param>
        void SwitchPreviewEdit(bool isEdit);

        /// <summary>
        /// 清除属性编辑时缓存预览编辑信息，用于cancel撤销
        /// </summary>
        void ClearPropertyEditCacheEditPreview();
    }
}

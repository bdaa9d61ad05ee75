using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using System.Collections.Generic;

namespace SelneTro.TemplateModulePT.Service.Template
{
    /// <summary>
    /// Contract for template-making mode: opening template projects, entering and leaving the mode,
    /// loading material categories and items, reading text segments, and replacing, trimming,
    /// restyling and previewing clips.
    /// </summary>
    public interface ITemplateService
    {
        /// <summary>
        /// 打开模板工程文件
        /// </summary>
        /// <param name="templateProjectFile"></param>
        void OpenTemplate(string templateProjectFile);

        /// <summary>
        /// 进入模板制作状态
        /// </summary>
        void EnterTemplateModel();

        /// <summary>
        /// 退出模板制作状态
        /// </summary>
        void ExitTemplateModel();

        /// <summary>
        /// 为了和模板库，做数据交互
        /// </summary>
        /// <param name="trackEvent"></param>
        void SetTemplateTrackEvent(RegisterProfessionalTrackEventEntity trackEvent);

        /// <summary>
        /// 提供加载素材分类接口
        /// </summary>
        /// <param name="categoryType"></param>
        void LoadTemplateMaterialCategory(MaterialCategoryType categoryType);

        /// <summary>
        /// 加载模板素材
        /// </summary>
        /// <param name="categoryType"></param>
        /// <param name="categoryName"></param>
        void LoadTemplateMaterialCategoryItems(MaterialCategoryType categoryType, string categoryName);

        /// <summary>
        /// 加载文本片段
        /// </summary>
        List<AddClipContent> LoadTemplateMediaTextSegments();


        /// <summary>
        /// 替换片段
        /// </summary>
        /// <param name="clipId"></param>
        /// <param name="material"></param>
        void ReplaceMedia(string clipId, MaterialModel material, int trimLeft, int trimRight);

        /// <summary>
        /// 排除片段
        /// </summary>
        /// <param name="clipId"></param>
        void TrimMedia(string clipId, string trackId, int inVal, int duration);


        /// <summary>
        /// 文本属性编辑
        /// </summary>
        /// <param name="oldValue">属性编辑前的最开始值</param>
        /// <param name="newValue">属性编辑后的值</param>
        void TextEdit(AddClipContent clipContent, SelneTro.Models.Model.PropertyEditModel.TextEditPropertiesModel oldValue, SelneTro.Models.Model.PropertyEditModel.TextEditPropertiesModel newValue);

        /// <summary>
        /// Refreshes the preview at the given frame. The clip id defaults to null, so callers may
        /// pass only a frame number; what a null clip id selects depends on the implementation.
        /// </summary>
        void UpdatePreviewEdit(int frame, string clipId = null);
    }
}

using SelneTro.Models.Model.ProfessionalTrack.Templates;

namespace SelneTro.TemplateService.ITF
{
    /// <summary>
    /// Saves a project as a template and opens one back into a TemplateModel.
    /// </summary>
    public interface ITemplateService
    {
        /// <summary>
        /// 保存项目模板
        /// </summary>
        /// <param name="projectFile"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        bool SaveTemplate(string projectFile, TemplateModel template);
        /// <summary>
        /// 打开项目模板
        /// </summary>
        /// <param name="projectFile"></param>
        /// <returns></returns>
        TemplateModel OpenTemplate(string projectFile);
    }
}

using SelneTro.Models.OperationFlow;

namespace SelneTro.TemplateModulePT.Service.Register
{
    /// <summary>
    /// 和模板库调用端相关的
    /// </summary>
    public interface IRegisterServer
    {
        /// <summary>
        /// 获取预览界面显示在标题上的基本信息
        /// </summary>
        /// <returns></returns>
        RegisterResponseEntity GetRegisterInfo();
    }
}

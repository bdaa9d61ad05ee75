namespace SelneTro.PropertyEditModulePT.Models
{
    /// <summary>
    /// 动画贴纸对象数据模型
    /// </summary>
    public class AnimationObjectDataModel : ImageObjectDataModel
    {
    }
}

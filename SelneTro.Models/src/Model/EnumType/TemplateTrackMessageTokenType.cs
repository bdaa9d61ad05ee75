namespace SelneTro.Models.Model.EnumType
{
    /// <summary>
    /// Messenger tokens of the template editor.
    /// </summary>
    public static class TemplateTrackMessageTokenType
    {
        public const string TemplateEdit = "TemplateEdit";
        public const string TemplateMedia = "TemplateMedia";
        public const string 专业剪辑模式时间轴事件 = "专业剪辑模式时间轴事件";
    }
}

namespace SelneTro.Models.Model.EnumType
{
    /// <summary>
    /// Messenger tokens of the template editor. The editor relays every back-end event under one
    /// token; the player, the media list and the material tabs name it differently.
    /// </summary>
    public static class TemplateTrackMessageTokenType
    {
        public const string TemplateEdit = "TemplateEdit";
        public const string TemplateMedia = TemplateEdit;
        public const string 专业剪辑模式时间轴事件 = TemplateEdit;
    }
}

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Material kinds in the user operation log.
    /// </summary>
    public static class UserOperateLogType
    {
        public const string Audio = "Audio";
        public const string filter = "filter";
        public const string Text = "Text";
        public const string animation = "animation";
        public const string Animation = "Animation";
        public const string Effect = "Effect";
        public const string Effects = "Effects";
        public const string motion = "motion";
        public const string OriginalMaterial = "OriginalMaterial";
        public const string PanAndZoom = "PanAndZoom";
        public const string transition = "transition";
        public const string Transition = "Transition";
        public const string Transitions = "Transitions";
    }
}

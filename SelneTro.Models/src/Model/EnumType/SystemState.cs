namespace SelneTro.Models.Model.EnumType
{
    /// <summary>
    /// Application-wide state.
    /// </summary>
    public static class SystemState
    {
        public static bool IsExporting { get; set; }
    }
}

namespace SelneTro.Models.Model.EnumType
{
    /// <summary>
    /// Status of a module (page or mode).
    /// </summary>
    public enum ModulesStatus
    {
        MainPage,
        EditPage,
        EDIT,
        INIT,
        PLAY,
    }
}

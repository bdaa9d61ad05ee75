namespace SelneTro.ProjectService.TrackOper.Logic.Transition
{
    /// <summary>
    /// Whether a command runs forwards or is undone.
    /// </summary>
    public static class ExecuteTypeConst
    {
        public const string EXECUTE = "EXECUTE";
        public const string UNEXECUTE = "UNEXECUTE";
    }
}

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// How a command is being run: done or undone.
    /// </summary>
    public static class ProjectConst
    {
        public const string CmdExecuteType = "Execute";
        public const string CmdUnExecuteType = "UnExecute";
    }
}

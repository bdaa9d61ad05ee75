namespace SelneTro.OperationFlow.ProfessionalTrack
{
    /// <summary>
    /// 执行类型
    /// </summary>
    public enum CmdExecuteType
    {
        /// <summary>
        /// 执行
        /// </summary>
        Execute = 0,

        /// <summary>
        /// 撤销
        /// </summary>
        UnExecute = 1
    }
}

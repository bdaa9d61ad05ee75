namespace SelneTro.GAService.ITF
{
    /// <summary>
    /// Records each run of the program: its start and the end of its start-up.
    /// </summary>
    public interface IRunRecordService
    {
        void RecordRunStart();

        void RecordRunEnd();
    }
}

using SelneTro.Models;

namespace SelneTro.Infrastructure.Interfaces
{
    /// <summary>
    /// Record of what the user did (sent with crash reports and feedback).
    /// </summary>
    public interface IUserOperateData
    {
        /// <summary>
        /// Records a general operation; <paramref name="isWriteLog"/> also writes it to the log.
        /// </summary>
        void GeneralOperate(string operateType, string content, bool isWriteLog = true);

        /// <summary>
        /// Records the use of a library material (text, transition, filter ...).
        /// </summary>
        void MeterialOperate(string logType, string materialName, string command, string content);

        /// <summary>
        /// Records an imported source file with its properties.
        /// </summary>
        void SourceMateriaOperate(string command, string name, string format, string size, string resolution, object fpsLength, string content, MaterialModel material);

        /// <summary>
        /// Forgets the operations collected so far.
        /// </summary>
        void ClearCommandList();

        /// <summary>
        /// Sends the collected operations with the crash files.
        /// </summary>
        void UploadCrashFile();
    }
}

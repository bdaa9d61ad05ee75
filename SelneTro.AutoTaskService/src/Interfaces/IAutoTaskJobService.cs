using SelneTro.AutoTaskService.Tasks;

namespace SelneTro.AutoTaskService.Interfaces
{
    /// <summary>
    /// Runs queued background jobs (thumbnails, waveforms) on a few worker threads.
    /// </summary>
    public interface IAutoTaskJobService
    {
        /// <summary>
        /// Queues a job.
        /// </summary>
        void AddTask(QueueTask task);

        /// <summary>
        /// Cancels and drops every job with this key, queued or running.
        /// </summary>
        void RemoveTask(string key);
    }
}

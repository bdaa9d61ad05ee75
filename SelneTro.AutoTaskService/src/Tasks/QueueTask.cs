using System;
using System.Threading;

namespace SelneTro.AutoTaskService.Tasks
{
    /// <summary>
    /// A queued background job: the work, its key and the token source that cancels it.
    /// </summary>
    public class QueueTask
    {
        /// <param name="work">the job</param>
        /// <param name="key">key <see cref="Interfaces.IAutoTaskJobService.RemoveTask"/> removes it by</param>
        /// <param name="tokenSource">cancelled on removal; may be null</param>
        public QueueTask(Action work, string key, CancellationTokenSource tokenSource)
        {
            Work = work;
            Key = key ?? string.Empty;
            TokenSource = tokenSource;
        }

        public Action Work { get; }

        public string Key { get; }

        public CancellationTokenSource TokenSource { get; }

        /// <summary>
        /// Whether the job was cancelled through its token source.
        /// </summary>
        public bool IsCancelled => TokenSource?.IsCancellationRequested == true;
    }
}

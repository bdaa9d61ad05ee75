/*
 * Runs queued jobs on background worker threads that share one linked-list queue, guarded by a
 * lock on the queue itself. AddTask appends a job and wakes one waiting worker. Each worker takes
 * the head, skips it if its token was already cancelled, runs it outside the lock and logs any
 * exception, so the thread keeps serving. RemoveTask drops matching queued jobs and cancels
 * matching running ones, which stay in the running list until their work returns.
 */
using SelneTro.AutoTaskService.Interfaces;
using SelneTro.AutoTaskService.Tasks;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using System;
using System.Collections.Generic;
using System.Threading;

namespace SelneTro.AutoTaskService
{
    /// <summary>
    /// Queue of background jobs served by a fixed number of worker threads, first in first out.
    /// </summary>
    public class AutoTaskJobService : IAutoTaskJobService
    {
        #region 字段
        private readonly ILog _logger;
        private readonly LinkedList<QueueTask> _queue = new LinkedList<QueueTask>();
        private readonly List<QueueTask> _running = new List<QueueTask>();
        #endregion

        #region 构造
        /// <param name="logger">logger</param>
        /// <param name="workerCount">number of worker threads</param>
        public AutoTaskJobService(ILog logger, int workerCount)
        {
            _logger = logger;
            // At least one worker starts, even for a zero or negative count; background threads
            // never keep the process alive.
            for (int i = 0; i < Math.Max(1, workerCount); i++)
            {
                new Thread(Work) { IsBackground = true, Name = $"AutoTask{i}" }.Start();
            }
        }
        #endregion

        #region IAutoTaskJobService
        public void AddTask(QueueTask task)
        {
            if (task?.Work == null)
            {
                return;
            }
            lock (_queue)
            {
                _queue.AddLast(task);
                // One pulse wakes one waiting worker, which is enough for the one job added.
                Monitor.Pulse(_queue);
            }
        }

        public void RemoveTask(string key)
        {
            lock (_queue)
            {
                var node = _queue.First;
                while (node != null)
                {
                    // Next is read before Remove, because a removed node no longer links to the
                    // rest of the list.
                    var next = node.Next;
                    if (node.Value.Key == key)
                    {
                        Cancel(node.Value);
                        _queue.Remove(node);
                    }
                    node = next;
                }
                // Running jobs are only cancelled here, and cancellation takes effect only if
                // their work checks the token.
                _running.FindAll(t => t.Key == key).ForEach(Cancel);
            }
        }
        #endregion

        #region 私有
        private void Work()
        {
            while (true)
            {
                QueueTask task;
                lock (_queue)
                {
                    // This is a loop rather than an if, because another worker may take the job
                    // between the pulse and this wake-up.
                    while (_queue.Count == 0)
                    {
                        Monitor.Wait(_queue);
                    }
                    task = _queue.First.Value;
                    _queue.RemoveFirst();
                    if (task.IsCancelled)
                    {
                        // Continue leaves the lock block, so the lock is released before the next
                        // wait.
                        continue;
                    }
                    // The job is added under the same lock that RemoveTask takes, so RemoveTask
                    // always finds it either queued or running.
                    _running.Add(task);
                }
                try
                {
                    task.Work();
                }
                catch (Exception ex)
                {
                    _logger?.Log(LogType.Error, $"auto task {task.Key} failed.", ex);
                }
                finally
                {
                    lock (_queue)
                    {
                        _running.Remove(task);
                    }
                }
            }
        }

        private void Cancel(QueueTask task)
        {
            try
            {
                task.TokenSource?.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }
        }
        #endregion
    }
}

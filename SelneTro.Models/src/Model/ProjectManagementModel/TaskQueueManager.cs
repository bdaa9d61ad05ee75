using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;

namespace SelneTro.Models.Model.ProjectManagementModel
{
    /// <summary>
    /// Runs queued items one after another on a worker thread and reports each result.
    /// </summary>
    public class TaskQueueManager<T>
    {
        #region Fields

        private readonly ILog _logger;
        private readonly Queue<T> _queue = new Queue<T>();
        private readonly object _lock = new object();
        private bool _running;

        #endregion

        public TaskQueueManager(ILog logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Runs one item; its return value becomes the result of QueueCompleted.
        /// </summary>
        public Func<T, object> QueueAction { get; set; }

        /// <summary>
        /// Raised after each item ran.
        /// </summary>
        public event Action<object, FuncCompletedEventArgs> QueueCompleted;

        /// <summary>
        /// Adds an item; the worker starts when it is idle.
        /// </summary>
        public void EnqueueQueue(T item)
        {
            lock (_lock)
            {
                _queue.Enqueue(item);
                if (_running)
                {
                    return;
                }
                _running = true;
            }
            Task.Run(() => RunQueue());
        }

        private void RunQueue()
        {
            while (true)
            {
                T item;
                lock (_lock)
                {
                    if (_queue.Count == 0)
                    {
                        _running = false;
                        return;
                    }
                    item = _queue.Dequeue();
                }
                object result = null;
                try
                {
                    result = QueueAction?.Invoke(item);
                }
                catch (Exception ex)
                {
                    _logger?.Log(LogType.Error, "TaskQueueManager item failed: " + ex.Message, ex);
                }
                QueueCompleted?.Invoke(this, new FuncCompletedEventArgs(result));
            }
        }
    }
}

using System;
using System.Threading;

namespace SelneTro.GAService.Models.Track
{
    /// <summary>
    /// Runs the handler once the events stop arriving for the delay (ms); each new event restarts
    /// the wait. The handler runs on a pool thread.
    /// </summary>
    public class EventQueue
    {
        private readonly Action<object, object> _handler;
        private readonly int _delay;
        private readonly Timer _timer;
        private readonly object _lock = new object();
        private object _sender;
        private object _args;

        public EventQueue(Action<object, object> handler, int delay)
        {
            _handler = handler;
            _delay = delay;
            _timer = new Timer(OnElapsed, null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>Queues the latest event and restarts the wait.</summary>
        public void OnHandler(object sender, object args)
        {
            lock (_lock)
            {
                _sender = sender;
                _args = args;
                _timer.Change(_delay, Timeout.Infinite);
            }
        }

        /// <summary>Drops the pending event.</summary>
        public void Clear()
        {
            lock (_lock)
            {
                _timer.Change(Timeout.Infinite, Timeout.Infinite);
                _sender = null;
                _args = null;
            }
        }

        private void OnElapsed(object state)
        {
            object sender, args;
            lock (_lock)
            {
                sender = _sender;
                args = _args;
                _sender = null;
                _args = null;
            }
            if (args != null || sender != null)
            {
                _handler?.Invoke(sender, args);
            }
        }
    }
}

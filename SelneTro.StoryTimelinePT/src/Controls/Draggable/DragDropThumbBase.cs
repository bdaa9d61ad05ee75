/*
 * Tells a single click apart from a double click on a thumb. A single left click is stored and
 * held for 400 ms by a dispatcher timer. A second click within that time cancels the pending
 * click. If the timer fires with nothing cancelled, OnPreviewMouseClick receives the stored
 * arguments. A right-button press goes to OnPreviewMouseClick at once, and Dispose stops the timer
 * and unhooks its handler.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace SelneTro.StoryTimelinePT.Controls.Draggable
{
    public abstract class DragDropThumbBase : Thumb
    {
        /// <summary>
        /// Starts and stops on each mouse down; its tick delivers the delayed single click.
        /// </summary>
        private DispatcherTimer _clickTimer;

        private const int _doubleClickInterval = 400;

        /// <summary>
        /// Replaced with a fresh source on every single left click, so a cancel from an earlier
        /// double click does not block later clicks.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        private MouseButtonEventArgs _mouseButtonEventArgs;

        private bool _isFirstClick = true;

        protected DragDropThumbBase()
        {
            _clickTimer = new DispatcherTimer();
            _clickTimer.Interval = new TimeSpan(0, 0, 0, 0, _doubleClickInterval);
            _clickTimer.Tick += clickTimer_Tick;
            _clickTimer.Stop();
            _cancellationTokenSource = new CancellationTokenSource();
        }

        void clickTimer_Tick(object sender, EventArgs e)
        {
            _clickTimer.Stop();
            // A double click arriving before the tick has cancelled this source, so the held
            // single click is dropped.
            if (_cancellationTokenSource.IsCancellationRequested) return;
            if (_mouseButtonEventArgs == null) return;
            //仅处理单击动作
            if (_mouseButtonEventArgs.ClickCount != 1) return;
            OnPreviewMouseClick(_mouseButtonEventArgs);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // A second click, or any click after it, cancels the waiting single click and stops
            // the timer, so no click callback is raised for a double click.
            if (e.ClickCount != 1)
            {
                _cancellationTokenSource.Cancel();
                _clickTimer.Stop();
                return;
            }

            // Right clicks skip the delay and are reported immediately.
            if (e.RightButton == MouseButtonState.Pressed)
            {
                OnPreviewMouseClick(e);
                return;
            }
            _mouseButtonEventArgs = e;
            _cancellationTokenSource = new CancellationTokenSource();
            _clickTimer.Start();
        }

        protected virtual void OnPreviewMouseClick(MouseButtonEventArgs e)
        {

        }

        public virtual void Dispose()
        {
            _clickTimer.Stop();
            _clickTimer.Tick -= clickTimer_Tick;
        }
    }
}

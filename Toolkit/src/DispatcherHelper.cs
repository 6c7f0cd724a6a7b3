using System;
using System.Windows.Threading;

namespace Pritebex.Toolkit
{
    /// <summary>
    /// Retries an attempt on the calling thread's dispatcher, once per interval, until it returns
    /// true or the tries are used up (at least one try), then runs the exit action.
    /// </summary>
    public static class DispatcherHelper
    {
        public static DispatcherRepeatOperation Repeat(int intervalMs, Func<bool> attempt, int count, Action exitAction)
        {
            var operation = new DispatcherRepeatOperation(intervalMs, attempt, count, exitAction);
            operation.Start();
            return operation;
        }

        /// <summary>
        /// As Repeat, but returns only when it has ended; the dispatcher keeps pumping meanwhile,
        /// so it may be called on the UI thread or on a thread with no running dispatcher.
        /// </summary>
        public static void RepeatAndWait(int intervalMs, Func<bool> attempt, int count)
        {
            var frame = new DispatcherFrame();
            Repeat(intervalMs, attempt, count, () => frame.Continue = false);
            Dispatcher.PushFrame(frame);
        }
    }

    /// <summary>
    /// A running Repeat: a dispatcher timer that ticks until the attempt succeeds or count tries
    /// were made.
    /// </summary>
    public class DispatcherRepeatOperation
    {
        private readonly DispatcherTimer _timer;
        private readonly Func<bool> _attempt;
        private readonly int _count;
        private readonly Action _exitAction;
        private int _tries;

        internal DispatcherRepeatOperation(int intervalMs, Func<bool> attempt, int count, Action exitAction)
        {
            _attempt = attempt;
            _count = count;
            _exitAction = exitAction;
            _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(intervalMs) };
            _timer.Tick += Timer_Tick;
        }

        internal void Start()
        {
            _timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // A tick queued before Stop may still arrive.
            if (!_timer.IsEnabled)
            {
                return;
            }

            _tries++;
            if (_attempt() || _tries >= _count)
            {
                _timer.Stop();
                if (_exitAction != null)
                {
                    _exitAction();
                }
            }
        }
    }
}

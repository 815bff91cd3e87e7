/*
 * Part of the plain Android stand-in (see README): the main thread's message queue, as Android's
 * main Looper. Forms' BeginInvokeOnMainThread and the app's awaits post here; the launcher's thread
 * attaches itself and keeps pumping the queue while it waits for input.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Android.OS
{
    public sealed class MainLooper : SynchronizationContext
    {
        public static MainLooper Instance { get; } = new MainLooper();

        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

        public int ThreadId { get; private set; } = -1;

        public bool IsMainThread => Environment.CurrentManagedThreadId == ThreadId;

        /// <summary>Makes the calling thread the main thread.</summary>
        public void Attach()
        {
            ThreadId = Environment.CurrentManagedThreadId;
            SetSynchronizationContext(this);
        }

        public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsMainThread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Drops the queued messages and the main thread, as when the process ends.</summary>
        internal void Reset()
        {
            while (_queue.TryTake(out _))
            {
            }
            ThreadId = -1;
        }

        public void Post(Action action) => _queue.Add(action);

        /// <summary>Runs one queued message, waiting for one up to the timeout; false when none came.</summary>
        public bool RunOne(TimeSpan timeout)
        {
            if (!_queue.TryTake(out var action, timeout))
            {
                return false;
            }
            action();
            return true;
        }

        /// <summary>Pumps the queue until it has stayed empty for the quiet period.</summary>
        public void RunUntilIdle(TimeSpan quiet)
        {
            while (RunOne(quiet))
            {
            }
        }

        /// <summary>Pumps the queue until the condition holds or the timeout passes; returns the condition.</summary>
        public bool RunUntil(Func<bool> condition, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (!condition())
            {
                var left = end - DateTime.UtcNow;
                if (left <= TimeSpan.Zero)
                {
                    return false;
                }
                RunOne(left < TimeSpan.FromMilliseconds(50) ? left : TimeSpan.FromMilliseconds(50));
            }
            return true;
        }
    }
}

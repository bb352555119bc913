// Part of the stand-in device: the app's main (UI) thread, a queue of posted work with its
// SynchronizationContext, run until idle after each command.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace SmartAccount.Host
{
    public sealed class MainThread : SynchronizationContext
    {
        private readonly Queue<(SendOrPostCallback Callback, object State)> queue = new Queue<(SendOrPostCallback, object)>();
        private readonly SemaphoreSlim posted = new SemaphoreSlim(0);
        private readonly List<Timer> timers = new List<Timer>();
        private volatile bool closed;
        private long busyBase, timerBase;

        /// <summary>The thread that runs the queue: the one that last called Run or Pump.</summary>
        public Thread Thread { get; private set; } = Thread.CurrentThread;

        /// <summary>Called after every item of work, so the platform can follow page changes.</summary>
        public Action AfterEach;

        /// <summary>Called with what an item of work threw (a crash on Android).</summary>
        public Action<Exception> Crashed;

        /// <summary>True while the screen waits for the person (dialog, file screen): idle then.</summary>
        public Func<bool> WaitingForPerson = () => false;

        public bool IsInvokeRequired => Thread.CurrentThread != Thread;

        public override SynchronizationContext CreateCopy() => this;

        public override void Post(SendOrPostCallback d, object state)
        {
            if (closed)
            {
                return;
            }
            lock (queue)
            {
                queue.Enqueue((d, state));
            }
            posted.Release();
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (!IsInvokeRequired)
            {
                d(state);
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try
                    {
                        d(state);
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    done.Set();
                }, null);
                done.Wait();
            }
            if (error != null)
            {
                throw error;
            }
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Post(__ =>
            {
                if (!callback())
                {
                    StopTimer(timer);
                }
            }, null));
            lock (timers)
            {
                timers.Add(timer);
            }
            timer.Change(interval, interval);
        }

        private void StopTimer(Timer timer)
        {
            lock (timers)
            {
                timers.Remove(timer);
            }
            timer.Dispose();
        }

        /// <summary>Notes the background work going on now, so that RunUntilIdle waits only for what
        /// is started after this.</summary>
        public void Mark()
        {
            busyBase = BusyWorkers();
            timerBase = Timer.ActiveCount - OwnTimers();
        }

        /// <summary>Runs the given action as an item of work on this thread (the caller's thread).</summary>
        public void Run(Action action)
        {
            Enter();
            var previous = Current;
            SetSynchronizationContext(this);
            try
            {
                Execute(_ => action(), null);
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }

        /// <summary>Runs posted work until the app is idle: nothing queued, no more work on the
        /// thread pool or pending timers (Task.Delay) than at Mark, for a quiet spell; or until the
        /// time is up, or the screen waits for the person.</summary>
        public void RunUntilIdle(int quietMs = 25, int capMs = 5000)
        {
            Enter();
            var previous = Current;
            SetSynchronizationContext(this);
            try
            {
                var clock = Stopwatch.StartNew();
                while (!closed && clock.ElapsedMilliseconds < capMs)
                {
                    RunQueued();
                    if (posted.Wait(quietMs))
                    {
                        posted.Release();
                        continue;
                    }
                    bool background = ThreadPool.PendingWorkItemCount > 0
                        || BusyWorkers() > busyBase
                        || Timer.ActiveCount - OwnTimers() > timerBase;
                    if (!background || WaitingForPerson())
                    {
                        break;
                    }
                }
                RunQueued();
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }

        /// <summary>Runs what is queued now, waiting at most waitMs for the first item.</summary>
        public void Pump(int waitMs)
        {
            Enter();
            if (!posted.Wait(waitMs))
            {
                return;
            }
            posted.Release();
            var previous = Current;
            SetSynchronizationContext(this);
            try
            {
                RunQueued();
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }

        /// <summary>Stops the thread: queued work is dropped and timers end (the process is gone).</summary>
        public void Close()
        {
            closed = true;
            lock (queue)
            {
                queue.Clear();
            }
            lock (timers)
            {
                foreach (var t in timers)
                {
                    t.Dispose();
                }
                timers.Clear();
            }
        }

        private void Enter()
        {
            Thread = Thread.CurrentThread;
        }

        private void RunQueued()
        {
            while (!closed && posted.Wait(0))
            {
                (SendOrPostCallback Callback, object State) item;
                lock (queue)
                {
                    if (queue.Count == 0)
                    {
                        continue;
                    }
                    item = queue.Dequeue();
                }
                Execute(item.Callback, item.State);
            }
        }

        private void Execute(SendOrPostCallback callback, object state)
        {
            try
            {
                callback(state);
            }
            catch (Exception e)
            {
                Crashed?.Invoke(e);
            }
            try
            {
                AfterEach?.Invoke();
            }
            catch (Exception e)
            {
                Crashed?.Invoke(e);
            }
        }

        private int OwnTimers()
        {
            lock (timers)
            {
                return timers.Count;
            }
        }

        private static long BusyWorkers()
        {
            ThreadPool.GetMaxThreads(out int max, out _);
            ThreadPool.GetAvailableThreads(out int available, out _);
            return max - available;
        }
    }
}

// Stands in for Android's main looper: one dedicated UI thread running posted work through a SynchronizationContext.
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Dalnolia.Mobile.Headless
{
    internal sealed class UiDispatcher : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _queue =
            new BlockingCollection<(SendOrPostCallback, object)>();
        private readonly Thread _thread;
        private int _pending;
        private int _operations;

        public UiDispatcher()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "Forms UI thread" };
            _thread.Start();
        }

        public bool IsUiThread => Thread.CurrentThread == _thread;

        /// <summary>True when nothing is queued and nothing is running on the UI thread.</summary>
        public bool IsIdle => Volatile.Read(ref _pending) == 0;

        /// <summary>Async void methods begun on the UI thread (event handlers, commands) that have not finished.</summary>
        public int Operations => Volatile.Read(ref _operations);

        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref _pending);
            _queue.Add((d, state));
        }

        public void Post(Action action) => Post(_ => action(), null);

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsUiThread)
            {
                d(state);
                return;
            }

            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try { d(state); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                }, null);
                done.Wait();
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        public override SynchronizationContext CreateCopy() => this;

        private void Run()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in _queue.GetConsumingEnumerable())
            {
                try
                {
                    callback(state);
                }
                catch (Exception e)
                {
                    // On the phone an exception escaping the main looper ends the app; here it is recorded and the loop goes on.
                    FormsHost.ReportError(e);
                }
                finally
                {
                    Interlocked.Decrement(ref _pending);
                }
            }
        }
    }
}

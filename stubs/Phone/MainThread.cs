// Part of the phone stand-in: the phone's one main thread. The app's handlers and their
// continuations run here in order, on a single-threaded SynchronizationContext that also counts
// the async void methods still running.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Phone
{
    public class MainThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;
        int queued;
        int operations;

        public MainThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        /// <summary>Nothing is queued or running, and no async void method is still at work
        /// unless it waits on an open alert.</summary>
        public bool IsSettled(bool alertOpen) => queued == 0 && (operations == 0 || alertOpen);

        public void Invoke(Action action)
        {
            Interlocked.Increment(ref queued);
            queue.Add(action);
        }

        public override void Post(SendOrPostCallback callback, object state) => Invoke(() => callback(state));

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // On a phone this would end the app; here it is told and the phone goes on.
                    Console.Error.WriteLine("app crashed: " + e);
                }
                Interlocked.Decrement(ref queued);
            }
        }
    }
}

// Stand-in for Unity's UnitySynchronizationContext (the Unity engine can't be had here): work posted
// from any thread is queued and run on the main thread by EngineLoop.Frame; exceptions are logged.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine
{
    internal sealed class MainThreadContext : SynchronizationContext
    {
        readonly ConcurrentQueue<(SendOrPostCallback work, object state, ManualResetEventSlim signal)> queue =
            new ConcurrentQueue<(SendOrPostCallback, object, ManualResetEventSlim)>();
        internal int threadId = Environment.CurrentManagedThreadId;

        public override SynchronizationContext CreateCopy() => this;

        public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state, null));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Environment.CurrentManagedThreadId == threadId) { d(state); return; }
            using var signal = new ManualResetEventSlim();
            queue.Enqueue((d, state, signal));
            signal.Wait();
        }

        /// <summary>Runs the work queued so far (work queued while running waits for the next pump).</summary>
        internal void Pump()
        {
            threadId = Environment.CurrentManagedThreadId;
            for (int n = queue.Count; n > 0 && queue.TryDequeue(out var item); n--)
            {
                try { item.work(item.state); }
                catch (Exception e) { Debug.LogException(e); }
                finally { item.signal?.Set(); }
            }
        }
    }
}

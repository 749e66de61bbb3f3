// Stand-in for the Android main thread: one looper thread with its SynchronizationContext, and a watch on HTTP requests in flight.
using System;
using System.Collections.Concurrent;
using System.Diagnostics.Tracing;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace CyroTix.Host
{
    sealed class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;
        int pending, operations;

        public Action AfterEach;
        public Action<Exception> Crashed;

        public MainLoop()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public int Pending => Volatile.Read(ref pending);
        public int Operations => Volatile.Read(ref operations);

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var work in queue.GetConsumingEnumerable())
            {
                // A failing work item is passed to Crashed and the loop goes on, whereas an
                // unhandled exception on Android's main thread ends the app.
                try { work(); AfterEach?.Invoke(); }
                catch (Exception e) { Crashed?.Invoke(e); }
                finally { Interlocked.Decrement(ref pending); }
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref pending);
            try { queue.Add(() => d(state)); }
            catch (InvalidOperationException) { Interlocked.Decrement(ref pending); }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == thread) d(state);
            else Invoke(() => d(state));
        }

        public void Invoke(Action action)
        {
            if (Thread.CurrentThread == thread) { action(); return; }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } }, null);
                done.Wait();
            }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        public override void OperationStarted() => Interlocked.Increment(ref operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref operations);
        /// <summary>
        /// This returns the same loop, whereas the base SynchronizationContext returns a new
        /// context that queues to the thread pool.
        /// </summary>
        public override SynchronizationContext CreateCopy() => this;

        public void Stop()
        {
            queue.CompleteAdding();
            thread.Join(5000);
        }
    }

    // A request is in flight from HttpClient's RequestStart to its RequestStop telemetry event: that comes once the response
    // is read, just before the awaiting code is posted back (the handler's diagnostic Stop comes earlier, at the response headers).
    sealed class HttpWatch : EventListener
    {
        static int inFlight;
        static HttpWatch listener;

        public static int InFlight => Volatile.Read(ref inFlight);

        public static void Begin()
        {
            if (listener == null) listener = new HttpWatch();
        }

        protected override void OnEventSourceCreated(EventSource source)
        {
            if (source.Name == "System.Net.Http") EnableEvents(source, EventLevel.Informational);
        }

        protected override void OnEventWritten(EventWrittenEventArgs e)
        {
            if (e.EventName == "RequestStart") Interlocked.Increment(ref inFlight);
            else if (e.EventName == "RequestStop") Interlocked.Decrement(ref inFlight);
        }
    }
}

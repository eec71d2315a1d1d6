// Stand-in for the phone's main thread: a message loop with its SynchronizationContext, as Android's main looper, so the app's async code returns to it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace DeviceStandIn
{
    sealed class Looper : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly Thread thread;
        int pending;
        long lastWork = Stopwatch.GetTimestamp();

        public Looper(Action<Exception> crashed, Action afterEach)
        {
            thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var (callback, state) in queue.GetConsumingEnumerable())
                {
                    try
                    {
                        callback(state);
                        afterEach();
                    }
                    catch (Exception e)
                    {
                        crashed(e);
                    }
                    lastWork = Stopwatch.GetTimestamp();
                    Interlocked.Decrement(ref pending);
                }
            }) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        // A web reply is still read and handed on after its headers arrive, so the quiet after one is four times as long.
        public bool Idle(TimeSpan quiet) => pending == 0 && HttpWatch.InFlight == 0 && Stopwatch.GetElapsedTime(lastWork) >= quiet && Stopwatch.GetElapsedTime(HttpWatch.LastEvent) >= 4 * quiet;

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref pending);
            lastWork = Stopwatch.GetTimestamp();
            try
            {
                queue.Add((d, state));
            }
            catch (InvalidOperationException)
            {
                // The phone was switched off: late callbacks (timers, web replies) go nowhere.
                Interlocked.Decrement(ref pending);
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == thread)
                d(state);
            else
                Call(() => d(state));
        }

        public override SynchronizationContext CreateCopy() => this;

        // Runs func on the loop and waits for it; its exception comes back to the caller.
        public T Call<T>(Func<T> func)
        {
            if (Thread.CurrentThread == thread)
                return func();
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try
                    {
                        result = func();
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
                ExceptionDispatchInfo.Throw(error);
            return result;
        }

        public void Call(Action action) => Call(() => { action(); return 0; });

        public void Quit()
        {
            queue.CompleteAdding();
            if (Thread.CurrentThread != thread)
                thread.Join();
        }
    }

    // Counts the HTTP requests in flight, so the device waits for the app's web calls before it calls the app idle.
    sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        public static int InFlight;
        public static long LastEvent;
        static int started;

        public static void Start()
        {
            if (Interlocked.Exchange(ref started, 1) == 0)
                DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
        }

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this);
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            LastEvent = Stopwatch.GetTimestamp();
            if (e.Key == "System.Net.Http.Request")
                Interlocked.Increment(ref InFlight);
            else if (e.Key == "System.Net.Http.Response")
                Interlocked.Decrement(ref InFlight);
        }

        public void OnCompleted() { }
        public void OnError(Exception error) { }
    }
}

// Stands in for Android's main (UI) thread and its Looper: one dedicated thread runs a message loop
// with a SynchronizationContext installed on it, so an await in UI code resumes on it as on Android.
// An exception thrown on it is not caught, as on Android, where it ends the app.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class MainLoop : SynchronizationContext
    {
        private static readonly Lazy<MainLoop> current = new Lazy<MainLoop>(() => new MainLoop());
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly Thread thread;

        private MainLoop()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        internal static MainLoop Current => current.Value;

        internal bool IsCurrent => Thread.CurrentThread == thread;

        internal void Post(Action action)
        {
            try
            {
                queue.Add(action);
            }
            catch (InvalidOperationException)
            {
                // The loop has quit: nothing runs on it any more.
            }
        }

        /// <summary>Runs the function on the main thread and waits for its result (or exception).</summary>
        internal T Invoke<T>(Func<T> function)
        {
            if (IsCurrent)
            {
                return function();
            }
            var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try
                {
                    result.SetResult(function());
                }
                catch (Exception e)
                {
                    result.SetException(e);
                }
            });
            return result.Task.GetAwaiter().GetResult();
        }

        internal void Quit() => queue.CompleteAdding();

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() =>
        {
            d(state);
            return true;
        });

        public override SynchronizationContext CreateCopy() => this;

        private void Run()
        {
            SetSynchronizationContext(this);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                action();
            }
        }
    }
}

// Stand-in for the Windows Phone 7 platform (Silverlight): one UI thread with a queue, shared by
// Deployment.Current and every DependencyObject. Nothing here is the phone's own code.
using System.Collections.Concurrent;
using System.Threading;

namespace System.Windows.Threading
{
    public sealed class Dispatcher
    {
        internal static readonly Dispatcher UI = new Dispatcher();

        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly Thread thread;

        private Dispatcher()
        {
            thread = new Thread(() =>
            {
                foreach (var action in queue.GetConsumingEnumerable())
                {
                    try { action(); }
                    catch (Exception e) { Console.Error.WriteLine("Unhandled on the UI thread: " + e); }
                }
            }) { IsBackground = true, Name = "UI thread" };
            thread.Start();
        }

        public bool CheckAccess()
        {
            return Thread.CurrentThread == thread;
        }

        public DispatcherOperation BeginInvoke(Action a)
        {
            queue.Add(a);
            return new DispatcherOperation();
        }

        public DispatcherOperation BeginInvoke(Delegate d, params object[] args)
        {
            return BeginInvoke(() => d.DynamicInvoke(args));
        }

        /// <summary>Runs the action on the UI thread and waits for it (the host's own calls).</summary>
        internal void Invoke(Action action)
        {
            if (CheckAccess()) { action(); return; }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                BeginInvoke(() => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null) throw error;
        }
    }

    public sealed class DispatcherOperation
    {
    }
}

namespace System.Windows
{
    using System.Windows.Threading;

    public sealed class Deployment : DependencyObject
    {
        public static Deployment Current { get; } = new Deployment();
    }
}

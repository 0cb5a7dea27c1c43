// Test helper: plays the phone's part, as an app's App.xaml would: a new stand-in Application with
// its root frame, and waits for what happens on the UI thread.
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using Microsoft.Phone.Controls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalsaBex.Tests
{
    static class Phone
    {
        public static PhoneApplicationFrame Frame
        {
            get { return (PhoneApplicationFrame)Application.Current.RootVisual; }
        }

        public static Application NewApp()
        {
            var app = new Application();
            app.RootVisual = new PhoneApplicationFrame();
            return app;
        }

        /// <summary>Polls until the value is there (not null or false), failing after a while.</summary>
        public static T WaitFor<T>(Func<T> value, int milliseconds = 5000)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                var result = OnUI(value);
                if (!Equals(result, default(T))) return result;
                Assert.True(watch.ElapsedMilliseconds < milliseconds, "timed out waiting");
                Thread.Sleep(10);
            }
        }

        /// <summary>Runs the function on the UI thread, after what is queued there already.</summary>
        public static T OnUI<T>(Func<T> function)
        {
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    try { result = function(); } catch (Exception e) { error = e; } finally { done.Set(); }
                });
                Assert.True(done.Wait(5000), "the UI thread did not answer");
            }
            if (error != null) throw new AggregateException(error);
            return result;
        }
    }
}

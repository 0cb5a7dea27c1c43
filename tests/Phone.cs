// Test helper: plays the phone's part, as an app's App.xaml would: a new stand-in Application with
// its root frame, and waits for what happens on the UI thread.
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using DalsaBex.BaseClasses;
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
            app.Resources["Locator"] = new TestLocator();
            return app;
        }

        /// <summary>Navigates the root frame to the page class, as the app's links do, and waits for it to load.</summary>
        public static TPage Open<TPage>() where TPage : BasePhonePage
        {
            Frame.Navigate(new Uri("/DalsaBex.Tests;component/" + typeof(TPage).Name + ".xaml", UriKind.Relative));
            return WaitFor(() => Frame.Content as TPage);
        }

        /// <summary>Waits for the view model's log to hold the entry.</summary>
        public static void WaitForLog(ListViewModel viewModel, string entry)
        {
            WaitFor(() => viewModel.Log.Contains(entry));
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

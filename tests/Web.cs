// Test helper: starts the web-services stand-in in-process, once, points this process's web
// requests at it (trusting its CA alone), and waits for a completion event or a sign-in.
using System;
using System.Threading;
using DalsaBex.Social;
using Microsoft.Phone.Controls;
using WebServices;
using Xunit;

namespace DalsaBex.Tests
{
    static class Web
    {
        private static readonly Lazy<Services> services = new Lazy<Services>(() =>
        {
            var started = new Services(0, "Feeds");
            started.Install();
            return started;
        });

        public static Services Services { get { return services.Value; } }

        /// <summary>Subscribes to the event, starts the work and waits for the event's arguments.</summary>
        public static TArgs Completed<TArgs>(Action<EventHandler<TArgs>> subscribe, Action start) where TArgs : EventArgs
        {
            TArgs result = null;
            using (var done = new ManualResetEventSlim())
            {
                subscribe((sender, e) => { result = e; done.Set(); });
                start();
                Assert.True(done.Wait(10000), "timed out waiting for the completion");
            }
            return result;
        }

        /// <summary>Signs the network in through a browser and waits for the outcome.</summary>
        public static DualParameterEventArgs<bool, Exception> SignIn(ISocial network)
        {
            return Completed<DualParameterEventArgs<bool, Exception>>(h => network.AuthenticationCompleted += h, () => network.Authenticate(new WebBrowser()));
        }
    }
}

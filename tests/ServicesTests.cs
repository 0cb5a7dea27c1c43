/*
 * Tests two application services, a converter and a synchronous WCF wrapper using fakes: a local
 * TestServer plays the remote file host, EchoClient plays a generated client, and Phone hosts the
 * app. The file cache test starts the service several times on fresh apps with shared request and
 * update lists, checking which files are fetched and when. A ManualResetEventSlim holds the
 * server's answers so an app exit can land mid-download. The SyncClientBase test counts
 * overlapping EchoAsync calls through EchoClient's static fields, and resets Failure and Hang in
 * finally blocks so later calls are not affected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using DalsaBex.ApplicationServices;
using DalsaBex.BaseClasses;
using DalsaBex.Converters;
using Microsoft.Phone.Shell;
using Xunit;

namespace DalsaBex.Tests
{
    [ServiceContract]
    public interface IEchoService
    {
        [OperationContract]
        string Echo();
    }

    /// <summary>
    /// Shaped like generated completion arguments: the error goes to the base class, cancellation
    /// is false and there is no user state.
    /// </summary>
    public class EchoCompletedEventArgs : AsyncCompletedEventArgs
    {
        public EchoCompletedEventArgs(string result, Exception error) : base(error, false, null) { Result = result; }
        public string Result { get; private set; }
    }

    /// <summary>A WCF client as a service reference generates it: an EchoAsync / EchoCompleted pair.</summary>
    public class EchoClient : ClientBase<IEchoService>, IEchoService
    {
        /// <summary>
        /// These counters are static, so all clients and threads share them. Calls numbers each
        /// call, Active counts calls not yet completed, and MostActive keeps the highest Active
        /// seen, so a value of 1 shows that no two calls overlapped.
        /// </summary>
        public static int Calls, Active, MostActive;
        /// <summary>
        /// While set, this is passed as the error of every completion.
        /// </summary>
        public static Exception Failure;
        /// <summary>
        /// While set, EchoAsync counts the call but never completes it, so Active stays raised.
        /// </summary>
        public static bool Hang;

        /// <summary>
        /// True while any handler is subscribed to EchoCompleted, which shows whether a wrapper
        /// left its handler attached.
        /// </summary>
        public bool Listened { get { return EchoCompleted != null; } }

        public EchoClient() : base(new CustomBinding(new TextMessageEncodingBindingElement()), new EndpointAddress("http://127.0.0.1/echo")) { }

        public event EventHandler<EchoCompletedEventArgs> EchoCompleted;

        public string Echo() { throw new NotSupportedException(); }

        public void EchoAsync() { EchoAsync("echo"); }

        /// <summary>
        /// Completes on a thread-pool thread after a short sleep, with the text plus the call's
        /// number, e.g. "echo 3" for the third call. Active is decremented before the event is
        /// raised, so a caller woken by the event already sees the call as finished.
        /// </summary>
        public void EchoAsync(string text)
        {
            var call = Interlocked.Increment(ref Calls);
            MostActive = Math.Max(MostActive, Interlocked.Increment(ref Active));
            if (Hang) return;
            ThreadPool.QueueUserWorkItem(state =>
            {
                Thread.Sleep(30);
                Interlocked.Decrement(ref Active);
                EchoCompleted?.Invoke(this, new EchoCompletedEventArgs(text + " " + call, Failure));
            });
        }
    }

    public class ServicesTests
    {
        /// <summary>
        /// Reads the whole stream as text and disposes it.
        /// </summary>
        static string Read(Stream stream)
        {
            using (stream) return new StreamReader(stream).ReadToEnd();
        }

        [Fact]
        public void TheRemoteFileCacheDownloadsStaleFilesOnly()
        {
            var requests = new List<string>();
            var release = new ManualResetEventSlim(true);
            // With no Authorization header, the server answers 401 with a Basic challenge.
            // Otherwise it decodes the credentials, records path plus credentials, and blocks on
            // release before answering. The body "content N" is numbered by request count, so
            // "content 3" is the answer to the third fetch.
            using (var server = new TestServer(context =>
            {
                var authorization = context.Request.Headers["Authorization"];
                if (authorization == null)
                {
                    context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"files\"");
                    TestServer.Answer(context, 401, "");
                    return;
                }
                var credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring("Basic ".Length)));
                lock (requests) requests.Add(context.Request.Url.PathAndQuery + " " + credentials);
                release.Wait();
                TestServer.Answer(context, 200, "content " + requests.Count);
            }))
            {
                File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "packaged.txt"), "packaged");
                var name = Guid.NewGuid().ToString("N");
                // Builds one entry per path, and only "a" gets MakeUnique. A period of 1 hour
                // keeps a cached copy fresh, while 0 makes it stale at once. The GUID prefix keeps
                // the names apart from settings left by other runs, and every entry falls back to
                // the packaged file written above.
                Func<string, int, RemoteFileInfo> file = (path, hours) => new RemoteFileInfo
                {
                    Name = name + path, RemoteFileUri = server.Url + path, UpdatePeriodInHours = hours,
                    Username = "u", Password = "p", PackagedFilePath = "/packaged.txt", MakeUnique = path == "a"
                };
                var updated = new List<string>();
                // Each start creates a new app and runs the service as one of its lifetime
                // objects. Update names from all starts are collected in one list under a lock.
                Func<RemoteFileInfo[], RemoteToLocalFileManagerService> start = files =>
                {
                    var app = Phone.NewApp();
                    var service = new RemoteToLocalFileManagerService();
                    service.Files.AddRange(files);
                    service.FileUpdated += (s, e) => { lock (updated) updated.Add(e.Parameter1.Name); };
                    app.ApplicationLifetimeObjects.Add(service);
                    app.Start();
                    return service;
                };
                var first = start(new[] { file("a", 1) });
                Phone.WaitFor(() => updated.Count == 1);
                var cached = first[name + "a"].CachedFile;
                Assert.StartsWith(RemoteFileInfo.LocalFilePrefix, cached);
                Assert.Equal("content 1", Read(first.Files[0].OpenFileStream()));
                // Checks that MakeUnique appended a 36-character query to the path and that the
                // Basic credentials u:p were sent after the challenge.
                Assert.Matches("^/a\\?[0-9a-f-]{36} u:p$", requests[0]);
                Assert.True(CoreSettings.Instance.RetrieveRemoteFileLastDownloaded(name + "a") > DateTime.Now.AddMinutes(-1));

                // A fresh cache is kept; a stale one is downloaded again and the old copy deleted.
                var second = start(new[] { file("a", 1), file("b", 0) });
                Phone.WaitFor(() => updated.Count == 2);
                Assert.Equal(name + "b", updated[1]);
                // Only b was fetched, because a's one-hour cache from the first start is still
                // fresh.
                Assert.Equal(2, requests.Count);
                var third = start(new[] { file("a", 0) });
                Phone.WaitFor(() => updated.Count == 3);
                var store = IsolatedStorageFile.GetUserStoreForApplication();
                // The stale copy of a was removed when the new one was downloaded.
                Assert.False(store.FileExists(cached));
                Assert.Equal("content 3", Read(third.Files[0].OpenFileStream()));

                third.Files[0].DeleteCachedFile();
                Assert.False(store.FileExists(third.Files[0].CachedFile));
                // Deleting the cached file also resets the last-download time, and reads then fall
                // back to the packaged file.
                Assert.Equal(DateTime.MinValue, CoreSettings.Instance.RetrieveRemoteFileLastDownloaded(name + "a"));
                Assert.Equal("packaged", Read(third.Files[0].OpenFileStream()));

                // Stopping the service while a download waits: nothing more is raised or fetched.
                release.Reset();
                // Only one of c and d reaches the server (the fourth request) before the app exits
                // and the answer is released. The counts then show that no update was raised and
                // the other file was never requested, so downloads run one at a time and stop with
                // the app.
                var stopped = start(new[] { file("c", 0), file("d", 0) });
                Phone.WaitFor(() => requests.Count == 4);
                Application.Current.Exit();
                release.Set();
                // Leaves time for any late completion to show up before the counts are checked.
                Thread.Sleep(300);
                Assert.Equal(3, updated.Count);
                Assert.Equal(4, requests.Count);
            }
        }

        [Fact]
        public void TheLiveTileIsScheduledOnlyWithARecurrence()
        {
            var app = Phone.NewApp();
            // This service has no Recurrence and must start no schedule. After the extra pause,
            // the started schedule is still the same object and points at the recurring tile, with
            // "everyday" mapped to UpdateInterval.EveryDay.
            app.ApplicationLifetimeObjects.Add(new RefreshApplicationIconService { ApplicationTileUrl = "http://tiles.example.com/none.png" });
            app.ApplicationLifetimeObjects.Add(new RefreshApplicationIconService { Recurrence = "everyday", ApplicationTileUrl = "http://tiles.example.com/tile.png" });
            app.Start();
            var schedule = Phone.WaitFor(() => ShellTileSchedule.Started);
            Thread.Sleep(200);
            Assert.Same(schedule, ShellTileSchedule.Started);
            Assert.Equal("http://tiles.example.com/tile.png", schedule.RemoteImageUri.OriginalString);
            Assert.Equal(UpdateInterval.EveryDay, schedule.Interval);
            Assert.Equal(UpdateRecurrence.Interval, schedule.Recurrence);
        }

        [Fact]
        public void ImageThemeConverterInvertsColoursForTheOtherTheme()
        {
            var app = Phone.NewApp();
            var converter = new ImageThemeConverter();
            // Null, and values that are neither a string nor a Uri, give null.
            Assert.Null(converter.Convert(null, null, null, null));
            Assert.Null(converter.Convert(5, null, null, null));

            // With the default theme and no parameter, the image loads unchanged; the test bitmap
            // is two pixels wide.
            var plain = Assert.IsType<BitmapImage>(converter.Convert("Data/theme.bmp", null, null, null));
            Assert.Equal(2, plain.PixelWidth);
            // The "invert" parameter forces a WriteableBitmap whose colour channels are inverted
            // while alpha is kept.
            var inverted = Assert.IsType<WriteableBitmap>(converter.Convert(new Uri("Data/theme.bmp", UriKind.Relative), null, "invert", null));
            Assert.Equal(new[] { unchecked((int)0xFFF5EBE1), unchecked((int)0xFF379BFF) }, inverted.Pixels);
            // Pixels are premultiplied: a transparent pixel stays transparent, a half-transparent red turns half-transparent cyan.
            var faded = (WriteableBitmap)converter.Convert("Data/theme.png", null, "invert", null);
            Assert.Equal(new[] { 0, unchecked((int)0x80008080) }, faded.Pixels);

            // Collapsing PhoneDarkThemeVisibility makes images invert without a parameter, unless
            // "keep" is passed.
            app.Resources["PhoneDarkThemeVisibility"] = Visibility.Collapsed;
            Assert.IsType<WriteableBitmap>(converter.Convert("Data/theme.bmp", null, null, null));
            Assert.IsType<BitmapImage>(converter.Convert("Data/theme.bmp", null, "keep", null));
        }

        [Fact]
        public void SyncClientBaseWaitsForTheCompletedEventInTurn()
        {
            var results = new List<string>();
            var threads = new List<Thread>();
            // Three threads call at once through separate wrappers. A MostActive of 1 shows the
            // calls are serialised across instances, each waiting for its completed event before
            // the next one starts.
            for (int i = 0; i < 3; i++)
            {
                var thread = new Thread(() =>
                {
                    var client = new SyncClientBase<EchoClient, IEchoService>();
                    var result = client.Invoke<EchoCompletedEventArgs>(() => client.Proxy.EchoAsync()).Result;
                    lock (results) results.Add(result);
                });
                thread.Start();
                threads.Add(thread);
            }
            threads.ForEach(t => t.Join());
            Assert.Equal(3, results.Count);
            Assert.Equal(1, EchoClient.MostActive);

            // The arguments written in the lambda are evaluated and passed; a failed call leaves no handler.
            var client = new SyncClientBase<EchoClient, IEchoService>();
            var symbols = new[] { "MSFT" };
            Assert.StartsWith("MSFT ", client.Invoke<EchoCompletedEventArgs>(() => client.Proxy.EchoAsync(symbols[0])).Result);
            // symbols[1] is out of range, so evaluating the lambda's argument throws, and the
            // proxy must be left with no EchoCompleted handler.
            Assert.ThrowsAny<Exception>(() => client.Invoke<EchoCompletedEventArgs>(() => client.Proxy.EchoAsync(symbols[1])));
            Assert.False(client.Proxy.Listened);

            // An error carried by the completion arguments is rethrown by Invoke with its own type
            // and message.
            EchoClient.Failure = new TimeoutException("late");
            try
            {
                var failing = new SyncClientBase<EchoClient, IEchoService>();
                Assert.Equal("late", Assert.Throws<TimeoutException>(() => failing.Invoke<EchoCompletedEventArgs>(() => failing.Proxy.EchoAsync())).Message);
            }
            finally { EchoClient.Failure = null; }

            // With Hang set, the call never completes. Disposing the wrapper from another thread
            // must release the waiting Invoke, which then returns null rather than throwing.
            // Active is zeroed afterwards because the hung call never decrements it.
            EchoClient.Hang = true;
            try
            {
                var waiting = new SyncClientBase<EchoClient, IEchoService>();
                object released = "unset";
                var caller = new Thread(() =>
                {
                    try { released = waiting.Invoke<EchoCompletedEventArgs>(() => waiting.Proxy.EchoAsync()); }
                    catch (Exception e) { released = e; }
                });
                caller.Start();
                Assert.True(SpinWait.SpinUntil(() => EchoClient.Active > 0, 5000));
                waiting.Dispose();
                Assert.True(caller.Join(5000));
                Assert.Null(released);
            }
            finally { EchoClient.Hang = false; EchoClient.Active = 0; }

            // A wrapper disposed while no call waits lets no later call through early.
            new SyncClientBase<EchoClient, IEchoService>().Dispose();
            Assert.StartsWith("MSFT ", client.Invoke<EchoCompletedEventArgs>(() => client.Proxy.EchoAsync(symbols[0])).Result);
        }
    }
}

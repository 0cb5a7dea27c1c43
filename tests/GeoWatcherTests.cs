/*
 * Checks the location helpers against their test doubles: the emulator's timer-driven watcher that
 * replays a fixed route, a hand-built replay that loops and stops, the fake address resolver and
 * the great-circle distance. Watchers report through StatusChanged and PositionChanged, and
 * Reports records both so the test thread can poll counts while timer callbacks keep adding to
 * them.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Threading;
using DalsaBex.GeoWatcher;
using Xunit;

namespace DalsaBex.Tests
{
    public class GeoWatcherTests
    {
        /// <summary>Records what a watcher reports.</summary>
        class Reports
        {
            public readonly List<GeoPositionStatus> Statuses = new List<GeoPositionStatus>();
            public readonly List<GeoCoordinate> Positions = new List<GeoCoordinate>();

            public Reports(IGeoPositionWatcher<GeoCoordinate> watcher)
            {
                // The handlers lock the Reports instance because timer threads raise them while
                // the test thread reads Count, which takes the same lock.
                watcher.StatusChanged += (s, e) => { lock (this) Statuses.Add(e.Status); };
                watcher.PositionChanged += (s, e) => { lock (this) Positions.Add(e.Position.Location); };
            }

            public int Count { get { lock (this) return Positions.Count; } }
        }

        [Fact]
        public void TheEmulatorsWatcherReplaysItsRoute()
        {
            var watcher = GeoWatcher.Utilities.PickDeviceGeoPositionWatcher();
            Assert.IsType<TimerGeoPositionWatcher>(watcher);
            var reports = new Reports(watcher);
            watcher.Start();
            // Statuses and the first position are checked straight after Start with no wait, so
            // Start must raise Initializing, Ready and the first position before it returns.
            Assert.Equal(new[] { GeoPositionStatus.Initializing, GeoPositionStatus.Ready }, reports.Statuses);
            Assert.Equal(-37.929036, reports.Positions[0].Latitude);
            Assert.Equal(145.021279, reports.Positions[0].Longitude);
            // The 4-second limit leaves one second of margin over the 3-second gap named in the
            // message.
            Assert.True(SpinWait.SpinUntil(() => reports.Count == 2, 4000), "the second position comes after the first one's 3 seconds");
            Assert.Equal(-37.998352, reports.Positions[1].Latitude);
            watcher.Stop();
            Assert.Equal(GeoPositionStatus.Disabled, reports.Statuses[2]);
        }

        [Fact]
        public void TheReplayWrapsRoundAndStopsWhenStopped()
        {
            var watcher = new TimerGeoPositionWatcher(new[]
            {
                new GeoEvent { Latitude = 1, Longitude = 10, Timeout = TimeSpan.FromMilliseconds(50) },
                new GeoEvent { Latitude = 2, Longitude = 20, Timeout = TimeSpan.FromMilliseconds(50) },
                new GeoEvent { Latitude = 3, Longitude = 30, Timeout = TimeSpan.FromMilliseconds(50) }
            });
            var reports = new Reports(watcher);
            Assert.True(watcher.TryStart(false, TimeSpan.FromSeconds(1)));
            // With three 50 ms events, five positions take about 250 ms; the first five latitudes
            // 1, 2, 3, 1, 2 show the replay starting again from the first event after the last.
            Assert.True(SpinWait.SpinUntil(() => reports.Count >= 5, 3000));
            watcher.Stop();
            // The short sleep lets a tick already in flight land before stoppedAt is taken, so the
            // later comparison only catches reports made after Stop.
            Thread.Sleep(20);
            var stoppedAt = reports.Count;
            Assert.Equal(new double[] { 1, 2, 3, 1, 2 }, reports.Positions.GetRange(0, 5).ConvertAll(p => p.Latitude));
            Assert.Equal(GeoPositionStatus.Disabled, watcher.Status);
            // 200 ms spans four 50 ms timeouts, so a timer still running would have added
            // positions by now.
            Thread.Sleep(200);
            Assert.Equal(stoppedAt, reports.Count);
        }

        [Fact]
        public void TheFakeResolverKnowsOnlyItsOwnAddress()
        {
            var resolver = GeoWatcher.Utilities.PickAddressResolver();
            Assert.IsType<FakeAddressResolver>(resolver);
            var spot = new GeoCoordinate(-37.998152, 145.013596, 0);
            Assert.Equal("125 Test Street", resolver.ResolveAddress(spot).AddressLine1);
            // A longitude one millionth of a degree away resolves to an unknown address, so only
            // the exact coordinate matches.
            Assert.True(resolver.ResolveAddress(new GeoCoordinate(-37.998152, 145.013597, 0)).IsUnknown);

            CivicAddress resolved = null;
            var done = new ManualResetEventSlim();
            resolver.ResolveAddressCompleted += (s, e) => { resolved = e.Address; done.Set(); };
            resolver.ResolveAddressAsync(spot);
            // The asynchronous result is delayed: it does not complete within the first second,
            // but does within 30 seconds.
            Assert.False(done.Wait(1000));
            Assert.True(done.Wait(30000));
            Assert.Equal("North Nowhere", resolved.City);
        }

        [Fact]
        public void DistanceIsTheGreatCircleInKilometres()
        {
            // Both expected values fit a sphere of radius 6371 km: 6371 × π / 180 ≈ 111.195 for
            // one degree along the equator, and 6371 × π ≈ 20015.087 from pole to pole; the last
            // argument compares to three decimals.
            Assert.Equal(111.195, GeoWatcher.Utilities.DistanceBetweenTwoPoints(new GeoCoordinate(0, 0, 0), new GeoCoordinate(0, 1, 0)), 3);
            Assert.Equal(20015.087, GeoWatcher.Utilities.DistanceBetweenTwoPoints(new GeoCoordinate(90, 0, 0), new GeoCoordinate(-90, 0, 0)), 3);
            // A null point yields double.MaxValue instead of throwing.
            Assert.Equal(double.MaxValue, GeoWatcher.Utilities.DistanceBetweenTwoPoints(null, new GeoCoordinate(0, 1, 0)));
        }
    }
}

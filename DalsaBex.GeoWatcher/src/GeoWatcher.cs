/*
 * Supplies location sources that use the platform's real services on a device and scripted fakes
 * anywhere else, plus a great-circle distance helper. On a device the two Pick methods return
 * CivicAddressResolver and GeoCoordinateWatcher; otherwise they return a FakeAddressResolver
 * holding one fixed resolution and a TimerGeoPositionWatcher that replays a list of GeoEvent
 * points. The timer watcher keeps an index into its event list. Start and each timer tick advance
 * that index, publish a new Position, and re-arm the timer with the new event's Timeout, so each
 * point is held for its own interval and the list loops without end. Status goes from Disabled to
 * Initializing to Ready, and Stop sets it back to Disabled, with StatusChanged raised on each
 * change.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Threading;

namespace DalsaBex.GeoWatcher
{
    public static class Utilities
    {
        /// <summary>
        /// Pick an appropriate address resolver implementation for whether we're running on a phone or the emulator
        /// </summary>
        public static ICivicAddressResolver PickAddressResolver()
        {
            // Only the Device type gets the platform resolver; any other device type, such as the
            // emulator, gets the fake.
            if (Microsoft.Devices.Environment.DeviceType == Microsoft.Devices.DeviceType.Device)
            {
                return new CivicAddressResolver();                
            }
            // The fake resolver is given this one canned resolution; how requests are matched to
            // it is up to FakeAddressResolver.
            var allAddresses = new[]
                                   {
                                       new AddressResolution
                                           {
                                               Latitude = -37.998152,
                                               Longitude = 145.013596,
                                               Address = new CivicAddress("125 Test Street", "", "", "North Nowhere", "EverClean", "", "ACB341", "SWE")
                                           }
                                   };
            return new FakeAddressResolver(allAddresses);
        }

        /// <summary>
        /// Pick an appropriate geo position watcher for whether we're running on a phone or the emulator.
        /// </summary>
        public static IGeoPositionWatcher<GeoCoordinate> PickDeviceGeoPositionWatcher()
        {
            // Only the Device type gets the real watcher; every other type gets the scripted timer
            // watcher below.
            if (Microsoft.Devices.Environment.DeviceType == Microsoft.Devices.DeviceType.Device)
            {
                
                return new GeoCoordinateWatcher();
            }
            // Scripted points replayed in order, and after the last entry the watcher wraps back
            // to the first. Each Timeout is how long that point stays current: the first is held 3
            // seconds, then the second 4 seconds, and so on.
            var events = new[]
                             {
                                 new GeoEvent { 
                                     Latitude = -37.929036,
                                     Longitude = 145.021279, 
                                     Timeout = new TimeSpan(0, 0, 3) 
                                 },
                                 new GeoEvent { 
                                     Latitude = -37.998352, 
                                     Longitude = 145.023596, 
                                     Timeout = new TimeSpan(0, 0, 4) 
                                 },
                                 new GeoEvent { 
                                     Latitude = -37.998552, 
                                     Longitude = 145.033596, 
                                     Timeout = new TimeSpan(0, 0, 3) 
                                 },
                                 new GeoEvent { 
                                     Latitude = -37.998752, 
                                     Longitude = 145.043596, 
                                     Timeout = new TimeSpan(0, 0, 7) 
                                 },
                                 new GeoEvent { 
                                     Latitude = -37.998952, 
                                     Longitude = 145.053596, 
                                     Timeout = new TimeSpan(0, 0, 3) 
                                 },
                                 new GeoEvent { 
                                     Latitude = -37.999152, 
                                     Longitude = 145.063596, 
                                     Timeout = new TimeSpan(0, 0, 7) 
                                 },
                                 new GeoEvent { 
                                     Latitude = -37.999352, 
                                     Longitude = 145.073596, 
                                     Timeout = new TimeSpan(0, 0, 6) 
                                 },
                                 new GeoEvent { 
                                     Latitude = -37.999552, 
                                     Longitude = 145.083596, 
                                     Timeout = new TimeSpan(0, 0, 2) 
                                 },

                                 new GeoEvent { 
                                     Latitude = -37.998152, 
                                     Longitude = 145.073596, 
                                     Timeout = new TimeSpan(0, 0, 3) 
                                 },
                                 new GeoEvent { 
                                     Latitude = -37.998352, 
                                     Longitude = 145.063596, 
                                     Timeout = new TimeSpan(0, 0, 4) 
                                 },
                                 new GeoEvent { 
                                     Latitude = -37.998552, 
                                     Longitude = 145.053596, 
                                     Timeout = new TimeSpan(0, 0, 3) 
                                 },
                                 new GeoEvent { 
                                     Latitude = -37.998752, 
                                     Longitude = 145.043596, 
                                     Timeout = new TimeSpan(0, 0, 7) 
                                 },
                                 new GeoEvent { 
                                     Latitude = -37.998952, 
                                     Longitude = 145.033596, 
                                     Timeout = new TimeSpan(0, 0, 3) 
                                 },
                                 new GeoEvent { 
                                     Latitude = -37.999152, 
                                     Longitude = 145.023596, 
                                     Timeout = new TimeSpan(0, 0, 7) 
                                 },
                                 new GeoEvent { 
                                     Latitude = -37.999352, 
                                     Longitude = 145.013596, 
                                     Timeout = new TimeSpan(0, 0, 6) 
                                 },
                                 new GeoEvent { 
                                     Latitude = -37.999552, 
                                     Longitude = 145.003596, 
                                     Timeout = new TimeSpan(0, 0, 2) 
                                 }
                             };
            return new TimerGeoPositionWatcher(events);
        }

        /// <summary>
        /// Haversine distance in kilometres on a sphere of radius 6371 km. A null on either side
        /// returns double.MaxValue, so in a comparison a missing position counts as farther than
        /// any real one.
        /// </summary>
        public static double DistanceBetweenTwoPoints(GeoCoordinate location1, GeoCoordinate location2)
        {
            if (location1 == null || location2 == null)
            {
                return double.MaxValue;
            }
            double lat1 = toRadians(location1.Latitude);
            double lat2 = toRadians(location2.Latitude);
            double lon1 = toRadians(location1.Longitude);
            double lon2 = toRadians(location2.Longitude);

            int earthRadiusKm = 6371;

            double dLat = lat2 - lat1;
            double dLon = lon2 - lon1;

            // Example: two equator points 1 degree of longitude apart give dLon 0.017453 rad and a
            // = sin²(0.0087265) ≈ 7.615e-5. Then c ≈ 0.017453 rad, and the result is ≈ 111.2 km.
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                   Math.Cos(lat1) * Math.Cos(lat2) *
                   Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));

            return earthRadiusKm * c;
        }

        /// <summary>
        /// An extension method, so it can be called as x.toRadians(); 180 gives π.
        /// </summary>
        public static double toRadians(this double angleInDegrees)
        {
            return angleInDegrees * Math.PI / 180;
        }
    }

    /// <summary>
    /// One scripted point: a coordinate plus how long it remains the current position.
    /// </summary>
    public class GeoEvent
    {
        public double Longitude { get; set; }
        public double Latitude { get; set; }
        public TimeSpan Timeout { get; set; }
    }

    /// <summary>
    /// A fake watcher driven by a System.Threading.Timer, so ticks and the events they raise run on
    /// a thread-pool thread.
    /// </summary>
    public class TimerGeoPositionWatcher : IGeoPositionWatcher<GeoCoordinate>
    {
        /// <summary>
        /// Set each time NextGeoEvent publishes a position, and TryStart waits on it. Being
        /// auto-reset, it releases one waiter and then clears itself.
        /// </summary>
        private AutoResetEvent TryStartWait = new AutoResetEvent(false);
        public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>> PositionChanged;
        public event EventHandler<GeoPositionStatusChangedEventArgs> StatusChanged;

        IList<GeoEvent> events;
        /// <summary>
        /// Starts at -1 so the first NextGeoEvent moves it to 0. It only grows, and Current reduces
        /// it modulo the list length.
        /// </summary>
        int currentEventIndex;
        Timer timer;


        public TimerGeoPositionWatcher(IEnumerable<GeoEvent> events)
        {
            this.events = new List<GeoEvent>(events);
            this.currentEventIndex = -1;
            // The timer is created with infinite due time and period, so it never fires until
            // Start arms it.
            this.timer = new Timer(TimerCallback, null, Timeout.Infinite, Timeout.Infinite);
            this.Status = GeoPositionStatus.Disabled;
            this.RaiseStatusChanged();
        }

        /// <summary>
        /// Always reports Granted; no permission is ever requested.
        /// </summary>
        public GeoPositionPermission Permission
        {
            get { return GeoPositionPermission.Granted; }
        }

        public GeoPosition<GeoCoordinate> Position
        {
            get;
            private set;
        }

        public GeoPositionStatus Status
        {
            get;
            private set;
        }

        /// <summary>
        /// Start publishes the first point synchronously, which sets TryStartWait, so WaitOne
        /// normally returns true at once. In the design tool Start returns early, so the wait runs
        /// the full timeout and returns false.
        /// </summary>
        public bool TryStart(bool suppressPermissionPrompt, TimeSpan timeout)
        {
            this.Start();
            return TryStartWait.WaitOne(timeout);
        }

        public void Start(bool suppressPermissionPrompt)
        {
            this.Start();
        }

        public void Start()
        {
            // In the design tool it returns early, so design-time views never start the timer or
            // raise events.
            if (System.ComponentModel.DesignerProperties.IsInDesignTool) { return; }
            if (this.Status == GeoPositionStatus.Disabled)
            {
                this.Status = GeoPositionStatus.Initializing;
                this.RaiseStatusChanged();
            }
            // The next point is published now rather than after the first interval. Calling Start
            // again while running skips ahead one point.
            NextGeoEvent();

            // After Start the index is 0, so the timer fires after 3 s. The callback then moves to
            // index 1 and re-arms for 4 s, so each interval is set by the event just published.
            this.timer.Change(this.Current.Timeout, this.Current.Timeout);
        }

        public void Stop()
        {
            // The timer is disarmed before the status changes. A callback already in flight is
            // stopped by the Disabled check in TimerCallback.
            this.timer.Change(Timeout.Infinite, Timeout.Infinite);
            if (this.Status != GeoPositionStatus.Disabled)
            {
                this.Status = GeoPositionStatus.Disabled;
                this.RaiseStatusChanged();
            }
        }

        private void TimerCallback(object state)
        {
            // A callback that comes after Stop neither reports nor re-arms the timer.
            if (this.Status == GeoPositionStatus.Disabled) return;
            // The status moves from Initializing to NoData, and NextGeoEvent then sets it to
            // Ready, so handlers see both changes in that order.
            if (this.Status == GeoPositionStatus.Initializing)
            {
                this.Status = GeoPositionStatus.NoData;
                this.RaiseStatusChanged();
            }
            NextGeoEvent();

            this.timer.Change(this.Current.Timeout, this.Current.Timeout);
        }

        private GeoEvent Current
        {
            // The modulo wraps the index: with 16 events, index 16 maps back to entry 0.
            get { return this.events[this.currentEventIndex % this.events.Count]; }
        }

        /// <summary>
        /// Position is assigned before any event is raised, so StatusChanged and PositionChanged
        /// handlers read the new point. The wait handle is set before PositionChanged runs.
        /// </summary>
        private void NextGeoEvent()
        {
            this.currentEventIndex++;
            this.Position = new GeoPosition<GeoCoordinate>(DateTimeOffset.Now, new GeoCoordinate(
                this.Current.Latitude,
                this.Current.Longitude,
                0));
            // StatusChanged fires only on the change to Ready, not on every point.
            if (this.Status != GeoPositionStatus.Ready)
            {
                Status = GeoPositionStatus.Ready;
                this.RaiseStatusChanged();
            }
            this.TryStartWait.Set();
            this.RaisePositionChanged();
        }

        /// <summary>
        /// The null check skips raising when nothing is subscribed.
        /// </summary>
        private void RaiseStatusChanged()
        {
            if (this.StatusChanged != null)
            {
                StatusChanged(this, new GeoPositionStatusChangedEventArgs(Status));
            }
        }

        private void RaisePositionChanged()
        {
            if (this.PositionChanged != null)
            {
                this.PositionChanged(this, new GeoPositionChangedEventArgs<GeoCoordinate>(this.Position));
            }
        }


    }
}

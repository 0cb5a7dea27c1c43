// Stand-in for the Windows Phone 7 platform (System.Device.Location, Microsoft.Devices): this is no
// phone, so DeviceType is Emulator, and the device's watcher and address resolver have no
// hardware behind them: the watcher gets no position and the resolver knows no address.
using System;
using System.ComponentModel;

namespace Microsoft.Devices
{
    public enum DeviceType { Emulator, Device }

    public static class Environment
    {
        public static DeviceType DeviceType
        {
            // Always Emulator in this stub; on the phone this reports Device when the app runs on
            // real hardware.
            get { return DeviceType.Emulator; }
        }
    }
}

namespace System.Device.Location
{
    public class GeoCoordinate
    {
        /// <summary>
        /// Any latitude or longitude is accepted in this stub, while the platform's GeoCoordinate
        /// throws ArgumentOutOfRangeException for a latitude outside -90 to 90 or a longitude
        /// outside -180 to 180.
        /// </summary>
        public GeoCoordinate(double latitude, double longitude, double altitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Altitude = altitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
    }

    public class GeoPosition<T>
    {
        public GeoPosition(DateTimeOffset timestamp, T location)
        {
            Timestamp = timestamp;
            Location = location;
        }

        public DateTimeOffset Timestamp { get; set; }
        public T Location { get; set; }
    }

    public enum GeoPositionStatus { Ready, Initializing, NoData, Disabled }

    public enum GeoPositionPermission { Unknown, Granted, Denied }

    public class GeoPositionChangedEventArgs<T> : EventArgs
    {
        public GeoPositionChangedEventArgs(GeoPosition<T> position)
        {
            Position = position;
        }

        public GeoPosition<T> Position { get; private set; }
    }

    public class GeoPositionStatusChangedEventArgs : EventArgs
    {
        public GeoPositionStatusChangedEventArgs(GeoPositionStatus status)
        {
            Status = status;
        }

        public GeoPositionStatus Status { get; private set; }
    }

    public interface IGeoPositionWatcher<T>
    {
        GeoPosition<T> Position { get; }
        GeoPositionStatus Status { get; }
        event EventHandler<GeoPositionChangedEventArgs<T>> PositionChanged;
        event EventHandler<GeoPositionStatusChangedEventArgs> StatusChanged;
        void Start();
        void Start(bool suppressPermissionPrompt);
        bool TryStart(bool suppressPermissionPrompt, TimeSpan timeout);
        void Stop();
    }

    /// <summary>The device's watcher: no hardware here, so it stays Disabled with no position.</summary>
    public class GeoCoordinateWatcher : IGeoPositionWatcher<GeoCoordinate>
    {
        public GeoPosition<GeoCoordinate> Position { get; private set; }
        public GeoPositionStatus Status { get { return GeoPositionStatus.Disabled; } }
        public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>> PositionChanged;
        public event EventHandler<GeoPositionStatusChangedEventArgs> StatusChanged;
        public void Start() { }
        public void Start(bool suppressPermissionPrompt) { }
        /// <summary>
        /// Start does nothing and TryStart gives false in this stub, so StatusChanged and
        /// PositionChanged are never raised; the phone's watcher starts reading the location
        /// service and raises them as its status and position change.
        /// </summary>
        public bool TryStart(bool suppressPermissionPrompt, TimeSpan timeout) { return false; }
        public void Stop() { }
    }

    public class CivicAddress
    {
        public CivicAddress() { }

        public CivicAddress(string addressLine1, string addressLine2, string building, string city, string countryRegion, string floorLevel, string postalCode, string stateProvince)
        {
            AddressLine1 = addressLine1; AddressLine2 = addressLine2; Building = building; City = city;
            CountryRegion = countryRegion; FloorLevel = floorLevel; PostalCode = postalCode; StateProvince = stateProvince;
        }

        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string Building { get; set; }
        public string City { get; set; }
        public string CountryRegion { get; set; }
        public string FloorLevel { get; set; }
        public string PostalCode { get; set; }
        public string StateProvince { get; set; }

        public bool IsUnknown
        {
            get { return string.IsNullOrEmpty(AddressLine1) && string.IsNullOrEmpty(City) && string.IsNullOrEmpty(PostalCode); }
        }
    }

    public class ResolveAddressCompletedEventArgs : AsyncCompletedEventArgs
    {
        public ResolveAddressCompletedEventArgs(CivicAddress address, Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
            Address = address;
        }

        public CivicAddress Address { get; private set; }
    }

    public interface ICivicAddressResolver
    {
        event EventHandler<ResolveAddressCompletedEventArgs> ResolveAddressCompleted;
        CivicAddress ResolveAddress(GeoCoordinate coordinate);
        void ResolveAddressAsync(GeoCoordinate coordinate);
    }

    /// <summary>The device's resolver: no map service here, so every address is unknown.</summary>
    public class CivicAddressResolver : ICivicAddressResolver
    {
        public event EventHandler<ResolveAddressCompletedEventArgs> ResolveAddressCompleted;

        public CivicAddress ResolveAddress(GeoCoordinate coordinate)
        {
            return new CivicAddress();
        }

        public void ResolveAddressAsync(GeoCoordinate coordinate)
        {
            // The handler runs at once, before ResolveAddressAsync returns, in this stub; the
            // platform completes the resolution asynchronously and raises the event later.
            if (ResolveAddressCompleted != null)
                ResolveAddressCompleted(this, new ResolveAddressCompletedEventArgs(new CivicAddress(), null, false, null));
        }
    }
}

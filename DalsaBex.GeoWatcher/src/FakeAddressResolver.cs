/*
 * Answers address lookups from a fixed table of coordinate-to-address entries passed to the
 * constructor. The synchronous lookup scans that table, and the asynchronous call runs the same
 * lookup on a new thread after a delay, then raises the completion event.
 */
using System;
using System.Device.Location;
using System.Threading;

namespace DalsaBex.GeoWatcher
{
    public class FakeAddressResolver : ICivicAddressResolver
    {
        #region ICivicAddressResolver Members

        public event EventHandler<ResolveAddressCompletedEventArgs> ResolveAddressCompleted;

        public AddressResolution[] Addresses { get; private set; }

        public FakeAddressResolver(AddressResolution[] addresses)
        {
            Addresses = addresses;
        }

        public CivicAddress ResolveAddress(GeoCoordinate coordinate)
        {
            foreach (var item in Addresses)
            {
                // Latitude and longitude must match exactly as doubles, and the first matching
                // entry wins.
                if (item.Latitude == coordinate.Latitude && item.Longitude == coordinate.Longitude)
                {
                    return item.Address;
                }
            }
            // When nothing matches, the result is a new, empty CivicAddress rather than null.
            return new CivicAddress();
        }

        public void ResolveAddressAsync(GeoCoordinate coordinate)
        {
            // The worker waits 20 seconds and then raises the event on its own thread, so handlers
            // that touch the UI must marshal back to it.
            var t = new Thread(() =>
            {
                //simulate a delay
                Thread.Sleep(20000);
                var address = ResolveAddress(coordinate);
                if (ResolveAddressCompleted != null)
                {
                    // The result reports no error, no cancellation and no user state.
                    ResolveAddressCompleted(this, new ResolveAddressCompletedEventArgs(address, null, false, null));
                }
            });
            t.Start();
        }

        #endregion
    }

    public class AddressResolution
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public CivicAddress Address { get; set; }
    }
}

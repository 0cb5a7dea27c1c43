// Stand-in for the Windows Phone 7 platform's services, plain: the designer flag, the settings
// dictionary, the phone's HttpUtility (forwarding to WebUtility), a network that is always there
// and a store licence that is always a trial.
using System.Collections.Generic;

namespace System.ComponentModel
{
    public static class DesignerProperties
    {
        public static bool IsInDesignTool { get; set; }
    }
}

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings { get; } = new IsolatedStorageSettings();

        public object this[string key]
        {
            get { lock (values) return values[key]; }
            set { lock (values) values[key] = value; }
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            object stored;
            lock (values)
                if (values.TryGetValue(key, out stored))
                {
                    value = (T)stored;
                    return true;
                }
            value = default(T);
            return false;
        }

        public bool Contains(string key)
        {
            lock (values) return values.ContainsKey(key);
        }

        public bool Remove(string key)
        {
            lock (values) return values.Remove(key);
        }

        public void Clear()
        {
            lock (values) values.Clear();
        }

        public void Save()
        {
        }
    }
}

namespace System.Net
{
    public static class HttpUtility
    {
        public static string UrlEncode(string url) { return WebUtility.UrlEncode(url); }
        public static string UrlDecode(string url) { return WebUtility.UrlDecode(url); }
        public static string HtmlEncode(string html) { return WebUtility.HtmlEncode(html); }
        public static string HtmlDecode(string html) { return WebUtility.HtmlDecode(html); }
    }
}

namespace Microsoft.Phone.Net.NetworkInformation
{
    public enum NetworkInterfaceType { None, Ethernet, Wireless80211, MobileBroadbandGsm, MobileBroadbandCdma }

    public static class NetworkInterface
    {
        public static NetworkInterfaceType NetworkInterfaceType
        {
            get { return NetworkInterfaceType.Wireless80211; }
        }

        public static bool GetIsNetworkAvailable()
        {
            return true;
        }
    }
}

namespace Microsoft.Phone.Marketplace
{
    /// <summary>The store's licence: this is never a bought copy, so it is always a trial.</summary>
    public sealed class LicenseInformation
    {
        public bool IsTrial()
        {
            return true;
        }
    }
}

// Stand-in for the Windows Phone 7 platform's services, plain: the designer flag, the settings
// dictionary (kept in a file of the app's isolated store), the phone's HttpUtility (forwarding to
// WebUtility), a network that is always there and a store licence that is always a trial.
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;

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
        // The file keeps each setting's key, its value's type and the value as that type's
        // DataContractSerializer writes it, so that it reads back as the same type.
        private const string FileName = "__ApplicationSettings.xml";
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private bool loaded;

        public static IsolatedStorageSettings ApplicationSettings { get; } = new IsolatedStorageSettings();

        public object this[string key]
        {
            get { lock (values) return Values[key]; }
            set { lock (values) Values[key] = value; }
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            object stored;
            lock (values)
                if (Values.TryGetValue(key, out stored))
                {
                    value = (T)stored;
                    return true;
                }
            value = default(T);
            return false;
        }

        public bool Contains(string key)
        {
            lock (values) return Values.ContainsKey(key);
        }

        public bool Remove(string key)
        {
            lock (values) return Values.Remove(key);
        }

        public void Clear()
        {
            lock (values) Values.Clear();
        }

        public void Save()
        {
            var entries = new Dictionary<string, KeyValuePair<string, string>>();
            lock (values)
                foreach (var setting in Values)
                {
                    var type = setting.Value == null ? null : setting.Value.GetType();
                    var text = new StringWriter();
                    if (type != null)
                        using (var writer = XmlWriter.Create(text)) new DataContractSerializer(type).WriteObject(writer, setting.Value);
                    entries[setting.Key] = new KeyValuePair<string, string>(type == null ? null : type.AssemblyQualifiedName, text.ToString());
                }
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var stream = store.OpenFile(FileName, FileMode.Create, FileAccess.Write))
                new DataContractSerializer(entries.GetType()).WriteObject(stream, entries);
        }

        /// <summary>The host drops what is held in memory, as a new launch of the app would: the next use reads the file again.</summary>
        public void Unload()
        {
            lock (values)
            {
                values.Clear();
                loaded = false;
            }
        }

        /// <summary>The settings, read from the file at their first use.</summary>
        private Dictionary<string, object> Values
        {
            get
            {
                if (loaded) return values;
                loaded = true;
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                    if (store.FileExists(FileName))
                        using (var stream = store.OpenFile(FileName, FileMode.Open, FileAccess.Read))
                            foreach (var entry in (Dictionary<string, KeyValuePair<string, string>>)new DataContractSerializer(typeof(Dictionary<string, KeyValuePair<string, string>>)).ReadObject(stream))
                                values[entry.Key] = entry.Value.Key == null ? null
                                    : new DataContractSerializer(Type.GetType(entry.Value.Key, true)).ReadObject(XmlReader.Create(new StringReader(entry.Value.Value)));
                return values;
            }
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
        private static bool trial = true;

        public bool IsTrial()
        {
            return trial;
        }
    }
}

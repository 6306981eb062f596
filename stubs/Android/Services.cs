// Stands in for Android's system services the app asks for: connectivity, telephony and location.
// Each answers from the device's state (DeviceState).
using System.Collections.Generic;
using System.Linq;

namespace Android.Net
{
    public enum ConnectivityType { Mobile = 0, Wifi = 1 }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(bool connected, bool roaming) { IsConnected = connected; IsRoaming = roaming; }
        public bool IsConnected { get; }
        public bool IsRoaming { get; }
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        // A radio the host never set is not on the device (null), as on a Wi-Fi-only tablet.
        public NetworkInfo GetNetworkInfo(ConnectivityType type) =>
            DeviceState.Networks.TryGetValue(type, out var n) ? n : null;

        /// <summary>The network in use: Wi-Fi when connected, else mobile, else none (null).</summary>
        public NetworkInfo ActiveNetworkInfo =>
            new[] { ConnectivityType.Wifi, ConnectivityType.Mobile }.Select(GetNetworkInfo).FirstOrDefault(n => n != null && n.IsConnected);
    }
}

namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object
    {
        public string Imei => DeviceState.Imei;
    }
}

namespace Android.Locations
{
    public enum Accuracy { Fine = 1, Coarse = 2 }

    public class Criteria : Java.Lang.Object
    {
        public Accuracy Accuracy { get; set; }
    }

    public class Location : Java.Lang.Object
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>Radius in metres: smaller is more precise.</summary>
        public float Accuracy { get; set; }
    }

    public class LocationManager : Java.Lang.Object
    {
        public IList<string> GetProviders(bool enabledOnly) =>
            DeviceState.Providers.Where(p => !enabledOnly || p.Value.Enabled).Select(p => p.Key).ToList();

        public Location GetLastKnownLocation(string provider) =>
            DeviceState.Providers.TryGetValue(provider, out var p) ? p.LastKnown : null;

        /// <summary>For a fine fix, "gps" if it is there; otherwise the first provider; null if none.</summary>
        public string GetBestProvider(Criteria criteria, bool enabledOnly)
        {
            var providers = GetProviders(enabledOnly);
            return criteria.Accuracy == Accuracy.Fine && providers.Contains("gps") ? "gps" : providers.FirstOrDefault();
        }
    }
}

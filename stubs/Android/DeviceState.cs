// Stands in for the Android device itself: what its hardware, radios and build report. The host
// (the example or a test) sets it; the stand-in's Build, managers and services read it.
using System.Collections.Generic;
using Android.Locations;
using Android.Net;

namespace Android
{
    public static class DeviceState
    {
        public static string Serial, Id, Brand, Model;
        public static int SdkInt;

        /// <summary>The IMEI; null for a device without telephony.</summary>
        public static string Imei;

        internal static readonly Dictionary<ConnectivityType, NetworkInfo> Networks = new Dictionary<ConnectivityType, NetworkInfo>();
        internal static readonly Dictionary<string, (bool Enabled, Location LastKnown)> Providers = new Dictionary<string, (bool, Location)>();

        public static void SetNetwork(ConnectivityType type, bool connected, bool roaming = false) =>
            Networks[type] = new NetworkInfo(connected, roaming);

        /// <summary>A location provider ("gps", "network", ...), whether it is on, and its cached fix.</summary>
        public static void SetProvider(string name, bool enabled, Location lastKnown = null) =>
            Providers[name] = (enabled, lastKnown);

        public static void Reset()
        {
            Serial = Id = Brand = Model = Imei = null;
            SdkInt = 0;
            Networks.Clear();
            Providers.Clear();
        }
    }
}

/*
 * Answers network-state questions for shared code by querying the Android connectivity manager
 * afresh on each call. The roaming, mobile and Wi-Fi checks look at one specific network type,
 * IsOnline looks at the active network, and GetConnectionType combines these checks into flag
 * values.
 */
using VelreRa.DependencyServices;
using VelreRa.Helpers;
using Xamarin.Forms;
using Android.Net;
[assembly: Xamarin.Forms.Dependency(typeof(VelreRa.Droid.Services.ConnectivityManagerService))]


namespace VelreRa.Droid.Services
{
    public class ConnectivityManagerService : IConnectivityManagerService
    {
        public bool IsRoaming()
        {
            var cm = (ConnectivityManager)Forms.Context.GetSystemService(Android.Content.Context.ConnectivityService);


            var mobileNetwork = cm.GetNetworkInfo(ConnectivityType.Mobile);

            // Roaming counts only when the mobile network is also connected, and a null network
            // info reads as not roaming.
            var isRoaming = mobileNetwork != null && mobileNetwork.IsRoaming && mobileNetwork.IsConnected;

            return isRoaming;
        }

        public bool IsOnMobileDataConnection()
        {
            var cm = (ConnectivityManager)Forms.Context.GetSystemService(Android.Content.Context.ConnectivityService);

            var mobileNetwork = cm.GetNetworkInfo(ConnectivityType.Mobile);

            return mobileNetwork != null && mobileNetwork.IsConnected;
        }

        public bool IsOnWifiConnection()
        {
            var cm = (ConnectivityManager)Forms.Context.GetSystemService(Android.Content.Context.ConnectivityService);

            var wifiNetwork = cm.GetNetworkInfo(ConnectivityType.Wifi);

            return wifiNetwork != null && wifiNetwork.IsConnected;
        }

        public bool IsOnline()
        {
            var cm = (ConnectivityManager)Forms.Context.GetSystemService(Android.Content.Context.ConnectivityService);

            // A null active network means there is no connection, so the result is offline.
            var activeNetwork = cm.ActiveNetworkInfo;

            var isOnline = activeNetwork != null && activeNetwork.IsConnected;

            return isOnline;
        }

        public ConnectionType GetConnectionType()
        {
            var cm = (ConnectivityManager)Forms.Context.GetSystemService(Android.Content.Context.ConnectivityService);

            var connectionType = ConnectionType.None;

            NetworkInfo wifi = cm.GetNetworkInfo(ConnectivityType.Wifi);
            NetworkInfo mobile = cm.GetNetworkInfo(ConnectivityType.Mobile);


            // Connected Wi-Fi wins and is returned alone even when mobile data is also up, so Wifi
            // is never combined with other flags.
            if (wifi != null && wifi.IsConnected)
            {
                connectionType = ConnectionType.Wifi;

                return connectionType;
            }
            else if (mobile != null && mobile.IsConnected)
            {
                // Flags are ORed onto None: a connected roaming mobile network yields Mobile |
                // Roaming, and a home mobile network yields just Mobile.
                connectionType = connectionType | ConnectionType.Mobile;

                if (mobile.IsRoaming)
                {
                    connectionType = connectionType | ConnectionType.Roaming;
                }

                return connectionType;
            }
            else
            {
                // When neither network is connected, or neither is reported, the result is None.
                return connectionType;
            }
        }
    }
}

/*
 * Queries the device's network state: roaming, mobile data, Wi-Fi, online, and the connection
 * kinds as ConnectionType flags.
 */
using VelreRa.Helpers;

namespace VelreRa.DependencyServices
{
    public interface IConnectivityManagerService
    {
        bool IsRoaming();
        bool IsOnMobileDataConnection();
        bool IsOnWifiConnection();
        bool IsOnline();
        ConnectionType GetConnectionType();
    }
}

/*
 * Describes the device and the app through settable properties; GetInfo returns an IDeviceInfo,
 * and callers read the values from that result.
 */
using VelreRa.Helpers;

namespace VelreRa.DependencyServices
{
    public interface IDeviceInfo
    {
        string DeviceUuid { get; set; }
        string Brand { get; set; }
        string Model { get; set; }
        string OsVersion { get; set; }
        Platform PlatformId { get; set; }
        string Language { get; set; }
        string ApplicationVersion { get; set; }

        IDeviceInfo GetInfo();
    }
}

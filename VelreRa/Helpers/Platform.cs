/*
 * Platform identifiers for IDeviceInfo.PlatformId; Android, value 0, is the only member.
 */
namespace VelreRa.Helpers
{
    public enum Platform
    {
        Android
    }
}

/*
 * Returns the device's IMEI as a string.
 */
namespace VelreRa.DependencyServices
{
    public interface IServiceImei
    {
        string GetImei();
    }
}

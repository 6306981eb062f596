/*
 * Turns the back button off (true) or on again (false).
 */
namespace VelreRa.DependencyServices
{
    public interface IHardwareService
    {
        void DisableBackButton(bool disable);
    }
}

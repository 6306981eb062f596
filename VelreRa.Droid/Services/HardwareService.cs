using VelreRa.DependencyServices;
[assembly: Xamarin.Forms.Dependency(typeof(VelreRa.Droid.Services.HardwareService))]

namespace VelreRa.Droid.Services
{
    /// <summary>
    /// Turns the hardware back button off and on; MainActivity.OnBackPressed obeys the flag.
    /// </summary>
    public class HardwareService : IHardwareService
    {
        public static bool IsBackButtonDisabled { get; private set; }

        public void DisableBackButton(bool disable)
        {
            IsBackButtonDisabled = disable;
        }
    }
}

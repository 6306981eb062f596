using Android.OS;
using VelreRa.Droid.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace VelreRa.Droid
{
    /// <summary>
    /// The app's start: sets Xamarin.Forms going (Forms.Context, services, renderers).
    /// </summary>
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Forms.Init(this, savedInstanceState);
        }

        /// <summary>
        /// Ignored while the back button is disabled (HardwareService).
        /// </summary>
        public override void OnBackPressed()
        {
            if (!HardwareService.IsBackButtonDisabled)
            {
                base.OnBackPressed();
            }
        }
    }
}

/*
 * Reads the device IMEI from the telephony service for shared code.
 */
using Android.App;
using Android.Content;
using Android.Telephony;
using Xamarin.Forms;
using VelreRa.DependencyServices;
using Device = Xamarin.Forms.Device;
[assembly: Xamarin.Forms.Dependency(typeof(VelreRa.Droid.Services.ServiceImei))]

namespace VelreRa.Droid.Services
{
    public class ServiceImei : IServiceImei
    {
        public string GetImei()
        {
            // Any exception while getting the service or reading the value makes the method return
            // null instead of throwing.
            try
            {
                TelephonyManager tManager = (TelephonyManager)Forms.Context.GetSystemService(Context.TelephonyService);
                return tManager.Imei;
            }
            catch
            {
                return null;
            }
        }
    }
}

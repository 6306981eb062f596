/*
 * Reports the installed app's version name and version code from the package manager, looking up
 * the package info again on each call.
 */
using VelreRa.DependencyServices;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.OS;
[assembly: Xamarin.Forms.Dependency(typeof(VelreRa.Droid.Services.Version_Android))]

namespace VelreRa.Droid.Services
{
    /// <summary>
    /// Implementing <see cref="IAppVersion"/>
    /// </summary>
    public class Version_Android : IAppVersion
    {
        public string GetVersion()
        {
            
            Context context = Application.Context;
            PackageManager manager = context.PackageManager;
            // Unlike the version lookup in the device info provider, there is no catch here, so a
            // failed lookup throws to the caller.
            PackageInfo info = manager.GetPackageInfo(context.PackageName, 0);
            return info.VersionName;
        }

        public int GetBuild()
        {
            Context context = Application.Context;
            PackageManager manager = context.PackageManager;
            PackageInfo info = manager.GetPackageInfo(context.PackageName, 0);
            return info.VersionCode;
        }

       
    }

}

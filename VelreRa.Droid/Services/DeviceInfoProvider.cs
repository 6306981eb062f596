/*
 * Collects identifying details of the device and the app into a new IDeviceInfo. It reads the
 * build properties, the default locale and the installed package's version name.
 */
using System;
using Android;
using Android.Telephony;
using Android.OS;
using Android.Content;
using VelreRa.DependencyServices;
using VelreRa.Models;
using VelreRa.Helpers;
using Android.App;
using Java.Lang;
using Application = Android.App.Application;
using Java.Util;
[assembly: Xamarin.Forms.Dependency(typeof(VelreRa.Droid.Services.DeviceInfoProvider))]

namespace VelreRa.Droid.Services
{
    public class DeviceInfoProvider : IDeviceInfo
    {
        public string DeviceUuid { get; set; }
        public string Brand { get; set; }
        public string Model { get; set; }
        public string OsVersion { get; set; }
        public Platform PlatformId { get; set; }
        public string Language { get; set; }
        public string ApplicationVersion { get; set; }

        /// <summary>
        /// Retorna los datos del dispositivo de manera ordenada.
        /// </summary>
        public IDeviceInfo GetInfo()
        {
            // A fresh instance is filled and returned, and the properties of the instance this is
            // called on stay unchanged.
            IDeviceInfo deviceInfo = new DeviceInfoProvider();
            var uuid = Build.Serial;
            // A blank serial and a serial that is literally "unknown" both fall back to the build
            // id.
            uuid = string.IsNullOrWhiteSpace(uuid) ? "unknown" : uuid;
            deviceInfo.DeviceUuid = uuid == "unknown" ? Build.Id : uuid; // build id si no existe el serial
            deviceInfo.Brand = Build.Brand;
            deviceInfo.Model = Build.Model;
            // The OS version is the API level as text, for example "28", not a release name.
            deviceInfo.OsVersion = ((int)Build.VERSION.SdkInt).ToString();
            deviceInfo.PlatformId = Platform.Android;
            // The locale string is lowercased, so a default of es_MX gives "es_mx".
            deviceInfo.Language = Locale.Default.ToString().ToLower();
            deviceInfo.ApplicationVersion = GetVersionNumber(Application.Context);
            return deviceInfo;
        }

        /// <summary>
        /// Retorna la versión de la aplicación
        /// </summary>
        public string GetVersionNumber(Context context)
        {
            // Any failure while looking up the package leaves this "0" default, and a null
            // VersionName is returned as null.
            var version = "0";
            try
            {
                var info = context.PackageManager.GetPackageInfo(context.PackageName, 0); 
                version = info.VersionName;
            }
            catch { }
            return version;
        }
       
    }
}

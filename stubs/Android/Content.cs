// Stands in for Android's app model: Context and its system services, the package manager (which
// reads VelreRa.Droid's AndroidManifest.xml, copied next to the program), Application, Activity, Bundle,
// Build, AlertDialog and Xamarin.Android's ResourceIdManager.
using System;
using System.IO;
using System.Xml.Linq;
using Android.Content.PM;
using Android.Locations;
using Android.Net;
using Android.Telephony;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity", LocationService = "location", TelephonyService = "phone";

        public virtual string PackageName => (string)PackageManager.Manifest.Attribute("package");

        public PackageManager PackageManager { get; } = new PackageManager();

        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case ConnectivityService: return new ConnectivityManager();
                case LocationService: return new LocationManager();
                // A device without telephony has no telephony service.
                case TelephonyService: return DeviceState.Imei == null ? null : new TelephonyManager();
                default: return null;
            }
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) => Which = which;
        public int Which { get; }
    }
}

namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        static XElement manifest;
        static readonly XNamespace A = "http://schemas.android.com/apk/res/android";

        internal static XElement Manifest =>
            manifest ?? (manifest = XElement.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")));

        /// <summary>Only this app is installed: any other name is not found.</summary>
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            // The flags argument is ignored in this stub, while on Android it selects which extra
            // parts of the package info are filled in.
            if (packageName == null || packageName != (string)Manifest.Attribute("package"))
                throw new NameNotFoundException(packageName);
            return new PackageInfo
            {
                VersionName = (string)Manifest.Attribute(A + "versionName"),
                VersionCode = (int)Manifest.Attribute(A + "versionCode"),
            };
        }

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
        public int VersionCode { get; internal set; }
    }
}

namespace Android.App
{
    using Android.Content;
    using Android.OS;

    public static class Application
    {
        /// <summary>The running app's context: the started activity.</summary>
        public static Context Context { get; internal set; }
    }

    public class Activity : Context
    {
        public bool IsFinishing { get; private set; }

        /// <summary>
        /// Finish only marks the activity as finishing here, while on Android it also goes on to
        /// close and destroy the activity.
        /// </summary>
        public void Finish() => IsFinishing = true;

        /// <summary>What Android does to start an activity: the host calls it.</summary>
        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        /// <summary>
        /// This stub makes the started activity the application context, while Xamarin.Android's
        /// Application.Context is the app-wide context, not an activity.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState) => Application.Context = this;

        /// <summary>Back pressed: by default the activity finishes.</summary>
        public virtual void OnBackPressed() => Finish();
    }

    /// <summary>A dialog; the shown one is <see cref="Current"/>, where the user (host) clicks it.</summary>
    public class AlertDialog : Java.Lang.Object
    {
        public static AlertDialog Current { get; private set; }

        public string Title { get; private set; }
        public bool Cancelable { get; private set; } = true;
        public string[] Items { get; private set; }
        public string PositiveButtonText { get; private set; }
        EventHandler<DialogClickEventArgs> itemClicked, positiveClicked;

        public bool IsShowing => Current == this;
        public void Show() => Current = this;
        public void Dismiss() { if (Current == this) Current = null; }

        public void ClickItem(int which) => Click(itemClicked, which);
        public void ClickPositiveButton() => Click(positiveClicked, -1);

        // A click runs the handler, then the dialog closes.
        void Click(EventHandler<DialogClickEventArgs> handler, int which)
        {
            if (!IsShowing) throw new InvalidOperationException("The dialog is not shown.");
            handler?.Invoke(this, new DialogClickEventArgs(which));
            Dismiss();
        }

        public class Builder
        {
            readonly AlertDialog dialog = new AlertDialog();

            /// <summary>
            /// The context is ignored in this stub, while Android uses it to build and theme the
            /// dialog.
            /// </summary>
            public Builder(Context context) { }

            public Builder SetTitle(string title) { dialog.Title = title; return this; }
            public Builder SetCancelable(bool cancelable) { dialog.Cancelable = cancelable; return this; }

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Items = items;
                dialog.itemClicked = handler;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.PositiveButtonText = text;
                dialog.positiveClicked = handler;
                return this;
            }

            public AlertDialog Create() => dialog;
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public static class Build
    {
        public static string Serial => DeviceState.Serial;
        public static string Id => DeviceState.Id;
        public static string Brand => DeviceState.Brand;
        public static string Model => DeviceState.Model;

        public static class VERSION
        {
            public static int SdkInt => DeviceState.SdkInt;
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        // The app is the only owner of resources here, so its generated ids are already final.
        public static void UpdateIdValues() { }
    }
}

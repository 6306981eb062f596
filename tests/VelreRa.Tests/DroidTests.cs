/*
 * Runs the Android head's dependency services, back button handling and rounded image renderer
 * against a simulated device whose state each test sets through DeviceState. Every test starts
 * from AppStart.Run, which clears that state and creates the main activity, so services resolved
 * through DependencyService see only what the test configured. The connectivity, device info,
 * location, IMEI and SQLite cases vary one input per row. The action sheet tests click the shown
 * dialog and then await the returned task. Process-wide state such as the current culture and
 * environment variables is put back in finally blocks.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Locations;
using Android.Net;
using Android.Views;
using VelreRa.Controls;
using VelreRa.DependencyServices;
using VelreRa.Droid;
using VelreRa.Droid.Services;
using VelreRa.Helpers;
using Xamarin.Forms;
using Xunit;
using Platform = Xamarin.Forms.Platform.Android.Platform;

namespace VelreRa.Tests
{
    /// <summary>Starts the Android head as Android would, on a device with no state set yet.</summary>
    static class AppStart
    {
        public static MainActivity Run()
        {
            // Cleared first so that nothing from an earlier test leaks into the activity being
            // created.
            DeviceState.Reset();
            var activity = new MainActivity();
            // A null bundle is a first launch with no saved instance state.
            activity.PerformCreate(null);
            return activity;
        }
    }

    // The Android head's services and renderer, on device state each test sets.
    [Collection("Android")]
    public class DroidTests
    {
        static MainActivity Start() => AppStart.Run();

        [Theory]
        [InlineData(true, true, false, ConnectionType.Wifi)]
        [InlineData(false, true, false, ConnectionType.Mobile)]
        [InlineData(false, true, true, ConnectionType.Mobile | ConnectionType.Roaming)]
        [InlineData(false, false, true, ConnectionType.None)]
        [InlineData(false, null, false, ConnectionType.None)] // no mobile radio: a Wi-Fi-only tablet
        public void Connectivity_FollowsTheConnectedNetworks(bool wifi, bool? mobile, bool roaming, ConnectionType expected)
        {
            // Wi-Fi wins when both links are up, and a roaming mobile link adds the Roaming flag
            // to Mobile. Roaming on a disconnected mobile link still gives None.
            Start();
            DeviceState.SetNetwork(ConnectivityType.Wifi, wifi);
            // Skipped for the null row, so that device has no mobile network at all rather than a
            // disconnected one.
            if (mobile.HasValue)
                DeviceState.SetNetwork(ConnectivityType.Mobile, mobile.Value, roaming);
            var service = DependencyService.Get<IConnectivityManagerService>();

            Assert.Equal(expected, service.GetConnectionType());
            Assert.Equal(wifi || mobile == true, service.IsOnline());
            Assert.Equal(wifi, service.IsOnWifiConnection());
            Assert.Equal(mobile == true, service.IsOnMobileDataConnection());
            // Roaming counts only while mobile data is connected, never for Wi-Fi alone.
            Assert.Equal(mobile == true && roaming, service.IsRoaming());
        }

        [Theory]
        [InlineData("R58M123ABC", "R58M123ABC")]
        [InlineData(" ", "QP1A.190711")]
        [InlineData("unknown", "QP1A.190711")]
        public void DeviceInfo_DescribesTheDevice(string serial, string uuid)
        {
            Start();
            // A blank serial or "unknown" is not used, and DeviceUuid falls back to Id, as the
            // second and third rows expect.
            DeviceState.Serial = serial;
            DeviceState.Id = "QP1A.190711";
            DeviceState.Brand = "samsung";
            DeviceState.Model = "SM-A505F";
            DeviceState.SdkInt = 29;
            var culture = CultureInfo.CurrentCulture;
            // Language is taken from the current culture, so it is set here and restored in
            // finally to keep other tests on their own culture.
            CultureInfo.CurrentCulture = new CultureInfo("es-ES");
            try
            {
                var info = DependencyService.Get<IDeviceInfo>().GetInfo();

                Assert.Equal(uuid, info.DeviceUuid);
                Assert.Equal("samsung", info.Brand);
                Assert.Equal("SM-A505F", info.Model);
                // The OS version is the SDK level written as text.
                Assert.Equal("29", info.OsVersion);
                Assert.Equal(Helpers.Platform.Android, info.PlatformId);
                // es-ES comes back in lower case with an underscore.
                Assert.Equal("es_es", info.Language);
                Assert.Equal("1.0", info.ApplicationVersion);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Reports a different package name so that looking up this app's package info fails.
        /// </summary>
        class OtherAppContext : Context
        {
            public override string PackageName => "com.example.other";
        }

        [Fact]
        public void DeviceInfo_VersionNumberIsZeroWhenThePackageLookupThrows()
        {
            Start();
            // The failure is caught and the version number reads "0".
            Assert.Equal("0", new DeviceInfoProvider().GetVersionNumber(new OtherAppContext()));
        }

        [Fact]
        public async Task ActionSheet_CompletesWithTheClickedItem()
        {
            Start();
            string clicked = null;
            // The callbacks record which path ran, and the returned task completes only when the
            // dialog closes.
            var task = DependencyService.Get<IExtendedActionSheetService>()
                .DisplayActionSheet("Photo", "Cancel", () => clicked = "cancel", item => clicked = item, "Camera", "Gallery");

            // The sheet is shown before DisplayActionSheet first awaits.
            var dialog = AlertDialog.Current;
            Assert.Equal("Photo", dialog.Title);
            Assert.Equal(new[] { "Camera", "Gallery" }, dialog.Items);
            // Cancel sits on the positive button and the dialog is not cancelable, so an outside
            // tap cannot dismiss it; the back button is also disabled while it shows.
            Assert.Equal("Cancel", dialog.PositiveButtonText);
            Assert.False(dialog.Cancelable);
            Assert.True(HardwareService.IsBackButtonDisabled);
            // Index 1 is Gallery, and both the item callback and the task result receive the
            // item's text.
            dialog.ClickItem(1);
            // The timeout makes a task that never completes fail the test instead of hanging it.
            var reference = await task.WaitAsync(TimeSpan.FromSeconds(5));

            Assert.Equal("Gallery", clicked);
            Assert.Equal("Gallery", reference.DialogResult);
            Assert.True(reference.IsDismissedByUser);
            Assert.False(dialog.IsShowing);
        }

        [Fact]
        public async Task ActionSheet_CompletesOnCancel()
        {
            Start();
            var cancelled = false;
            var task = DependencyService.Get<IExtendedActionSheetService>()
                .DisplayActionSheet("Photo", "Cancel", () => cancelled = true, null, "Camera");

            // The positive button carries Cancel, so this click takes the cancel path.
            AlertDialog.Current.ClickPositiveButton();
            var reference = await task.WaitAsync(TimeSpan.FromSeconds(5));

            Assert.True(cancelled);
            Assert.Equal("", reference.DialogResult);
            Assert.True(reference.IsDismissedByUser);
            // No dialog is current once it has closed.
            Assert.Null(AlertDialog.Current);
        }

        [Fact]
        public void BackButton_IsIgnoredWhileDisabled()
        {
            var activity = Start();
            var hardware = DependencyService.Get<IHardwareService>();

            // While the button is disabled, back is swallowed and the activity does not finish.
            hardware.DisableBackButton(true);
            activity.OnBackPressed();
            Assert.False(activity.IsFinishing);

            hardware.DisableBackButton(false);
            activity.OnBackPressed();
            Assert.True(activity.IsFinishing);
        }

        [Fact]
        public async Task Location_IsTheMostAccurateFixOfTheEnabledProviders()
        {
            Start();
            // A lower Accuracy means a tighter fix, so network's 8 beats gps's 25. passive's 1 is
            // ignored because that provider is disabled, and fused is enabled but has no cached
            // fix.
            DeviceState.SetProvider("gps", true, new Location { Latitude = 40.41, Longitude = -3.70, Accuracy = 25 });
            DeviceState.SetProvider("network", true, new Location { Latitude = 40.42, Longitude = -3.71, Accuracy = 8 });
            DeviceState.SetProvider("passive", false, new Location { Latitude = 1, Longitude = 1, Accuracy = 1 });
            DeviceState.SetProvider("fused", true);

            var location = await DependencyService.Get<IGeolocationService>().GetCurrentLocationAsync();

            // Only latitude and longitude come back, as a tuple.
            Assert.Equal(Tuple.Create(40.42, -3.71), location);

            // No enabled provider has a cached fix yet: no location.
            DeviceState.SetProvider("gps", true);
            DeviceState.SetProvider("network", true);
            Assert.Null(await DependencyService.Get<IGeolocationService>().GetCurrentLocationAsync());
        }

        [Theory]
        [InlineData("356938035643809")]
        [InlineData(null)] // no telephony
        public void Imei_IsTheDevicesOrNull(string imei)
        {
            Start();
            DeviceState.Imei = imei;
            // The service returns the device value unchanged, null included.
            Assert.Equal(imei, DependencyService.Get<IServiceImei>().GetImei());
        }

        [Fact]
        public void Sqlite_ConnectionsShareTheAppDatabase()
        {
            Start();
            var home = Environment.GetEnvironmentVariable("HOME");
            var documents = Environment.GetEnvironmentVariable("XDG_DOCUMENTS_DIR");
            var temp = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(System.IO.Path.Combine(temp, "Documents"));
            // HOME points at the temp directory and XDG_DOCUMENTS_DIR is cleared, so the documents
            // folder and the database file land under temp/Documents, where the file check looks.
            Environment.SetEnvironmentVariable("HOME", temp);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", null);
            try
            {
                var sqlite = DependencyService.Get<ISqlLite>();
                using (var db = sqlite.GetConnection())
                {
                    db.Execute("CREATE TABLE Note (Id INTEGER PRIMARY KEY, Text TEXT)");
                    // The parameter binds by position to the ? placeholder.
                    db.Execute("INSERT INTO Note (Text) VALUES (?)", "hola");
                }
                using (var db = sqlite.GetConnection())
                    Assert.Equal("hola", db.ExecuteScalar<string>("SELECT Text FROM Note"));
                Assert.True(File.Exists(System.IO.Path.Combine(temp, "Documents", "EvvidexApp.db")));
            }
            finally
            {
                Environment.SetEnvironmentVariable("HOME", home);
                Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", documents);
                // The variables are restored before the delete so that later tests stay off the
                // temp path.
                Directory.Delete(temp, true);
            }
        }

        [Fact]
        public void AppVersion_IsTheManifests()
        {
            Start();
            var version = DependencyService.Get<IAppVersion>();
            Assert.Equal("1.0", version.GetVersion());
            // The version name and the build number are read separately.
            Assert.Equal(1, version.GetBuild());
        }

        [Theory]
        [InlineData(17, LayerType.Software)]
        [InlineData(30, LayerType.None)]
        public void RoundedImage_IsDrawnClippedToABorderedCircle(int sdk, LayerType layer)
        {
            Start();
            // The SDK level picks the layer type: 17 draws in a software layer and 30 needs none.
            DeviceState.SdkInt = sdk;
            var renderer = Platform.CreateRenderer(new RoundedImage());
            // The centre (100,75) is the middle of the 200 by 150 bounds, and the radius 70 is 5
            // under half the shorter side.
            renderer.Layout(0, 0, 200, 150);
            var canvas = new Canvas();
            // The canvas logs its calls: the image is drawn clipped to the circle, then the circle
            // is stroked with a 3 px antialiased border.
            renderer.Draw(canvas);

            Assert.Equal(layer, renderer.LayerType);
            Assert.Equal(new[]
            {
                "image 200x150 clipped to circle(100,75,70)",
                "circle(100,75,70) stroke 3px #FF505051 antialias",
            }, canvas.Log);
        }
    }
}

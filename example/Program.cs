// The host's part for the three parts of the program: an Android device and its start, then the grid.
using System;
using System.IO;
using Android;
using Android.App;
using Android.Graphics;
using Android.Locations;
using Android.Net;
using VelreRa.Controls;
using VelreRa.DependencyServices;
using VelreRa.Droid;
using Xamarin.Forms;

DeviceState.Serial = "R58M123ABC";
DeviceState.Brand = "samsung";
DeviceState.Model = "SM-A505F";
DeviceState.SdkInt = 29;
DeviceState.Imei = "356938035643809";
// Wi-Fi is present but down, while mobile data is up and roaming.
DeviceState.SetNetwork(ConnectivityType.Wifi, connected: false);
DeviceState.SetNetwork(ConnectivityType.Mobile, connected: true, roaming: true);
// Adds an enabled GPS provider with a cached fix, which the location lookup below can return.
DeviceState.SetProvider("gps", true, new Location { Latitude = 40.4168, Longitude = -3.7038, Accuracy = 12 });
// DoNotVerify returns the path even when the folder is missing; creating it here makes sure it
// exists for code that writes there.
Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));

// Stands for Android starting the activity, so OnCreate's Forms.Init sets Forms.Context, the
// platform services and the renderer registry. It must come before every DependencyService.Get and
// CreateRenderer call below.
new MainActivity().PerformCreate(null);

var connectivity = DependencyService.Get<IConnectivityManagerService>();
Console.WriteLine($"online: {connectivity.IsOnline()}, connection: {connectivity.GetConnectionType()}");
var info = DependencyService.Get<IDeviceInfo>().GetInfo();
Console.WriteLine($"device: {info.DeviceUuid} {info.Brand} {info.Model} API {info.OsVersion} {info.PlatformId} {info.Language} app {info.ApplicationVersion}");
var version = DependencyService.Get<IAppVersion>();
Console.WriteLine($"version: {version.GetVersion()} build {version.GetBuild()}");
Console.WriteLine($"imei: {DependencyService.Get<IServiceImei>().GetImei()}");
Console.WriteLine($"location: {await DependencyService.Get<IGeolocationService>().GetCurrentLocationAsync()}");
using (var db = DependencyService.Get<ISqlLite>().GetConnection())
    Console.WriteLine($"sqlite: {db.DatabasePath}");

var sheet = DependencyService.Get<IExtendedActionSheetService>()
    .DisplayActionSheet("Photo", "Cancel", null, item => Console.WriteLine($"clicked: {item}"), "Camera", "Gallery");
// Taps the first option, Camera, on the sheet just shown; this happens before the task is awaited,
// so that the task can complete.
AlertDialog.Current.ClickItem(0);
Console.WriteLine($"action sheet result: {(await sheet).DialogResult}");

// Gets the renderer registered for RoundedImage, lays it out at 200 by 150 and records on the
// canvas what it draws.
var renderer = Xamarin.Forms.Platform.Android.Platform.CreateRenderer(new RoundedImage());
renderer.Layout(0, 0, 200, 150);
var canvas = new Canvas();
renderer.Draw(canvas);
Console.WriteLine("rounded image: " + string.Join("; ", canvas.Log));

// Initializes the grid library before the first DataGridView is made.
DevExpress.XamarinForms.DataGrid.Initializer.Init();
var grid = new DevExpress.XamarinForms.DataGrid.DataGridView {
    ItemsSource = new[] {
        new { Product = "Olive oil", Country = "Spain", Price = 12 },
        new { Product = "Cheese", Country = "France", Price = 9 },
        new { Product = "Ham", Country = "Spain", Price = 30 },
    }
};
var gridView = NativeView.GridNativeView.Attach(grid);
Console.WriteLine("grid:\n" + gridView.Picture);
// Only rows with a Price above 10 remain: Olive oil (12) and Ham (30).
grid.FilterString = "[Price] > 10";
Console.WriteLine($"grid filtered by {grid.FilterString}:\n" + gridView.Picture);

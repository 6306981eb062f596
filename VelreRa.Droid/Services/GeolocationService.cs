/*
 * Reports the device location as a latitude and longitude pair, using only locations the Android
 * providers have already cached; no new fix is requested. Among the enabled providers, the cached
 * location with the smallest accuracy radius is chosen.
 */
using System;
using Android.Content;
using Android.Locations;
using VelreRa.DependencyServices;
using Xamarin.Forms;
using System.Threading.Tasks;
using Android.OS;
[assembly: Xamarin.Forms.Dependency(typeof(VelreRa.Droid.Services.GeolocationService))]

namespace VelreRa.Droid.Services
{
    public class GeolocationService : IGeolocationService
    {
        private readonly LocationManager locationManager;

        public GeolocationService()
        {

            // The manager is looked up once at construction through the Forms context and is
            // reused by every call.
            locationManager = Forms.Context.GetSystemService(Context.LocationService) as LocationManager;
           

        }

        /// <summary>
        /// Retornar la localización actual
        /// </summary>
        /// <returns></returns>
        public async Task<Tuple<double, double>> GetCurrentLocationAsync()
        {
            var locationProvider = locationManager.GetBestProvider(new Criteria() { Accuracy = Accuracy.Fine }, true);
            var lastKnownLocation = await GetLastKnownLocation();
            // Null is returned when no enabled provider has a cached location.
            if (lastKnownLocation == null)
                return null;

            // Item1 holds the latitude and Item2 holds the longitude.
            var result = new Tuple<double, double>(lastKnownLocation.Latitude, lastKnownLocation.Longitude);
            return await Task.FromResult(result);
        }

        /// <summary>
        /// Obteniendo la última
        /// localización conocida desde el GPS
        /// </summary>
        /// <returns></returns>
        private async Task<Location> GetLastKnownLocation()
        {
            try
            {
                var providers = locationManager.GetProviders(true);
                Location bestLocation = null;
                foreach (var provider in providers)
                {
                    var givenLocation = locationManager.GetLastKnownLocation(provider);
                    if (givenLocation == null)
                        continue;
                    // A lower Accuracy value means a smaller error radius in meters, so 10 beats
                    // 50; the first non-null location seeds the comparison.
                    if (bestLocation == null || givenLocation.Accuracy < bestLocation.Accuracy)
                        bestLocation = givenLocation;
                }
                return bestLocation;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }
}

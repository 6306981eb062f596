/*
 * Gets the current location asynchronously as a pair of doubles.
 */
using System;
using System.Threading.Tasks;

namespace VelreRa.DependencyServices
{
    public interface IGeolocationService
    {
        Task<Tuple<double, double>> GetCurrentLocationAsync();
    }
}

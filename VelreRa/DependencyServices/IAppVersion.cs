/*
 * Reports the app's version as a string and its build as a number.
 */
namespace VelreRa.DependencyServices
{
    public interface IAppVersion
    {
        string GetVersion();
        int GetBuild();
    }
}

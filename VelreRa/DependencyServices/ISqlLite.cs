/*
 * Supplies a SQLite.SQLiteConnection, which the example disposes after use.
 */
namespace VelreRa.DependencyServices
{
    public interface ISqlLite
    {
        SQLite.SQLiteConnection GetConnection();
    }
}

/*
 * Opens a SQLite connection to a database file in the app's personal folder.
 */
using System;
using System.IO;
using VelreRa.DependencyServices;
[assembly: Xamarin.Forms.Dependency(typeof(VelreRa.Droid.Services.SqliteService))]

namespace VelreRa.Droid.Services
{
    public class SqliteService : ISqlLite
    {

        public SQLite.SQLiteConnection GetConnection()
        {
           // base de datos
            string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal); 
            var path = Path.Combine(documentsPath, "EvvidexApp.db");

            // Each call opens a new connection to the same file, and nothing here closes it.
            return new SQLite.SQLiteConnection(path);
        }
    }
}

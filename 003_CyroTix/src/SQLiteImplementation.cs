using System.IO;
using SQLite;

using CyroTix.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(SQLiteImplementation))]
namespace CyroTix.Droid
{
    /// <summary>
    /// The local database file, kept in the app's files folder next to the Forms properties.
    /// </summary>
    public class SQLiteImplementation : CyroTix.ISQLite
    {
        public SQLiteConnection GetConnection()
        {
            var path = Path.Combine(Xamarin.Forms.Forms.Context.FilesDir.AbsolutePath, "CyroTix.db3");
            return new SQLiteConnection(path);
        }
    }
}

/*
 * Declares a platform service that supplies a SQLite connection.
 */
using SQLite;

namespace CyroTix
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }
}

/*
 * Contract that each platform implements to give shared code an SQLite connection.
 */
using SQLite;

namespace XamarinForms.SQLite.SQLite
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }
}

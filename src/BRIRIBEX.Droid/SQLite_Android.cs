/*
 * Supplies the Android SQLite connection for shared code that asks Xamarin.Forms'
 * DependencyService for ISQLite; the assembly attribute registers it.
 */
using System;
using System.IO;
using XamarinForms.SQLite.SQLite;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using SQLite;
using Environment = System.Environment;

[assembly: Xamarin.Forms.Dependency(typeof(XamarinForms.SQLite.Droid.SQLite.SQLite_Android))]

namespace XamarinForms.SQLite.Droid.SQLite
{
    public class SQLite_Android : ISQLite
    {
        public SQLite_Android()
        {

        }
        /// <summary>
        /// Each call opens a new connection to MySQLiteDB.db3 in the personal documents folder, and
        /// the caller owns it. The true argument makes sqlite-net store DateTime values as ticks.
        /// </summary>
        public global::SQLite.SQLiteConnection GetConnection()
        {
            var sqliteFilename = "MySQLiteDB.db3";
            string documentsPath = System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments); // Documents folder
            var libraryPath = Path.Combine(documentsPath, sqliteFilename);
            // Create the connection
            var conn = new global::SQLite.SQLiteConnection(libraryPath, true);
            // Return the database connection 
            return conn;
        }
    }
}

using System;
using System.IO;

namespace AppControlloBiglietti.Data
{
    /// <summary>
    /// Location and open mode of the local SQLite file.
    /// </summary>
    public static class Constants
    {
        public const string DatabaseFilename = "Calrotrodataabb.db3";

        /// <summary>
        /// SharedCache lets the connections opened by each repository share one cache.
        /// </summary>
        public const SQLite.SQLiteOpenFlags Flags =
            // open the database in read/write mode
            SQLite.SQLiteOpenFlags.ReadWrite |
            // create the database if it doesn't exist
            SQLite.SQLiteOpenFlags.Create |
            // enable multi-threaded database access
            SQLite.SQLiteOpenFlags.SharedCache;

        /// <summary>
        /// The file lives in the per-app local data folder.
        /// </summary>
        public static string DatabasePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DatabaseFilename);
    }
}

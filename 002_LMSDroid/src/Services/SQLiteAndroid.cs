/*
 * Opens a new SQLite-net connection to LmsSQLite.db3 in the documents folder, creating the file if
 * it is absent; true stores DateTime values as ticks.
 */
using System;
using System.IO;
using LMS.Interfaces;
using SQLite;

namespace LMS.Droid.Services
{
    public class SQLiteAndroid : ISQLite
    {
        public SQLiteConnection GetConnection()
        {
            const string sqliteFilename = "LmsSQLite.db3";

            string personalFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

            string path = Path.Combine(personalFolder, sqliteFilename);

            return new SQLiteConnection(path, true);
        }
    }
}

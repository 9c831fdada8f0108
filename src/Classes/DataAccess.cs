/*
 * Runs SQL against one SQLite file in the user's Personal folder. The first time any connection is
 * asked for, it builds that file from a schema embedded in the assembly. Every query path goes
 * through the Connection property, so CreateDatabaseIfMissing always runs before a connection
 * exists, and no state is kept between calls. Writes end in ExecuteSQLParameterized and reads in
 * GetDataTableParameterized; the other public methods only pass null parameters to these two or
 * forward to them unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace VelteVel.Classes
{
    // The local database, Documents\ValroNix\LiftingGearDB.db: each call opens and closes its own connection.
    public static class DataAccess
    {
        /// <summary>
        /// The path is worked out on every access, so it follows the home folder in force at the
        /// time of the call, which the tests depend on.
        /// </summary>
        private static string DatabasePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ValroNix", "LiftingGearDB.db");

        public static SQLiteConnection Connection
        {
            get
            {
                CreateDatabaseIfMissing();
                // The connection comes back unopened, and the caller must open and dispose it.
                // With pooling off, disposing it closes the file instead of keeping it for reuse.
                return new SQLiteConnection("Data Source=" + DatabasePath + ";Pooling=False");
            }
        }

        // Creates the ValroNix folder and the database from the embedded schema when the file is missing.
        public static void CreateDatabaseIfMissing()
        {
            // Only the file's existence is checked, so an existing file is used as it is, whatever
            // it contains.
            if (File.Exists(DatabasePath))
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(DatabasePath));
            string schema;
            // If the resource name does not match, the stream is null and the StreamReader
            // constructor throws, so no file is created.
            using (var stream = typeof(DataAccess).Assembly.GetManifestResourceStream("VelteVel.Database.LiftingGearDB.sql"))
            using (var reader = new StreamReader(stream))
                schema = reader.ReadToEnd();
            // The schema is built under a side name and moved into place only when complete. A
            // failure partway leaves no database file, and the next call tries again.
            string temporaryPath = DatabasePath + ".new";
            // Removes a half-built file left by an earlier failed attempt. File.Delete does not
            // throw when the file is absent.
            File.Delete(temporaryPath);
            using (var connection = new SQLiteConnection("Data Source=" + temporaryPath + ";Pooling=False"))
            {
                connection.Open();
                // The whole script runs as one command; System.Data.SQLite executes every
                // statement in the text in turn.
                using (var command = new SQLiteCommand(schema, connection))
                    command.ExecuteNonQuery();
            }
            File.Move(temporaryPath, DatabasePath);
        }

        public static int DataChecker(string sql)
        {
            // Fills a full table only to count its rows: any row gives 1, no rows give 0.
            return GetDataTable(sql).Rows.Count > 0 ? 1 : 0;
        }

        public static void ExecuteSQL(string sql)
        {
            ExecuteSQLParameterized(sql, null);
        }

        public static int ExecuteSQLParameterized(string sql, List<SQLiteParameter> parameters)
        {
            // Connection has already created the database, so this opens an existing file.
            using (var connection = Connection)
            using (var command = new SQLiteCommand(sql, connection))
            {
                AddParameters(command, parameters);
                connection.Open();
                // Returns the count of rows changed, for example 2 for an UPDATE that matches two
                // rows.
                return command.ExecuteNonQuery();
            }
        }

        public static DataTable GetDataTable(string sql)
        {
            return GetDataTableParameterized(sql, null);
        }

        public static DataTable GetDataTableParameterized(string sql, List<SQLiteParameter> parameters)
        {
            using (var connection = Connection)
            using (var command = new SQLiteCommand(sql, connection))
            using (var adapter = new SQLiteDataAdapter(command))
            {
                AddParameters(command, parameters);
                var table = new DataTable();
                // Fill opens the closed connection itself and closes it afterwards, so no Open
                // call is needed here.
                adapter.Fill(table);
                return table;
            }
        }

        public static DataTable ExecuteSelectQuery(string sql, List<SQLiteParameter> parameters)
        {
            return GetDataTableParameterized(sql, parameters);
        }

        private static void AddParameters(SQLiteCommand command, List<SQLiteParameter> parameters)
        {
            // Null means no parameters; an empty list adds nothing either.
            if (parameters != null)
                command.Parameters.AddRange(parameters.ToArray());
        }
    }
}

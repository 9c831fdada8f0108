/*
 * Tests DataAccess end to end on the real database file. The first query must create the file from
 * the embedded schema, and a later CreateDatabaseIfMissing must leave existing rows alone.
 * Parameterized writes must report rows affected, reads must return typed values, and SQLite
 * errors must surface as exceptions. Each test clears the tables it uses before writing, so its
 * counts depend on no earlier test or run.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using VelteVel.Classes;
using Xunit;

namespace VelteVel.Tests
{
    // Runs on the program's own database file, under the temporary HOME that test.runsettings sets.
    public class DataAccessTests
    {
        /// <summary>
        /// Same expression as DataAccess's private path, so the test deletes exactly the file
        /// DataAccess uses.
        /// </summary>
        private static readonly string DatabasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ValroNix", "LiftingGearDB.db");

        [Fact]
        public void DatabaseIsCreatedWithEveryTableAtFirstUseAndKeptAfterwards()
        {
            // Removing the whole folder, including any leftover .new file, forces the next query
            // through the creation path.
            if (Directory.Exists(Path.GetDirectoryName(DatabasePath)))
                Directory.Delete(Path.GetDirectoryName(DatabasePath), true);

            // SQLite adds sqlite_sequence by itself once a table uses AUTOINCREMENT, so it is left
            // out of the count of schema tables.
            var tables = DataAccess.GetDataTable("SELECT name FROM sqlite_master WHERE type='table' AND name <> 'sqlite_sequence'");

            Assert.Equal(22, tables.Rows.Count);
            Assert.Equal(0, DataAccess.DataChecker("Select * from Login"));

            DataAccess.ExecuteSQL("INSERT INTO Clients (ClientID, ClientName) VALUES (7, 'Kept')");
            // The file now exists, so this returns at once. The row inserted above surviving shows
            // the database was not rebuilt.
            DataAccess.CreateDatabaseIfMissing();
            Assert.Equal(1, DataAccess.DataChecker("Select * from Clients where ClientID = 7"));
        }

        [Fact]
        public void ParameterizedInsertIsReadBackWithRowsAffected()
        {
            DataAccess.ExecuteSQL("DELETE FROM Well");
            var insert = "INSERT INTO Well (WellId, WellNumber, RigId, SyncId) VALUES (@WellId, @WellNumber, @RigId, @SyncId)";
            for (int i = 1; i <= 2; i++)
            {
                var parameters = new List<SQLiteParameter>
                {
                    new SQLiteParameter("@WellId", i),
                    new SQLiteParameter("@WellNumber", "W-" + i),
                    new SQLiteParameter("@RigId", 5),
                    new SQLiteParameter("@SyncId", i)
                };
                Assert.Equal(1, DataAccess.ExecuteSQLParameterized(insert, parameters));
            }

            // Both inserted wells have RigId 5, so the update reports 2.
            var updated = DataAccess.ExecuteSQLParameterized("UPDATE Well SET ModifiedBy = 'me' WHERE RigId = @RigId", new List<SQLiteParameter> { new SQLiteParameter("@RigId", 5) });
            var wells = DataAccess.GetDataTableParameterized("SELECT * FROM Well WHERE WellNumber = @WellNumber", new List<SQLiteParameter> { new SQLiteParameter("@WellNumber", "W-2") });

            Assert.Equal(2, updated);
            Assert.Single(wells.Rows);
            // SQLite integers come back through the adapter as Int64, hence 2L.
            Assert.Equal(2L, wells.Rows[0]["WellId"]);
            // SyncId was bound as the int 2 yet reads back as the string "2", which holds only
            // while the schema declares that column as text.
            Assert.Equal("2", wells.Rows[0]["SyncId"]);
            // SyncStatus is not in the INSERT, so this value has to come from a column default in
            // the schema.
            Assert.Equal("SYNCED", wells.Rows[0]["SyncStatus"]);
            Assert.Equal(0, DataAccess.DataChecker("Select * from Well where WellNumber = 'W-3'"));
        }

        [Fact]
        public void SqlErrorsThrow()
        {
            // DataAccess catches nothing, so SQLite's prepare errors reach the caller unchanged.
            Assert.Throws<SQLiteException>(() => DataAccess.GetDataTable("SELECT * FROM NoSuchTable"));
            Assert.Throws<SQLiteException>(() => DataAccess.ExecuteSQL("UPDATE Well SET NoSuchColumn = 1"));
        }
    }
}

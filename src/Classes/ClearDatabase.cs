/*
 * Empties the tables of a SQLite database through DataAccess. The table names are read from
 * sqlite_master, and the rows of each table are then deleted in turn, leaving the tables
 * themselves in place.
 */
using System;
using System.Windows;

namespace VelteVel.Classes
{
    public static class ClearDataBase
    {
        public static void DeleteTable(string TableName)
        {
            // The name is wrapped in double quotes with any embedded quotes doubled, so my"t
            // becomes "my""t"; a null name becomes an empty quoted name.
            string SelectSQL = "Delete from \"" + (TableName ?? string.Empty).Replace("\"", "\"\"") + "\"";
            DataAccess.ExecuteSQL(SelectSQL);
        }

        static void ResetTable(string TableName)
        {
           
            var SelectSQL = "DBCC CheckIdent ('" + (TableName ?? string.Empty).Replace("'", "''") + "',reseed,0)";

            DataAccess.ExecuteSQL(SelectSQL);
        }

        public static void DeleteAllNew()
        {
            // A failure in any one DeleteTable call ends the loop and shows its message, so the
            // tables after it keep their rows.
            try
            {
                
                string TableName = null;
                string SelectSQL = "SELECT name FROM sqlite_master WHERE type='table'";
                var MyTable = DataAccess.GetDataTable(SelectSQL);
                if (MyTable.Rows.Count > 0)
                {
                    for (int i = 0; i < MyTable.Rows.Count; i++)
                    {
                        TableName = MyTable.Rows[i]["name"].ToString();
                        DeleteTable(TableName);
                    }
                    
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "EX Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

     


    }
}

/*
 * Moves rows between a DataTable and the local database named by the homeagainConnectionString
 * setting, building the SQL text from the table's name and column names. Fill selects those
 * columns and loads each result row with LoadDataRow as unchanged. Update inserts or updates each
 * Added or Modified row through named parameters, then accepts it so a later call skips it. Each
 * call opens and disposes its own connection, and ColumnList builds every column list and SET
 * clause in column order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;

namespace homeagain
{
    /// <summary>
    /// What both table adapters do: read a table of the local database whole, and write back the
    /// rows a data table added or changed. The data table's columns are the database table's.
    /// </summary>
    internal static class LocalDatabase
    {
        internal static int Fill(DataTable dataTable, bool clearBeforeFill)
        {
            if (clearBeforeFill)
            {
                dataTable.Clear();
            }
            int count = 0;
            using (SqlCeConnection conn = new SqlCeConnection(homeagain.Properties.Settings.Default.homeagainConnectionString))
            {
                // The SELECT names the DataTable's own columns in their order, so reader ordinal i
                // lands in column i below; for packetinfo this reads "SELECT datetime,
                // packetlength, ..., process FROM packetinfo".
                SqlCeCommand command = new SqlCeCommand("SELECT " + ColumnList(dataTable, "{0}", ", ") + " FROM " + dataTable.TableName, conn);
                conn.Open();
                using (SqlCeDataReader reader = command.ExecuteReader())
                {
                    object[] values = new object[reader.FieldCount];
                    while (reader.Read())
                    {
                        for (int i = 0; i < values.Length; i++)
                        {
                            values[i] = reader[i];
                        }
                        // LoadDataRow replaces a row whose primary key matches and otherwise
                        // appends, so on a table with no primary key a second Fill without
                        // clearing adds every row again.
                        dataTable.LoadDataRow(values, true);
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Added rows are inserted; with a key column, changed rows are updated by it. Each written
        /// row is accepted.
        /// </summary>
        internal static int Update(DataTable dataTable, string keyColumn)
        {
            int count = 0;
            using (SqlCeConnection conn = new SqlCeConnection(homeagain.Properties.Settings.Default.homeagainConnectionString))
            {
                conn.Open();
                // Unchanged and deleted rows are never chosen, so deletions are not written;
                // ModifiedCurrent gives modified rows in their current version.
                foreach (DataRow row in new List<DataRow>(dataTable.Select(null, null, DataViewRowState.Added | DataViewRowState.ModifiedCurrent)))
                {
                    string query;
                    if (row.RowState == DataRowState.Added)
                    {
                        query = "INSERT INTO " + dataTable.TableName + " (" + ColumnList(dataTable, "{0}", ", ") + ") VALUES (" + ColumnList(dataTable, "@{0}", ", ") + ")";
                    }
                    else if (keyColumn != null)
                    {
                        // The key is matched on its original value, so a row whose key went from 5
                        // to 7 is found by WHERE key = 5 and set to 7.
                        query = "UPDATE " + dataTable.TableName + " SET " + ColumnList(dataTable, "{0} = @{0}", ", ") + " WHERE " + keyColumn + " = @original";
                    }
                    else
                    {
                        // With no key column a modified row is skipped and not accepted, so it
                        // stays Modified and is chosen again on every call.
                        continue;
                    }
                    SqlCeCommand command = new SqlCeCommand(query, conn);
                    foreach (DataColumn column in dataTable.Columns)
                    {
                        // Each name matches a placeholder that ColumnList built with "@{0}".
                        command.Parameters.AddWithValue("@" + column.ColumnName, row[column]);
                    }
                    if (keyColumn != null && row.RowState == DataRowState.Modified)
                    {
                        command.Parameters.AddWithValue("@original", row[keyColumn, DataRowVersion.Original]);
                    }
                    // The count is the rows the database reports as affected, so an UPDATE that
                    // matches nothing adds 0, yet its row is still accepted.
                    count += command.ExecuteNonQuery();
                    // If a write throws, the rows before it are already accepted and this row and
                    // later ones keep their state, so a retry resumes from the failed row.
                    row.AcceptChanges();
                }
            }
            return count;
        }

        private static string ColumnList(DataTable dataTable, string format, string separator)
        {
            List<string> items = new List<string>();
            foreach (DataColumn column in dataTable.Columns)
            {
                items.Add(string.Format(format, column.ColumnName));
            }
            return string.Join(separator, items.ToArray());
        }
    }
}

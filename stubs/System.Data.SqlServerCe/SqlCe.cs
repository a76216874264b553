// Stand-in for SQL Server Compact (System.Data.SqlServerCe), which is Windows-only: only the
// members this project calls, handing the work on to SQLite through Mono.Data.Sqlite on the file
// that the connection string's Data Source names.
using System;
using System.Data;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeConnection : IDisposable
    {
        internal readonly SqliteConnection sqlite;

        /// <summary>
        /// |DataDirectory| stands for the application's data folder, as with SQL Server Compact.
        /// </summary>
        public SqlCeConnection(string connectionString)
        {
            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder(connectionString);
            string dataDirectory = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppDomain.CurrentDomain.BaseDirectory;
            string file = builder.DataSource.Replace("|DataDirectory|", dataDirectory + Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar);
            // SQL Server Compact does not make a missing database on open; FailIfMissing keeps that.
            sqlite = new SqliteConnection("Data Source=" + file + ";FailIfMissing=True");
        }

        public ConnectionState State
        {
            get { return sqlite.State; }
        }

        public void Open()
        {
            sqlite.Open();
        }

        public void Close()
        {
            sqlite.Close();
        }

        public void Dispose()
        {
            sqlite.Dispose();
        }
    }

    public class SqlCeCommand : IDisposable
    {
        private readonly SqliteCommand sqlite;

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            sqlite = new SqliteCommand(commandText, connection.sqlite);
            Parameters = new SqlCeParameterCollection(sqlite);
        }

        public string CommandText
        {
            get { return sqlite.CommandText; }
            set { sqlite.CommandText = value; }
        }

        public SqlCeParameterCollection Parameters { get; private set; }

        public SqlCeDataReader ExecuteReader()
        {
            return new SqlCeDataReader(sqlite.ExecuteReader());
        }

        public int ExecuteNonQuery()
        {
            return sqlite.ExecuteNonQuery();
        }

        public void Dispose()
        {
            sqlite.Dispose();
        }
    }

    public class SqlCeParameterCollection
    {
        private readonly SqliteCommand sqlite;

        internal SqlCeParameterCollection(SqliteCommand sqlite)
        {
            this.sqlite = sqlite;
        }

        public void AddWithValue(string parameterName, object value)
        {
            sqlite.Parameters.AddWithValue(parameterName, value);
        }
    }

    public class SqlCeDataReader : IDisposable
    {
        private readonly SqliteDataReader sqlite;

        internal SqlCeDataReader(SqliteDataReader sqlite)
        {
            this.sqlite = sqlite;
        }

        public int FieldCount
        {
            get { return sqlite.FieldCount; }
        }

        /// <summary>
        /// SQLite's integers come back as Int32, as SQL Server Compact gives its int columns and
        /// COUNT(*).
        /// </summary>
        public object this[int ordinal]
        {
            get
            {
                object value = sqlite.GetValue(ordinal);
                return value is long ? (object)checked((int)(long)value) : value;
            }
        }

        public bool Read()
        {
            return sqlite.Read();
        }

        public void Dispose()
        {
            sqlite.Dispose();
        }
    }
}

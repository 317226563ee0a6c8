// Stand-in for SQL Server's client (System.Data.SqlClient): SQL Server can't be had here, so SqlConnection
// and SqlCommand hand on to SQLite through Mono.Data.Sqlite. The database is the file "<Initial Catalog>.db"
// in the working directory, made beforehand from src/opc_ua_db.sql; Data Source and Integrated Security
// name the real server and are not used.
using System;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
    public class SqlConnection : IDisposable
    {
        internal readonly SqliteConnection Sqlite;

        public SqlConnection(string connectionString)
        {
            var settings = new DbConnectionStringBuilder { ConnectionString = connectionString };
            Sqlite = new SqliteConnection("Data Source=" + settings["Initial Catalog"] + ".db");
        }

        public void Open() => Sqlite.Open();

        public void Dispose() => Sqlite.Dispose();
    }

    public class SqlCommand : IDisposable
    {
        private readonly SqliteCommand command;

        public SqlCommand(string query, SqlConnection connection)
        {
            command = new SqliteCommand(query, connection.Sqlite);
        }

        public SqliteParameterCollection Parameters => command.Parameters;

        public int ExecuteNonQuery() => command.ExecuteNonQuery();

        public void Dispose() => command.Dispose();
    }
}

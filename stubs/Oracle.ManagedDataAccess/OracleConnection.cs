// Stand-in for Oracle's client and server (Oracle.ManagedDataAccess): a connection to a SQLite file,
// whose connection string is SQLite's ("Data Source=FILE"). It knows no table of the project.
using System;
using System.Data;
using Microsoft.Data.Sqlite;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleConnection : IDisposable
    {
        internal readonly SqliteConnection Sqlite;

        public OracleConnection(string connectionString)
        {
            Sqlite = new SqliteConnection(connectionString);
        }

        public ConnectionState State => Sqlite.State;

        public void Open()
        {
            Sqlite.Open();
            OracleSql.AddFunctions(Sqlite);
        }

        public void Close() => Sqlite.Close();

        public void Dispose() => Sqlite.Dispose();
    }
}

using System;
using System.Data;
using System.IO;
using System.Linq;
using Ldcommon;
using Microsoft.Data.Sqlite;
using Oracle.ManagedDataAccess.Client;

namespace Intellect.Tests
{
    /// <summary>A SQLite file made from src/Schema.sql and the test's rows, in a folder of its own.</summary>
    internal sealed class Database : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "intellectfilexport-" + Guid.NewGuid().ToString("N"));

        public Database(string rows)
        {
            Directory.CreateDirectory(Folder);
            using SqliteConnection connection = new SqliteConnection("Data Source=" + Path.Combine(Folder, "test.db"));
            connection.Open();
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Schema.sql")) + rows;
            command.ExecuteNonQuery();
        }

        public string Output => Path.Combine(Folder, "out");

        /// <summary>A fresh session on firm 101, as the calling application makes it.</summary>
        public ldclasslibrary Session()
        {
            ldclasslibrary session = new ldclasslibrary
            {
                gcConn = new OracleConnection("Data Source=" + Path.Combine(Folder, "test.db")),
                gcFirmnumber = "101",
                gcFirmnumberLen = "3",
                gcUserid = "TESTER",
                gcFinancialyear = "2026"
            };
            session.gcConn.Open();
            return session;
        }

        /// <summary>The lines of each file that the list names in the column, in the list's order.</summary>
        public static string[][] Files(DataTable list, string column)
        {
            return list.Rows.Cast<DataRow>().Where(row => Convert.ToString(row[column]) != "").Select(row => File.ReadAllLines((string)row[column])).ToArray();
        }

        public void Dispose()
        {
            SqliteConnection.ClearAllPools();
            Directory.Delete(Folder, true);
        }
    }
}

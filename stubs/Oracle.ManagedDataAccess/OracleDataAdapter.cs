// Stand-in for Oracle's client (Oracle.ManagedDataAccess): fills a DataTable from a command run on SQLite.
using System;
using System.Data;
using Microsoft.Data.Sqlite;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleDataAdapter : IDisposable
    {
        public OracleDataAdapter(string selectCommandText, OracleConnection connection)
            : this(new OracleCommand(selectCommandText, connection))
        {
        }

        public OracleDataAdapter(OracleCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }

        public OracleCommand SelectCommand { get; }

        /// <summary>Adds the columns the table lacks, then the rows; returns the number of rows added.</summary>
        public int Fill(DataTable dataTable)
        {
            using SqliteCommand command = SelectCommand.ToSqlite();
            using SqliteDataReader reader = command.ExecuteReader();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                if (!dataTable.Columns.Contains(reader.GetName(i)))
                {
                    // New columns are typed object here. A data adapter filling from Oracle's
                    // client types each column after the field's .NET type.
                    dataTable.Columns.Add(reader.GetName(i), typeof(object));
                }
            }
            int rows = 0;
            while (reader.Read())
            {
                DataRow row = dataTable.NewRow();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    row[reader.GetName(i)] = reader.GetValue(i);
                }
                dataTable.Rows.Add(row);
                rows++;
            }
            return rows;
        }

        public void Dispose()
        {
        }
    }
}

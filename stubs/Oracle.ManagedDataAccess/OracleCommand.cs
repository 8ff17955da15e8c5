// Stand-in for Oracle's client (Oracle.ManagedDataAccess): a command, its bind variables and their
// types, run on SQLite once OracleSql has turned the Oracle SQL into SQLite's.
using System;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace Oracle.ManagedDataAccess.Client
{
    public enum OracleDbType
    {
        Varchar2
    }

    public sealed class OracleParameter
    {
        public OracleParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public string ParameterName { get; }

        public object Value { get; set; }
    }

    public sealed class OracleParameterCollection : List<OracleParameter>
    {
        public new OracleParameter Add(OracleParameter parameter)
        {
            base.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// The type argument is ignored and the value starts as null, bound as DBNull. Oracle's
        /// client records the given OracleDbType on the parameter.
        /// </summary>
        public OracleParameter Add(string parameterName, OracleDbType type) => Add(new OracleParameter(parameterName, null));
    }

    public sealed class OracleCommand : IDisposable
    {
        public OracleCommand(string commandText, OracleConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get; }

        public OracleConnection Connection { get; }

        /// <summary>As in Oracle's client, false binds the parameters by position, one to each placeholder.</summary>
        public bool BindByName { get; set; }

        public OracleParameterCollection Parameters { get; } = new OracleParameterCollection();

        internal SqliteCommand ToSqlite()
        {
            SqliteCommand command = Connection.Sqlite.CreateCommand();
            command.CommandText = OracleSql.Translate(CommandText, BindByName, out int placeholders);
            if (!BindByName && placeholders != Parameters.Count)
            {
                throw new InvalidOperationException("not all variables bound");
            }
            for (int i = 0; i < Parameters.Count; i++)
            {
                command.Parameters.AddWithValue(BindByName ? ":" + Parameters[i].ParameterName : ":p" + i, Parameters[i].Value ?? DBNull.Value);
            }
            return command;
        }

        /// <summary>
        /// Empty here, so nothing is released. Oracle's OracleCommand frees its resources on
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

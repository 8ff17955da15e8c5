// The calling application's part, and no more: a fresh SQLite database from src/Schema.sql and
// DATA.sql, then each export called once with an open connection and the session values.
using System;
using System.Data;
using System.IO;
using Intellect;
using Ldcommon;
using Microsoft.Data.Sqlite;
using Oracle.ManagedDataAccess.Client;

/// <summary>
/// Each export is wrapped in a lambda that fits the Job shape, so Run can give every export the
/// same session setup, printing and error handling.
/// </summary>
internal static class Program
{
    /// <summary>
    /// The files table is where Run looks for paths of written files. A job whose export has no
    /// such table sets it to null, and Run then lists nothing for it.
    /// </summary>
    private delegate DataTable Job(Intellectfilexport export, ldclasslibrary session, out DataTable files);

    private static int Main(string[] args)
    {
        // The first argument is the data script and the second is the output folder. Any other
        // number of arguments exits with code 2 before anything is created.
        if (args.Length != 2)
        {
            Console.Error.WriteLine("usage: dotnet run --project example -- DATA.sql OUTDIR");
            return 2;
        }
        string database = Path.Combine(Path.GetTempPath(), "intellectfilexport-example.db");
        // Any database left by an earlier run is removed, so the schema script runs against an
        // empty file. File.Delete does nothing when the file is absent.
        File.Delete(database);
        using (SqliteConnection connection = new SqliteConnection("Data Source=" + database))
        {
            connection.Open();
            SqliteCommand command = connection.CreateCommand();
            // The schema and the data script are joined into one command text, and
            // Microsoft.Data.Sqlite runs every statement in it. Schema.sql is read from the build
            // output folder, not from src.
            command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Schema.sql")) + File.ReadAllText(args[0]);
            command.ExecuteNonQuery();
        }
        // Closes the pooled handles that the setup connection left on the file before each job
        // opens its own connection.
        SqliteConnection.ClearAllPools();
        string output = args[1];
        // One fixed day is passed as both ends of every date range below.
        DateTime day = new DateTime(2026, 12, 14);

        Run("Clientexport", database, (Intellectfilexport e, ldclasslibrary s, out DataTable f) =>
            e.Clientexport(1, 1, "", 0, 1, 0, "", day, day, output, "clients.txt", s, out f, "", 0, "original_format", 0, ""));
        Run("Branchcreation", database, (Intellectfilexport e, ldclasslibrary s, out DataTable f) =>
            e.Branchcreation(output, "branches.txt", s, out f, ""));
        Run("Clientbankcreation", database, (Intellectfilexport e, ldclasslibrary s, out DataTable f) =>
            e.Clientbankcreation(output, "banks.csv", s, out f, "", "Y"));
        Run("Clientdpidcreation", database, (Intellectfilexport e, ldclasslibrary s, out DataTable f) =>
            e.Clientdpidcreation(output, "dpids.txt", s, out f, "", "CDSL"));
        Run("Financialposition", database, (Intellectfilexport e, ldclasslibrary s, out DataTable f) =>
        {
            f = null;
            // Financialposition fills no file table, so f is set to null. The file name it returns
            // through file is discarded.
            return e.Financialposition(output, s, 1, "", 0, "", out string file, "1", 0, day, "", 0, "", true, 0, day, 0, 0, 0, 1);
        });
        Run("Intellect_Stockfile", database, (Intellectfilexport e, ldclasslibrary s, out DataTable f) =>
        {
            // The export's first out table becomes f, which Run scans for file paths. The stock
            // table becomes the job's result, and errors and finance are dropped.
            e.Intellect_Stockfile("", day, output, 0, "", out f, out DataTable errors, 0, 0, out DataTable stock, 0, 0, s, "", 0,
                out DataTable finance, "isin.txt", 0, 0, "cost.txt", "nonisin.txt", 0);
            return stock;
        });
        Run("dealercreation", database, (Intellectfilexport e, ldclasslibrary s, out DataTable f) =>
            e.dealercreation(day, output, "dealer.txt", s, out f, "", 0, 0));
        return 0;
    }

    private static void Run(string name, string database, Job job)
    {
        // Every job gets a new session and connection, so no gcErrormessage or other session state
        // carries over from the previous export. The connection string names the SQLite file made
        // above.
        ldclasslibrary session = new ldclasslibrary
        {
            gcConn = new OracleConnection("Data Source=" + database),
            gcFirmnumber = "101",
            gcFirmnumberLen = "3",
            gcUserid = "ADMIN",
            gcBranchid = "0001",
            gcBranchcode = "HO",
            gcFinancialyear = "2026",
            gnFinancialyear = 2026
        };
        // The exports are handed a connection that is already open.
        session.gcConn.Open();
        Console.WriteLine(name);
        try
        {
            job(new Intellectfilexport(), session, out DataTable files);
            // Prints whatever gcErrormessage the export left, including an empty string.
            Console.WriteLine("  " + session.gcErrormessage);
            // A null files table is treated as empty.
            foreach (DataRow row in files == null ? new DataRow[0] : files.Select())
            {
                foreach (object item in row.ItemArray)
                {
                    // Only string cells naming a file that now exists are printed. Other columns,
                    // and paths never written, are skipped.
                    if (item is string path && File.Exists(path))
                    {
                        Console.WriteLine("  wrote " + path);
                    }
                }
            }
        }
        catch (Exception error)
        {
            // An exception is printed and the remaining jobs still run. Main returns 0 whatever
            // the exports did.
            Console.WriteLine("  " + error.GetType().Name + ": " + error.Message);
        }
    }
}

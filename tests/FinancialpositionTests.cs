using System;
using System.Data;
using System.IO;
using Xunit;

namespace Intellect.Tests
{
    public class FinancialpositionTests
    {
        private static DataTable Run(Database database, string folder, out string message)
        {
            Ldcommon.ldclasslibrary session = database.Session();
            session.gcBranchid = "0001";
            DataTable rows = new Intellectfilexport().Financialposition(folder, session, 1, "", 0, "", out _, "1", 0, new DateTime(2026, 12, 14), "", 0, "",
                true, 0, new DateTime(2026, 12, 14), 0, 0, 0, 1);
            message = session.gcErrormessage;
            return rows;
        }

        [Fact]
        public void AFailureComesBackAsTheErrorMessage()
        {
            // The setup parameters are read; the hidden statement after them stops the call in its catch block.
            using Database database = new Database("insert into Setupparameters values (5, 'Entertheloginidtoprocess', 'NO');");
            Assert.Null(Run(database, database.Output, out string message));
            Assert.StartsWith("** Error during financial position - ", message);

            // A folder that cannot be made stops the call before any adapter is made.
            File.WriteAllText(Path.Combine(database.Folder, "file"), "");
            Assert.Null(Run(database, Path.Combine(database.Folder, "file", "out"), out message));
            Assert.StartsWith("** Error during financial position - ", message);
        }
    }
}

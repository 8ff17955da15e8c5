/*
 * Checks Clientbankcreation against a SQLite file: one CSV per bank for the session's firm, with
 * the header chosen by the last argument. It also checks that a filter can name the banks and that
 * no rows or a failed statement gives null. The results are read back through Database.Files,
 * using the list's filename column.
 */
using System.Data;
using Xunit;

namespace Intellect.Tests
{
    public class ClientbankcreationTests
    {
        /// <summary>
        /// Three rows belong to firm 101 across two banks, and the firm 202 row must never appear.
        /// The comma inside 'Rao, K' is expected back as "Rao K" in the CSV line.
        /// </summary>
        private const string Rows = @"
insert into tcclientbankexport (firm_seqn, stname, bankname_c17a, soldtobankacctnumber, soldtobankacctname) values
  (101, 'CITI', 'CITIBANK', '5001', 'Rao, K'),
  (101, 'CITI', 'CITIBANK', '5002', 'Mehta S'),
  (101, 'HDFC', 'HDFC', '7001', 'Iyer P'),
  (202, 'AXIS', 'AXIS', '9001', 'Other Firm');";

        [Fact]
        public void WritesOneFilePerBankInEachVersionsLayout()
        {
            using Database database = new Database(Rows);
            Ldcommon.ldclasslibrary session = database.Session();
            DataTable rows = new Intellectfilexport().Clientbankcreation(database.Output, "bank.csv", session, out DataTable list, "", "Y");

            // The count is 3 because only firm 101's rows are selected.
            Assert.Equal(3, rows.Rows.Count);
            Assert.Equal("Number of Rows Selected 3", session.gcErrormessage);
            string[][] files = Database.Files(list, session.gscLdappfilenamexml);
            // Account numbers come out prefixed with the firm, as in "101-5002". Within the
            // CITIBANK file the expected order puts 5002 before 5001.
            Assert.Equal(new[] { session.gscclientbankheader, "CITIBANK,101-5002,Mehta S", "CITIBANK,101-5001,Rao K" }, files[0]);
            Assert.Equal(new[] { session.gscclientbankheader, "HDFC,101-7001,Iyer P" }, files[1]);
            // The list has one row per file, here one per bank.
            Assert.Equal(2, list.Rows.Count);

            session = database.Session();
            // "N" selects the header with Active, and each line gains ",1," at its end.
            new Intellectfilexport().Clientbankcreation(database.Output, "bank.csv", session, out list, "", "N");
            Assert.Equal(new[] { session.gscclientbankheadernoncrt, "HDFC,101-7001,Iyer P,1," }, Database.Files(list, session.gscLdappfilenamexml)[1]);
        }

        [Fact]
        public void TheFilterNamesTheBanks()
        {
            using Database database = new Database(Rows);
            Ldcommon.ldclasslibrary session = database.Session();
            // Naming one bank leaves exactly one file.
            new Intellectfilexport().Clientbankcreation(database.Output, "bank.csv", session, out DataTable list, "HDFC", "Y");
            string[][] files = Database.Files(list, session.gscLdappfilenamexml);
            Assert.Equal(new[] { session.gscclientbankheader, "HDFC,101-7001,Iyer P" }, Assert.Single(files));

            session = database.Session();
            // A bank with no rows gives null and the gscClosewindow text.
            Assert.Null(new Intellectfilexport().Clientbankcreation(database.Output, "bank.csv", session, out list, "SBI", "Y"));
            Assert.Equal(session.gscClosewindow, session.gcErrormessage);
        }

        [Fact]
        public void AFailedStatementReturnsNull()
        {
            using Database database = new Database("drop table tcclientbankexport;");
            Ldcommon.ldclasslibrary session = database.Session();
            Assert.Null(new Intellectfilexport().Clientbankcreation(database.Output, "bank.csv", session, out DataTable list, "", "Y"));
            Assert.Null(list);
            Assert.Contains("no such table: tcclientbankexport", session.gcErrormessage);
        }
    }
}

/*
 * Checks dealercreation: pipe-separated files, one per reference, for firm 101 on the given day.
 * It also checks the fallback when the GL code is blank, and null for a day without transactions
 * or an output path that cannot be made. Each test adds its own lap_mst_bill_tax row to the Setup
 * rows and reads the files back through the list's "Filename" column.
 */
using System;
using System.Data;
using System.IO;
using Xunit;

namespace Intellect.Tests
{
    public class DealercreationTests
    {
        /// <summary>
        /// Firm 101 has transactions 1 to 3 on 14 December: two under R1 and one under R2.
        /// Transaction 4 falls a day earlier and 5 belongs to firm 202.
        /// </summary>
        private const string Setup = @"
insert into cbsSetup values (1, 'on', 'IN', '3');
insert into Accusers values ('ADMIN', 7, 'BR01');
insert into Mstfirm values (101), (202);
insert into Acchead values (101, 10, 'ACC10', 'ASSET', 'CLIENT'), (101, 20, 'ACC20', 'INCOME', 'BANK'), (202, 10, 'ACC10', 'ASSET', 'CLIENT');
insert into Mstchqcardtrn values (1, 101, 10, 20, 30, 'CHQ1', '2026-12-14'), (2, 101, 10, 20, 30, 'CHQ2', '2026-12-14'),
  (3, 101, 10, 20, 30, 'CHQ3', '2026-12-14'), (4, 101, 10, 20, 30, 'CHQ4', '2026-12-13'), (5, 202, 10, 20, 30, 'CHQ5', '2026-12-14');
insert into msttransactionmain values
  (101, 1, '2026-12-14', 'RCPT', 'D', 'Receipt for invoice 1001 against the December bill', null, 'R1', 1500.5, 'ADMIN', 'INT1'),
  (101, 2, '2026-12-14', 'PYMT', 'D', 'Payment 2001', null, 'R2', 75.25, 'ADMIN', 'INT2'),
  (101, 3, '2026-12-14', 'RCPT', 'C', 'Receipt 1002', '000000000101N', 'R1', 250, 'ADMIN', 'INT3'),
  (101, 4, '2026-12-13', 'PYMT', 'D', 'Day before', null, 'R2', 10, 'ADMIN', 'INT4'),
  (202, 5, '2026-12-14', 'RCPT', 'D', 'Other firm', null, 'R2', 99, 'ADMIN', 'INT5');";

        /// <summary>
        /// Uses a new session per run and returns the rows, the list and the message it left.
        /// </summary>
        private static DataTable Run(Database database, DateTime day, out DataTable list, out string message)
        {
            Ldcommon.ldclasslibrary session = database.Session();
            DataTable rows = new Intellectfilexport().dealercreation(day, database.Output, "dealer.txt", session, out list, "", 0, 0);
            message = session.gcErrormessage;
            return rows;
        }

        [Fact]
        public void WritesOneFilePerReferenceForTheFirmAndDay()
        {
            using Database database = new Database(Setup + "insert into lap_mst_bill_tax values (3, 'CHEQUE', 'N', 'GL100', 'MOE1');");
            DataTable rows = Run(database, new DateTime(2026, 12, 14), out DataTable list, out string message);

            // Three rows: transactions 1, 2 and 3.
            Assert.Equal("No Of Rows Transferred Is 3", message);
            // One list row per reference, R1 and R2.
            Assert.Equal(2, list.Rows.Count);
            string[][] files = Database.Files(list, "Filename");
            Assert.Equal(2, files.Length);
            // R1's file holds transactions 1 and 3. The first narration is cut to 40 characters,
            // ending at "Dec". Transaction 1's null field is written as "000000000000N", while 3
            // keeps its own value. D and C become DR and CR.
            Assert.Equal(new[] {
                "2026-12-14|RCPT|DR|Receipt for invoice 1001 against the Dec|GL100|DR|1500.5|ACC20|ASSET|CLIENT|CHQ1|CHQ1|000000000000N|3|2500|CHEQUE|CHQ1|INT1|CHQ1|CHQ1|BR01|ACC20||7",
                "2026-12-14|RCPT|CR|Receipt 1002|GL100|CR|250|ACC20|ASSET|CLIENT|CHQ3|CHQ3|000000000101N|3|2500|CHEQUE|CHQ3|INT3|CHQ3|CHQ3|BR01|ACC20||7" }, files[0]);
            Assert.Equal("2026-12-14|PYMT|DR|Payment 2001|GL100|DR|75.25|ACC20|ASSET|CLIENT|CHQ2|CHQ2|000000000000N|3|2500|CHEQUE|CHQ2|INT2|CHQ2|CHQ2|BR01|ACC20||7", Assert.Single(files[1]));
        }

        [Fact]
        public void BlankGlCodeFallsBackToTheModeOfEntry()
        {
            using Database database = new Database(Setup + "insert into lap_mst_bill_tax values (3, 'CHEQUE', 'N', ' ', 'MOE1');");
            Run(database, new DateTime(2026, 12, 14), out DataTable list, out _);
            // The mode of entry MOE1 takes the blank GL code's place in the fifth field.
            Assert.StartsWith("2026-12-14|RCPT|CR|Receipt 1002|MOE1|CR|250|", Database.Files(list, "Filename")[0][1]);
        }

        [Fact]
        public void ADayWithoutTransactionsOrAFolderReturnsNull()
        {
            using Database database = new Database(Setup + "insert into lap_mst_bill_tax values (3, 'CHEQUE', 'N', 'GL100', 'MOE1');");
            // 14 December's rows do not count for 15 December, so the rows, the list and the
            // message all show no transfer.
            Assert.Null(Run(database, new DateTime(2026, 12, 15), out DataTable list, out string message));
            Assert.Null(list);
            Assert.Equal("No Trasactions are Processed for Export File", message);

            // A file named "file" in the folder makes the path file/out impossible to create.
            File.WriteAllText(Path.Combine(database.Folder, "file"), "");
            Ldcommon.ldclasslibrary session = database.Session();
            // The export is expected to return null, with gcErrormessage starting with the path
            // error.
            Assert.Null(new Intellectfilexport().dealercreation(new DateTime(2026, 12, 14), Path.Combine(database.Folder, "file", "out"), "dealer.txt", session, out list, "", 0, 0));
            Assert.StartsWith("Error - Interface Path Does Not Found", session.gcErrormessage);
        }
    }
}

/*
 * Checks Clientdpidcreation's tab-separated files: one per broker code for firm 101 and financial
 * year 2026, in either depository's layout. It also checks the "Invalid member" first line for a
 * blank broker name, and null when there are no rows or the statement fails. Files are read
 * through the "lcbuyFilePath" column of the list.
 */
using System.Data;
using Xunit;

namespace Intellect.Tests
{
    public class ClientdpidcreationTests
    {
        // Broker B01's rows are not next to each other; the firm master row is no file.
        private const string Rows = @"
insert into Firmmast (BO_NO_DEM, FM_NAME1) values (1, 'FIRM ONE');
insert into FMNIOR (Bo_NO_cnf, bo_status, YFINYEAR, YFIRMNO, FMCOMP, FMCOMP3, YACNO, YOLDAC, Y3TAX, YNANME, Y2NAME, YUCC) values
  (101, 1, 2026, 101, 'B01', 'ALPHA', 'C1', 'O1', 'PAN1', 'ANIL', 'ANIL K', 'U1'),
  (101, 1, 2026, 101, 'B02', 'BETA', 'C3', 'O3', 'PAN3', 'CHAND', 'CHAND R', 'U3'),
  (101, 2, 2026, 101, 'B01', 'ALPHA', 'C2', 'O2', 'PAN2', 'BINA', 'BINA S', 'U2'),
  (101, 1, 2025, 101, 'B01', 'ALPHA', 'C8', 'O8', 'PAN8', 'LASTYEAR', 'L', 'U8'),
  (202, 1, 2026, 202, 'B01', 'ALPHA', 'C9', 'O9', 'PAN9', 'OTHERFIRM', 'O', 'U9');";

        // A row holds every column of the header, in its order: 7 filled, 52 empty, then the UCC code.
        private static string Line(string start, string ucc) => start + new string('\t', 53) + ucc;

        [Fact]
        public void WritesOneFilePerBrokerInEachVersionsLayout()
        {
            using Database database = new Database(Rows);
            Ldcommon.ldclasslibrary session = database.Session();
            DataTable rows = new Intellectfilexport().Clientdpidcreation(database.Output, "dp.txt", session, out DataTable list, "", "CDSL");

            Assert.Equal(3, rows.Rows.Count);
            // The row count is joined straight onto the text, giving "for3".
            Assert.EndsWith("for3", session.gcErrormessage);
            Assert.Equal(2, list.Rows.Count);
            string[][] files = Database.Files(list, "lcbuyFilePath");
            Assert.StartsWith("BROKERCODE\tBROKERNAME\tCLIENTID", files[0][0]);
            // The header line is skipped. B01's two rows share one file although B02's row was
            // inserted between them.
            Assert.Equal(new[] { Line("B01\tALPHA\tC1\tO1\tPAN1\tANIL\tANIL K", "U1"), Line("B01\tALPHA\tC2\tO2\tPAN2\tBINA\tBINA S", "U2") }, files[0][1..]);
            Assert.Equal(new[] { Line("B02\tBETA\tC3\tO3\tPAN3\tCHAND\tCHAND R", "U3") }, files[1][1..]);

            // "NSDL" gives the same row layout as "CDSL".
            new Intellectfilexport().Clientdpidcreation(database.Output, "dp.txt", database.Session(), out list, "", "NSDL");
            Assert.Equal(Line("B01\tALPHA\tC1\tO1\tPAN1\tANIL\tANIL K", "U1"), Database.Files(list, "lcbuyFilePath")[0][1]);
        }

        [Fact]
        public void ABrokerNameStartingWithABlankIsAnInvalidMember()
        {
            using Database database = new Database(@"insert into FMNIOR (Bo_NO_cnf, bo_status, YFINYEAR, YFIRMNO, FMCOMP, FMCOMP3, YACNO) values
  (101, 1, 2026, 101, 'B01', ' ', 'C1'), (101, 1, 2026, 101, 'B02', 'Z', 'C2');");
            new Intellectfilexport().Clientdpidcreation(database.Output, "dp.txt", database.Session(), out DataTable list, "", "CDSL");
            string[][] files = Database.Files(list, "lcbuyFilePath");
            // The file of the broker with the blank name gets "Invalid member" in place of the
            // header, while B02's file still starts with the header.
            Assert.Equal("Invalid member", files[0][0]);
            Assert.StartsWith("BROKERCODE\t", files[1][0]);
        }

        [Fact]
        public void NoRowsAndFailedStatementsReturnNull()
        {
            using Database database = new Database("insert into FMNIOR (Bo_NO_cnf, bo_status, YFINYEAR, YFIRMNO, FMCOMP) values (202, 1, 2026, 202, 'B01');");
            Ldcommon.ldclasslibrary session = database.Session();
            Assert.Null(new Intellectfilexport().Clientdpidcreation(database.Output, "dp.txt", session, out DataTable list, "", "CDSL"));
            Assert.Equal("No Record Found to process", session.gcErrormessage);
            Assert.Null(list);
            // No file ending in dp.txt is expected in the database folder.
            Assert.False(System.IO.Directory.EnumerateFiles(database.Folder, "*dp.txt").GetEnumerator().MoveNext());

            using Database broken = new Database("drop table FMNIOR;");
            session = broken.Session();
            Assert.Null(new Intellectfilexport().Clientdpidcreation(broken.Output, "dp.txt", session, out list, "", "CDSL"));
            Assert.Contains("no such table: FMNIOR", session.gcErrormessage);
        }
    }
}

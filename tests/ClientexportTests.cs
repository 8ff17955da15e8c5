/*
 * Checks Clientexport's files, one per firm, in the original, version-control and other layouts.
 * It also checks each filter argument, and null when a statement fails. Export builds a fresh
 * database for every call and runs the export over 1 to 3 December 2026. It returns the lines of
 * each file named in the list's "filecode" column, or null when the export returned null.
 */
using System;
using System.Data;
using Xunit;

namespace Intellect.Tests
{
    public class ClientexportTests
    {
        // C1 has an FDC entry in firms 101 and 202 and an FDNC entry with the top response code;
        // C3 is closed (option flag 'c'). Account ACC-2 of R0002 is already in file_control.
        private const string Rows = @"
insert into client values (1, 'C1', 'ACME LTD', 's', 0, 5, '2026-01-10', '0012'), (3, 'C3', 'CLOSED CO', 'c', 0, 5, '2026-01-10', '0012');
insert into client_address1 values (1, '1 MAIN ST', '2026-12-01'), (3, '3 HILL RD', '2026-12-01');
insert into client_modcodes values (1, 'M1', 'TOP', 'SY', 'ZZ', 'E1'), (1, 'M2', 'COLLECT', 'SY', 'AA', 'E2'), (3, 'M3', 'CLOSED', 'SY', 'AA', 'E3');
insert into EXPORTED_CLIENT values (1), (3);
insert into search_code values (1, 10), (1, 11), (1, 12), (3, 30);
insert into entry values (10, 101, 'R0001', 'M2', 'False', '2026-12-01', null), (11, 202, 'R0002', 'M2', 'False', '2026-12-05', null),
  (12, 101, 'R0003', 'M1', 'False', null, '2026-12-02'), (30, 101, 'R0009', 'M3', 'False', '2026-12-01', null);
insert into debtor values (10, 'SMITH', 'JOHN', 'Q', 'ACME', 'PUNE', 'MH', null), (11, 'DAS', 'RITA', 'K', 'ACME', 'DELHI', 'DL', null),
  (12, 'ROY', 'AMIT', 'B', 'ACME', 'PUNE', 'MH', null), (30, 'LAL', 'VIJAY', 'C', 'CLOSED', 'PUNE', 'MH', null);
insert into party select last_name, first_name, middle_name, company, city, state from debtor;
insert into action values (100, 10, 'DC', '2026-12-03', '2026-12-03'), (110, 11, 'DC', '2026-12-06', '2026-12-06'),
  (120, 12, 'DC', '2026-12-04', '2026-12-04'), (130, 30, 'DC', '2026-12-03', '2026-12-03');
insert into account values (100, 'ACC-1', 100.5, 10, 0), (110, 'ACC-2', 200, 0, 5), (120, 'ACC-3', 50, 0, 0), (130, 'ACC-9', 1, 0, 0);
insert into file_control values ('R0003', 101, '2026-12-04', 'ZZ', 'OLD-ACC'), ('R0002', 202, '2026-12-06', 'AA', 'ACC-2');";

        /// <summary>
        /// Whole expected lines, compared character for character: Smith and Das in the original
        /// layout, SmithLonger in the longer one.
        /// </summary>
        private const string Smith = "101R0001SMITHJOHNQN2026-12-030000100.50000000110.5C1COLLECTE2";
        private const string Das = "202R0002DASRITAKN2026-12-06000000200000000000205C1COLLECTE2";
        private const string SmithLonger = "101R0001SMITH2026-12-03NYACC-1JOHNQACMEACME LTDACC-1011050100501000000100501000000COLLECTAA";

        /// <summary>
        /// The defaults match the example's call: entire clients 1, firm number ignored, no time
        /// selection and the original format.
        /// </summary>
        private static string[][] Export(string rows, out string message, int entireClients = 1, int ignoreInternet = 0, int ignoreFirmnumber = 1,
            int timeSelection = 0, string criteria = "", string format = "original_format", int uccConfirm = 0, string branchCode = "")
        {
            using Database database = new Database(rows);
            Ldcommon.ldclasslibrary session = database.Session();
            DataTable result = new Intellectfilexport().Clientexport(1, entireClients, "", ignoreInternet, ignoreFirmnumber, timeSelection, criteria,
                new DateTime(2026, 12, 1), new DateTime(2026, 12, 3), database.Output, "c.txt", session, out DataTable list, "", 0, format, uccConfirm, branchCode);
            message = session.gcErrormessage;
            // The files are read inside the using block, before Dispose deletes the folder.
            return result == null ? null : Database.Files(list, "filecode");
        }

        [Fact]
        public void WritesOneFilePerFirmInTheOriginalLayout()
        {
            string[][] files = Export(Rows, out string message);
            // Two rows: R0001 for firm 101 and R0002 for firm 202.
            Assert.Equal("All FILE Processing successfully completed. Number of rows exported: 2", message);
            // In the original layout each file starts with the line "?".
            Assert.Equal(new[] { "?", Smith }, files[0]);
            Assert.Equal(new[] { "?", Das }, files[1]);
            Assert.Equal(2, files.Length);
        }

        [Fact]
        public void VersionControlLeavesOutAccountsAlreadyInTheFileControl()
        {
            // Das is missing here although it is in the other layouts; its account ACC-2 has a
            // file_control row.
            Assert.Equal(new[] { "xuaiy45g9245y984ryn", SmithLonger }, Assert.Single(Export(Rows, out _, format: "intellect_versioncontrol")));
            // An account with no file_control record at all is new, and exported.
            Assert.Equal(new[] { "xuaiy45g9245y984ryn", SmithLonger },
                Assert.Single(Export(Rows + "delete from file_control where ref_number = 'R0003';", out _, format: "intellect_versioncontrol")));
        }

        [Fact]
        public void OtherFormatsWriteTheLongerLayout()
        {
            // "other" keeps both firms and uses the same first line as version control.
            string[][] files = Export(Rows, out _, format: "other");
            Assert.Equal(new[] { "xuaiy45g9245y984ryn", SmithLonger }, files[0]);
            Assert.Equal("202R0002DAS2026-12-06NYACC-2RITAKACMEACME LTDACC-20205002000000050020000000500COLLECTAA", files[1][1]);
        }

        [Fact]
        public void TheFirmNumberRestrictsTheRows()
        {
            // With the firm number applied, only firm 101 remains, so the firm 202 file for Das
            // disappears.
            Assert.Equal(new[] { "?", Smith }, Assert.Single(Export(Rows, out _, ignoreFirmnumber: 0)));
        }

        [Fact]
        public void FiltersKeepOnlyTheMatchingRows()
        {
            // A time selection on time_sent over 1 to 3 December leaves Smith alone.
            Assert.Equal(new[] { "?", Smith }, Assert.Single(Export(Rows, out _, timeSelection: 1, criteria: "time_sent")));
            // With UCC confirmation, branch "12" keeps both rows, while "99" below keeps none.
            Assert.Equal(2, Export(Rows, out _, uccConfirm: 1, branchCode: "12").Length);
            Assert.Null(Export(Rows, out string message, uccConfirm: 1, branchCode: "99"));
            Assert.Equal("No record found.", message);
            // Once every client is marked internet, ignoring internet clients leaves nothing.
            Assert.Null(Export(Rows + "update client set internet_client = 1;", out _, ignoreInternet: 1));
            // Entire clients 0 gives null with the same message as an empty branch.
            Assert.Null(Export(Rows, out message, entireClients: 0));
            Assert.Equal("No record found.", message);
        }

        [Fact]
        public void AFailedStatementReturnsNull()
        {
            // Dropping client_address1 makes the select fail, and SQLite's message reaches
            // gcErrormessage.
            Assert.Null(Export(Rows + "drop table client_address1;", out string message));
            Assert.Contains("no such table: client_address1", message);
        }
    }
}

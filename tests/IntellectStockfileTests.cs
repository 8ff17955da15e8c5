/*
 * Checks that a stock file export given an empty first file name throws NotSupportedException and
 * leaves the session's connection null afterwards.
 */
using System;
using Xunit;

namespace Intellect.Tests
{
    public class IntellectStockfileTests
    {
        [Fact]
        public void AnEmptyIsinFileNameStopsAtItsHiddenMessageAndReleasesTheConnection()
        {
            using Database database = new Database("");
            Ldcommon.ldclasslibrary session = database.Session();
            Assert.Throws<NotSupportedException>(() => new Intellectfilexport().Intellect_Stockfile("", new DateTime(2026, 12, 14), database.Output, 0, "",
                out _, out _, 0, 0, out _, 0, 0, session, "", 0, out _, "", 0, 0, "cost.txt", "nonisin.txt", 0));
            // Checked after the throw, so the connection must be cleared even when the call fails.
            Assert.Null(session.gcConn);
        }
    }
}

/*
 * Builds one large Oracle query from text fragments fetched through MessageText.Get, runs it on
 * the open connection held in loLdcommon, and writes the resulting rows to delimited holding
 * files, one set per branch code. Before the main query it checks the connection and the process
 * bitness, builds firm-filter fragments, and reads a setup row that decides whether an extra
 * validity block is spliced in. Rows are then routed one by one to an ISIN file, a non-ISIN file
 * and a cost file; when tnIpaddress is 1 they also go to combined files that have no branch part
 * in their names. The file names are recorded in tblFilename and the outcome is reported through
 * loLdcommon.gcErrormessage. On leaving the try block the adapter and connection are disposed and
 * gcConn is set to null.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.IO;
using Ldcommon;
using Oracle.ManagedDataAccess.Client;
using BLL;
using EmbeddedAssemblies;

namespace Intellect
{
    public partial class Intellectfilexport : BllDisposable
    {
        /// <summary>
        /// Results come back only through the out tables and loLdcommon.gcErrormessage, since the
        /// method returns nothing. The flag parameters are compared with exact integers:
        /// tnIpaddress, tnCostaverageprice, tnVarmargin and tnLoginFirm are tested against 1,
        /// tnDeducttodayqty against 0, and tnIgnoreProvider against both 0 and 1. Any value other
        /// than the tested one takes the else path, or adds nothing where there is no else. A
        /// caller must check tblErrorlog and tblFilename for null before reading them, because
        /// several exits set them to null.
        /// </summary>
        public void Intellect_Stockfile(string tcFirmfilter, System.DateTime tdPoadate, string tcFilepath, int tnVarmargin, string tcVersioncontrol, out DataTable tblFilename, out DataTable tblErrorlog, int tnDeducttodayqty, int tnIpaddress, out DataTable tblStockdetails, int tnLoginFirm, int tnActiveclients, ldclasslibrary loLdcommon, string tcFirstoperation, int tnProductcontrol, out DataTable tblFinance, string tcIsinHoldfile, int tnEntireStockbenefit, int tnCostaverageprice, string tcCostHoldfile, string tcNonIsinHoldfile, int tnIgnoreProvider)
        {
            // All four out tables are assigned first because C# requires every out parameter to be
            // assigned before any return. The early exits below then replace only some of them
            // with null, and the rest reach the caller as these empty tables.
            tblErrorlog = new DataTable();
            tblFilename = new DataTable();
            tblStockdetails = new DataTable();
            tblFinance = new DataTable();

            // The method never opens a connection itself, so gcConn must already be open when it
            // is called. This check sits outside the try block. If gcConn is null, the State
            // access throws straight to the caller. If the connection is merely not open, this
            // return skips the finally block, so gcConn stays assigned, unlike the returns from
            // inside the try.
            if (loLdcommon.gcConn.State != ConnectionState.Open)
            {
                loLdcommon.gcErrormessage = MessageText.Get(1);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Only tblErrorlog and tblFilename are set to null on this exit. tblStockdetails
                // and tblFinance reach the caller as the empty tables created above.
                tblErrorlog = null;
                tblFilename = null;
                return;
            }

            // A 32-bit process on a 64-bit operating system is refused with MessageText.Get(205).
            // On a 32-bit operating system the inner test is skipped and any process continues.
            // This exit is also outside the try, so the connection is closed but neither disposed
            // nor cleared from loLdcommon.
            if (System.Environment.Is64BitOperatingSystem)
            {
                if (!System.Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = MessageText.Get(205);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    tblErrorlog = null;
                    tblFilename = null;
                    return;
                }
            }

            // The six writers are declared before the try so the catch block can close whichever
            // of them had been opened before a failure. Three of them (loStockwriterisin,
            // loStockwritermf, loStockwritermfcost) are created only when tnIpaddress is 1, so
            // every close is guarded by a null check.
            StreamWriter loStockwriter = null;
            StreamWriter loStockwriterisin = null;
            StreamWriter loStockwritermf = null;
            StreamWriter loStockwritercost = null;
            StreamWriter loStockwritermfcost = null;
            StreamWriter loStockwriternonisin = null;
            // Declared outside the try because the catch block passes it to WriteToErrorLog. At
            // that point it holds the text of whichever query was being built or run when the
            // failure happened.
            string lcCommandtext = string.Empty;

            try
            {
                // Both the ISIN file name and the cost file name must be non-empty, and each has
                // its own message, checked in that order. These exits are inside the try, so the
                // finally block still runs: the adapter and connection are disposed and gcConn is
                // set to null even though no query ran.
                if (string.IsNullOrEmpty(tcIsinHoldfile))
                {
                    loLdcommon.gcErrormessage = MessageText.Get(66254);
                    tblErrorlog = null;
                    tblFilename = null;
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return;
                }
                else
                {

                    if (string.IsNullOrEmpty(tcCostHoldfile))
                    {
                        loLdcommon.gcErrormessage = MessageText.Get(66359);
                        tblErrorlog = null;
                        tblFilename = null;
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return; 
                    }
                }

                // lcOperationalClause is used in two places. Here it is wrapped between two
                // fragments to start SubjointMF. Later it is added to the main query when
                // tnDeducttodayqty is 0.
                string lcOperationalClause = MessageText.Get(66495);
                // These subquery strings, and the eight lcFirmquery strings below, start empty and
                // stay empty when no firm filter is given. Each later splice of one of them then
                // adds nothing, and that section of the query runs without the filter.
                string lcSubqueryoper = string.Empty;
                string lcSubqueryoper1 = string.Empty;
                string lcSubqueryoper2 = string.Empty;
                string lcSubqueryoper3 = string.Empty;
                string lcSubqueryoper4 = string.Empty;
                string SubjointMF = MessageText.Get(66514) + lcOperationalClause + MessageText.Get(8460);

                string lcFirmquery1 = string.Empty;
                string lcFirmquery2 = string.Empty;
                string lcFirmquery3 = string.Empty;
                string lcFirmquery4 = string.Empty;
                string lcFirmquery5 = string.Empty;
                string lcFirmquery6 = string.Empty;
                string lcFirmquery7 = string.Empty;
                string lcFirmquery8 = string.Empty;

                // A filter that is empty or only whitespace skips every filter fragment. A null
                // filter throws at Trim; since that happens inside the try, the catch block turns
                // it into a logged error and the finally block still disposes the connection.
                if (tcFirmfilter.Trim() != string.Empty)
                {
                    // Every single quote is doubled, the standard way to keep a quote inside an
                    // Oracle string literal, before the filter is pasted into SQL text. Each
                    // fragment below is built as prefix + filter + MessageText.Get(1290). Inside
                    // the filter, every occurrence of MessageText.Get(1214) is replaced by a text
                    // specific to that fragment, so one filter string is reshaped for each place
                    // it is matched.
                    string lcFirmfilter = tcFirmfilter.Replace("'", "''");
                    // lcSubqueryoper is built once and spliced into several sections of the main
                    // query. These include the cost-average section and the section just before
                    // the validity block, so one filter reaches all of them.
                    lcSubqueryoper = lcSubqueryoper + MessageText.Get(54949) + lcFirmfilter.Replace(MessageText.Get(1214), MessageText.Get(54998)) + MessageText.Get(1290);
                    lcSubqueryoper4 = lcSubqueryoper4 + MessageText.Get(66571) + lcFirmfilter.Replace(MessageText.Get(1214), MessageText.Get(66630)) + MessageText.Get(1290);
                    lcSubqueryoper1 = lcSubqueryoper1 + MessageText.Get(54845) + lcFirmfilter.Replace(MessageText.Get(1214), MessageText.Get(54898)) + MessageText.Get(1290);
                    lcSubqueryoper2 = lcSubqueryoper2 + MessageText.Get(55753) + lcFirmfilter.Replace(MessageText.Get(1214), MessageText.Get(55802)) + MessageText.Get(1290);
                    lcSubqueryoper3 = lcSubqueryoper3 + MessageText.Get(56109) + lcFirmfilter.Replace(MessageText.Get(1214), MessageText.Get(56164)) + MessageText.Get(1290);
                    // SubjointMF receives the filter in the same prefix + reshaped filter + suffix
                    // form, appended after the operational clause it already holds.
                    SubjointMF = SubjointMF + MessageText.Get(66683) + lcFirmfilter.Replace(MessageText.Get(1214), MessageText.Get(66748)) + MessageText.Get(1290);
                    // lcFirmquery1 and lcFirmquery2 always come from the filter list, whatever
                    // tnLoginFirm is. The main query places them right after the second and third
                    // date literals.
                    lcFirmquery1 = lcFirmquery1 + MessageText.Get(55849) + lcFirmfilter.Replace(MessageText.Get(1214), MessageText.Get(55906)) + MessageText.Get(1290);
                    lcFirmquery2 = lcFirmquery2 + MessageText.Get(66811) + lcFirmfilter.Replace(MessageText.Get(1214), MessageText.Get(66882)) + MessageText.Get(1290);

                    // With tnLoginFirm equal to 1, fragments 3, 4, 5, 6 and 8 use
                    // loLdcommon.gcFirmnumber, inserted as is between a prefix and
                    // MessageText.Get(8460), instead of the filter list. Any other value builds
                    // them from the filter like the fragments above. All of this is inside the
                    // non-empty filter branch, so with a blank filter gcFirmnumber does not reach
                    // these five fragments at all.
                    if (tnLoginFirm == 1)
                    {
                        lcFirmquery3 = lcFirmquery3 + MessageText.Get(66951) + loLdcommon.gcFirmnumber + MessageText.Get(8460);
                        lcFirmquery6 = lcFirmquery6 + MessageText.Get(67004) + loLdcommon.gcFirmnumber + MessageText.Get(8460);
                        lcFirmquery5 = lcFirmquery5 + MessageText.Get(67053) + loLdcommon.gcFirmnumber + MessageText.Get(8460);
                        lcFirmquery4 = lcFirmquery4 + MessageText.Get(67104) + loLdcommon.gcFirmnumber + MessageText.Get(8460);
                        lcFirmquery8 = lcFirmquery8 + MessageText.Get(67157) + loLdcommon.gcFirmnumber + MessageText.Get(8460);
                    }
                    else
                    {
                        // The else branch reshapes the same escaped filter for each of the five
                        // fragments. Each uses its own replacement text, except fragment 4, whose
                        // replacement comes from MessageText.Get(43699).
                        lcFirmquery3 = lcFirmquery3 + MessageText.Get(67214) + lcFirmfilter.Replace(MessageText.Get(1214), MessageText.Get(67269)) + MessageText.Get(1290);
                        lcFirmquery6 = lcFirmquery6 + MessageText.Get(67318) + lcFirmfilter.Replace(MessageText.Get(1214), MessageText.Get(67369)) + MessageText.Get(1290);
                        lcFirmquery5 = lcFirmquery5 + MessageText.Get(67414) + lcFirmfilter.Replace(MessageText.Get(1214), MessageText.Get(67467)) + MessageText.Get(1290);
                        lcFirmquery4 = lcFirmquery4 + MessageText.Get(67518) + lcFirmfilter.Replace(MessageText.Get(1214), MessageText.Get(43699)) + MessageText.Get(1290);
                        // Fragment 8 is built differently from every other filter fragment. It
                        // searches the filter for MessageText.Get(67573) instead of
                        // MessageText.Get(1214), so it reacts to a different text inside the
                        // caller's filter.
                        lcFirmquery8 = lcFirmquery8 + MessageText.Get(55509) + lcFirmfilter.Replace(MessageText.Get(67573), MessageText.Get(67578)) + MessageText.Get(1290);
                    }

                    // Fragment 7 always follows the filter list, whatever tnLoginFirm is. It feeds
                    // only the setup query read into tblSetup.
                    lcFirmquery7 = lcFirmquery7 + MessageText.Get(56616) + lcFirmfilter.Replace(MessageText.Get(1214), MessageText.Get(56691)) + MessageText.Get(1290);
                    
                }

                // After this step lcFirmquery6 is never empty. With a filter it gains
                // MessageText.Get(67633) after the filter fragment; without one it holds only
                // MessageText.Get(67827). The main query therefore always gets some text at the
                // place where lcFirmquery6 is spliced.
                if (lcFirmquery6 != string.Empty)
                {
                    lcFirmquery6 += MessageText.Get(67633);
                }
                else
                {
                    lcFirmquery6 += MessageText.Get(67827);
                }


                lcCommandtext = string.Empty;
                // Stays empty unless the setup row enables it; it is spliced into the main query
                // at one fixed point either way.
                string lcIsinvalidQuery = string.Empty;

                // This setup query fills tblSetup. The method reads only its first row, to decide
                // whether the ISIN validity block is built.
                lcCommandtext += MessageText.Get(68025);
                lcCommandtext += MessageText.Get(68040);
                lcCommandtext += MessageText.Get(68103);
                // The setup query ends with fragment 7, so with a blank firm filter it runs with
                // nothing after MessageText.Get(68178).
                lcCommandtext = lcCommandtext + MessageText.Get(68178) + lcFirmquery7;

                // Each query runs through a new OracleDataAdapter stored in the shared field
                // loLdcommon.moDataadapter; the finally block disposes whichever adapter is stored
                // last. Fill leaves an already open connection open, which the next queries rely
                // on.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcCommandtext, loLdcommon.gcConn);
                DataTable tblSetup = new DataTable();
                loLdcommon.moDataadapter.Fill(tblSetup);

                // This query takes no filter and no parameters. Its result set fixes the columns
                // of tblFilename. The file records added later set two of them by name,
                // MessageText.Get(41739) and MessageText.Get(41758). If the query did not return
                // those columns, setting them would throw an ArgumentException that the catch
                // block logs.
                lcCommandtext = MessageText.Get(965);
                lcCommandtext += MessageText.Get(1036);
                lcCommandtext += MessageText.Get(1079);
                lcCommandtext += MessageText.Get(1100);

                loLdcommon.moDataadapter = new OracleDataAdapter(lcCommandtext, loLdcommon.gcConn);
                // Filling tblFilename here, before the main query, means the caller gets any rows
                // this query returned ahead of the file names added below.
                loLdcommon.moDataadapter.Fill(tblFilename);


                // This reads row 0 of tblSetup with no count check. If the setup query returns no
                // rows, or a DBNull value here, an exception is thrown and the catch block handles
                // it. A nonzero value turns the validity block on; zero leaves lcIsinvalidQuery
                // empty.
                if (Convert.ToDouble(tblSetup.Rows[0][MessageText.Get(68259)]) != 0)
                {
                    // The validity block is a fixed sequence of fragments joined with no separator
                    // added by the code, so their order is part of the SQL. Some fragments occur
                    // twice, for example 70179, 70398, 70568 and 70607, and each repeat places the
                    // same text again at that point.
                    lcIsinvalidQuery += MessageText.Get(68286);
                    lcIsinvalidQuery += MessageText.Get(68309);
                    lcIsinvalidQuery += MessageText.Get(68503);
                    lcIsinvalidQuery += MessageText.Get(68588);
                    lcIsinvalidQuery += MessageText.Get(68675);
                    lcIsinvalidQuery += MessageText.Get(68768);
                    lcIsinvalidQuery += MessageText.Get(68871);
                    lcIsinvalidQuery += MessageText.Get(68948);
                    lcIsinvalidQuery += MessageText.Get(69037);
                    lcIsinvalidQuery += MessageText.Get(69132);
                    lcIsinvalidQuery += MessageText.Get(69243);
                    lcIsinvalidQuery += MessageText.Get(69362);
                    lcIsinvalidQuery += MessageText.Get(69487);
                    lcIsinvalidQuery += MessageText.Get(69625);
                    lcIsinvalidQuery += MessageText.Get(69759);
                    lcIsinvalidQuery += MessageText.Get(69840);
                    lcIsinvalidQuery += MessageText.Get(69919);
                    lcIsinvalidQuery += MessageText.Get(70010);
                    lcIsinvalidQuery += MessageText.Get(70065);
                    lcIsinvalidQuery += MessageText.Get(70128);
                    lcIsinvalidQuery += MessageText.Get(70179);
                    lcIsinvalidQuery += MessageText.Get(70212);
                    lcIsinvalidQuery += MessageText.Get(70398);
                    lcIsinvalidQuery += MessageText.Get(70568);
                    lcIsinvalidQuery += MessageText.Get(70607);
                    lcIsinvalidQuery += MessageText.Get(70650);
                    lcIsinvalidQuery += MessageText.Get(70711);
                    lcIsinvalidQuery += MessageText.Get(70179);
                    lcIsinvalidQuery += MessageText.Get(70760);
                    lcIsinvalidQuery += MessageText.Get(70398);
                    lcIsinvalidQuery += MessageText.Get(70568);
                    lcIsinvalidQuery += MessageText.Get(70607);
                    lcIsinvalidQuery += MessageText.Get(70946);
                    lcIsinvalidQuery += MessageText.Get(71005);
                    lcIsinvalidQuery += MessageText.Get(71052);
                    lcIsinvalidQuery += MessageText.Get(71101);
                    lcIsinvalidQuery += MessageText.Get(71158);
                    lcIsinvalidQuery += MessageText.Get(71201);
                    lcIsinvalidQuery += MessageText.Get(71248);
                    lcIsinvalidQuery += MessageText.Get(71291);
                    lcIsinvalidQuery += MessageText.Get(71352);
                    lcIsinvalidQuery += MessageText.Get(71449);
                    lcIsinvalidQuery += MessageText.Get(71542);
                    lcIsinvalidQuery += MessageText.Get(71631);
                    lcIsinvalidQuery += MessageText.Get(71742);
                    lcIsinvalidQuery += MessageText.Get(71845);
                    lcIsinvalidQuery += MessageText.Get(71914);
                    lcIsinvalidQuery += MessageText.Get(72015);
                    lcIsinvalidQuery += MessageText.Get(72100);
                    lcIsinvalidQuery += MessageText.Get(72203);
                    lcIsinvalidQuery += MessageText.Get(72335);
                    lcIsinvalidQuery += MessageText.Get(72479);
                    lcIsinvalidQuery += MessageText.Get(72542);
                    lcIsinvalidQuery += MessageText.Get(72603);
                    lcIsinvalidQuery += MessageText.Get(72676);
                    lcIsinvalidQuery += MessageText.Get(72739);
                    lcIsinvalidQuery += MessageText.Get(72802);
                    // lcSubqueryoper1 carries the firm filter into the validity block, closed with
                    // MessageText.Get(548). With a blank filter it is empty and only the two fixed
                    // fragments remain.
                    lcIsinvalidQuery = lcIsinvalidQuery + MessageText.Get(72927) + lcSubqueryoper1 + MessageText.Get(548);
                    lcIsinvalidQuery += MessageText.Get(73107);
                    lcIsinvalidQuery += MessageText.Get(73222);

                    // With tnIgnoreProvider equal to 0, one more condition is added inside the
                    // validity block. Any other value leaves it out.
                    if (tnIgnoreProvider == 0)
                    {
                        lcIsinvalidQuery += MessageText.Get(73289);
                    }

                    // The same four fragments are appended twice in a row in the same order, so
                    // the block ends with that group repeated.
                    lcIsinvalidQuery += MessageText.Get(73382);
                    lcIsinvalidQuery += MessageText.Get(73401);
                    lcIsinvalidQuery += MessageText.Get(73450);
                    lcIsinvalidQuery += MessageText.Get(73499);
                    lcIsinvalidQuery += MessageText.Get(73382);
                    lcIsinvalidQuery += MessageText.Get(73401);
                    lcIsinvalidQuery += MessageText.Get(73450);
                    lcIsinvalidQuery += MessageText.Get(73499);
                }

                // The main query starts from an empty string, discarding the setup query text that
                // was last held here. Its opening sections take lcFirmquery3, lcFirmquery4 and
                // lcFirmquery6 at fixed points. With a blank filter, fragments 3 and 4 add
                // nothing, while 6 still adds its default fragment.
                lcCommandtext = string.Empty;
                lcCommandtext += MessageText.Get(73554);
                lcCommandtext += MessageText.Get(73599);
                lcCommandtext += MessageText.Get(73622);
                lcCommandtext += MessageText.Get(73683);
                lcCommandtext = lcCommandtext + MessageText.Get(73760) + lcFirmquery3;
                lcCommandtext += MessageText.Get(73807);
                lcCommandtext += MessageText.Get(73844);
                lcCommandtext += MessageText.Get(73897);
                lcCommandtext += MessageText.Get(73936);
                lcCommandtext += MessageText.Get(73961);
                lcCommandtext += MessageText.Get(74050);
                lcCommandtext += MessageText.Get(74165);
                lcCommandtext += MessageText.Get(74280);
                lcCommandtext = lcCommandtext + MessageText.Get(44268) + lcFirmquery4;
                lcCommandtext += MessageText.Get(74391);
                lcCommandtext += MessageText.Get(74430);
                lcCommandtext += MessageText.Get(74503);
                lcCommandtext += MessageText.Get(74530);
                lcCommandtext += MessageText.Get(74615);
                lcCommandtext += MessageText.Get(74708);
                // lcFirmquery6 is closed with MessageText.Get(548) here; lcFirmquery5 a few
                // fragments later gets the same closing text.
                lcCommandtext = lcCommandtext + MessageText.Get(74811) + lcFirmquery6 + MessageText.Get(548);
                lcCommandtext += MessageText.Get(74854);
                lcCommandtext += MessageText.Get(74895);
                lcCommandtext += MessageText.Get(74958);
                lcCommandtext += MessageText.Get(74989);
                lcCommandtext += MessageText.Get(75046);
                lcCommandtext += MessageText.Get(75087);
                lcCommandtext += MessageText.Get(75114);
                lcCommandtext += MessageText.Get(75201);
                lcCommandtext += MessageText.Get(75312);
                lcCommandtext += MessageText.Get(75419);
                lcCommandtext += MessageText.Get(75534);
                lcCommandtext += MessageText.Get(75631);
                lcCommandtext += MessageText.Get(75758);
                lcCommandtext = lcCommandtext + MessageText.Get(75813) + lcFirmquery5 + MessageText.Get(548);
                lcCommandtext += MessageText.Get(75906);
                lcCommandtext += MessageText.Get(75937);
                // tnCostaverageprice equal to 1 adds this long section and also picks matching
                // variants at two later points in the query. Any other value skips the section
                // entirely, and the query continues from the fragments that follow it.
                if (tnCostaverageprice == 1)
                {
                    lcCommandtext += MessageText.Get(76000);
                    lcCommandtext += MessageText.Get(76043);
                    lcCommandtext += MessageText.Get(76152);
                    lcCommandtext += MessageText.Get(76261);
                    lcCommandtext += MessageText.Get(76362);
                    lcCommandtext += MessageText.Get(76471);
                    lcCommandtext += MessageText.Get(76580);
                    lcCommandtext += MessageText.Get(76689);
                    lcCommandtext += MessageText.Get(76786);
                    lcCommandtext += MessageText.Get(76911);
                    lcCommandtext += MessageText.Get(77036);
                    lcCommandtext += MessageText.Get(77141);
                    lcCommandtext += MessageText.Get(77246);
                    lcCommandtext += MessageText.Get(77347);
                    lcCommandtext += MessageText.Get(77456);
                    lcCommandtext += MessageText.Get(77505);
                    lcCommandtext += MessageText.Get(77622);
                    lcCommandtext += MessageText.Get(77774);
                    lcCommandtext += MessageText.Get(77829);
                    lcCommandtext += MessageText.Get(77888);
                    lcCommandtext += MessageText.Get(77969);
                    lcCommandtext += MessageText.Get(78070);
                    lcCommandtext += MessageText.Get(77456);
                    lcCommandtext += MessageText.Get(78179);
                    lcCommandtext += MessageText.Get(78296);
                    lcCommandtext += MessageText.Get(77774);
                    lcCommandtext += MessageText.Get(77829);
                    lcCommandtext += MessageText.Get(78448);
                    lcCommandtext += MessageText.Get(78529);
                    lcCommandtext += MessageText.Get(78626);
                    lcCommandtext += MessageText.Get(78753);
                    lcCommandtext += MessageText.Get(78870);
                    lcCommandtext += MessageText.Get(78979);
                    lcCommandtext += MessageText.Get(79092);
                    lcCommandtext += MessageText.Get(79354);
                    lcCommandtext += MessageText.Get(79463);
                    lcCommandtext += MessageText.Get(79576);
                    lcCommandtext += MessageText.Get(79697);
                    lcCommandtext += MessageText.Get(79802);
                    lcCommandtext += MessageText.Get(79903);
                    lcCommandtext += MessageText.Get(80041);
                    lcCommandtext += MessageText.Get(80146);
                    lcCommandtext += MessageText.Get(80284);
                    lcCommandtext += MessageText.Get(80393);
                    lcCommandtext += MessageText.Get(80518);
                    lcCommandtext += MessageText.Get(80631);
                    lcCommandtext += MessageText.Get(80756);
                    lcCommandtext += MessageText.Get(80861);
                    lcCommandtext += MessageText.Get(80968);
                    lcCommandtext += MessageText.Get(80993);
                    lcCommandtext += MessageText.Get(81116);
                    lcCommandtext += MessageText.Get(81250);
                    lcCommandtext += MessageText.Get(81375);
                    lcCommandtext += MessageText.Get(81509);
                    lcCommandtext += MessageText.Get(81643);
                    lcCommandtext += MessageText.Get(81777);
                    lcCommandtext += MessageText.Get(81898);
                    lcCommandtext += MessageText.Get(82048);
                    lcCommandtext += MessageText.Get(82198);
                    lcCommandtext += MessageText.Get(82317);
                    lcCommandtext += MessageText.Get(82447);
                    lcCommandtext += MessageText.Get(82542);
                    lcCommandtext += MessageText.Get(82597);
                    lcCommandtext += MessageText.Get(82741);
                    lcCommandtext += MessageText.Get(82866);
                    lcCommandtext += MessageText.Get(82927);
                    lcCommandtext += MessageText.Get(82992);
                    lcCommandtext += MessageText.Get(83075);
                    lcCommandtext += MessageText.Get(83172);
                    lcCommandtext += MessageText.Get(83229);
                    lcCommandtext += MessageText.Get(83371);
                    // A few fragments inside the section are reused from elsewhere, such as
                    // MessageText.Get(4851) and MessageText.Get(3835), and some are repeated
                    // within the section. Each reuse inserts the same text again at that point.
                    lcCommandtext += MessageText.Get(4851);
                    lcCommandtext += MessageText.Get(83547);
                    lcCommandtext += MessageText.Get(83614);
                    lcCommandtext += MessageText.Get(83703);
                    lcCommandtext += MessageText.Get(83800);
                    lcCommandtext += MessageText.Get(83859);
                    lcCommandtext += MessageText.Get(84003);
                    lcCommandtext += MessageText.Get(3835);
                    lcCommandtext += MessageText.Get(84143);
                    lcCommandtext += MessageText.Get(84212);
                    lcCommandtext += MessageText.Get(84299);
                    lcCommandtext += MessageText.Get(84402);
                    lcCommandtext += MessageText.Get(84463);
                    lcCommandtext += MessageText.Get(84613);
                    lcCommandtext += MessageText.Get(84803);
                    lcCommandtext += MessageText.Get(84870);
                    lcCommandtext += MessageText.Get(84941);
                    lcCommandtext += MessageText.Get(85034);
                    lcCommandtext += MessageText.Get(85176);
                    lcCommandtext += MessageText.Get(85237);
                    lcCommandtext += MessageText.Get(85385);
                    lcCommandtext += MessageText.Get(84803);
                    lcCommandtext += MessageText.Get(85647);
                    lcCommandtext += MessageText.Get(85724);
                    lcCommandtext += MessageText.Get(85815);
                    lcCommandtext += MessageText.Get(86015);
                    lcCommandtext += MessageText.Get(86136);
                    lcCommandtext += MessageText.Get(86324);
                    lcCommandtext += MessageText.Get(86431);
                    lcCommandtext += MessageText.Get(86595);
                    lcCommandtext += MessageText.Get(86733);
                    lcCommandtext += MessageText.Get(86431);
                    lcCommandtext += MessageText.Get(86842);
                    lcCommandtext += MessageText.Get(86951);
                    lcCommandtext += MessageText.Get(87125);
                    lcCommandtext += MessageText.Get(87325);
                    lcCommandtext += MessageText.Get(87420);
                    lcCommandtext += MessageText.Get(87564);
                    lcCommandtext += MessageText.Get(87691);
                    lcCommandtext += MessageText.Get(87814);
                    lcCommandtext += MessageText.Get(87974);
                    lcCommandtext += MessageText.Get(88101);
                    lcCommandtext += MessageText.Get(88261);
                    lcCommandtext += MessageText.Get(88393);
                    lcCommandtext += MessageText.Get(88541);
                    lcCommandtext += MessageText.Get(88677);
                    lcCommandtext += MessageText.Get(88825);
                    lcCommandtext += MessageText.Get(88952);
                    lcCommandtext += MessageText.Get(89082);
                    lcCommandtext += MessageText.Get(89222);
                    lcCommandtext += MessageText.Get(89362);
                    lcCommandtext += MessageText.Get(89494);
                    lcCommandtext += MessageText.Get(89634);
                    lcCommandtext += MessageText.Get(89774);
                    lcCommandtext += MessageText.Get(89914);
                    lcCommandtext += MessageText.Get(90041);
                    lcCommandtext += MessageText.Get(90197);
                    lcCommandtext += MessageText.Get(90353);
                    lcCommandtext += MessageText.Get(90487);
                    lcCommandtext += MessageText.Get(90621);
                    lcCommandtext += MessageText.Get(90748);
                    lcCommandtext += MessageText.Get(85176);
                    lcCommandtext += MessageText.Get(90886);
                    lcCommandtext += MessageText.Get(84870);
                    lcCommandtext += MessageText.Get(91026);
                    lcCommandtext += MessageText.Get(91170);
                    lcCommandtext += MessageText.Get(91247);
                    lcCommandtext += MessageText.Get(91465);
                    lcCommandtext += MessageText.Get(91667);
                    lcCommandtext += MessageText.Get(91825);
                    lcCommandtext += MessageText.Get(91908);
                    lcCommandtext += MessageText.Get(92050);
                    lcCommandtext += MessageText.Get(92125);
                    lcCommandtext += MessageText.Get(91170);
                    lcCommandtext += MessageText.Get(92269);
                    lcCommandtext += MessageText.Get(92509);
                    lcCommandtext += MessageText.Get(92711);
                    lcCommandtext += MessageText.Get(91825);
                    lcCommandtext += MessageText.Get(92869);
                    lcCommandtext += MessageText.Get(92050);
                    lcCommandtext += MessageText.Get(93017);
                    lcCommandtext += MessageText.Get(93114);
                    lcCommandtext += MessageText.Get(93254);
                    lcCommandtext += MessageText.Get(93402);
                    lcCommandtext += MessageText.Get(93546);
                    lcCommandtext += MessageText.Get(93696);
                    lcCommandtext += MessageText.Get(93743);
                    lcCommandtext += MessageText.Get(93927);
                    lcCommandtext += MessageText.Get(94046);
                    lcCommandtext += MessageText.Get(94180);
                    lcCommandtext += MessageText.Get(94312);
                    lcCommandtext += MessageText.Get(94454);
                    lcCommandtext += MessageText.Get(94622);
                    lcCommandtext += MessageText.Get(94782);
                    lcCommandtext += MessageText.Get(94938);
                    lcCommandtext += MessageText.Get(95116);
                    lcCommandtext += MessageText.Get(95302);
                    lcCommandtext += MessageText.Get(95436);
                    lcCommandtext += MessageText.Get(95608);
                    lcCommandtext += MessageText.Get(95725);
                    lcCommandtext += MessageText.Get(95838);
                    lcCommandtext += MessageText.Get(95972);
                    lcCommandtext += MessageText.Get(96043);
                    lcCommandtext += MessageText.Get(96191);
                    lcCommandtext += MessageText.Get(96310);
                    lcCommandtext += MessageText.Get(96385);
                    lcCommandtext += MessageText.Get(96470);
                    lcCommandtext += MessageText.Get(96612);
                    lcCommandtext += MessageText.Get(96814);
                    lcCommandtext += MessageText.Get(96986);
                    lcCommandtext += MessageText.Get(97156);
                    lcCommandtext += MessageText.Get(97247);
                    lcCommandtext += MessageText.Get(96814);
                    lcCommandtext += MessageText.Get(96986);
                    lcCommandtext += MessageText.Get(97449);
                    lcCommandtext += MessageText.Get(97532);
                    lcCommandtext += MessageText.Get(97631);
                    lcCommandtext += MessageText.Get(97829);
                    lcCommandtext += MessageText.Get(97985);
                    lcCommandtext += MessageText.Get(98141);
                    lcCommandtext += MessageText.Get(98321);
                    lcCommandtext += MessageText.Get(98457);
                    lcCommandtext += MessageText.Get(98661);
                    lcCommandtext += MessageText.Get(97829);
                    lcCommandtext += MessageText.Get(97985);
                    lcCommandtext += MessageText.Get(98141);
                    lcCommandtext += MessageText.Get(98321);
                    lcCommandtext += MessageText.Get(98827);
                    lcCommandtext += MessageText.Get(99041);
                    lcCommandtext += MessageText.Get(99209);
                    lcCommandtext += MessageText.Get(97985);
                    lcCommandtext += MessageText.Get(98141);
                    lcCommandtext += MessageText.Get(98321);
                    lcCommandtext += MessageText.Get(99367);
                    lcCommandtext += MessageText.Get(98661);
                    lcCommandtext += MessageText.Get(99209);
                    lcCommandtext += MessageText.Get(99583);
                    lcCommandtext += MessageText.Get(99773);
                    lcCommandtext += MessageText.Get(99209);
                    lcCommandtext += MessageText.Get(99951);
                    lcCommandtext += MessageText.Get(100141);
                    lcCommandtext += MessageText.Get(100311);
                    lcCommandtext += MessageText.Get(100396);
                    lcCommandtext += MessageText.Get(100558);
                    lcCommandtext += MessageText.Get(100692);
                    lcCommandtext += MessageText.Get(100781);
                    lcCommandtext += MessageText.Get(100880);
                    lcCommandtext += MessageText.Get(101036);
                    lcCommandtext += MessageText.Get(101252);
                    lcCommandtext += MessageText.Get(101430);
                    lcCommandtext += MessageText.Get(101608);
                    lcCommandtext += MessageText.Get(101713);
                    lcCommandtext += MessageText.Get(101822);
                    lcCommandtext += MessageText.Get(101919);
                    lcCommandtext += MessageText.Get(102002);
                    lcCommandtext += MessageText.Get(102150);
                    lcCommandtext += MessageText.Get(102334);
                    lcCommandtext += MessageText.Get(100311);
                    lcCommandtext += MessageText.Get(100396);
                    lcCommandtext += MessageText.Get(100558);
                    lcCommandtext += MessageText.Get(100692);
                    lcCommandtext += MessageText.Get(100781);
                    lcCommandtext += MessageText.Get(100880);
                    lcCommandtext += MessageText.Get(101713);
                    lcCommandtext += MessageText.Get(101608);
                    lcCommandtext += MessageText.Get(102504);
                    lcCommandtext += MessageText.Get(102720);
                    lcCommandtext += MessageText.Get(102900);
                    lcCommandtext += MessageText.Get(101822);
                    lcCommandtext += MessageText.Get(103086);
                    lcCommandtext += MessageText.Get(103167);
                    lcCommandtext += MessageText.Get(103313);
                    lcCommandtext += MessageText.Get(103495);
                    lcCommandtext += MessageText.Get(103697);
                    lcCommandtext += MessageText.Get(103841);
                    lcCommandtext += MessageText.Get(104017);
                    lcCommandtext += MessageText.Get(104157);
                    // Within the cost-average section, the firm filter enters through
                    // lcSubqueryoper, with no closing fragment after it.
                    lcCommandtext = lcCommandtext + MessageText.Get(104268) + lcSubqueryoper;
                    lcCommandtext += MessageText.Get(104363);
                    lcCommandtext += MessageText.Get(104490);
                    lcCommandtext += MessageText.Get(104622);
                    lcCommandtext += MessageText.Get(104731);
                    lcCommandtext += MessageText.Get(104832);
                    lcCommandtext += MessageText.Get(104925);
                    lcCommandtext += MessageText.Get(104956);
                    lcCommandtext += MessageText.Get(105013);
                    lcCommandtext += MessageText.Get(105070);
                    lcCommandtext += MessageText.Get(105133);
                    lcCommandtext += MessageText.Get(105194);
                    lcCommandtext += MessageText.Get(105249);
                    lcCommandtext += MessageText.Get(105338);
                    lcCommandtext += MessageText.Get(105431);
                    lcCommandtext += MessageText.Get(105520);
                    lcCommandtext += MessageText.Get(105726);
                    lcCommandtext += MessageText.Get(105900);
                    lcCommandtext += MessageText.Get(106128);
                    lcCommandtext += MessageText.Get(106362);
                    lcCommandtext += MessageText.Get(106540);
                    // loLdcommon.gcFirmnumber is inserted directly here whatever tnLoginFirm is
                    // and whether or not a filter was given. The cost-average section is therefore
                    // always limited by the login firm number.
                    lcCommandtext = lcCommandtext + MessageText.Get(106589) + loLdcommon.gcFirmnumber + MessageText.Get(8460);
                    lcCommandtext += MessageText.Get(106656);
                    lcCommandtext += MessageText.Get(106755);
                    lcCommandtext += MessageText.Get(106824);
                    lcCommandtext += MessageText.Get(106891);
                    lcCommandtext += MessageText.Get(106960);
                    lcCommandtext += MessageText.Get(107033);
                    lcCommandtext += MessageText.Get(107104);
                    lcCommandtext += MessageText.Get(65882);
                    lcCommandtext += MessageText.Get(107205);
                    lcCommandtext += MessageText.Get(107270);
                }

                // From here the text is common to every flag setting again, up to the next
                // conditional fragment.
                lcCommandtext += MessageText.Get(107335);
                lcCommandtext += MessageText.Get(107370);
                lcCommandtext += MessageText.Get(18865);
                lcCommandtext += MessageText.Get(107467);
                lcCommandtext += MessageText.Get(107801);
                lcCommandtext += MessageText.Get(18672);
                lcCommandtext += MessageText.Get(77829);
                lcCommandtext += MessageText.Get(107860);
                lcCommandtext += MessageText.Get(107939);
                lcCommandtext += MessageText.Get(108040);
                lcCommandtext += MessageText.Get(108143);
                lcCommandtext += MessageText.Get(108244);
                lcCommandtext += MessageText.Get(108307);
                lcCommandtext += MessageText.Get(108388);
                lcCommandtext += MessageText.Get(108505);
                // lcFirmquery8 follows MessageText.Get(108606). It holds the reshaped filter, or
                // gcFirmnumber when tnLoginFirm is 1, and is empty when there is no filter.
                lcCommandtext = lcCommandtext + MessageText.Get(108606) + lcFirmquery8;
                lcCommandtext += MessageText.Get(108687);
                lcCommandtext += MessageText.Get(108778);
                lcCommandtext += MessageText.Get(108869);
                lcCommandtext += MessageText.Get(108960);
                lcCommandtext += MessageText.Get(109051);
                lcCommandtext += MessageText.Get(109142);
                lcCommandtext += MessageText.Get(109233);
                lcCommandtext += MessageText.Get(109324);
                lcCommandtext += MessageText.Get(109415);
                lcCommandtext += MessageText.Get(109506);
                lcCommandtext += MessageText.Get(109597);
                lcCommandtext += MessageText.Get(109690);
                lcCommandtext += MessageText.Get(104925);
                lcCommandtext += MessageText.Get(109789);
                lcCommandtext += MessageText.Get(109856);
                lcCommandtext += MessageText.Get(109889);
                lcCommandtext += MessageText.Get(110021);
                lcCommandtext += MessageText.Get(110112);
                lcCommandtext += MessageText.Get(110215);
                lcCommandtext += MessageText.Get(110397);
                lcCommandtext += MessageText.Get(110454);
                lcCommandtext += MessageText.Get(110592);
                // lcSubqueryoper is spliced again; every splice copies the same built text, so
                // changing how it is built changes all the sections that use it.
                lcCommandtext = lcCommandtext + MessageText.Get(110742) + lcSubqueryoper;
                lcCommandtext += MessageText.Get(110827);
                lcCommandtext += MessageText.Get(110965);
                // tdPoadate enters the SQL as literal text. It is formatted with the pattern from
                // MessageText.Get(657) and wrapped between a prefix and MessageText.Get(54810).
                // The same conversion appears twice more further on, so all three date literals
                // always match. DateTime.ToString with a pattern uses the current culture for any
                // culture-dependent parts of that pattern.
                lcCommandtext = lcCommandtext + MessageText.Get(111115) + tdPoadate.ToString(MessageText.Get(657)) + MessageText.Get(54810);
                // When tnDeducttodayqty is 0, a clause built around lcOperationalClause is added
                // after the date. Any nonzero value omits it, and the date condition stands alone.
                if (tnDeducttodayqty == 0)
                {
                    lcCommandtext = lcCommandtext + MessageText.Get(111212) + lcOperationalClause + MessageText.Get(8460);
                }
                lcCommandtext += MessageText.Get(111285);
                lcCommandtext += MessageText.Get(111320);
                lcCommandtext += MessageText.Get(111381);
                lcCommandtext += MessageText.Get(111442);
                lcCommandtext += MessageText.Get(111509);
                lcCommandtext += MessageText.Get(111540);
                lcCommandtext += MessageText.Get(111704);
                lcCommandtext += MessageText.Get(111763);
                lcCommandtext += MessageText.Get(111872);
                // lcSubqueryoper4 is used twice. Here it gets one more replacement
                // (MessageText.Get(112082) becomes MessageText.Get(112099)); the second use a few
                // fragments later is unchanged. This Replace acts on the whole built fragment,
                // prefix included, not only on the filter part.
                lcCommandtext = lcCommandtext + MessageText.Get(111985) + lcSubqueryoper4.Replace(MessageText.Get(112082), MessageText.Get(112099)) + MessageText.Get(548);
                lcCommandtext += MessageText.Get(112130);
                lcCommandtext += MessageText.Get(112181);
                lcCommandtext += MessageText.Get(112280);
                lcCommandtext += MessageText.Get(112327);
                lcCommandtext += MessageText.Get(112358);
                lcCommandtext += MessageText.Get(112447);
                lcCommandtext += MessageText.Get(112603);
                lcCommandtext = lcCommandtext + MessageText.Get(112708) + lcSubqueryoper4 + MessageText.Get(548);
                lcCommandtext += MessageText.Get(112771);
                lcCommandtext += MessageText.Get(112816);
                lcCommandtext += MessageText.Get(112895);
                lcCommandtext += MessageText.Get(112930);
                lcCommandtext += MessageText.Get(113035);
                lcCommandtext += MessageText.Get(113136);
                lcCommandtext += MessageText.Get(113239);
                lcCommandtext += MessageText.Get(113358);
                lcCommandtext += MessageText.Get(113451);
                lcCommandtext += MessageText.Get(113556);
                lcCommandtext += MessageText.Get(113665);
                lcCommandtext += MessageText.Get(113776);
                lcCommandtext += MessageText.Get(113903);
                lcCommandtext += MessageText.Get(114039);
                lcCommandtext += MessageText.Get(114181);
                lcCommandtext += MessageText.Get(114321);
                lcCommandtext += MessageText.Get(114471);
                lcCommandtext += MessageText.Get(110021);
                lcCommandtext += MessageText.Get(110112);
                lcCommandtext += MessageText.Get(114564);
                lcCommandtext += MessageText.Get(114635);
                lcCommandtext += MessageText.Get(114714);
                lcCommandtext += MessageText.Get(114781);
                lcCommandtext += MessageText.Get(114830);
                lcCommandtext += MessageText.Get(115026);
                lcCommandtext += MessageText.Get(115111);
                lcCommandtext += MessageText.Get(115166);
                lcCommandtext += MessageText.Get(115231);
                lcCommandtext += MessageText.Get(115437);
                lcCommandtext += MessageText.Get(115627);
                lcCommandtext += MessageText.Get(115698);
                lcCommandtext += MessageText.Get(115773);
                lcCommandtext += MessageText.Get(115836);
                lcCommandtext += MessageText.Get(115913);
                lcCommandtext += MessageText.Get(114781);
                lcCommandtext += MessageText.Get(115978);
                lcCommandtext += MessageText.Get(116174);
                lcCommandtext += MessageText.Get(116265);
                lcCommandtext += MessageText.Get(116322);
                lcCommandtext += MessageText.Get(116385);
                lcCommandtext += MessageText.Get(116589);
                lcCommandtext += MessageText.Get(116777);
                lcCommandtext += MessageText.Get(116846);
                lcCommandtext += MessageText.Get(116919);
                lcCommandtext += MessageText.Get(116980);
                lcCommandtext += MessageText.Get(117055);
                lcCommandtext += MessageText.Get(117118);
                lcCommandtext += MessageText.Get(117183);
                lcCommandtext += MessageText.Get(117256);
                lcCommandtext += MessageText.Get(117315);
                lcCommandtext += MessageText.Get(117378);
                lcCommandtext += MessageText.Get(117431);
                lcCommandtext += MessageText.Get(117510);
                lcCommandtext += MessageText.Get(117625);
                lcCommandtext += MessageText.Get(117732);
                lcCommandtext += MessageText.Get(117839);
                lcCommandtext += MessageText.Get(117969);
                lcCommandtext += MessageText.Get(118090);
                lcCommandtext += MessageText.Get(118211);
                lcCommandtext += MessageText.Get(118361);
                lcCommandtext += MessageText.Get(118523);
                lcCommandtext += MessageText.Get(118606);
                lcCommandtext += MessageText.Get(118689);
                lcCommandtext += MessageText.Get(118784);
                // This section is filtered by lcSubqueryoper and closed with MessageText.Get(548);
                // the provider condition after it depends on tnIgnoreProvider.
                lcCommandtext = lcCommandtext + MessageText.Get(118867) + lcSubqueryoper + MessageText.Get(548);
                lcCommandtext += MessageText.Get(118948);
                lcCommandtext += MessageText.Get(119082);
                lcCommandtext += MessageText.Get(119171);
                // This is one of several places where tnIgnoreProvider 0 adds
                // MessageText.Get(119260); the same fragment is added in the two date-filtered
                // sections and the lcSubqueryoper3 section.
                if (tnIgnoreProvider == 0)
                {
                    lcCommandtext += MessageText.Get(119260);
                }
                lcCommandtext += MessageText.Get(119367);
                lcCommandtext += MessageText.Get(119406);
                lcCommandtext += MessageText.Get(119471);
                lcCommandtext += MessageText.Get(119536);
                // The validity block goes in here. When the tblSetup value was zero it is the empty
                // string and adds nothing.
                lcCommandtext += lcIsinvalidQuery;
                // The fragments after the validity block follow in a fixed order. Several are
                // reused from other sections, such as 121639, 96310, 122537 and 123588, and each
                // reuse repeats the same text at that point.
                lcCommandtext += MessageText.Get(119607);
                lcCommandtext += MessageText.Get(119644);
                lcCommandtext += MessageText.Get(119725);
                lcCommandtext += MessageText.Get(119828);
                lcCommandtext += MessageText.Get(119933);
                lcCommandtext += MessageText.Get(120044);
                lcCommandtext += MessageText.Get(120165);
                lcCommandtext += MessageText.Get(120260);
                lcCommandtext += MessageText.Get(120367);
                lcCommandtext += MessageText.Get(120480);
                lcCommandtext += MessageText.Get(120610);
                lcCommandtext += MessageText.Get(120748);
                lcCommandtext += MessageText.Get(120892);
                lcCommandtext += MessageText.Get(121034);
                lcCommandtext += MessageText.Get(121186);
                lcCommandtext += MessageText.Get(121287);
                lcCommandtext += MessageText.Get(121380);
                lcCommandtext += MessageText.Get(121485);
                lcCommandtext += MessageText.Get(121558);
                lcCommandtext += MessageText.Get(121639);
                lcCommandtext += MessageText.Get(121690);
                lcCommandtext += MessageText.Get(121803);
                lcCommandtext += MessageText.Get(121959);
                lcCommandtext += MessageText.Get(122099);
                lcCommandtext += MessageText.Get(122339);
                lcCommandtext += MessageText.Get(122537);
                lcCommandtext += MessageText.Get(122594);
                lcCommandtext += MessageText.Get(122655);
                lcCommandtext += MessageText.Get(122736);
                lcCommandtext += MessageText.Get(121639);
                lcCommandtext += MessageText.Get(122801);
                lcCommandtext += MessageText.Get(122953);
                lcCommandtext += MessageText.Get(123095);
                lcCommandtext += MessageText.Get(123229);
                lcCommandtext += MessageText.Get(123350);
                lcCommandtext += MessageText.Get(123467);
                lcCommandtext += MessageText.Get(123588);
                lcCommandtext += MessageText.Get(123657);
                lcCommandtext += MessageText.Get(123809);
                lcCommandtext += MessageText.Get(123981);
                lcCommandtext += MessageText.Get(96310);
                lcCommandtext += MessageText.Get(124082);
                lcCommandtext += MessageText.Get(124161);
                lcCommandtext += MessageText.Get(122537);
                lcCommandtext += MessageText.Get(116322);
                lcCommandtext += MessageText.Get(124228);
                lcCommandtext += MessageText.Get(116846);
                lcCommandtext += MessageText.Get(116777);
                lcCommandtext += MessageText.Get(124466);
                lcCommandtext += MessageText.Get(116919);
                lcCommandtext += MessageText.Get(124561);
                lcCommandtext += MessageText.Get(124642);
                lcCommandtext += MessageText.Get(121639);
                lcCommandtext += MessageText.Get(124705);
                lcCommandtext += MessageText.Get(124861);
                lcCommandtext += MessageText.Get(125085);
                lcCommandtext += MessageText.Get(125265);
                lcCommandtext += MessageText.Get(123588);
                lcCommandtext += MessageText.Get(125431);
                lcCommandtext += MessageText.Get(125641);
                lcCommandtext += MessageText.Get(125756);
                lcCommandtext += MessageText.Get(96310);
                lcCommandtext += MessageText.Get(124082);
                lcCommandtext += MessageText.Get(124161);
                lcCommandtext += MessageText.Get(122537);
                lcCommandtext += MessageText.Get(123588);
                lcCommandtext += MessageText.Get(125863);
                lcCommandtext += MessageText.Get(126037);
                lcCommandtext += MessageText.Get(126199);
                lcCommandtext += MessageText.Get(126355);
                lcCommandtext += MessageText.Get(126529);
                lcCommandtext += MessageText.Get(126723);
                lcCommandtext += MessageText.Get(96310);
                lcCommandtext += MessageText.Get(96385);
                lcCommandtext += MessageText.Get(126838);
                lcCommandtext += MessageText.Get(127054);
                lcCommandtext += MessageText.Get(127194);
                lcCommandtext += MessageText.Get(127291);
                lcCommandtext += MessageText.Get(127384);
                lcCommandtext += MessageText.Get(97449);
                lcCommandtext += MessageText.Get(124161);
                lcCommandtext += MessageText.Get(127509);
                lcCommandtext += MessageText.Get(121639);
                lcCommandtext += MessageText.Get(127588);
                lcCommandtext += MessageText.Get(127742);
                lcCommandtext += MessageText.Get(127886);
                lcCommandtext += MessageText.Get(128022);
                lcCommandtext += MessageText.Get(128137);
                lcCommandtext += MessageText.Get(128273);
                lcCommandtext += MessageText.Get(122537);
                lcCommandtext += MessageText.Get(122594);
                lcCommandtext += MessageText.Get(128386);
                lcCommandtext += MessageText.Get(121639);
                lcCommandtext += MessageText.Get(127588);
                lcCommandtext += MessageText.Get(127742);
                lcCommandtext += MessageText.Get(127886);
                lcCommandtext += MessageText.Get(128022);
                lcCommandtext += MessageText.Get(128467);
                lcCommandtext += MessageText.Get(128137);
                lcCommandtext += MessageText.Get(128273);
                lcCommandtext += MessageText.Get(122537);
                lcCommandtext += MessageText.Get(122594);
                lcCommandtext += MessageText.Get(128584);
                lcCommandtext += MessageText.Get(128673);
                lcCommandtext += MessageText.Get(121639);
                lcCommandtext += MessageText.Get(127588);
                lcCommandtext += MessageText.Get(127742);
                lcCommandtext += MessageText.Get(127886);
                lcCommandtext += MessageText.Get(128734);
                lcCommandtext += MessageText.Get(128273);
                lcCommandtext += MessageText.Get(122537);
                lcCommandtext += MessageText.Get(122594);
                lcCommandtext += MessageText.Get(128870);
                lcCommandtext += MessageText.Get(128949);
                lcCommandtext += MessageText.Get(129004);
                lcCommandtext += MessageText.Get(129119);
                lcCommandtext += MessageText.Get(129249);
                lcCommandtext += MessageText.Get(129368);
                lcCommandtext += MessageText.Get(129479);
                lcCommandtext += MessageText.Get(129560);
                lcCommandtext += MessageText.Get(129675);
                lcCommandtext += MessageText.Get(129788);
                lcCommandtext += MessageText.Get(129897);
                lcCommandtext += MessageText.Get(130027);
                lcCommandtext += MessageText.Get(130154);
                lcCommandtext += MessageText.Get(118211);
                lcCommandtext += MessageText.Get(118361);
                lcCommandtext += MessageText.Get(130277);
                // lcSubqueryoper2 filters this section, with no closing fragment after it.
                lcCommandtext = lcCommandtext + MessageText.Get(130413) + lcSubqueryoper2;
                lcCommandtext += MessageText.Get(130498);
                lcCommandtext += MessageText.Get(130660);
                lcCommandtext += MessageText.Get(130753);
                // This test is the reverse of the other provider checks: the fragment is added
                // only when tnIgnoreProvider is 1. So 0 takes the provider conditions elsewhere
                // and skips this one, 1 takes only this one, and any other value, for example 2,
                // takes none of them.
                if (tnIgnoreProvider == 1)
                {
                    lcCommandtext += MessageText.Get(130949);
                }
                lcCommandtext += MessageText.Get(119367);
                lcCommandtext += MessageText.Get(131058);
                lcCommandtext += MessageText.Get(131129);
                lcCommandtext += MessageText.Get(131194);
                lcCommandtext += MessageText.Get(131265);
                lcCommandtext += MessageText.Get(131304);
                lcCommandtext += MessageText.Get(113035);
                lcCommandtext += MessageText.Get(113136);
                lcCommandtext += MessageText.Get(113556);
                lcCommandtext += MessageText.Get(113239);
                lcCommandtext += MessageText.Get(113358);
                lcCommandtext += MessageText.Get(113451);
                lcCommandtext += MessageText.Get(113665);
                lcCommandtext += MessageText.Get(113776);
                lcCommandtext += MessageText.Get(113903);
                lcCommandtext += MessageText.Get(114039);
                lcCommandtext += MessageText.Get(114181);
                lcCommandtext += MessageText.Get(114321);
                lcCommandtext += MessageText.Get(131409);
                lcCommandtext += MessageText.Get(131510);
                lcCommandtext += MessageText.Get(131609);
                lcCommandtext += MessageText.Get(114564);
                lcCommandtext += MessageText.Get(114635);
                lcCommandtext += MessageText.Get(114714);
                lcCommandtext += MessageText.Get(131720);
                lcCommandtext += MessageText.Get(115913);
                lcCommandtext += MessageText.Get(131783);
                lcCommandtext += MessageText.Get(117055);
                lcCommandtext += MessageText.Get(117118);
                lcCommandtext += MessageText.Get(117183);
                lcCommandtext += MessageText.Get(131844);
                lcCommandtext += MessageText.Get(117315);
                lcCommandtext += MessageText.Get(131947);
                lcCommandtext += MessageText.Get(129479);
                lcCommandtext += MessageText.Get(132018);
                lcCommandtext += MessageText.Get(132143);
                lcCommandtext += MessageText.Get(129788);
                lcCommandtext += MessageText.Get(132260);
                lcCommandtext += MessageText.Get(132400);
                lcCommandtext += MessageText.Get(130154);
                lcCommandtext += MessageText.Get(132532);
                lcCommandtext += MessageText.Get(132684);
                // This is the second date literal. lcFirmquery1 follows it directly, so with a
                // filter the date condition and the firm condition come one after the other in the
                // text.
                lcCommandtext = lcCommandtext + MessageText.Get(132848) + tdPoadate.ToString(MessageText.Get(657)) + MessageText.Get(54810) + lcFirmquery1;
                lcCommandtext += MessageText.Get(132941);
                if (tnIgnoreProvider == 0)
                {
                    lcCommandtext += MessageText.Get(119260);
                }
                lcCommandtext += MessageText.Get(119367);
                lcCommandtext += MessageText.Get(133046);
                lcCommandtext += MessageText.Get(133119);
                lcCommandtext += MessageText.Get(133192);
                lcCommandtext += MessageText.Get(131265);
                lcCommandtext += MessageText.Get(133271);
                lcCommandtext += MessageText.Get(113035);
                lcCommandtext += MessageText.Get(113136);
                lcCommandtext += MessageText.Get(113556);
                lcCommandtext += MessageText.Get(113239);
                lcCommandtext += MessageText.Get(113358);
                lcCommandtext += MessageText.Get(113451);
                lcCommandtext += MessageText.Get(113665);
                lcCommandtext += MessageText.Get(113776);
                lcCommandtext += MessageText.Get(113903);
                lcCommandtext += MessageText.Get(114039);
                lcCommandtext += MessageText.Get(114181);
                lcCommandtext += MessageText.Get(114321);
                lcCommandtext += MessageText.Get(133304);
                lcCommandtext += MessageText.Get(133423);
                lcCommandtext += MessageText.Get(133538);
                lcCommandtext += MessageText.Get(133661);
                lcCommandtext += MessageText.Get(133732);
                lcCommandtext += MessageText.Get(114714);
                lcCommandtext += MessageText.Get(131720);
                lcCommandtext += MessageText.Get(115913);
                lcCommandtext += MessageText.Get(131783);
                lcCommandtext += MessageText.Get(117055);
                lcCommandtext += MessageText.Get(117118);
                lcCommandtext += MessageText.Get(117183);
                lcCommandtext += MessageText.Get(133946);
                lcCommandtext += MessageText.Get(117315);
                lcCommandtext += MessageText.Get(134063);
                lcCommandtext += MessageText.Get(129479);
                lcCommandtext += MessageText.Get(134158);
                lcCommandtext += MessageText.Get(134298);
                lcCommandtext += MessageText.Get(129788);
                lcCommandtext += MessageText.Get(134434);
                lcCommandtext += MessageText.Get(134588);
                lcCommandtext += MessageText.Get(130154);
                lcCommandtext += MessageText.Get(132532);
                lcCommandtext += MessageText.Get(132684);
                // This is the third date literal, followed by lcFirmquery2; unlike the previous
                // section, no extra fragment comes between it and the provider check.
                lcCommandtext = lcCommandtext + MessageText.Get(134738) + tdPoadate.ToString(MessageText.Get(657)) + MessageText.Get(54810) + lcFirmquery2;
                if (tnIgnoreProvider == 0)
                {
                    lcCommandtext += MessageText.Get(119260);
                }
                lcCommandtext += MessageText.Get(119367);
                lcCommandtext += MessageText.Get(134845);
                lcCommandtext += MessageText.Get(134936);
                lcCommandtext += MessageText.Get(135025);
                lcCommandtext += MessageText.Get(131265);
                lcCommandtext += MessageText.Get(133271);
                lcCommandtext += MessageText.Get(113035);
                lcCommandtext += MessageText.Get(113136);
                lcCommandtext += MessageText.Get(113556);
                lcCommandtext += MessageText.Get(113239);
                lcCommandtext += MessageText.Get(113358);
                lcCommandtext += MessageText.Get(113451);
                lcCommandtext += MessageText.Get(113665);
                lcCommandtext += MessageText.Get(113776);
                lcCommandtext += MessageText.Get(113903);
                lcCommandtext += MessageText.Get(114039);
                lcCommandtext += MessageText.Get(114181);
                lcCommandtext += MessageText.Get(114321);
                lcCommandtext += MessageText.Get(135116);
                lcCommandtext += MessageText.Get(135157);
                lcCommandtext += MessageText.Get(135293);
                lcCommandtext += MessageText.Get(135376);
                lcCommandtext += MessageText.Get(135423);
                lcCommandtext += MessageText.Get(135504);
                lcCommandtext += MessageText.Get(135575);
                lcCommandtext += MessageText.Get(135672);
                lcCommandtext += MessageText.Get(114564);
                lcCommandtext += MessageText.Get(114635);
                lcCommandtext += MessageText.Get(114714);
                lcCommandtext += MessageText.Get(135741);
                lcCommandtext += MessageText.Get(135116);
                lcCommandtext += MessageText.Get(135804);
                lcCommandtext += MessageText.Get(135871);
                lcCommandtext += MessageText.Get(136031);
                lcCommandtext += MessageText.Get(136108);
                lcCommandtext += MessageText.Get(136181);
                lcCommandtext += MessageText.Get(136290);
                lcCommandtext += MessageText.Get(136371);
                lcCommandtext += MessageText.Get(135871);
                lcCommandtext += MessageText.Get(136031);
                lcCommandtext += MessageText.Get(136108);
                lcCommandtext += MessageText.Get(136181);
                lcCommandtext += MessageText.Get(136438);
                lcCommandtext += MessageText.Get(136505);
                lcCommandtext += MessageText.Get(136554);
                lcCommandtext += MessageText.Get(136605);
                lcCommandtext += MessageText.Get(131783);
                lcCommandtext += MessageText.Get(135116);
                lcCommandtext += MessageText.Get(136674);
                lcCommandtext += MessageText.Get(136739);
                lcCommandtext += MessageText.Get(115698);
                lcCommandtext += MessageText.Get(115627);
                lcCommandtext += MessageText.Get(136899);
                lcCommandtext += MessageText.Get(137016);
                lcCommandtext += MessageText.Get(137095);
                lcCommandtext += MessageText.Get(136739);
                lcCommandtext += MessageText.Get(115698);
                lcCommandtext += MessageText.Get(115627);
                lcCommandtext += MessageText.Get(136899);
                lcCommandtext += MessageText.Get(137160);
                lcCommandtext += MessageText.Get(135376);
                lcCommandtext += MessageText.Get(137225);
                lcCommandtext += MessageText.Get(137278);
                lcCommandtext += MessageText.Get(117118);
                lcCommandtext += MessageText.Get(117183);
                lcCommandtext += MessageText.Get(117256);
                lcCommandtext += MessageText.Get(117315);
                lcCommandtext += MessageText.Get(137345);
                lcCommandtext += MessageText.Get(129479);
                lcCommandtext += MessageText.Get(137412);
                lcCommandtext += MessageText.Get(137535);
                lcCommandtext += MessageText.Get(137588);
                lcCommandtext += MessageText.Get(137736);
                lcCommandtext += MessageText.Get(137831);
                lcCommandtext += MessageText.Get(137890);
                lcCommandtext += MessageText.Get(137983);
                lcCommandtext += MessageText.Get(129788);
                lcCommandtext += MessageText.Get(138070);
                lcCommandtext += MessageText.Get(137535);
                lcCommandtext += MessageText.Get(137588);
                lcCommandtext += MessageText.Get(137736);
                lcCommandtext += MessageText.Get(137831);
                lcCommandtext += MessageText.Get(137890);
                lcCommandtext += MessageText.Get(138208);
                lcCommandtext += MessageText.Get(130154);
                lcCommandtext += MessageText.Get(118211);
                lcCommandtext += MessageText.Get(118361);
                // lcSubqueryoper3 filters this section, and the provider fragment comes straight
                // after it when tnIgnoreProvider is 0.
                lcCommandtext = lcCommandtext + MessageText.Get(138313) + lcSubqueryoper3;
                if (tnIgnoreProvider == 0)
                {
                    lcCommandtext += MessageText.Get(119260);
                }
                lcCommandtext += MessageText.Get(119367);
                lcCommandtext += MessageText.Get(138436);
                lcCommandtext += MessageText.Get(138479);
                lcCommandtext += MessageText.Get(138617);
                lcCommandtext += MessageText.Get(136505);
                lcCommandtext += MessageText.Get(138702);
                lcCommandtext += MessageText.Get(138785);
                lcCommandtext += MessageText.Get(138828);
                lcCommandtext += MessageText.Get(138901);
                lcCommandtext += MessageText.Get(139002);
                lcCommandtext += MessageText.Get(139222);
                // tnIpaddress chooses between two fragments here, and at 1 adds one more near the
                // end of the query. The same flag later decides whether the combined files are
                // written and whether a change of branch opens new files.
                if (tnIpaddress == 1)
                {
                    lcCommandtext += MessageText.Get(139384);
                }
                else
                {
                    lcCommandtext += MessageText.Get(139518);
                }
                lcCommandtext += MessageText.Get(139589);
                lcCommandtext += MessageText.Get(139682);
                lcCommandtext += MessageText.Get(139783);
                lcCommandtext += MessageText.Get(139949);
                lcCommandtext += MessageText.Get(140066);
                lcCommandtext += MessageText.Get(140206);
                lcCommandtext += MessageText.Get(140348);
                lcCommandtext += MessageText.Get(140475);
                lcCommandtext += MessageText.Get(140576);
                lcCommandtext += MessageText.Get(140679);
                lcCommandtext += MessageText.Get(140764);
                lcCommandtext += MessageText.Get(140861);
                lcCommandtext += MessageText.Get(140962);
                lcCommandtext += MessageText.Get(141079);
                lcCommandtext += MessageText.Get(141204);
                lcCommandtext += MessageText.Get(141259);
                lcCommandtext += MessageText.Get(141350);
                lcCommandtext += MessageText.Get(141437);
                lcCommandtext += MessageText.Get(141532);
                lcCommandtext += MessageText.Get(141668);
                lcCommandtext += MessageText.Get(141783);
                lcCommandtext += MessageText.Get(141919);
                lcCommandtext += MessageText.Get(142026);
                lcCommandtext += MessageText.Get(142143);
                lcCommandtext += MessageText.Get(142240);
                lcCommandtext += MessageText.Get(142341);
                lcCommandtext += MessageText.Get(142450);
                lcCommandtext += MessageText.Get(142559);
                lcCommandtext += MessageText.Get(142678);
                lcCommandtext += MessageText.Get(142787);
                lcCommandtext += MessageText.Get(142868);
                lcCommandtext += MessageText.Get(142963);
                lcCommandtext += MessageText.Get(143056);
                lcCommandtext += MessageText.Get(143153);
                lcCommandtext += MessageText.Get(143242);
                lcCommandtext += MessageText.Get(143335);
                lcCommandtext += MessageText.Get(143360);
                lcCommandtext += MessageText.Get(143530);
                lcCommandtext += MessageText.Get(143710);
                lcCommandtext += MessageText.Get(143880);
                lcCommandtext += MessageText.Get(144046);
                lcCommandtext += MessageText.Get(144077);
                lcCommandtext += MessageText.Get(144112);
                lcCommandtext += MessageText.Get(144165);
                lcCommandtext += MessageText.Get(143335);
                lcCommandtext += MessageText.Get(143360);
                lcCommandtext += MessageText.Get(144222);
                lcCommandtext += MessageText.Get(143710);
                lcCommandtext += MessageText.Get(144352);
                lcCommandtext += MessageText.Get(144046);
                lcCommandtext += MessageText.Get(144077);
                lcCommandtext += MessageText.Get(144467);
                lcCommandtext += MessageText.Get(143335);
                lcCommandtext += MessageText.Get(143360);
                lcCommandtext += MessageText.Get(144520);
                lcCommandtext += MessageText.Get(143710);
                lcCommandtext += MessageText.Get(143880);
                lcCommandtext += MessageText.Get(144046);
                lcCommandtext += MessageText.Get(144077);
                lcCommandtext += MessageText.Get(144700);
                lcCommandtext += MessageText.Get(143335);
                lcCommandtext += MessageText.Get(144821);
                lcCommandtext += MessageText.Get(144993);
                lcCommandtext += MessageText.Get(143710);
                lcCommandtext += MessageText.Get(144352);
                lcCommandtext += MessageText.Get(144046);
                lcCommandtext += MessageText.Get(144077);
                lcCommandtext += MessageText.Get(145123);
                // The second place where tnCostaverageprice matters: 1 takes one pair of fragments
                // and any other value takes a different pair, so the query text is complete either
                // way.
                if (tnCostaverageprice == 1)
                {
                    lcCommandtext += MessageText.Get(145244);
                    lcCommandtext += MessageText.Get(145353);
                }
                else
                {
                    lcCommandtext += MessageText.Get(145474);
                    lcCommandtext += MessageText.Get(145511);
                }
                lcCommandtext += MessageText.Get(145554);
                lcCommandtext += MessageText.Get(145651);
                lcCommandtext += MessageText.Get(145764);
                lcCommandtext += MessageText.Get(145853);
                lcCommandtext += MessageText.Get(145906);
                lcCommandtext += MessageText.Get(146062);
                lcCommandtext += MessageText.Get(143335);
                lcCommandtext += MessageText.Get(143360);
                lcCommandtext += MessageText.Get(146236);
                lcCommandtext += MessageText.Get(146424);
                lcCommandtext += MessageText.Get(146594);
                lcCommandtext += MessageText.Get(146424);
                lcCommandtext += MessageText.Get(146766);
                lcCommandtext += MessageText.Get(144046);
                lcCommandtext += MessageText.Get(146924);
                lcCommandtext += MessageText.Get(146999);
                lcCommandtext += MessageText.Get(147052);
                // tnVarmargin equal to 1 takes one variant and any other value takes the other.
                // Both variants begin with the same MessageText.Get(147161) fragment and differ
                // only in the fragment after it.
                if (tnVarmargin == 1)
                {
                    lcCommandtext += MessageText.Get(147161);
                    lcCommandtext += MessageText.Get(147327);
                }
                else
                {
                    lcCommandtext += MessageText.Get(147161);
                    lcCommandtext += MessageText.Get(147561);
                }
                lcCommandtext += MessageText.Get(147857);
                lcCommandtext += MessageText.Get(147952);
                lcCommandtext += MessageText.Get(148011);
                lcCommandtext += MessageText.Get(148064);
                lcCommandtext += MessageText.Get(148123);
                lcCommandtext += MessageText.Get(148178);
                lcCommandtext += MessageText.Get(148239);
                lcCommandtext += MessageText.Get(148324);
                lcCommandtext += MessageText.Get(148421);
                lcCommandtext += MessageText.Get(148484);
                lcCommandtext += MessageText.Get(148595);
                lcCommandtext += MessageText.Get(148712);
                lcCommandtext += MessageText.Get(148813);
                lcCommandtext += MessageText.Get(148949);
                lcCommandtext += MessageText.Get(149054);
                lcCommandtext += MessageText.Get(149188);
                lcCommandtext += MessageText.Get(149297);
                lcCommandtext += MessageText.Get(149431);
                lcCommandtext += MessageText.Get(149526);
                lcCommandtext += MessageText.Get(149653);
                lcCommandtext += MessageText.Get(149776);
                lcCommandtext += MessageText.Get(149903);
                lcCommandtext += MessageText.Get(149990);
                lcCommandtext += MessageText.Get(150109);
                lcCommandtext += MessageText.Get(150212);
                lcCommandtext += MessageText.Get(150339);
                lcCommandtext += MessageText.Get(150487);
                lcCommandtext += MessageText.Get(150635);
                // gcFirmnumber is inserted directly once more, independent of tnLoginFirm and of
                // the filter.
                lcCommandtext = lcCommandtext + MessageText.Get(150724) + loLdcommon.gcFirmnumber + MessageText.Get(8460); 
                lcCommandtext += MessageText.Get(150805);
                // The third place where tnCostaverageprice 1 changes the text. Unlike the previous
                // choice there is no alternative here, so other values simply skip these three
                // fragments.
                if (tnCostaverageprice == 1)
                {
                    lcCommandtext += MessageText.Get(150937);
                    lcCommandtext += MessageText.Get(151040);
                    lcCommandtext += MessageText.Get(151165);
                }
                lcCommandtext += MessageText.Get(151286);
                // tnIgnoreProvider 0 adds one last condition before the closing fragments of the
                // query.
                if (tnIgnoreProvider == 0)
                {
                    lcCommandtext += MessageText.Get(151383);
                }
                lcCommandtext += MessageText.Get(73382);
                lcCommandtext += MessageText.Get(151462);
                lcCommandtext += MessageText.Get(151521);
                lcCommandtext += MessageText.Get(151578);
                lcCommandtext += MessageText.Get(151639);
                lcCommandtext += MessageText.Get(151714);
                lcCommandtext += MessageText.Get(151799);
                lcCommandtext += MessageText.Get(151868);
                lcCommandtext += MessageText.Get(151945);
                lcCommandtext += MessageText.Get(152026);
                lcCommandtext += MessageText.Get(152107);
                lcCommandtext += MessageText.Get(152188);
                lcCommandtext += MessageText.Get(152299);
                lcCommandtext += MessageText.Get(152386);
                lcCommandtext += MessageText.Get(151578);
                lcCommandtext += MessageText.Get(152451);
                lcCommandtext += MessageText.Get(152526);
                lcCommandtext += MessageText.Get(152541);
                lcCommandtext += MessageText.Get(152691);
                lcCommandtext += MessageText.Get(152837);
                lcCommandtext += MessageText.Get(65882);
                // With tnIpaddress 1, one more fragment goes near the end. Together with the
                // earlier choice, the query text differs in two places between tnIpaddress 1 and
                // other values.
                if (tnIpaddress == 1)
                {
                    lcCommandtext += MessageText.Get(152910);
                }
                lcCommandtext += MessageText.Get(151578);
                lcCommandtext += MessageText.Get(151462);
                lcCommandtext += MessageText.Get(153009);

                // The completed text fills tblStockdetails. Everything after this reads its
                // columns by name through MessageText.Get, so the column names produced by the
                // query must match those names. A missing column makes the DataRow indexer throw
                // an ArgumentException, which the catch block logs.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcCommandtext, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(tblStockdetails);

                // No rows means nothing to write. The method reports MessageText.Get(153064), sets
                // three out tables to null and returns before any directory or file is touched.
                // The finally block still disposes the connection.
                if (tblStockdetails.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = MessageText.Get(153064);
                    tblErrorlog = null;
                    tblFilename = null;
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    tblStockdetails?.Dispose();
                    tblStockdetails = null;
                    return;
                }

                string lcFilepath;

                // A blank path falls back to Path.GetTempPath(); otherwise the trimmed path is
                // used. A null tcFilepath throws at Trim and ends in the catch block.
                if (tcFilepath.Trim() == string.Empty)
                {
                    lcFilepath = Path.GetTempPath();
                }
                else
                {
                    lcFilepath = tcFilepath.Trim();
                }

                // A missing folder is created through loLdcommon.Createdirectory. If that returns
                // false the method returns at once: no file names have been added to tblFilename
                // yet, and no file has been opened. The finally block still disposes the
                // connection.
                if (!Directory.Exists(lcFilepath))
                {
                    if (!loLdcommon.Createdirectory(lcFilepath))
                    {
                        return;
                    }
                }

                // Reading Rows[0] is safe because the empty case returned above. lcBranchcode
                // keeps the untrimmed branch value for comparing rows, while the file names below
                // use the trimmed value.
                string lcBranchcode = Convert.ToString(tblStockdetails.Rows[0][MessageText.Get(36289)]);
                // Each per-branch name is lcFilepath + MessageText.Get(36318) + trimmed branch
                // code + MessageText.Get(36321) + the caller's file name, joined with nothing in
                // between. For path P, branch B and name N, that is P, the 36318 text, B, the
                // 36321 text and N. The three names differ only in their last part.
                string lcFilename = lcFilepath + MessageText.Get(36318) + Convert.ToString(tblStockdetails.Rows[0][MessageText.Get(36289)]).Trim() + MessageText.Get(36321) + tcIsinHoldfile;
                string lcFilenameisincost = lcFilepath + MessageText.Get(36318) + Convert.ToString(tblStockdetails.Rows[0][MessageText.Get(36289)]).Trim() + MessageText.Get(36321) + tcCostHoldfile;
                string lcFilenamenonisin = lcFilepath + MessageText.Get(36318) + Convert.ToString(tblStockdetails.Rows[0][MessageText.Get(36289)]).Trim() + MessageText.Get(36321) + tcNonIsinHoldfile;

                // The first branch's three names are added to tblFilename with the second column
                // set to 1. For later branches, the ISIN and cost names get 0 and the non-ISIN
                // name gets 1.
                DataRow loFilenames = null;
                loFilenames = tblFilename.NewRow();
                loFilenames[MessageText.Get(41739)] = lcFilename;
                loFilenames[MessageText.Get(41758)] = 1;
                tblFilename.Rows.Add(loFilenames);

                loFilenames = tblFilename.NewRow();
                loFilenames[MessageText.Get(41739)] = lcFilenameisincost;
                loFilenames[MessageText.Get(41758)] = 1;
                tblFilename.Rows.Add(loFilenames);

                loFilenames = tblFilename.NewRow();
                loFilenames[MessageText.Get(41739)] = lcFilenamenonisin;
                loFilenames[MessageText.Get(41758)] = 1;
                tblFilename.Rows.Add(loFilenames);

                // With tnIpaddress 1, three extra files are opened once, named lcFilepath +
                // MessageText.Get(36318) + the caller's name, with no branch part. They are never
                // reopened, so each collects rows from every branch. None of them is added to
                // tblFilename. Only the combined ISIN and cost files get a header line.
                if (tnIpaddress == 1)
                {

                    loStockwriterisin = new StreamWriter(lcFilepath + MessageText.Get(36318) + tcIsinHoldfile);
                    // The header depends on the trimmed tcVersioncontrol, compared with == (exact,
                    // case-sensitive): one text for the MessageText.Get(36324) value and another
                    // for MessageText.Get(41800). Any other value writes no header.
                    if (tcVersioncontrol.Trim() == MessageText.Get(36324))
                    {
                        loStockwriterisin.WriteLine(MessageText.Get(153123));
                    }
                    else if (tcVersioncontrol.Trim() == MessageText.Get(41800))
                    {
                        loStockwriterisin.WriteLine(MessageText.Get(153216));
                    }

                    loStockwritermf = new StreamWriter(lcFilepath + MessageText.Get(36318) + tcNonIsinHoldfile);
                    loStockwritermfcost = new StreamWriter(lcFilepath + MessageText.Get(36318) + tcCostHoldfile);
                    loStockwritermfcost.WriteLine(MessageText.Get(153410));
                }

                // new StreamWriter(path) creates the file or overwrites an existing one, writing
                // UTF-8 without a byte order mark. A second run with the same folder and names
                // therefore replaces the earlier files.
                loStockwriter = new StreamWriter(lcFilename);

                if (tcVersioncontrol.Trim() == MessageText.Get(36324))
                {
                    loStockwriter.WriteLine(MessageText.Get(153123));
                }
                else if (tcVersioncontrol.Trim() == MessageText.Get(41800))
                {
                    loStockwriter.WriteLine(MessageText.Get(153216));
                }                

                // The cost file always gets the MessageText.Get(153410) header, whatever
                // tcVersioncontrol holds.
                loStockwritercost = new StreamWriter(lcFilenameisincost);
                loStockwritercost.WriteLine(MessageText.Get(153410));

                // The non-ISIN file is opened with no header line.
                loStockwriternonisin = new StreamWriter(lcFilenamenonisin);

                // lcQtykey and lnqty keep a running balance across consecutive rows that share the
                // same value in the MessageText.Get(153471) column. lcQtykey starts empty, so the
                // first row starts a balance unless its key is also empty.
                string lcQtykey = string.Empty;
                double lnqty = 0d;
                // The output separator is the same MessageText.Get(1214) text that is replaced
                // inside the firm filter when the query fragments are built.
                string lcSeparator = MessageText.Get(1214);
                int i = 0;


                // Rows are visited in the order the query returned them, with i running from 0 to
                // Rows.Count - 1. Both the branch rotation and the running balance depend on that
                // order.
                while (i <= tblStockdetails.Rows.Count - 1)
                {
                    // A change of branch code rotates files only when tnIpaddress is 1. Otherwise
                    // every row, whatever its branch, goes into the first branch's files, and
                    // lcBranchcode never changes.
                    if (lcBranchcode != Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(36289)]))
                    {
                        // A change of branch with tnIpaddress 1 closes the three per-branch
                        // writers, opens three new ones named from the new branch and records them
                        // in tblFilename. Because StreamWriter overwrites, rows must arrive
                        // grouped by branch. If a branch came back after another branch, its files
                        // would be opened again and the lines already written to them replaced.
                        if (tnIpaddress == 1)
                        {
                            if (loStockwriter != null)
                            {
                                loStockwriter.Close();
                            }

                            if (loStockwritercost != null)
                            {
                                loStockwritercost.Close();
                            }

                            if (loStockwriternonisin != null)
                            {
                                loStockwriternonisin.Close();
                            }

                            // lcBranchcode is updated first, so following rows of the same branch
                            // match it and do not trigger another rotation.
                            lcBranchcode = Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(36289)]);
                            lcFilename = lcFilepath + MessageText.Get(36318) + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(36289)]).Trim() + MessageText.Get(36321) + tcIsinHoldfile;
                            loStockwriter = new StreamWriter(lcFilename);

                            // A new branch file gets the same header rule as the first one, so
                            // every ISIN file starts the same way for a given tcVersioncontrol.
                            if (tcVersioncontrol.Trim() == MessageText.Get(36324))
                            {
                                loStockwriter.WriteLine(MessageText.Get(153123));
                            }
                            else if (tcVersioncontrol.Trim() == MessageText.Get(41800))
                            {
                                loStockwriter.WriteLine(MessageText.Get(153216));
                            }

                            loFilenames = tblFilename.NewRow();
                            loFilenames[MessageText.Get(41739)] = lcFilename;
                            loFilenames[MessageText.Get(41758)] = 0;
                            tblFilename.Rows.Add(loFilenames);

                            // The new cost file is opened and given its header before its name is
                            // recorded; the non-ISIN name is recorded before its writer is opened.
                            lcFilenameisincost = lcFilepath + MessageText.Get(36318) + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(36289)]).Trim() + MessageText.Get(36321) + tcCostHoldfile;
                            loStockwritercost = new StreamWriter(lcFilenameisincost);
                            loStockwritercost.WriteLine(MessageText.Get(153410));

                            loFilenames = tblFilename.NewRow();
                            loFilenames[MessageText.Get(41739)] = lcFilenameisincost;
                            loFilenames[MessageText.Get(41758)] = 0;
                            tblFilename.Rows.Add(loFilenames);

                            lcFilenamenonisin = lcFilepath + MessageText.Get(36318) + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(36289)]).Trim() + MessageText.Get(36321) + tcNonIsinHoldfile;
                            loFilenames = tblFilename.NewRow();
                            loFilenames[MessageText.Get(41739)] = lcFilenamenonisin;
                            loFilenames[MessageText.Get(41758)] = 1;
                            tblFilename.Rows.Add(loFilenames);

                            loStockwriternonisin = new StreamWriter(lcFilenamenonisin);
                        }
                    }
                    // A new key resets lnqty to that row's MessageText.Get(153494) value. Rows
                    // whose key equals the previous row's keep the balance left by the rows before
                    // them. If rows of one key were not adjacent, a later run would start again
                    // from its own row's value.
                    if (lcQtykey != Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153471)]))
                    {
                        lcQtykey = Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153471)]);
                        lnqty = Convert.ToDouble(tblStockdetails.Rows[i][MessageText.Get(153494)]);
                    }
                    // A row draws down the balance only when its MessageText.Get(153523) column
                    // converts to a non-empty string and its MessageText.Get(153494) value is
                    // nonzero. Convert.ToString turns DBNull into an empty string, so a null there
                    // counts as empty. The draw is the product of the MessageText.Get(153558) and
                    // MessageText.Get(153579) columns.
                    if (!string.IsNullOrEmpty(Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153523)])))
                    {
                        if (Convert.ToDouble(tblStockdetails.Rows[i][MessageText.Get(153494)]) != 0)
                        {
                            // The balance never goes negative. Starting at 100, a row whose
                            // product is 60 leaves 40. The next row with the same key and a
                            // product of 60 exceeds 40, so the balance becomes 0 instead of -20.
                            if ((Convert.ToDouble(tblStockdetails.Rows[i][MessageText.Get(153558)]) * Convert.ToDouble(tblStockdetails.Rows[i][MessageText.Get(153579)])) <= lnqty)
                            {
                                lnqty -= Convert.ToDouble(tblStockdetails.Rows[i][MessageText.Get(153558)]) * Convert.ToDouble(tblStockdetails.Rows[i][MessageText.Get(153579)]);
                            }
                            else
                            {
                                lnqty = 0;
                            }
                        }
                    }

                    double lnfinalqty = 0;

                    if (Convert.ToDouble(tblStockdetails.Rows[i][MessageText.Get(153602)]) != 0)
                    {
                        lnfinalqty = Convert.ToDouble(tblStockdetails.Rows[i][MessageText.Get(153602)]) - Convert.ToDouble(tblStockdetails.Rows[i][MessageText.Get(153623)]);
                    }
                    else
                    {
                        lnfinalqty = Convert.ToDouble(tblStockdetails.Rows[i][MessageText.Get(153644)]) + Convert.ToDouble(tblStockdetails.Rows[i][MessageText.Get(153623)]);
                    }
                    // The MessageText.Get(153665) column decides where a row goes: 0 sends it to
                    // the ISIN file and any other value to the non-ISIN file. Convert.ToInt16
                    // throws on DBNull or on a value outside the Int16 range.
                    if (Convert.ToInt16(tblStockdetails.Rows[i][MessageText.Get(153665)]) == 0)
                    {
                        // An ISIN line has six separated fields: the MessageText.Get(41872),
                        // 153692, 153623 and 153558 columns, the computed lnfinalqty and the
                        // 153711 column. lnfinalqty.ToString() uses the current culture, so its
                        // decimal mark follows the machine settings. For other tcVersioncontrol
                        // values no ISIN line is written, though the row still reaches the cost
                        // file.
                        if (tcVersioncontrol.Trim() == MessageText.Get(36324))
                        {
                            loStockwriter.WriteLine(Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(41872)]).Trim() + lcSeparator + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153692)]).Trim() + lcSeparator + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153623)]).Trim() + lcSeparator + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153558)]).Trim() + lcSeparator + lnfinalqty.ToString() + lcSeparator + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153711)]).Trim());
                        }
                        else if (tcVersioncontrol.Trim() == MessageText.Get(41800))
                        {
                            // The MessageText.Get(41800) variant writes the same six fields with
                            // MessageText.Get(153732) appended after the last one.
                            loStockwriter.WriteLine(Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(41872)]).Trim() + lcSeparator + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153692)]).Trim() + lcSeparator + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153623)]).Trim() + lcSeparator + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153558)]).Trim() + lcSeparator + lnfinalqty.ToString() + lcSeparator + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153711)]).Trim() + MessageText.Get(153732));
                        }

                    }
                    else
                    {
                        // A non-ISIN line has four fields: the MessageText.Get(41872), 153757,
                        // 153692 and 153558 columns. It is written whatever tcVersioncontrol holds
                        // and does not use lnfinalqty.
                        loStockwriternonisin.WriteLine(Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(41872)]).Trim() + lcSeparator + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153757)]).Trim() + lcSeparator + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153692)]).Trim() + lcSeparator + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153558)]).Trim());
                    }

                    // The combined files copy the per-branch writes row for row, with the same
                    // routing by the MessageText.Get(153665) column and the same version rules.
                    // Only their file names differ.
                    if (tnIpaddress == 1)
                    {
                        if (Convert.ToInt16(tblStockdetails.Rows[i][MessageText.Get(153665)]) == 0)
                        {
                            if (tcVersioncontrol.Trim() == MessageText.Get(36324))
                            {
                                loStockwriterisin.WriteLine(Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(41872)]).Trim() + lcSeparator + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153692)]).Trim() + lcSeparator + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153623)]).Trim() + lcSeparator + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153558)]).Trim() + lcSeparator + lnfinalqty.ToString() + lcSeparator + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153711)]).Trim());
                            }
                            else if (tcVersioncontrol.Trim() == MessageText.Get(41800))
                            {
                                loStockwriterisin.WriteLine(Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(41872)]).Trim() + lcSeparator + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153692)]).Trim() + lcSeparator + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153623)]).Trim() + lcSeparator + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153558)]).Trim() + lcSeparator + lnfinalqty.ToString() + lcSeparator + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153711)]).Trim() + MessageText.Get(153732));
                            }
                        }
                        else
                        {
                            loStockwritermf.WriteLine(Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(41872)]).Trim() + lcSeparator + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153757)]).Trim() + lcSeparator + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153692)]).Trim() + lcSeparator + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153558)]).Trim());
                        }
                    }

                    // Every row, ISIN or not, goes to the per-branch cost file. Its four fields
                    // are the MessageText.Get(41872), 153692, 153770 and 153787 columns.
                    loStockwritercost.WriteLine(Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(41872)]).Trim() + lcSeparator + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153692)]).Trim() + lcSeparator + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153770)]).Trim() + lcSeparator + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153787)]).Trim());

                    // With tnIpaddress 1, the combined cost file receives the same cost line, so
                    // it ends up holding every row of the result.
                    if (tnIpaddress == 1)
                    {
                        loStockwritermfcost.WriteLine(Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(41872)]).Trim() + lcSeparator + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153692)]).Trim() + lcSeparator + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153770)]).Trim() + lcSeparator + Convert.ToString(tblStockdetails.Rows[i][MessageText.Get(153787)]).Trim());
                    }
                    i++;
                }

                // Closing flushes any buffered text to disk; until then some lines may still be in
                // the writers' buffers. Each writer is checked for null, because the three
                // combined writers exist only when tnIpaddress is 1.
                if (loStockwriter != null)
                {
                    loStockwriter.Close();
                }
                if (loStockwriterisin != null)
                {
                    loStockwriterisin.Close();
                }
                if (loStockwritercost != null)
                {
                    loStockwritercost.Close();
                }
                if (loStockwritermfcost != null)
                {
                    loStockwritermfcost.Close();
                }
                if (loStockwriternonisin != null)
                {
                    loStockwriternonisin.Close();
                }
                if (loStockwritermf != null)
                {
                    loStockwritermf.Close();
                }
                // Dispose after Close has no further effect on a StreamWriter. The
                // null-conditional calls skip writers that were never created.
                loStockwriter?.Dispose();
                loStockwriterisin?.Dispose();
                loStockwritercost?.Dispose();
                loStockwritermfcost?.Dispose();
                loStockwriternonisin?.Dispose();
                loStockwritermf?.Dispose();

                loStockwriter = null;
                loStockwriterisin = null;
                loStockwritercost = null;
                loStockwritermfcost = null;
                loStockwriternonisin = null;
                loStockwritermf = null;
                lcCommandtext = null;
                // tblSetup is disposed only on this success path; it was needed only to decide on
                // the validity block.
                tblSetup?.Dispose();
                tblSetup = null;
                // Success is reported through MessageText.Get(43355). tblErrorlog then reaches the
                // caller as the empty table created at the start, and tblFilename holds the query
                // rows plus the file names added above.
                loLdcommon.gcErrormessage = MessageText.Get(43355);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // This return still passes through the finally block, so the connection is
                // disposed and gcConn set to null after every successful run.
                return;
            }
            catch (Exception exc)
            {
                // The line number stays 0 when the stack trace does not match the pattern from
                // MessageText.Get(800).
                int lnLineno;
                // The line number is taken from the stack trace only when the pattern matches past
                // its start. The number after the marker, offset by 6 characters, runs to the
                // first blank.
                if (Regex.IsMatch(exc.StackTrace, MessageText.Get(800)) == true)
                {
                    // A match at index 0 is treated like no match, and the number is reported as
                    // 0.
                    if (Regex.Match(exc.StackTrace, MessageText.Get(800)).Index > 0)
                    {
                        lnLineno = Convert.ToInt32(exc.StackTrace.Substring(exc.StackTrace.IndexOf(MessageText.Get(811), 0) + 6).Split()[0]);
                    }
                    else
                    {
                        lnLineno = 0;
                    }
                }
                else
                {
                    lnLineno = 0;
                }
                // The catch closes every writer that was opened, just like the success path, so
                // partial files are flushed and their handles released. Files already written keep
                // the lines that reached them, and tblFilename keeps the names already added, so
                // the caller may see names of incomplete files.
                if (loStockwriter != null)
                {
                    loStockwriter.Close();
                }
                if (loStockwriterisin != null)
                {
                    loStockwriterisin.Close();
                }
                if (loStockwritercost != null)
                {
                    loStockwritercost.Close();
                }
                if (loStockwritermfcost != null)
                {
                    loStockwritermfcost.Close();
                }
                if (loStockwriternonisin != null)
                {
                    loStockwriternonisin.Close();
                }
                if (loStockwritermf != null)
                {
                    loStockwritermf.Close();
                }
                loStockwriter?.Dispose();
                loStockwriterisin?.Dispose();
                loStockwritercost?.Dispose();
                loStockwritermfcost?.Dispose();
                loStockwriternonisin?.Dispose();
                loStockwritermf?.Dispose();

                loStockwriter = null;
                loStockwriterisin = null;
                loStockwritercost = null;
                loStockwritermfcost = null;
                loStockwriternonisin = null;
                loStockwritermf = null;

                // The message combines MessageText.Get(43362), the exception message, a new line,
                // the method name from reflection (Intellect_Stockfile) and the line number found
                // above.
                loLdcommon.gcErrormessage = MessageText.Get(43362) + exc.Message + Environment.NewLine + MessageText.Get(43409) + System.Reflection.MethodBase.GetCurrentMethod().Name + MessageText.Get(43428) + lnLineno.ToString();
                // WriteToErrorLog receives the stack trace, the message just built, the raw firm
                // filter and lcCommandtext, so the log shows the query text that was being built
                // or run at the moment of failure.
                loLdcommon.WriteToErrorLog(MessageText.Get(153810), exc.StackTrace, loLdcommon.gcErrormessage, tcFirmfilter, MessageText.Get(548), lcCommandtext);

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // On this path tblErrorlog and tblFilename are not set to null. The caller gets
                // them as they stood when the exception was thrown, and gcErrormessage carries the
                // error text.
                return;
            }
            finally
            {
                // The finally block runs after every return inside the try and after the catch,
                // including the exits for missing file names and for an empty result. It disposes
                // the last adapter and the connection and sets loLdcommon.gcConn to null, so a new
                // open connection must be assigned before gcConn is used again. The two exits
                // before the try do not reach this block.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}

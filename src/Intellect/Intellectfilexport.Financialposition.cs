/*
 * Runs one large Oracle query that returns a financial-position table for the current firm and
 * financial year, and can also write the rows to a text file. The shared loLdcommon object
 * supplies the connection and session values such as firm number, branch, user id and financial
 * year, and it gets the status text back in gcErrormessage. The method first checks the connection
 * and the process bitness and picks an output folder. It then builds branch-restriction fragments,
 * reads setup parameters and the firm's bad-debt flag, and assembles the SQL from MessageText.Get
 * fragments plus the caller's filters. On every path that enters the try block, the finally step
 * disposes the data adapter and the connection and sets gcConn to null, so the caller must supply
 * a new connection before the next call.
 */
using System;
using System.IO;
using System.Data;

using BLL;
using Oracle.ManagedDataAccess.Client;
using System.Reflection;
using System.Text.RegularExpressions;
using Ldcommon;
using EmbeddedAssemblies;

namespace Intellect
{
    public partial class Intellectfilexport : BllDisposable
    {
        /// <summary>
        /// Returns the filled DataTable, or null on any failure with the reason left in
        /// loLdcommon.gcErrormessage. The out parameter tcFinancialfile receives the written file
        /// path when tlGeneratefile is true, an empty string when no file was requested, and null
        /// on failure.
        /// </summary>
        public DataTable Financialposition(string tcFilepath, ldclasslibrary loLdcommon, int tnEntireclient, string tcClientlike, int tnOnlyactiveclient, string tcFirmFilter, out string tcFinancialfile, string tcVersionnumber, int tnClearbalance, DateTime tdFinancialupto, string tcExchangecode, int tnProductcode, string tcProductfilter, Boolean tlGeneratefile, int tnIgnoreprovider, DateTime tdStartdate, int tnExcludeSuspendedscrip, int tnLoginfirm, double tnHaircut, int tnDatasessionid)
        {
            // The connection must already be open. This return and the next one sit before the try
            // block, so the finally step does not run and gcConn is neither disposed nor set to
            // null on these paths.
            if (loLdcommon.gcConn.State != ConnectionState.Open)
            {
                loLdcommon.gcErrormessage = MessageText.Get(1);
                tcFinancialfile = null;
                return null;
            }
            // A 32-bit process on a 64-bit operating system is refused. Here the connection is
            // closed but not disposed, because the finally block is not reached.
            if (System.Environment.Is64BitOperatingSystem && !System.Environment.Is64BitProcess)
            {
                loLdcommon.gcErrormessage = MessageText.Get(205);

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                tcFinancialfile = null;
                return null;
            }

            StreamWriter loFiledata = null;
            string lcSql = string.Empty;
            string lcTempfilepath, lcSettaggregatewithcolang;
            string lcSetaggregatewithcoexch, lcSetaggregatewithco, lcSetaggregatewithlanguage, lcSetaggregatewithexch, lcSetaggregatewithlang, lcSetaggshowbilltocodetls;
            string lcBranchcondition;
            string lcFilename;
            int lnContinue;

            try
            {
                // A blank path falls back to the system temp folder. A null tcFilepath throws on
                // Trim and ends up in the catch block below.
                if (tcFilepath.Trim() == "")
                {
                    lcTempfilepath = Path.GetTempPath();
                }
                else
                {
                    lcTempfilepath = tcFilepath.Trim();
                }
                // If the directory cannot be created, the error is logged and null is returned.
                // That return is inside the outer try, so the finally step still disposes the
                // connection.
                if (!Directory.Exists(lcTempfilepath))
                {
                    try
                    {
                        Directory.CreateDirectory(lcTempfilepath);
                    }
                    catch (Exception ex)
                    {
                        loLdcommon.gcErrormessage = "Unable to create temp directory:" + lcTempfilepath + ", error raised was -";
                        loLdcommon.WriteToErrorLog("Financial position", ex.StackTrace, loLdcommon.gcErrormessage, "", MessageText.Get(548), lcSql);

                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        tcFinancialfile = null;
                        return null;
                    }
                }

                lcSetaggregatewithco = string.Empty;
                lcSettaggregatewithcolang = string.Empty;
                lcBranchcondition = string.Empty;
                lcSetaggregatewithexch = string.Empty;
                lcSetaggregatewithlanguage = string.Empty;
                lcSetaggshowbilltocodetls = string.Empty;
                lcSetaggregatewithlang = string.Empty;
                lcSetaggregatewithcoexch = string.Empty;

                // Branch restrictions are built only for branch ids whose first character is "9",
                // excluding "9999". Every other branch id runs the query with no branch fragment.
                if (loLdcommon.gcBranchid.Substring(0, 1) == "9")
                {

                    if (loLdcommon.gcBranchid != "9999")
                    {
                        // When gnSubho is 1, the fragments become OR-lists over the gaSubbranchho
                        // array. Otherwise the else branch restricts to the single gcBranchcode.
                        if (loLdcommon.gnSubho == 1) //subho
                        {
                            lcSetaggshowbilltocodetls = "";
                            lcSettaggregatewithcolang = "";
                            lcSetaggregatewithco = "";
                            lcSetaggregatewithlanguage = "";
                            lcSetaggregatewithexch = "";
                            lcSetaggregatewithlang = "";
                            lcSetaggregatewithcoexch = "";

                            // Each pass appends one prefix-value-suffix term to each of the seven
                            // fragments. For gaSubbranchho = {"A","B",""}, each fragment becomes
                            // termA Or termB, and the loop stops at index 1 because the next entry
                            // is blank.
                            for (lnContinue = 0; lnContinue <= loLdcommon.gaSubbranchho.Length - 1; lnContinue++)
                            {
                                lcSetaggshowbilltocodetls = lcSetaggshowbilltocodetls + MessageText.Get(53569) + loLdcommon.gaSubbranchho[lnContinue] + MessageText.Get(8460);
                                lcSettaggregatewithcolang = lcSettaggregatewithcolang + MessageText.Get(53600) + loLdcommon.gaSubbranchho[lnContinue] + MessageText.Get(8460);
                                lcSetaggregatewithco = lcSetaggregatewithco + MessageText.Get(53631) + loLdcommon.gaSubbranchho[lnContinue] + MessageText.Get(8460);
                                lcSetaggregatewithlanguage = lcSetaggregatewithlanguage + MessageText.Get(53664) + loLdcommon.gaSubbranchho[lnContinue] + MessageText.Get(8460);
                                lcSetaggregatewithexch = lcSetaggregatewithexch + MessageText.Get(53705) + loLdcommon.gaSubbranchho[lnContinue] + MessageText.Get(8460);
                                lcSetaggregatewithlang = lcSetaggregatewithlang + MessageText.Get(53740) + loLdcommon.gaSubbranchho[lnContinue] + MessageText.Get(8460);
                                lcSetaggregatewithcoexch = lcSetaggregatewithcoexch + MessageText.Get(53783) + loLdcommon.gaSubbranchho[lnContinue] + MessageText.Get(8460);
                                // " Or " is added only when a next element exists and is
                                // non-blank. A blank next element ends the list with a break, so
                                // later entries are ignored even if they are non-blank.
                                if ((lnContinue + 1) <= (loLdcommon.gaSubbranchho.Length - 1))
                                {
                                    if (loLdcommon.gaSubbranchho[lnContinue + 1].Trim() != String.Empty)
                                    {
                                        lcSetaggshowbilltocodetls = lcSetaggshowbilltocodetls + " Or ";
                                        lcSettaggregatewithcolang = lcSettaggregatewithcolang + " Or ";
                                        lcSetaggregatewithco = lcSetaggregatewithco + " Or ";
                                        lcSetaggregatewithlanguage = lcSetaggregatewithlanguage + " Or ";
                                        lcSetaggregatewithexch = lcSetaggregatewithexch + " Or ";
                                        lcSetaggregatewithlang = lcSetaggregatewithlang + " Or ";
                                        lcSetaggregatewithcoexch = lcSetaggregatewithcoexch + " Or ";
                                    }
                                    else
                                    {
                                        lcSetaggshowbilltocodetls = lcSetaggshowbilltocodetls + "";
                                        lcSettaggregatewithcolang = lcSettaggregatewithcolang + "";
                                        lcSetaggregatewithco = lcSetaggregatewithco + "";
                                        lcSetaggregatewithlanguage = lcSetaggregatewithlanguage + "";
                                        lcSetaggregatewithexch = lcSetaggregatewithexch + "";
                                        lcSetaggregatewithlang = lcSetaggregatewithlang + "";
                                        lcSetaggregatewithcoexch = lcSetaggregatewithcoexch + "";
                                        break;
                                    }
                                }
                            }

                            // The per-code condition is built only when at least one of the seven
                            // filter flags is 1, and it iterates gaSubbranchcode rather than
                            // gaSubbranchho.
                            if (loLdcommon.gnFamilyfilter == 1
                                || loLdcommon.gnSubFamilyfilter == 1
                                || loLdcommon.gnDealerfilter == 1
                                || loLdcommon.gnTeamleaderfilter == 1
                                || loLdcommon.gnIntroducerfilter == 1
                                || loLdcommon.gnRelationshipfilter == 1
                                || loLdcommon.gnCurDealerfilter == 1)
                            {
                                lcBranchcondition = lcBranchcondition + "";
                                for (lnContinue = 0; lnContinue <= loLdcommon.gaSubbranchcode.Length - 1; lnContinue++)
                                {

                                    // When several flags are set, only the first match in this
                                    // chain is used, in this order: family, subfamily, dealer,
                                    // current dealer, team leader, introducer. Relationship
                                    // manager is the fallback.
                                    if (loLdcommon.gnFamilyfilter == 1) //Family filter
                                    {
                                        lcBranchcondition = lcBranchcondition + "Family = " + loLdcommon.gaSubbranchcode[lnContinue] + MessageText.Get(8460);
                                    }
                                    else if (loLdcommon.gnSubFamilyfilter == 1) // subfamily filter
                                    {
                                        lcBranchcondition = lcBranchcondition + "Subfamily = " + loLdcommon.gaSubbranchcode[lnContinue] + MessageText.Get(8460);
                                    }
                                    else if (loLdcommon.gnDealerfilter == 1) // dealer filter
                                    {
                                        lcBranchcondition = lcBranchcondition + "Dealer_Code= " + loLdcommon.gaSubbranchcode[lnContinue] + MessageText.Get(8460);
                                    }
                                    else if (loLdcommon.gnCurDealerfilter == 1) // current dealer filter
                                    {
                                        lcBranchcondition = lcBranchcondition + "CurDealer_Code= " + loLdcommon.gaSubbranchcode[lnContinue] + MessageText.Get(8460);
                                    }
                                    else if (loLdcommon.gnTeamleaderfilter == 1) // teamleader filter
                                    {
                                        lcBranchcondition = lcBranchcondition + "Teamleader_Code = " + loLdcommon.gaSubbranchcode[lnContinue] + MessageText.Get(8460);
                                    }
                                    else if (loLdcommon.gnIntroducerfilter == 1) // Introducer filter
                                    {
                                        lcBranchcondition = lcBranchcondition + "introducer_Code= " + loLdcommon.gaSubbranchcode[lnContinue] + MessageText.Get(8460);
                                    }
                                    else // relationship manager filter
                                    {
                                        lcBranchcondition = lcBranchcondition + "Relationship_Mgr_Code = " + loLdcommon.gaSubbranchcode[lnContinue] + MessageText.Get(8460);
                                    }

                                    // This uses the same joining rule as the loop above. Values
                                    // are separated by " Or ", and the first blank entry after the
                                    // current one stops the list.
                                    if ((lnContinue + 1) <= (loLdcommon.gaSubbranchcode.Length - 1))
                                    {
                                        if (loLdcommon.gaSubbranchcode[lnContinue + 1].Trim() != String.Empty)
                                        {
                                            lcBranchcondition = lcBranchcondition + " Or ";
                                        }
                                        else
                                        {
                                            lcBranchcondition = lcBranchcondition + "";
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {   //only sho
                            // Without sub-branch mode, each fragment names just the logged-in
                            // branch code, with no OR joining.
                            lcSetaggshowbilltocodetls = MessageText.Get(54141) + loLdcommon.gcBranchcode + MessageText.Get(8460);
                            lcSettaggregatewithcolang = MessageText.Get(54180) + loLdcommon.gcBranchcode + MessageText.Get(8460);
                            lcSetaggregatewithco = MessageText.Get(54219) + loLdcommon.gcBranchcode + MessageText.Get(8460);
                            lcSetaggregatewithlanguage = MessageText.Get(54260) + loLdcommon.gcBranchcode + MessageText.Get(8460);
                            lcSetaggregatewithexch = MessageText.Get(54309) + loLdcommon.gcBranchcode + MessageText.Get(8460);
                            lcSetaggregatewithlang = MessageText.Get(54352) + loLdcommon.gcBranchcode + MessageText.Get(8460);
                            lcSetaggregatewithcoexch = MessageText.Get(54403) + loLdcommon.gcBranchcode + MessageText.Get(8460);
                        }
                    }
                }

                // loResult's first row is read several times below. An empty result throws on
                // Rows[0] and is handled by the catch block.
                DataTable loResult = loLdcommon.getsetupparameters(tnDatasessionid, 5);

                // The method continues only when the status text left by getsetupparameters starts
                // with "**". A status shorter than two characters makes Substring throw into the
                // catch block.
                if (loLdcommon.gcErrormessage.Substring(0, 2) != "**")
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    tcFinancialfile = null;
                    return null;
                }

                // The comparison is exact and case-sensitive, so "Yes" or "yes" gives false.
                Boolean lnEntertheloginidtoprocess = Convert.ToString(loResult.Rows[0]["Opt_param_value"]) == "YES";

                DataTable hdtEntertheloginidtoprocess = new DataTable();
                lcSql = MessageText.Get(54476);

                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(hdtEntertheloginidtoprocess);

                // The date comparisons run only when both setup columns are non-blank once
                // trimmed.
                if (!string.IsNullOrEmpty(Convert.ToString(loResult.Rows[0][MessageText.Get(54638)]).Trim()))
                {
                    if (!string.IsNullOrEmpty(Convert.ToString(loResult.Rows[0][MessageText.Get(54665)]).Trim()))
                    {
                        if (Convert.ToDateTime(loResult.Rows[0][MessageText.Get(54688)]) <= Convert.ToDateTime(hdtEntertheloginidtoprocess.Rows[0][MessageText.Get(54715)]))
                        {
                            // This is a twelve-hour window check. For example, a setup time of
                            // 08:00 plus 12 hours is 20:00, so a looked-up time of 19:00 passes
                            // and 21:00 does not.
                            if (Convert.ToDateTime(loResult.Rows[0][MessageText.Get(54665)]).AddHours(12) >= Convert.ToDateTime(hdtEntertheloginidtoprocess.Rows[0][MessageText.Get(54715)]))
                            {
                                string lmsg = "Entered LoginId Not Mapped based on Branch Code(" +
                                Convert.ToDateTime(hdtEntertheloginidtoprocess.Rows[0][MessageText.Get(54787)]).ToString(MessageText.Get(657)) + ")";
                            }
                        }
                    }
                }

                DataTable loDatasecond = new DataTable();

                // Looks up the current firm's record by firm number. The row supplies the bad-debt
                // exclusion flag used in every block of the main query.
                lcSql = MessageText.Get(56916);
                lcSql += MessageText.Get(57013);
                lcSql = lcSql + MessageText.Get(57100) + loLdcommon.gcFirmnumber + MessageText.Get(8460);

                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loDatasecond);
                // No matching firm gives a specific message and returns null. Because this is
                // inside try, the connection is still disposed by finally.
                if (loDatasecond.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "Firm number= " + loLdcommon.gcFirmnumber + " not available. Cannot proceed";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    tcFinancialfile = null;
                    return null;
                }

                int lnExcludebaddebts = Convert.ToInt16(loDatasecond.Rows[0]["Exclude_Baddebtsfromntncal"]);

                lcFilename = string.Empty;
                if (tlGeneratefile)
                {
                    lcFilename = lcTempfilepath + @"\" + loLdcommon.gcUserid.Trim() + MessageText.Get(36321) + DateTime.Now.ToString("yyyyMMddHHmm") + ".txt";
                }
                DataTable loFinancialposition = new DataTable();

                // The main query is built as three blocks that repeat the same filters (year,
                // up-to date, bad debts, firm, exchange, client) in differing orders. Any change
                // to one filter must be mirrored in all three places.
                lcSql = string.Empty;
                lcSql += MessageText.Get(57375);
                lcSql += MessageText.Get(57420);
                // A product code of 1 selects one fragment variant, and every other value selects
                // the alternative. The same split recurs in each block below.
                if (tnProductcode == 1)
                {
                    lcSql += MessageText.Get(57515);
                }
                else
                {
                    lcSql += MessageText.Get(57572);
                }
                lcSql += MessageText.Get(57665);
                lcSql += MessageText.Get(57799);
                lcSql += MessageText.Get(57878);
                lcSql += MessageText.Get(57957);
                lcSql += MessageText.Get(58048);
                lcSql += MessageText.Get(58141);
                lcSql += MessageText.Get(58218);
                if (tnClearbalance == 1)
                {
                    lcSql += MessageText.Get(58343);
                }
                lcSql += MessageText.Get(58557);
                lcSql += MessageText.Get(58658);
                lcSql += MessageText.Get(58753);
                // The up-to date is formatted with the format string from MessageText.Get(657), so
                // the SQL text depends on that stored format.
                lcSql = lcSql + MessageText.Get(58838) + tdFinancialupto.ToString(MessageText.Get(657)) + MessageText.Get(678);
                lcSql += MessageText.Get(58917);
                lcSql += MessageText.Get(59042);
                lcSql += MessageText.Get(59155);
                lcSql = lcSql + MessageText.Get(59262) + loLdcommon.gnFinancialyear.ToString() + MessageText.Get(548);
                // Single quotes in the client pattern are doubled so the value stays inside its
                // SQL literal. For example, AB'C becomes AB''C.
                if (!String.IsNullOrEmpty(tcClientlike))
                {
                    lcSql = lcSql + MessageText.Get(59333) + tcClientlike.Replace("'", "''") + MessageText.Get(381);
                }
                if (!string.IsNullOrEmpty(tcExchangecode))
                {
                    // The exchange list gets quote doubling, and a separator fragment is also
                    // swapped for another, so a multi-value list fits the surrounding fragments.
                    lcSql = lcSql + MessageText.Get(59392) + tcExchangecode.Replace("'", "''").Replace(MessageText.Get(1214), MessageText.Get(59443)) + MessageText.Get(1290);
                }
                lcSql += MessageText.Get(59488);
                lcSql = lcSql + MessageText.Get(59575) + lnExcludebaddebts.ToString();
                // An empty firm filter restricts to the logged-in firm number. Otherwise the
                // caller's list is used after the same quote and separator replacement.
                if (string.IsNullOrEmpty(tcFirmFilter))
                {
                    lcSql = lcSql + MessageText.Get(59656) + loLdcommon.gcFirmnumber + MessageText.Get(8460);
                }
                else
                {
                    lcSql = lcSql + MessageText.Get(59713) + tcFirmFilter.Replace("'", "''").Replace(MessageText.Get(1214), MessageText.Get(55100)) + MessageText.Get(1290);
                }
                if (tnProductcode == 1)
                {
                    lcSql += MessageText.Get(59768);
                    lcSql += MessageText.Get(59789);
                }
                else
                {
                    lcSql += MessageText.Get(59768);
                    lcSql += MessageText.Get(59842);
                    lcSql += MessageText.Get(59895);
                }
                lcSql += MessageText.Get(59956);
                lcSql += MessageText.Get(60001);
                if (tnProductcode == 1)
                {
                    lcSql += MessageText.Get(60098);
                }
                else
                {
                    lcSql += MessageText.Get(60157);
                }
                lcSql += MessageText.Get(60252);
                lcSql += MessageText.Get(60382);
                lcSql += MessageText.Get(60459);
                lcSql += MessageText.Get(60536);
                lcSql += MessageText.Get(60631);
                // The second block starts here and repeats the clear-balance, year, date,
                // bad-debt, firm, exchange and client filters of the first.
                lcSql += MessageText.Get(58141);
                lcSql += MessageText.Get(58218);
                if (tnClearbalance == 1)
                {
                    lcSql += MessageText.Get(58343);
                }
                lcSql += MessageText.Get(60726);
                lcSql += MessageText.Get(60841);
                lcSql += MessageText.Get(60950);
                lcSql += MessageText.Get(61067);
                lcSql = lcSql + MessageText.Get(59262) + loLdcommon.gnFinancialyear.ToString() + MessageText.Get(548);
                lcSql = lcSql + MessageText.Get(58838) + tdFinancialupto.ToString(MessageText.Get(657)) + MessageText.Get(678);
                lcSql += MessageText.Get(61176);
                lcSql = lcSql + MessageText.Get(59575) + lnExcludebaddebts.ToString();
                if (string.IsNullOrEmpty(tcFirmFilter))
                {
                    lcSql = lcSql + MessageText.Get(59656) + loLdcommon.gcFirmnumber + MessageText.Get(8460);
                }
                else
                {
                    lcSql = lcSql + MessageText.Get(59713) + tcFirmFilter.Replace("'", "''").Replace(MessageText.Get(1214), MessageText.Get(55100)) + MessageText.Get(1290);
                }
                if (!string.IsNullOrEmpty(tcExchangecode))
                {
                    lcSql = lcSql + MessageText.Get(59392) + tcExchangecode.Replace("'", "''").Replace(MessageText.Get(1214), MessageText.Get(59443)) + MessageText.Get(1290);
                }
                if (!String.IsNullOrEmpty(tcClientlike))
                {
                    lcSql = lcSql + MessageText.Get(59333) + tcClientlike.Replace("'", "''") + MessageText.Get(381);
                }
                lcSql += MessageText.Get(59488);
                if (tnProductcode == 1)
                {
                    lcSql += MessageText.Get(59768);
                    lcSql += MessageText.Get(59789);
                }
                else
                {
                    lcSql += MessageText.Get(59768);
                    lcSql += MessageText.Get(59842);
                    lcSql += MessageText.Get(59895);
                }
                lcSql += MessageText.Get(61303);
                lcSql += MessageText.Get(60001);
                if (tnProductcode == 1)
                {
                    lcSql += MessageText.Get(60098);
                }
                else
                {
                    lcSql += MessageText.Get(60157);
                }
                lcSql += MessageText.Get(61352);
                lcSql += MessageText.Get(61488);
                lcSql += MessageText.Get(57878);
                lcSql += MessageText.Get(61567);
                lcSql += MessageText.Get(61664);
                lcSql += MessageText.Get(58141);
                lcSql += MessageText.Get(58218);
                if (tnClearbalance == 1)
                {
                    lcSql += MessageText.Get(58343);
                }
                lcSql += MessageText.Get(60726);
                lcSql += MessageText.Get(60841);
                lcSql += MessageText.Get(60950);
                lcSql += MessageText.Get(61761);
                lcSql = lcSql + MessageText.Get(59262) + loLdcommon.gnFinancialyear.ToString() + MessageText.Get(548);
                lcSql = lcSql + MessageText.Get(58838) + tdFinancialupto.ToString(MessageText.Get(657)) + MessageText.Get(678);
                lcSql += MessageText.Get(61176);
                lcSql = lcSql + MessageText.Get(59575) + lnExcludebaddebts.ToString();
                if (!String.IsNullOrEmpty(tcClientlike))
                {
                    lcSql = lcSql + MessageText.Get(59333) + tcClientlike.Replace("'", "''") + MessageText.Get(381);
                }
                if (string.IsNullOrEmpty(tcFirmFilter))
                {
                    lcSql = lcSql + MessageText.Get(59656) + loLdcommon.gcFirmnumber + MessageText.Get(8460);
                }
                else
                {
                    lcSql = lcSql + MessageText.Get(59713) + tcFirmFilter.Replace("'", "''").Replace(MessageText.Get(1214), MessageText.Get(55100)) + MessageText.Get(1290);
                }
                lcSql += MessageText.Get(61866);
                if (!string.IsNullOrEmpty(tcExchangecode))
                {
                    lcSql = lcSql + MessageText.Get(59392) + tcExchangecode.Replace("'", "''").Replace(MessageText.Get(1214), MessageText.Get(59443)) + MessageText.Get(1290);
                }
                if (tnProductcode == 1)
                {
                    lcSql += MessageText.Get(59768);
                    lcSql += MessageText.Get(61953);
                }
                else
                {
                    lcSql += MessageText.Get(59768);
                    lcSql += MessageText.Get(59842);
                    lcSql += MessageText.Get(62004);
                }
                lcSql += MessageText.Get(62063);
                lcSql += MessageText.Get(62297);
                lcSql += MessageText.Get(62535);
                lcSql += MessageText.Get(62630);
                lcSql += MessageText.Get(62699);
                lcSql += MessageText.Get(62778);
                lcSql += MessageText.Get(62859);
                lcSql += MessageText.Get(62944);
                lcSql += MessageText.Get(63031);
                lcSql += MessageText.Get(46175);
                lcSql += MessageText.Get(63134);
                lcSql += MessageText.Get(63382);
                lcSql += MessageText.Get(63507);
                lcSql += MessageText.Get(63639);
                lcSql += MessageText.Get(63775);
                lcSql += MessageText.Get(63844);
                lcSql += MessageText.Get(63925);
                lcSql += MessageText.Get(64069);
                lcSql += MessageText.Get(64217);
                lcSql += MessageText.Get(64302);
                lcSql += MessageText.Get(64524);
                lcSql += MessageText.Get(64750);
                lcSql = lcSql + MessageText.Get(64839) + loLdcommon.gcFirmnumber + MessageText.Get(8460);
                lcSql = lcSql + MessageText.Get(64938) + loLdcommon.gcFinancialyear + MessageText.Get(8460);
                lcSql += MessageText.Get(65029);
                lcSql = lcSql + MessageText.Get(65108) + loLdcommon.gcFirmnumber + MessageText.Get(8460);
                lcSql += MessageText.Get(65181);
                lcSql = lcSql + MessageText.Get(548) + lcSetaggregatewithco;
                // The active-client clause is added only when tnOnlyactiveclient is exactly 1. It
                // repeats the firm number in its own subcondition.
                if (tnOnlyactiveclient == 1)
                {
                    lcSql += MessageText.Get(65431);
                    lcSql = lcSql + MessageText.Get(65500) + loLdcommon.gcFirmnumber + MessageText.Get(8460);
                    lcSql += MessageText.Get(65569);
                    lcSql += MessageText.Get(65815);
                }
                lcSql += MessageText.Get(65882);
                lcSql += MessageText.Get(65901);
                lcSql += MessageText.Get(66105);

                // The whole result set is loaded into memory before any file output starts.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loFinancialposition);

                if (tlGeneratefile)
                {
                    // Creates or overwrites the file at lcFilename and writes a tilde-separated
                    // header line first.
                    loFiledata = new StreamWriter(lcFilename);
                    loFiledata.WriteLine("DataSeqno~GroupType~FirmNo~FirmName~CBVersion~BoExchangecode~ExchangeName~PartifirmNo~SubFirmCode~Client_Code~Client_Name~BoProductCode~ProductName~BoInstrumentCode~VersionDesc" +
                                "~Commondescription~Typeseries~Strike~Option_Type~Exp_Code~Buyqty~Sellqty~NetQty~BuyAvgrate~SellAvgRate~NetAvgRate~BuyNetrate~SellNetRate~BuyObligation~SellObligation~ContractNo~FirstLegContractno~SecondLegContractNo~BillingCurrencyCode~BillingCurrencyName" +
                               "~BaseCurrencyCode~BaseCurrencyName~SettlementCurrencyCode~SettlementCurrencyName~SettlementNumber~BranchCode~Branch_Name~Family~Subfamily~EmployeeCode~EmployeeName~SalesmanCode~SalesmanName~TeamleaderCode~TeamleaderName~IntroducerCode~IntroducerName~RelationshipManagerCode" +
                               "~RelationshipManagerName~CurDealerCode~CurDealerName");

                    for (int lnDatacounter = 0; lnDatacounter <= loFinancialposition.Rows.Count - 1; lnDatacounter++)
                    {
                        loFiledata.WriteLine(Convert.ToString(loFinancialposition.Rows[lnDatacounter]["Data_Seqno"]).Trim() + "`" +
                                string.Format("{0:0.00}", Convert.ToDouble(loFinancialposition.Rows[lnDatacounter]["Net_Rate"])).Trim());
                    }
                    if (loFiledata != null)
                    {
                        loFiledata.Close();
                    }
                }

                // On success the out path is the generated file name, or an empty string when no
                // file was requested.
                tcFinancialfile = lcFilename;

                // The row count goes into the status text. For example, 42 rows gives a message
                // ending "for 42".
                loLdcommon.gcErrormessage = "** The process has successfully retrieved data for " + loFinancialposition.Rows.Count.ToString();

                // The connection is closed here and disposed again by the finally block.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                if (loFiledata != null)
                {
                    loFiledata.Dispose();
                }
                loFiledata = null;

                lcSql = null;
                // The helper tables are released, but loFinancialposition is returned undisposed,
                // so the caller owns it.
                loDatasecond.Dispose();
                loDatasecond = null;
                loResult.Dispose();
                loResult = null;
                hdtEntertheloginidtoprocess.Dispose();
                hdtEntertheloginidtoprocess = null;

                return loFinancialposition;
            }
            catch (Exception lopexc)
            {
                Int32 lnLinenumber = 0;

                if (Regex.IsMatch(lopexc.StackTrace, @":line\s\d"))
                {
                    if (Regex.Match(lopexc.StackTrace, @":line\s\d").Index > 0)
                    {
                        lnLinenumber = Convert.ToInt32(lopexc.StackTrace.Substring(lopexc.StackTrace.IndexOf(":line", 0) + 6).Split()[0]);
                    }
                }
                // The catch message also begins with "**", so that prefix alone does not tell a
                // caller whether the run succeeded.
                loLdcommon.gcErrormessage = "** Error during financial position - " + lopexc.Message + Environment.NewLine + "Routine :" + MethodBase.GetCurrentMethod().Name + " - near line number " + lnLinenumber.ToString();
                // lcSql holds whatever SQL text was built before the failure, which may be partial
                // or empty.
                loLdcommon.WriteToErrorLog("Financial position", lopexc.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, lcSql);

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                // Closing the writer flushes and releases the file handle. The partially written
                // file stays on disk, while tcFinancialfile is set to null.
                if (loFiledata != null)
                {
                    loFiledata.Close();
                }
                loFiledata?.Dispose();
                loFiledata = null;
                tcFinancialfile = null;
                return null;
            }
            finally
            {
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                // After this step gcConn is null, so shared code that touches loLdcommon.gcConn
                // needs a new connection assigned first.
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}

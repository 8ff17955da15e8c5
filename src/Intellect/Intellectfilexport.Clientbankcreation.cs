/*
 * Exports client bank accounts from the tcclientbankexport table into delimited text files, one
 * file per bank name, and returns the rows it read. It first checks that the shared connection is
 * open and that a 64-bit OS runs it as a 64-bit process, then picks or creates the output folder.
 * Rows are read sorted by bank name, and a new file with a header line is started whenever the
 * trimmed bank name changes. Each file path goes into the out table tblFilename. Connection state,
 * the data adapter and the result message are all kept on loLdcommon.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Reflection;
using System.IO;
using Oracle.ManagedDataAccess.Client;
using Ldcommon;

namespace Intellect
{
    public partial class Intellectfilexport : BLL.BllDisposable
    {
        /// <summary>
        /// Returns the export rows on success. On a closed connection, a 32-bit process on a 64-bit
        /// OS, a folder that can't be created, no rows or any exception, it returns null, sets
        /// gcErrormessage and sets tblFilename to null.
        /// </summary>
        public System.Data.DataTable Clientbankcreation(string tcFilepath, string tcFilename, ldclasslibrary loLdcommon, out System.Data.DataTable tblFilename, string tcFirmfilter, string tcVersioncontrol)
        {
            if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
            {
                loLdcommon.gcErrormessage = loLdcommon.gscConnectfail;
                tblFilename = null;
                return null;
            }

            // The process check runs only on a 64-bit OS, so a 32-bit OS goes on to the export.
            if (System.Environment.Is64BitOperatingSystem == true)
            {
                if (System.Environment.Is64BitProcess == false)
                {
                    loLdcommon.gcErrormessage = "This program must be run as a 64bit process";
                    // These early returns come before the try block, so the finally cleanup
                    // doesn't run and the connection is only closed, not disposed.
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) loLdcommon.gcConn.Close();
                    tblFilename = null;
                    return null;
                }
            }

            StreamWriter loFilewrite = null;
            tblFilename = new DataTable();
            string lcSql = string.Empty;
            DataTable ltExport = new DataTable();
            try
            {
                string lcPathreport;
                // A blank or whitespace-only path sends the files to the user's temp folder.
                if (tcFilepath.Trim() == "")
                {
                    lcPathreport = Path.GetTempPath();
                }
                else
                {
                    lcPathreport = tcFilepath.Trim();
                }

                // check if Directory is not exist, Create Directory
                if (!Directory.Exists(lcPathreport))
                {
                    try
                    {
                        Directory.CreateDirectory(lcPathreport);
                    }
                    catch (Exception loErr)
                    {
                        // This return is inside the try block, so the finally block still disposes
                        // the adapter and the connection.
                        loLdcommon.gcErrormessage = "Folder is not exist in your computer. To safe the file system automatic create the folder " + lcPathreport + ".";
                        loLdcommon.WriteToErrorLog(loLdcommon.gscLdsusererrorlog, loErr.StackTrace, loLdcommon.gcErrormessage, "", loLdcommon.gscLduserlog, lcSql);
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) loLdcommon.gcConn.Close();
                        tblFilename = null;
                        return null;
                    }
                }

                /*************************************/
                /******** Export Client Bank *********/
                /*************************************/
                lcSql = "select '' " + loLdcommon.gscLdappfilenamexml;
                // The query against dual with the false condition 1=0 returns no rows, so Fill
                // gives tblFilename just the schema: a string file-name column and a numeric
                // status column, named by these two constants.
                lcSql += ", 0 ";
                lcSql += loLdcommon.gscLdappstatus;
                lcSql += " from dual where 1=0";
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(tblFilename);
                string lcFirmfilter;
                // With no filter, only the current firm's rows are read. Otherwise the filter is a
                // separated list of stname values.
                if (string.IsNullOrEmpty(tcFirmfilter))
                {
                    lcFirmfilter = " where firm_seqn=" + loLdcommon.gcFirmnumber + " ";
                }
                else
                {

                    // Single quotes are doubled first, then each separator becomes
                    // quote-separator-quote, so a list like A,B ends up as in ('A','B') when the
                    // constants are a comma and a quote.
                    lcFirmfilter = " where stname in ('" + tcFirmfilter.Replace("'", "''").Replace(loLdcommon.gscLdstringcomma, loLdcommon.gscLdstringsinglequote + loLdcommon.gscLdstringcomma + loLdcommon.gscLdstringsinglequote) + "') ";
                }
                lcSql = string.Empty;
                lcSql = "select tcClientbankexport.bankname_c17a as BankName_c104, ";
                lcSql += "firm_seqn || '-' || soldtobankacctnumber as sold_to_party_bank_account_number, ";
                lcSql += "soldtobankacctname as contact_person1, ";
                lcSql += "soldtobankaccttype as contact_person2, ";
                lcSql += "'USD' as currency_code_l3, ";
                // The routing value joins the trimmed SWIFT code and ABA number, each followed by
                // a pipe, and skips any that are null. For example, SWIFT 'X1 ' and ABA '123' give
                // 'X1|123|'. This column goes only into the returned table, not into the files.
                lcSql += "case when rtrim(soldto_swift_code_l11) is null then '' else rtrim(soldto_swift_code_l11) || '|' end || ";
                lcSql += "case when rtrim(soldto_aba_no) is null then '' else rtrim(soldto_aba_no) || '|' end as routing_transit_number, "; //aba
                lcSql += "1 as active_c1, ";
                lcSql += "cast(notes_c254 as varchar2(1)) as notes_c254, ";
                lcSql += "tcClientbankexport.firm_seqn, ";
                lcSql += "'NEW' as ldstatus ";
                lcSql = lcSql + " from tcclientbankexport tcClientbankexport " + lcFirmfilter;
                // Sorting by bank name puts each bank's rows together, so the loop below opens
                // each bank's file once.
                lcSql += "order by tcClientbankexport.bankname_c17a, tcClientbankexport.soldtobankacctname";

                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(ltExport);
                // With no rows, no file is written and the message is set to the close-window
                // constant before returning null.
                if (ltExport.Rows.Count == 0)
                {
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) loLdcommon.gcConn.Close();
                    loLdcommon.gcErrormessage = loLdcommon.gscClosewindow;
                    ltExport?.Dispose();
                    ltExport = null;
                    tblFilename?.Dispose();
                    tblFilename = null;
                    return null;
                }

                // The tracker is seeded from the first row, so the loop's first pass doesn't
                // reopen the file that was just created.
                string lcLastbankname = Convert.ToString(ltExport.Rows[0]["BankName_c104"]);
                // The file name is the trimmed bank name, an underscore, then tcFilename. The change
                // test below compares trimmed names too, so names that differ only in trailing
                // spaces share one file.
                string lcFullpath = lcPathreport + loLdcommon.gscLdstringslash + Convert.ToString(ltExport.Rows[0]["BankName_c104"]).Trim() + loLdcommon.gscLdstringunderscore + tcFilename;
                // StreamWriter overwrites any existing file at this path.
                loFilewrite = new StreamWriter(lcFullpath);
                // A value of "Y" picks one header. Any other value, including "N", picks the
                // non-versioned header.
                if (tcVersioncontrol.Trim() == "Y")
                {
                    loFilewrite.WriteLine(loLdcommon.gscclientbankheader);
                }
                else
                {
                    loFilewrite.WriteLine(loLdcommon.gscclientbankheadernoncrt);
                }

                // Each file opened adds one row holding its full path with status 0. tblFilename
                // therefore ends up with one row per distinct bank name.
                DataRow rowFilename = tblFilename.NewRow();
                rowFilename[loLdcommon.gscLdappfilenamexml] = lcFullpath;
                rowFilename[loLdcommon.gscLdappstatus] = 0;
                tblFilename.Rows.Add(rowFilename);

                for (int i = 0; i <= ltExport.Rows.Count - 1; i++)
                {
                    // For example, rows for banks A, A, B close A's file on the third row and
                    // start B_ followed by tcFilename.
                    if (lcLastbankname.Trim() != Convert.ToString(ltExport.Rows[i]["BankName_c104"]).Trim())
                    {
                        if (loFilewrite != null) loFilewrite.Close();
                        lcLastbankname = Convert.ToString(ltExport.Rows[i]["BankName_c104"]);
                        lcFullpath = lcPathreport + loLdcommon.gscLdstringslash + Convert.ToString(ltExport.Rows[i]["BankName_c104"]).Trim() + loLdcommon.gscLdstringunderscore + tcFilename;
                        loFilewrite = new StreamWriter(lcFullpath);
                        if (tcVersioncontrol.Trim() == "Y")
                        {
                            loFilewrite.WriteLine(loLdcommon.gscclientbankheader);
                        }
                        else
                        {
                            loFilewrite.WriteLine(loLdcommon.gscclientbankheadernoncrt);
                        }


                        rowFilename = tblFilename.NewRow();
                        rowFilename[loLdcommon.gscLdappfilenamexml] = lcFullpath;
                        rowFilename[loLdcommon.gscLdappstatus] = 0;
                        tblFilename.Rows.Add(rowFilename);
                    }
                    // "Y" writes bank, account and contact name. "N" also writes the active flag,
                    // which the query always sets to 1, plus a trailing comma. Any other value
                    // leaves the file with only its header.
                    switch (tcVersioncontrol.Trim())
                    {
                        case "Y":
                            loFilewrite.WriteLine(
                                    Convert.ToString(ltExport.Rows[i]["BankName_c104"]).Trim() + loLdcommon.gscLdstringcomma
                                    + Convert.ToString(ltExport.Rows[i]["sold_to_party_bank_account_number"]).Trim() + loLdcommon.gscLdstringcomma
                                    + Convert.ToString(ltExport.Rows[i]["contact_person1"]).Replace(loLdcommon.gscLdstringcomma, "").Trim()
                                    );
                            break;
                        case "N":
                            loFilewrite.WriteLine(
                                   Convert.ToString(ltExport.Rows[i]["BankName_c104"]).Trim() + loLdcommon.gscLdstringcomma
                                    + Convert.ToString(ltExport.Rows[i]["sold_to_party_bank_account_number"]).Trim() + loLdcommon.gscLdstringcomma
                                    + Convert.ToString(ltExport.Rows[i]["contact_person1"]).Replace(loLdcommon.gscLdstringcomma, "").Trim() + loLdcommon.gscLdstringcomma
                                    + Convert.ToString(ltExport.Rows[i]["active_c1"]) + ","
                                   );
                            break;
                    }
                }

                // This closes the last bank's file, which the loop leaves open.
                if (loFilewrite != null) loFilewrite.Close();

                // The message reports the number of rows exported, not the number of files.
                loLdcommon.gcErrormessage = "Number of Rows Selected " + ltExport.Rows.Count.ToString();
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) loLdcommon.gcConn.Close();

                loFilewrite?.Dispose();
                loFilewrite = null;
                lcSql = null;
                // The caller gets the paths of the written files through tblFilename.
                return ltExport;
            }
            catch (Exception loErr)
            {
                int lnLinenumber = 0;
                // A line number is parsed only when the stack trace matches the client bank
                // pattern past its first character. The number follows the line-number marker and
                // runs to the first blank after it.
                if (Regex.IsMatch(loErr.StackTrace, loLdcommon.gscLdpatternclientbank) == true)
                {
                    if (Regex.Match(loErr.StackTrace, loLdcommon.gscLdpatternclientbank).Index > 0)
                    {
                        lnLinenumber = Convert.ToInt32(loErr.StackTrace.Substring(loErr.StackTrace.IndexOf(loLdcommon.gscLdlinenumber, 0) + loLdcommon.gscLdlinenumber.Length).Split()[0]);
                    }
                }

                // If the stack trace couldn't be parsed, the line number shows as 0.
                loLdcommon.gcErrormessage = "Error Error Message " + loErr.Message + Environment.NewLine + "Error occurs at Method " + MethodBase.GetCurrentMethod().Name + "Line Number " + lnLinenumber.ToString();
                loLdcommon.WriteToErrorLog(loLdcommon.gscLdsusererrorlog, loErr.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, lcSql);
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) loLdcommon.gcConn.Close();
                // A file that was only partly written is closed but stays on disk, while both
                // tables are returned as null.
                if (loFilewrite != null) loFilewrite.Close();
                loFilewrite?.Dispose();
                loFilewrite = null;
                tblFilename = null;
                ltExport = null;
                return null;
            }
            finally
            {
                // This block runs on every exit from the try block, including its returns. It
                // disposes the connection and sets gcConn to null, so loLdcommon needs a new
                // connection before it is called again.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}

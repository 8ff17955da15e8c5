/*
 * Exports client account records from Oracle into tab-delimited text files, one file per broker
 * code and name pair. It first checks the connection state and the process bitness, then resolves
 * the output folder. Next it reads an empty-schema table for the file list and runs the client
 * query with two bound parameters. It walks the sorted rows and opens a new file each time the
 * broker pair changes, adding that file's path to the out table tblFilename. Errors go to
 * loLdcommon.gcErrormessage and the error log. Every exit from the try block runs the finally,
 * which disposes the shared adapter and connection and sets both to null.
 */
using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Reflection;

namespace Intellect
{
    public partial class Intellectfilexport : BLL.BllDisposable
    {
        /// <summary>
        /// A blank tcFilepath means the user temp folder, and tcFilename is the suffix of every
        /// output file name. A non-empty tcFirmfilter replaces the default firm condition, and
        /// tcVersioncontrol picks the row layout. Returns the queried rows on success and null on
        /// any failure, with tblFilename also null on failure.
        /// </summary>
        public DataTable Clientdpidcreation(string tcFilepath, string tcFilename, Ldcommon.ldclasslibrary loLdcommon, out DataTable tblFilename, string tcFirmfilter, string tcVersioncontrol)
        {
            // This runs before the try, so the finally does not run on this path and the
            // connection object is left untouched.
            if (loLdcommon.gcConn.State != ConnectionState.Open)
            {
                loLdcommon.gcErrormessage = "Connection with Database is closed";
                tblFilename = null;
                return null;
            }
            // Only a 32-bit process on a 64-bit OS is rejected. The connection is closed but,
            // being outside the try, it is not disposed.
            if (Environment.Is64BitOperatingSystem == true)
            {
                if(Environment.Is64BitProcess == false)
                {
                    loLdcommon.gcErrormessage = "Brocker & client id creation Year end process (64-bit process not support) (19563)";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    tblFilename = null;
                    return null;
                }
            }
            // The writer is declared outside the try so the catch can close a file that was open
            // when an exception was thrown.
            StreamWriter loStreamwriter = null;
            // An out parameter must be assigned on every path. The failure paths later reassign it
            // to null.
            tblFilename = new DataTable();
            string sqlcmd = string.Empty;
            DataTable loDatatable = new DataTable();
            try
            {
                string lcFilepath;
                // Trim on a null tcFilepath would throw inside the try, so it ends in the catch
                // and returns null.
                if (tcFilepath.Trim() == "")
                    lcFilepath = Path.GetTempPath();
                else
                    lcFilepath = tcFilepath.Trim();

                // A failed folder creation returns null with its own message. Because this is
                // inside the try, the finally still disposes the connection.
                if (!Directory.Exists(lcFilepath))
                {
                    try
                    {
                        Directory.CreateDirectory(lcFilepath);
                    }
                    catch (Exception loErr)
                    {
                        loLdcommon.gcErrormessage = "Directory not created, Check user is having rights to create folder " + lcFilepath + ".";
                        loLdcommon.WriteToErrorLog("", loErr.StackTrace, loLdcommon.gcErrormessage, "", "", sqlcmd);
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        tblFilename = null;
                        return null;
                    }
                }
                #region "Perform Calculation"

                // The condition 1=0 returns no rows, so Fill only builds the columns, including
                // lcbuyFilePath and lcbrokerid, which hold one row per written file.
                sqlcmd = "Select BO_NO_DEM,OI_NO_DEM,SO_NO_DEM,CL_NO_DEM,FC_NO_DEM,";
                sqlcmd = sqlcmd + " FM_I_BRNO,FM_I_DPID,FM_OLD_ACNO,FM_DEM_CHK,FM_NAME1,FM_NAME2,FM_PHDCODE,";
                sqlcmd = sqlcmd + " FM_TPHONE,FM_POA_VR, FM_POA_BC,FM_PENNO,";
                sqlcmd = sqlcmd + " '' lcbuyFilePath, 0 lcbrokerid From Firmmast A where 1=0";
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(sqlcmd, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(tblFilename);
                // A custom filter is spliced into the SQL as text, with each doubled single quote
                // replaced by a space and a quote. It must end so that "bo_status in(1,2)" can
                // follow it, for example by ending with "and".
                string lcWhrcond = string.IsNullOrEmpty(tcFirmfilter) ? " where Bo_NO_cnf=:firmno and bo_status in(1,2)" : " where " + tcFirmfilter.Replace("''", " '") + " bo_status in(1,2)";

                sqlcmd = string.Empty;
                sqlcmd = sqlcmd + "SELECT Distinct FMCOMP AS BROKERCODE, FMCOMP3 AS BROKERNAME, ";
                sqlcmd = sqlcmd + " YACNO AS CLIENTID, YOLDAC AS OLDCLIENTID, Y3TAX AS PAN, YNANME AS ACCOUNTNAME, ";
                sqlcmd = sqlcmd + " Y2NAME AS ACCOUNTNAMEBOID, YALASNAM AS ACCOUNTNAMECBAS, YNALIAS AS ALIAS,";
                sqlcmd = sqlcmd + " Y7PHONE AS PHONEHOME, Y8PHONE AS PHONEOFFICE, Y4PHONE AS PHONEMOBILE, ";
                sqlcmd = sqlcmd + " Y5FAX AS FAX, Y6EMAIL AS EMAILID, Y11CODE1 AS CITY, Y12CODE1 AS COUNTRY, ";
                sqlcmd = sqlcmd + " Y1BANK1 AS BANK1CODE, Y1BANK2 AS BANK2CODE, Y1BNAME AS BANKNAME,";
                sqlcmd = sqlcmd + " Y1ACNO AS BANKACCOUNTNUMBER, Y3BANK1 AS BANKID, Y3BRNAME AS BANKBRANCH, Y3BANK2 AS BANKACCTYPE, ";
                sqlcmd = sqlcmd + " Y3BANKCD AS BANKSORTCODE, Y3BANADD AS DRAWEEADD1, Y3BANCTY AS DRAWEECITY,";
                sqlcmd = sqlcmd + " Y3BCNTRY AS DRAWEECOUNTRY, Y3BANKST AS DRAWEESTATE, Y3BANKZC AS DRAWEEZIP,";
                sqlcmd = sqlcmd + " Y9STATE AS STATE, YZONE AS ZONE, YAREA AS AREA, YROUTE AS ROUTE,";
                sqlcmd = sqlcmd + " Y1CADD1 AS COMMUNICATIONADD1, Y1CADD2 AS COMMUNICATIONADD2, Y1CADD3 AS COMMUNICATIONADD3,";
                sqlcmd = sqlcmd + " Y1CZIP AS COMMUNICATIONZIP, Y2CADD1 AS PERMANENTADD1, Y2CADD2 AS PERMANENTADD2, Y2CADD3 AS PERMANENTADD3,";
                sqlcmd = sqlcmd + " Y2CZIP AS PERMANENTZIP, Y13CODE AS OCCUPATION, Y14CODE AS INDUSTRY,";
                sqlcmd = sqlcmd + " Y15CODE AS INCOME, YMARITAL AS MARITALSTATUS, YHFROM AS ACOPENINGDATE,";
                sqlcmd = sqlcmd + " YACTIVE AS STATUS, YTYPE AS CLIENTTYPE, YCLASS AS RISKCLASS, YTAX AS FLAGINCOMETAX,";
                sqlcmd = sqlcmd + " YFLAG3TAX AS PANVERIFYFLAG, Y16HONOUR AS HONORIFIC, YFATHER AS FUTHER,";
                sqlcmd = sqlcmd + " YSEX AS SEX ,YNRI_FLAG NRICLIENT,Ydalbedorrmscode rmscode,Ydalbedorsbuscode subbroker,";
                sqlcmd = sqlcmd + " YBS_CODE BANKSHORT ,YACCBRK YCLIENTBRKRAGE,YUCC UCCCODE ";
                sqlcmd = sqlcmd + " FROM FMNIOR ";
                sqlcmd = sqlcmd + lcWhrcond;
                // The sort by broker code and name keeps each broker's rows together. The loop
                // relies on this, because it opens a new file whenever the pair changes. Unsorted
                // rows would reopen and overwrite a broker's file.
                sqlcmd = sqlcmd + " and YFINYEAR=:finyear and YFIRMNO=:firmno order by BROKERCODE, BROKERNAME";
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(sqlcmd, loLdcommon.gcConn);
                // Binding by name lets the single firmno parameter serve every :firmno in the
                // text, both in the default condition and in YFIRMNO. Positional binding would
                // need one parameter per occurrence.
                loLdcommon.moDataadapter.SelectCommand.BindByName = true;
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new Oracle.ManagedDataAccess.Client.OracleParameter("finyear", loLdcommon.gcFinancialyear));
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new Oracle.ManagedDataAccess.Client.OracleParameter("firmno", loLdcommon.gcFirmnumber));
                loLdcommon.moDataadapter.Fill(loDatatable);

                // An empty result is a failure for the caller: it gets null, both outputs are null
                // and the message explains why.
                if (loDatatable.Rows.Count == 0)
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loLdcommon.gcErrormessage = "No Record Found to process";
                    loDatatable?.Dispose();
                    loDatatable = null;
                    tblFilename = null;
                    return null;
                }
                // Seeding the previous pair from row 0 stops the loop from opening a second file
                // for the first broker.
                string lcPrevBroker = Convert.ToString(loDatatable.Rows[0]["brokercode"]);
                string lcPrevBrokername = Convert.ToString(loDatatable.Rows[0]["brokername"]);
                // The path is folder, backslash, trimmed code, underscore, untrimmed name,
                // underscore, file name. For example, folder C:\out, code " 12 ", name "ABC" and
                // file name x.txt give C:\out\12_ABC_x.txt. StreamWriter replaces any existing
                // file at that path.
                string lcPath = lcFilepath + "\\" + (Convert.ToString(loDatatable.Rows[0]["brokercode"])).Trim() + "_" + lcPrevBrokername + "_" + tcFilename;
                loStreamwriter = new StreamWriter(lcPath);
                // A broker name starting with a space gets "Invalid member" in place of the
                // header, and its rows use the short field layout below.
                if (lcPrevBrokername.StartsWith(" "))
                {
                    loStreamwriter.WriteLine("Invalid member");
                }
                else
                {
                    if (tcVersioncontrol.Trim() == "CDSL")
                    {
                        loStreamwriter.WriteLine("BROKERCODE\tBROKERNAME\tCLIENTID\tOLDCLIENTID\tPAN\tACCOUNTNAME\tACCOUNTNAMEBOID\tACCOUNTNAMECBAS\tALIAS\tPHONEHOME\tPHONEOFFICE\tPHONEMOBILE\tFAX\tEMAILID\tCITY\tCOUNTRY\tBANK1CODE\tBANK2CODE\tBANKNAME\tBANKACCOUNTNUMBER\tBANKID\tBANKBRANCH\tBANKACCTYPE\tBANKSORTCODE\tDRAWEEADD1\tDRAWEECITY\tDRAWEECOUNTRY\tDRAWEESTATE\tDRAWEEZIP\tSTATE\tZONE\tAREA\tROUTE\tCOMMUNICATIONADD1\tCOMMUNICATIONADD2\tCOMMUNICATIONADD3\tCOMMUNICATIONZIP\tPERMANENTADD1\tPERMANENTADD2\tPERMANENTADD3\tPERMANENTZIP\tOCCUPATION\tINDUSTRY\tINCOME\tMARITALSTATUS\tACOPENINGDATE\tSTATUS\tCLIENTTYPE\tRISKCLASS\tFLAGINCOMETAX\tPANVERIFYFLAG\t HONORIFIC\tFUTHER\tSEX\tNRICLIENT \t rmscode \t subbroker \t BANKSHORT \t CLIENTBRKRAGE \t UCCCODE \t");
                    }
                    else
                        loStreamwriter.WriteLine("BROKERCODE\tBROKERNAME\tCLIENTID\tOLDCLIENTID\tPAN\tACCOUNTNAME\tACCOUNTNAMEBOID\tACCOUNTNAMECBAS\tALIAS\tPHONEHOME\tPHONEOFFICE\tPHONEMOBILE\tFAX\tEMAILID\tCITY\tCOUNTRY\tBANK1CODE\tBANK2CODE\tBANKNAME\tBANKACCOUNTNUMBER\tBANKID\tBANKBRANCH\tBANKACCTYPE\tBANKSORTCODE\tDRAWEEADD1\tDRAWEECITY\tDRAWEECOUNTRY\tDRAWEESTATE\tDRAWEEZIP\tSTATE\tZONE\tAREA\tROUTE\tCOMMUNICATIONADD1\tCOMMUNICATIONADD2\tCOMMUNICATIONADD3\tCOMMUNICATIONZIP\tPERMANENTADD1\tPERMANENTADD2\tPERMANENTADD3\tPERMANENTZIP\tOCCUPATION\tINDUSTRY\tINCOME\tMARITALSTATUS\tACOPENINGDATE\tSTATUS\tCLIENTTYPE\tRISKCLASS\tFLAGINCOMETAX\tPANVERIFYFLAG\t HONORIFIC\tFUTHER\tSEX\tNRICLIENT \t rmscode \t subbroker \t BANKSHORT \t CLIENTBRKRAGE \t UCCCODE \t");
                }
                // lcbrokerid is always 0, and the firm columns of these rows stay empty.
                DataRow loFilerow = tblFilename.NewRow();
                loFilerow["lcbuyFilePath"] = lcPath;
                loFilerow["lcbrokerid"] = 0;
                tblFilename.Rows.Add(loFilerow);
                // The loop starts at row 0, so the first row goes into the file opened above.
                for (int i = 0; i <= loDatatable.Rows.Count - 1; i++)
                {
                    // The raw, untrimmed code and name are compared here, while the path uses the
                    // trimmed code.
                    if (lcPrevBroker != Convert.ToString(loDatatable.Rows[i]["brokercode"]) || lcPrevBrokername != Convert.ToString(loDatatable.Rows[i]["brokername"]))
                    {
                        if (loStreamwriter != null)
                        {
                            // Closing flushes the previous broker's file before the next writer is
                            // created.
                            loStreamwriter.Close();
                        }
                        lcPrevBroker = Convert.ToString(loDatatable.Rows[i]["brokercode"]);
                        lcPrevBrokername = Convert.ToString(loDatatable.Rows[i]["brokername"]);
                        lcPath = lcFilepath + "\\" + (Convert.ToString(loDatatable.Rows[i]["brokercode"])).Trim() + "_" + lcPrevBrokername + "_" + tcFilename;
                        loStreamwriter = new StreamWriter(lcPath);
                        if (lcPrevBrokername.StartsWith(" "))
                        {
                            loStreamwriter.WriteLine("Invalid member");
                        }
                        else
                        {
                            if (tcVersioncontrol.Trim() == "CDSL")
                            {
                                loStreamwriter.WriteLine("BROKERCODE\tBROKERNAME\tCLIENTID\tOLDCLIENTID\tPAN\tACCOUNTNAME\tACCOUNTNAMEBOID\tACCOUNTNAMECBAS\tALIAS\tPHONEHOME\tPHONEOFFICE\tPHONEMOBILE\tFAX\tEMAILID\tCITY\tCOUNTRY\tBANK1CODE\tBANK2CODE\tBANKNAME\tBANKACCOUNTNUMBER\tBANKID\tBANKBRANCH\tBANKACCTYPE\tBANKSORTCODE\tDRAWEEADD1\tDRAWEECITY\tDRAWEECOUNTRY\tDRAWEESTATE\tDRAWEEZIP\tSTATE\tZONE\tAREA\tROUTE\tCOMMUNICATIONADD1\tCOMMUNICATIONADD2\tCOMMUNICATIONADD3\tCOMMUNICATIONZIP\tPERMANENTADD1\tPERMANENTADD2\tPERMANENTADD3\tPERMANENTZIP\tOCCUPATION\tINDUSTRY\tINCOME\tMARITALSTATUS\tACOPENINGDATE\tSTATUS\tCLIENTTYPE\tRISKCLASS\tFLAGINCOMETAX\tPANVERIFYFLAG\t HONORIFIC\tFUTHER\tSEX\tNRICLIENT \t rmscode \t subbroker \t BANKSHORT \t CLIENTBRKRAGE \t UCCCODE \t");
                            }
                            else
                                loStreamwriter.WriteLine("BROKERCODE\tBROKERNAME\tCLIENTID\tOLDCLIENTID\tPAN\tACCOUNTNAME\tACCOUNTNAMEBOID\tACCOUNTNAMECBAS\tALIAS\tPHONEHOME\tPHONEOFFICE\tPHONEMOBILE\tFAX\tEMAILID\tCITY\tCOUNTRY\tBANK1CODE\tBANK2CODE\tBANKNAME\tBANKACCOUNTNUMBER\tBANKID\tBANKBRANCH\tBANKACCTYPE\tBANKSORTCODE\tDRAWEEADD1\tDRAWEECITY\tDRAWEECOUNTRY\tDRAWEESTATE\tDRAWEEZIP\tSTATE\tZONE\tAREA\tROUTE\tCOMMUNICATIONADD1\tCOMMUNICATIONADD2\tCOMMUNICATIONADD3\tCOMMUNICATIONZIP\tPERMANENTADD1\tPERMANENTADD2\tPERMANENTADD3\tPERMANENTZIP\tOCCUPATION\tINDUSTRY\tINCOME\tMARITALSTATUS\tACOPENINGDATE\tSTATUS\tCLIENTTYPE\tRISKCLASS\tFLAGINCOMETAX\tPANVERIFYFLAG\t HONORIFIC\tFUTHER\tSEX\tNRICLIENT \t rmscode \t subbroker \t BANKSHORT \t CLIENTBRKRAGE \t UCCCODE \t");
                        }
                        loFilerow = tblFilename.NewRow();
                        loFilerow["lcbuyFilePath"] = lcPath;
                        loFilerow["lcbrokerid"] = 0;
                        tblFilename.Rows.Add(loFilerow);
                    }

                    // A version other than CDSL or NSDL matches no case. Its files get a header
                    // but no data rows, yet they are still listed in tblFilename.
                    switch (tcVersioncontrol.Trim())
                    {
                        case "CDSL":
                            {
                                if (!lcPrevBrokername.StartsWith(" "))
                                {
                                    // Writes every query column in select order, each trimmed and
                                    // tab-joined. Database nulls become empty strings through
                                    // Convert.ToString.
                                    loStreamwriter.WriteLine(string.Join("\t", Array.ConvertAll(loDatatable.Rows[i].ItemArray, loItem => Convert.ToString(loItem).Trim())));
                                }
                                else
                                    loStreamwriter.WriteLine(Convert.ToString(loDatatable.Rows[i]["brokercode"]).Trim() + "\t" + Convert.ToString(loDatatable.Rows[i]["brokername"]).Trim() + "\t" + Convert.ToString(loDatatable.Rows[i]["clientid"]).Trim() + "\t" + Convert.ToString(loDatatable.Rows[i]["oldclientid"]).Trim() + "\t" + Convert.ToString(loDatatable.Rows[i]["pan"]).Trim() + "\t" + Convert.ToString(loDatatable.Rows[i]["accountnameboid"]).Trim() + "\t" + Convert.ToString(loDatatable.Rows[i]["accountname"]).Trim() + "\t" + Convert.ToString(loDatatable.Rows[i]["accountname"]).Trim());
                                break;
                            }
                        case "NSDL":
                            {
                                if (!lcPrevBrokername.StartsWith(" "))
                                {
                                    loStreamwriter.WriteLine(string.Join("\t", Array.ConvertAll(loDatatable.Rows[i].ItemArray, loItem => Convert.ToString(loItem).Trim())));
                                }
                                else
                                    loStreamwriter.WriteLine(Convert.ToString(loDatatable.Rows[i]["brokercode"]).Trim() + "\t" + Convert.ToString(loDatatable.Rows[i]["clientid"]).Trim() + "\t" + Convert.ToString(loDatatable.Rows[i]["brokername"]).Trim() + "\t" + Convert.ToString(loDatatable.Rows[i]["oldclientid"]).Trim() + "\t" + Convert.ToString(loDatatable.Rows[i]["pan"]).Trim() + "\t" + Convert.ToString(loDatatable.Rows[i]["accountnameboid"]).Trim() + "\t" + Convert.ToString(loDatatable.Rows[i]["accountname"]).Trim() + "\t" + Convert.ToString(loDatatable.Rows[i]["accountname"]).Trim());
                                break;
                            }
                    }
                }
                // The loop only closes a writer when a new pair starts, so the last file is closed
                // here.
                if (loStreamwriter != null)
                {
                    loStreamwriter.Close();
                }
                #endregion
                // The count is of data rows, not files. For example, 250 rows give "created
                // for250".
                loLdcommon.gcErrormessage = "C-DPID Clienttype Creation created for" + loDatatable.Rows.Count.ToString();
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                loStreamwriter?.Dispose();
                loStreamwriter = null;
                sqlcmd = null;
                // The caller receives the full row table, and tblFilename lists the files written.
                return loDatatable;
            }
            catch (Exception ex)
            {
                // Stays 0 unless the stack trace carries ".cs:line" text after its first
                // character, which depends on debug symbols being available.
                int lnLinenumber = 0;
                if (Regex.IsMatch(ex.StackTrace, @"\.cs:\bline\b"))
                {
                    Match loMatch = Regex.Match(ex.StackTrace, @"\.cs:\bline\b");
                    if (loMatch.Index > 0)
                    {
                        // Takes the first whitespace-separated token after the first occurrence of
                        // loLdcommon.gscLdlinenumber and converts it to an integer.
                        lnLinenumber = Convert.ToInt32(ex.StackTrace.Substring(ex.StackTrace.IndexOf(loLdcommon.gscLdlinenumber, 0) + loLdcommon.gscLdlinenumber.Length).Split()[0]);
                    }
                }
                loLdcommon.gcErrormessage = "Error Message 331:" + ex.Message + Environment.NewLine + " Method name: " + MethodBase.GetCurrentMethod().Name + " Line Number:" + lnLinenumber.ToString();
                // Unlike the folder-creation log call, this one passes the firm number, the user
                // id and the last query text that was built.
                loLdcommon.WriteToErrorLog("", ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, sqlcmd);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Releases the file handle. A partly written file stays on disk, but its path is
                // lost because tblFilename is returned as null.
                if (loStreamwriter != null)
                {
                    loStreamwriter.Close();
                }
                loStreamwriter?.Dispose();
                loStreamwriter = null;
                tblFilename = null;
                loDatatable = null;
                return null;
            }
            finally
            {
                // Runs after each return inside the try, including success. Since gcConn ends up
                // null, the caller must assign a new connection before calling again, or the first
                // state check throws NullReferenceException.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;//resource allocation release
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}

/*
 * Exports rows from an Oracle query into text files, one file per run of equal values in the
 * column read into lcFirmname. Branchcreation checks that loLdcommon.gcConn is open and that the
 * process is 64-bit, then resolves the output directory and fills tblFilename from a first query.
 * It then builds a filter from tcFirmfilter or loLdcommon.gcFirmnumber and fills loDataTable from
 * a second query. Each output path is recorded as a new row in tblFilename. Errors reach the
 * caller through loLdcommon.gcErrormessage and a null return. Every call that enters the try
 * disposes loLdcommon's adapter and connection and sets both to null.
 */
namespace Intellect

{
    using System;
    using System.Data;
    using System.IO;
    using Oracle.ManagedDataAccess.Client;
    using Ldcommon;
    using BLL;


    public partial class Intellectfilexport : BllDisposable
    {

        /// <summary>
        /// On success this returns the exported rows and sets tblFilename to the list of written
        /// paths; on every failure path, including an empty result, both the return value and
        /// tblFilename are null.
        /// </summary>
        public DataTable Branchcreation(
            string tcFilepath,
            string tcFilename,
            ldclasslibrary loLdcommon,
            out DataTable tblFilename,
            string tcFirmfilter)
        {

            // This check sits before the try, so the finally block does not run on these early
            // returns; a null gcConn throws here rather than being logged.
            if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
            {
                loLdcommon.gcErrormessage = BasicFunctions.EncodeString("O11DB1DC405B4F95A8B38630B3C2E123DD22DF3F68902485B3A3683E052EEECD0");
                tblFilename = null;
                return null;
            }

            // A 32-bit process on a 64-bit OS is refused: the message is set, the open connection
            // is closed, and nothing is written.
            if (Environment.Is64BitOperatingSystem == true && Environment.Is64BitProcess != true)
            {
                loLdcommon.gcErrormessage = BasicFunctions.EncodeString("O50FCD00617F872BC150CD518A1CF3D1618F1BF982537B2AD20EB31BD26F41898");
                if (loLdcommon.gcConn != null && loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                tblFilename = null;
                return null;
            }

            StreamWriter sw = null;
            // The out parameter is assigned here so every later return inside the try has a value
            // to overwrite or hand back.
            tblFilename = new System.Data.DataTable();
            string lcSql = string.Empty;
            System.Data.DataTable loDataTable = new System.Data.DataTable();

            try
            {
                string lcFullFilePath;
                string lcFilePath;
                string lcFirmfilter;
                string lcFirmname;

                // A blank or whitespace-only tcFilepath falls back to the user's temp folder; a
                // null tcFilepath throws here and is handled by the outer catch.
                if (tcFilepath.Trim() == "")
                {
                    lcFilePath = Path.GetTempPath();
                }
                else
                {
                    lcFilePath = tcFilepath.Trim();
                }

                if (!Directory.Exists(lcFilePath))
                {
                    try
                    {
                        Directory.CreateDirectory(lcFilePath);
                    }
                    catch (Exception exp)
                    {
                        string lcLineNumber = string.Empty;
                        // Looks for a pattern in the stack trace and, only when it matches past
                        // position 0, takes the text starting six characters after a second
                        // marker.
                        if (System.Text.RegularExpressions.Regex.IsMatch(exp.StackTrace, BasicFunctions.EncodeString("LLEADFB0A43E81F2AC1A645D2030F51A4EE4196F72EC69426283709EC223F0AF01")) == true)
                        {
                            if (System.Text.RegularExpressions.Regex.Match(exp.StackTrace, BasicFunctions.EncodeString("LLEADFB0A43E81F2AC1A645D2030F51A4EE4196F72EC69426283709EC223F0AF01")).Index > 0)
                            {
                                lcLineNumber = Convert.ToString(exp.StackTrace.Substring(exp.StackTrace.IndexOf(BasicFunctions.EncodeString("O636D68F3EE3570255738CACBD05E942FD9FDE671BC362A2A10EC940302FF613"), 0) + 6));
                            }
                        }
                        loLdcommon.gcErrormessage = BasicFunctions.EncodeString("BB9548791022607EE295B99F738138B98DD5B0BC50EE4E9E3BABC9AE565D33FF") + lcFilePath + BasicFunctions.EncodeString("O52E1D7A9DB10A41A047A466E0886911C34FCB5922FD8B81C4F5C1DDF952F7877");
                        // Unlike the outer catch, this log call passes an empty string and a fixed
                        // literal where the firm number and user id would go.
                        loLdcommon.WriteToErrorLog(BasicFunctions.EncodeString("O0967423FF3BFD792798045EBFC07EB31D8FCE446E47B9B4ABFDDC8936A8B4938"),
                            exp.StackTrace, loLdcommon.gcErrormessage, string.Empty,
                            BasicFunctions.EncodeString("O4528F1F0F18C5E3023053CE6DB1FF5BBDC5F9DD347E36F78518E3A14881E99B3"),
                            lcSql);
                        // The connection is closed here, and the finally block then disposes it as
                        // well.
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        tblFilename = null;
                        return null;
                    }
                }

                // Fill the Item  name Details to Datatable tblfilename
                lcSql = BasicFunctions.EncodeString("O934DB0B07151D0F926531E444DF339231E6A0E377AEEB64321BAD2B70561BDC6");
                lcSql += BasicFunctions.EncodeString("OE4C3F109D8EC1D71901433493693A3B173ECAC4DE868841E84F8A4F68A9BA27F");
                lcSql += BasicFunctions.EncodeString("O4D81D196F1BE892909EBF25E53B4EB0BE13526C4718D33DCA3A4A53D2B8330E7");
                lcSql += BasicFunctions.EncodeString("ODB004E726AD077F80860ED23930C6798B6916CBCEED716AAC9BA957FFC9D08AA");
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(tblFilename);

                //Fill the Values Tables to Datatable loDataTable
                if (string.IsNullOrEmpty(tcFirmfilter))
                {
                    // With no caller filter, the clause is built around loLdcommon.gcFirmnumber;
                    // otherwise tcFirmfilter is used after one literal in it is replaced by
                    // another, and then wrapped in fixed text.
                    lcFirmfilter = BasicFunctions.EncodeString("OC37B0B6E3862961F3444536E75984B8FE26058C122688196B308A698C658336E") + loLdcommon.gcFirmnumber + BasicFunctions.EncodeString("OC7BEC35EE9C3E11D4F2FA53F6FCB226429CC83E97303986996263507401D31C9");
                }
                else
                {
                    lcFirmfilter = BasicFunctions.EncodeString("O900A640831B9A32BD0E42269CACEFCEC1E5C3FB49033068CF8C6B3838705375B") + tcFirmfilter.Replace(BasicFunctions.EncodeString("O52E1D7A9DB10A41A047A466E0886911C34FCB5922FD8B81C4F5C1DDF952F7877"), BasicFunctions.EncodeString("O32238788E980400DC92623D48F2875D021D9E8AFCA46A1F42A9B61D95F16C104")) + BasicFunctions.EncodeString("O01B3B5C3153A29A79F458C78FE40EC32302BC338B98AD214FDCE43A0D7E811D4");
                }
                lcSql = string.Empty;
                lcSql += BasicFunctions.EncodeString("OE76EBC26E81D414D919451A9D4337F8E443D6FD1E5E1988FE2883E0CF843C2FA");
                lcSql += BasicFunctions.EncodeString("O5118664B42D4FF777D057E67C7E03EC3F8728A97D0BC3D384B48243B82D266A9");
                lcSql += BasicFunctions.EncodeString("O2E59ADF2CC2CBAA911687E3403C601ADA30825750E6119D30B73845BBCF19C0C");
                lcSql += BasicFunctions.EncodeString("OAC018DD5F99CB63455E1DFFE5086B713C2668581F1F8FAAADB2637E3ACDDA5EF");
                lcSql += BasicFunctions.EncodeString("O6503D6FC0618D36E2A16DE8E1CC37C090290E5700ECB919AFAD85FDEEFBE9EC6");
                // The text from EmbeddedAssemblies.MessageText.Get is placed directly before the
                // firm filter inside the second query.
                lcSql += EmbeddedAssemblies.MessageText.Get(44317) + lcFirmfilter;
                lcSql += BasicFunctions.EncodeString("O210F11DA2915CCE424B43F6A306ED83754EA4D4F0A55D88FFC57123F014C3B4A");
                lcSql += BasicFunctions.EncodeString("OC4BBDC6F6992399B2F7F7807F7E4FD5BB9456186BE8D15CE0B69B431F97F4CB9");
                lcSql += BasicFunctions.EncodeString("O96AE8F2379B204F7E4680222A357A6ACCA4E5251F6061C1AA418897A4D8BF993");

                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loDataTable);

                //Check the Datatable result if no rows
                if (loDataTable.Rows.Count == 0)
                {
                    // An empty result writes no file: the connection is closed, both tables are
                    // disposed, and the finally block still disposes the adapter and connection.
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loLdcommon.gcErrormessage = BasicFunctions.EncodeString("OB91BA889FD67B3F0D1FFCC29AF37B3181C80B64E2C4D0A2AC9BEE5E88099ED8E");
                    if (loDataTable != null)
                    {
                        loDataTable.Dispose();
                        loDataTable = null;
                    }
                    if (tblFilename != null)
                    {
                        tblFilename.Dispose();
                        tblFilename = null;
                    }
                    return null;
                }

                //Based on lcFirmname Creating file
                lcFirmname = Convert.ToString(loDataTable.Rows[0][BasicFunctions.EncodeString("OAC36ED875616B08F59A75D2A1CABCDB29A3286A54FBB6366BF6F53234E193B75")]);

                // The path is the directory, a literal, the trimmed group value, another literal,
                // and tcFilename. lcFirmname keeps the untrimmed value, because the loop compares
                // untrimmed values.
                lcFullFilePath = lcFilePath + BasicFunctions.EncodeString("O7F7A88EBA69C9C285C599A041CD0D1B39D796BB8C9010BD1A6C7AAA3926EDE6A") + Convert.ToString(loDataTable.Rows[0][BasicFunctions.EncodeString("OAC36ED875616B08F59A75D2A1CABCDB29A3286A54FBB6366BF6F53234E193B75")]).Trim() + BasicFunctions.EncodeString("O6DA48B3F5BA80E3A05D9047B5F48950AA36C88F291A85665C9209714D63DACD9") + tcFilename;

                // The writer for row 0 is opened before the loop, so the first iteration compares
                // equal and does not reopen it.
                sw = new StreamWriter(lcFullFilePath);
                sw.WriteLine(BasicFunctions.EncodeString("O2F339D2C7DFBEA94E02DCECE3F7E232EF20198F810E477911815ABD093F75CED"));

                //File name creation in datatable
                DataRow dr1 = tblFilename.NewRow();
                dr1[BasicFunctions.EncodeString("ODA4B3AB60866A56190BB51B8760C15B793590C21F3CBB7ED378DF170A65BB85F")] = lcFullFilePath;
                // Every path row gets 0 in its second column, whether it is the first file or a
                // later one.
                dr1[BasicFunctions.EncodeString("O2E9FA111E507F47A09F650A18ABC3A0B44B8165E47EE5AE94BBD679A0FF43A8F")] = 0;
                tblFilename.Rows.Add(dr1);

                //Based on the cfirm using reader column name writing to file
                for (int i = 0; i <= loDataTable.Rows.Count - 1; ++i)
                {
                    // Only a change from the previous row starts a new file, so the query's row
                    // order decides the grouping. Example: values A, A, B write two lines to A's
                    // file and one line to B's file, and leave two path rows in tblFilename.
                    if (lcFirmname != Convert.ToString(loDataTable.Rows[i][BasicFunctions.EncodeString("OAC36ED875616B08F59A75D2A1CABCDB29A3286A54FBB6366BF6F53234E193B75")]))
                    {
                        if (sw != null)
                        {
                            // The previous group's writer is closed before the variable is reused,
                            // which flushes that file.
                            sw.Close();
                        }

                        lcFirmname = Convert.ToString(loDataTable.Rows[i][BasicFunctions.EncodeString("OAC36ED875616B08F59A75D2A1CABCDB29A3286A54FBB6366BF6F53234E193B75")]);
                        lcFullFilePath = lcFilePath + BasicFunctions.EncodeString("O7F7A88EBA69C9C285C599A041CD0D1B39D796BB8C9010BD1A6C7AAA3926EDE6A") + Convert.ToString(loDataTable.Rows[i][BasicFunctions.EncodeString("OAC36ED875616B08F59A75D2A1CABCDB29A3286A54FBB6366BF6F53234E193B75")]).Trim() + BasicFunctions.EncodeString("O6DA48B3F5BA80E3A05D9047B5F48950AA36C88F291A85665C9209714D63DACD9") + tcFilename;
                        sw = new StreamWriter(lcFullFilePath);
                        sw.WriteLine(BasicFunctions.EncodeString("O2F339D2C7DFBEA94E02DCECE3F7E232EF20198F810E477911815ABD093F75CED"));

                        //After Change Firm_name the file name add to datatable 
                        DataRow dr2 = tblFilename.NewRow();
                        dr2[BasicFunctions.EncodeString("ODA4B3AB60866A56190BB51B8760C15B793590C21F3CBB7ED378DF170A65BB85F")] = lcFullFilePath;
                        dr2[BasicFunctions.EncodeString("O2E9FA111E507F47A09F650A18ABC3A0B44B8165E47EE5AE94BBD679A0FF43A8F")] = 0;
                        tblFilename.Rows.Add(dr2);
                    }
                    // Each data row becomes one line made of three column values joined by
                    // literals. The literal used as the first joiner is also stripped from the
                    // second value, so that value adds no extra copy of it.
                    sw.WriteLine(Convert.ToString(loDataTable.Rows[i][BasicFunctions.EncodeString("O995A24471FDD08FA07FFE8A0D2485F41C73F188E3F093A4FD1B53D80B3DC6936")]).Trim() + BasicFunctions.EncodeString("O52E1D7A9DB10A41A047A466E0886911C34FCB5922FD8B81C4F5C1DDF952F7877") + Convert.ToString(loDataTable.Rows[i][BasicFunctions.EncodeString("O3E4209A9188E390C1D56A9AF42561594E9B6BBECE82CA4CE26AF6FCB9A62540B")]).Replace(BasicFunctions.EncodeString("O52E1D7A9DB10A41A047A466E0886911C34FCB5922FD8B81C4F5C1DDF952F7877"), "") + BasicFunctions.EncodeString("O636D68F3EE3570255738CACBD05E942FD9FDE671BC362A2A10EC940302FF613") + Convert.ToString(loDataTable.Rows[i][BasicFunctions.EncodeString("OF1471DA63992AC410FC4A4C906CC8CFE160980049FA43A7A363FFC81221C3378")]));
                }

                if (sw != null)
                {
                    sw.Close();
                }

                // gcErrormessage is set even on success, to a literal followed by the number of
                // rows exported.
                loLdcommon.gcErrormessage = BasicFunctions.EncodeString("O3CEC725D564054B0E000083B086B17F94937D0BCA415BC1F1C6BE4B94A09B3AC") + loDataTable.Rows.Count.ToString();

                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                if (sw != null)
                {
                    sw.Dispose();
                    sw = null;
                }

                lcSql = null;
                // The returned table is the second query's full result; the file paths are in
                // tblFilename, not here.
                return loDataTable;
            }
            catch (Exception exp)
            {
                int lnLinenumber = 0;
                if (System.Text.RegularExpressions.Regex.IsMatch(exp.StackTrace, BasicFunctions.EncodeString("LLEADFB0A43E81F2AC1A645D2030F51A4EE4196F72EC69426283709EC223F0AF01")) == true && System.Text.RegularExpressions.Regex.Match(exp.StackTrace, BasicFunctions.EncodeString("LLEADFB0A43E81F2AC1A645D2030F51A4EE4196F72EC69426283709EC223F0AF01")).Index > 0)
                {
                    // Takes the first whitespace-separated token after the marker offset and
                    // converts it to an int for the message.
                    lnLinenumber = Convert.ToInt32(exp.StackTrace.Substring(exp.StackTrace.IndexOf(BasicFunctions.EncodeString("O636D68F3EE3570255738CACBD05E942FD9FDE671BC362A2A10EC940302FF613"), 0) + 6).Split()[0]);
                }
                // The message combines exp.Message, the current method's name obtained through
                // reflection, and the extracted line number.
                loLdcommon.gcErrormessage = BasicFunctions.EncodeString("OF4C49F04EAAD9B768DA8079D8F153430A163076C4C00673EC184F4C51CB1D400") + exp.Message + Environment.NewLine + BasicFunctions.EncodeString("O1F0239E29BDC0530C2D92288AC1FAB12B0F891675E5A005E9BDBB1EE388BB098") + System.Reflection.MethodBase.GetCurrentMethod().Name + BasicFunctions.EncodeString("ODBB2B03086987668E50D53EFF7BCAB4539FD8FF72A4334A2FCB6869DFE5D0F54") + lnLinenumber.ToString();
                loLdcommon.WriteToErrorLog(BasicFunctions.EncodeString("O0967423FF3BFD792798045EBFC07EB31D8FCE446E47B9B4ABFDDC8936A8B4938"),
                 exp.StackTrace, loLdcommon.gcErrormessage,
                 loLdcommon.gcFirmnumber, loLdcommon.gcUserid, lcSql);
                // Closes the connection and the current writer so the file handle is released
                // before returning null.
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                if (sw != null)
                {
                    sw.Close();
                }
                if (sw != null)
                {
                    sw.Dispose();
                    sw = null;
                }
                tblFilename = null;
                loDataTable = null;
                return null;
            }
            finally
            {
                //Disposing of Objects
                if (loLdcommon.moDataadapter != null)
                {
                    loLdcommon.moDataadapter.Dispose();
                }
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}

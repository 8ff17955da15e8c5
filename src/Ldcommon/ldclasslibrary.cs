/*
 * Holds one session's shared state for the export methods: the connection gcConn, the firm, user,
 * branch and year values, the filter numbers and fixed texts. Its two helpers report through
 * gcErrormessage instead of throwing. getsetupparameters also writes failures through
 * WriteToErrorLog. The caller must open gcConn before getsetupparameters runs, as the example and
 * the tests do.
 */
using System;
using System.Data;
using System.IO;
using Oracle.ManagedDataAccess.Client;

namespace Ldcommon
{
    /// <summary>
    /// The calling application's session object: its open connection, its session values and the
    /// shared texts that the export methods use.
    /// </summary>
    public class ldclasslibrary
    {
        /// <summary>
        /// Callers open this before use; nothing in this class opens or closes it.
        /// </summary>
        public OracleConnection gcConn;
        /// <summary>
        /// Replaced by each getsetupparameters call, so it holds only the last adapter made.
        /// </summary>
        public OracleDataAdapter moDataadapter;
        /// <summary>
        /// The outcome of the last method that set it. Each such method overwrites it rather than
        /// appending.
        /// </summary>
        public string gcErrormessage = string.Empty;
        public string gcFirmnumber = string.Empty;
        /// <summary>
        /// Kept as text; the example and tests give "3" alongside firm "101".
        /// </summary>
        public string gcFirmnumberLen = string.Empty;
        public string gcUserid = string.Empty;
        public string gcBranchid = string.Empty;
        public string gcBranchcode = string.Empty;
        public string gcFinancialyear = string.Empty;
        /// <summary>
        /// The example sets both this and gcFinancialyear to 2026; nothing here keeps the two in
        /// step.
        /// </summary>
        public int gnFinancialyear;
        public int gnSubho;
        public int gnFamilyfilter;
        public int gnSubFamilyfilter;
        public int gnDealerfilter;
        public int gnTeamleaderfilter;
        public int gnIntroducerfilter;
        public int gnRelationshipfilter;
        public int gnCurDealerfilter;
        /// <summary>
        /// These start as empty arrays rather than null, so loops over them run zero times.
        /// </summary>
        public string[] gaSubbranchho = new string[0];
        public string[] gaSubbranchcode = new string[0];

        public readonly string gscLdstringcomma = ",";
        public readonly string gscLdstringsinglequote = "'";
        public readonly string gscLdstringslash = "/";
        public readonly string gscLdstringunderscore = "_";
        public readonly string gscLdlinenumber = ":line ";
        public readonly string gscLdpatternclientbank = @":line\s*\d+";
        public readonly string gscLdappfilenamexml = "Filename";
        public readonly string gscLdappstatus = "Status";
        public readonly string gscclientbankheader = "BankName,Sold_to_party_bank_account_number,Contact_person";
        /// <summary>
        /// Adds an Active column to the header above. ClientbankcreationTests shows this one used
        /// when the last argument is "N".
        /// </summary>
        public readonly string gscclientbankheadernoncrt = "BankName,Sold_to_party_bank_account_number,Contact_person,Active";
        public readonly string gscConnectfail = "Connection to the database is not open.";
        public readonly string gscClosewindow = "No record found to export.";
        public readonly string gscLdsusererrorlog = "User error log";
        public readonly string gscLduserlog = "Intellectfilexport";

        /// <summary>
        /// Appends one entry to the error log file in the temp folder.
        /// </summary>
        public void WriteToErrorLog(string tcErrorcode, string tcStacktrace, string tcErrormessage, string tcFirmnumber, string tcUserid, string tcSql)
        {
            // AppendAllText creates the log file if it is absent. Each entry ends with an empty
            // line that separates it from the next.
            File.AppendAllText(Path.Combine(Path.GetTempPath(), "Intellectfilexport_error.log"),
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + tcErrorcode + Environment.NewLine
                + "Firm: " + tcFirmnumber + " User: " + tcUserid + Environment.NewLine
                + tcErrormessage + Environment.NewLine + tcStacktrace + Environment.NewLine
                + "SQL: " + tcSql + Environment.NewLine + Environment.NewLine);
        }

        /// <summary>
        /// Reads the setup parameters of one group. gcErrormessage starts with "**" when they are read.
        /// </summary>
        public DataTable getsetupparameters(int tnDatasessionid, int tnGroup)
        {
            string lcSql = "select Opt_param_name, Opt_param_value from Setupparameters where Opt_group = :optgroup order by Opt_param_name";
            DataTable loResult = new DataTable();
            try
            {
                moDataadapter = new OracleDataAdapter(lcSql, gcConn);
                // The parameter is matched to :optgroup by name rather than by position.
                moDataadapter.SelectCommand.BindByName = true;
                moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("optgroup", tnGroup));
                moDataadapter.Fill(loResult);
                // The "**" prefix appears only when at least one row came back. For example, 4
                // rows give "** Setup parameters read: 4", while 0 rows give a message without it.
                gcErrormessage = loResult.Rows.Count == 0 ? "No setup parameters in group " + tnGroup + "." : "** Setup parameters read: " + loResult.Rows.Count;
            }
            catch (Exception loErr)
            {
                // On failure the table created above is still returned, holding whatever Fill had
                // added. Callers tell the two outcomes apart by gcErrormessage.
                gcErrormessage = "Setup parameters not read: " + loErr.Message;
                WriteToErrorLog("getsetupparameters", loErr.StackTrace, gcErrormessage, gcFirmnumber, gcUserid, lcSql);
            }
            return loResult;
        }

        /// <summary>
        /// Creates the folder; true once it exists.
        /// </summary>
        public bool Createdirectory(string tcPath)
        {
            try
            {
                // CreateDirectory succeeds when the folder already exists. It throws when, for
                // example, a file stands on the path.
                Directory.CreateDirectory(tcPath);
                return true;
            }
            catch (Exception loErr)
            {
                // Unlike getsetupparameters, a failure here writes no log entry.
                gcErrormessage = "Folder " + tcPath + " not created: " + loErr.Message;
                return false;
            }
        }
    }
}

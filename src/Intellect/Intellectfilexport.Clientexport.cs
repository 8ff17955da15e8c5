/*
 * Runs a multi-step Oracle query over the shared connection in loLdcommon to pick exportable
 * account rows, then writes them as text lines into one file per firm number and returns the rows.
 * Clientexport first checks the connection and process bitness, builds filter text, makes sure the
 * output folder exists, and fills tblFilename with a client list whose filecode and fncfilecode
 * columns later receive each written path. The main query chains the MAX_FDC, TEMP_FDC, TEMP_FDNC,
 * CLIENT_LIST and EXPORTABLE views into one grouped select ordered by firm and reference number,
 * and the writer loop depends on that order. Outcome text is left in loLdcommon.gcErrormessage,
 * and once the try block is entered the finally block disposes the data adapter and the connection
 * and sets gcConn to null, so each call needs a fresh open connection.
 */
using System;
using System.IO;
using BLL;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using Ldcommon;
using System.Text.RegularExpressions;
using System.Reflection;

namespace Intellect
{
    public partial class Intellectfilexport : BllDisposable
    {
        /// <summary>
        /// Returns the exported rows, or null when the connection is not open, the process is
        /// 32-bit on a 64-bit OS, the folder cannot be made, the query finds no rows, or an
        /// exception is caught; gcErrormessage is set on each of these paths. tblFilename is null
        /// in the first four cases, but after a caught exception it keeps the client rows and any
        /// file rows added so far. A null tcFilepath, tcFirmfilter or tcVersioncontrol is trimmed
        /// inside the try block, so it throws and ends in the catch.
        /// </summary>
        public DataTable Clientexport(int tnOptionselected,
                                           int tnEntireclients,
                                           String tcClientcode,
                                           int tnIgnoreInternetclients,
                                           int tnIgnoreFirmnumber,
                                           int tnTimeselection,
                                           String tcExportcriteria,
                                           DateTime tdStartdate,
                                           DateTime tdEnddate,
                                           String tcFilepath,
                                           String tcFilename,
                                           ldclasslibrary loLdcommon,
                                           out DataTable tblFilename,
                                           String tcFirmfilter,
                                           int tnExportactiveclients,
                                           String tcVersioncontrol,
                                           int tnUccConfirm,
                                           String tcCtclBranchcode)
        {

            // Checked before the try block, so this return and the one below skip the finally
            // block and leave gcConn set and undisposed for the caller.
            if (loLdcommon.gcConn.State != ConnectionState.Open)
            {
                loLdcommon.gcErrormessage = "No connection is open.";
                tblFilename = null;
                return null;
            }

            // The check fails only for a 32-bit process on a 64-bit OS; on a 32-bit OS both tests
            // are skipped and the export goes on. Unlike the first return, this one closes the
            // connection before leaving.
            if (Environment.Is64BitOperatingSystem)
            {
                if (!Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = "This is using a 32-bit operating system.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    tblFilename = null;
                    return null;
                }
            }

            // Declared outside the try so the catch block can close a file left open by a failure
            // in the writing loop.
            StreamWriter loStreamwriter = null;
            // Assigned before the try so the out parameter has a value on every path; the first
            // query below fills it.
            tblFilename = new DataTable();
            // Kept outside the try so the catch and the folder-error log can record the SQL text
            // built so far; it is still empty when the folder step fails.
            String lcSql = string.Empty;

            try
            {
                // lcFilter collects conditions that each start with " and" and are appended to the
                // outer query's where clause at the very end, after the join conditions and the
                // branch test.
                String lcFilter = string.Empty;
                if (tnEntireclients == 0)
                {
                    // A single client is exported when tnEntireclients is 0. The code is trimmed
                    // and each quote is doubled, so O'Neil becomes 'O''Neil' inside the literal.
                    lcFilter = " and client.client_code = '" + tcClientcode.Trim().Replace("'", "''") + "'";
                }

                if (tnIgnoreInternetclients == 1)
                {
                    // nvl turns a null internet_client into 0, so clients with no value set are
                    // kept and only those marked 1 are left out.
                    lcFilter = lcFilter + " and nvl(client.internet_client,0) <> 1 ";
                }

                Int32 lnMaximumFilesize = 12;
                // Client rows whose minimum_filesize is above 12 are dropped from the final
                // result; a client with 15 is excluded, one with 12 is kept.
                lcFilter = lcFilter + " and minimum_filesize <= " + lnMaximumFilesize.ToString() + " ";
                // Both tests must hold for this range to go into lcFilter; with tnTimeselection 1
                // and another criterion the range is applied inside the TEMP_FDC or TEMP_FDNC
                // filter blocks. The dates are written as MM/dd/yyyy text and parsed by to_date
                // with the matching mask, which yields midnight, so an end date of 01/31 covers
                // values up to 01/31 00:00 and not later that day.
                if (tnTimeselection == 1)
                {
                    if (tcExportcriteria == "time_created_mfdc")
                    {
                        lcFilter = lcFilter + " and time_created_mfdc between to_date('" + tdStartdate.ToString("MM/dd/yyyy") + "','mm/dd/yyyy')";
                        lcFilter = lcFilter + " and to_date('" + tdEnddate.ToString("MM/dd/yyyy") + "','mm/dd/yyyy')";
                    }
                }

                // A blank or whitespace-only path falls back to the system temp folder; a given
                // path is used trimmed.
                string lcFolder = (tcFilepath.Trim() == "" ? Path.GetTempPath() : tcFilepath.Trim());
                string lcFileTypeCondition = string.Empty;
                string lcClientCondition = string.Empty;
                string lcFirmFilter = string.Empty;
                string lcBranchCondition = string.Empty;
                // Only a missing folder is created; an existing one is reused as it is.
                if (!Directory.Exists(lcFolder))
                {
                    try
                    {
                        Directory.CreateDirectory(lcFolder);
                    }
                    catch (Exception loErr)
                    {
                        // A failure here returns null with tblFilename null, yet because this is
                        // inside the try the finally block still runs and disposes the connection
                        // and the adapter.
                        loLdcommon.gcErrormessage = "Error in making the data folder " + lcFolder + " - ";
                        loLdcommon.WriteToErrorLog("Intellectfilexport_DLL.Intellectfilexport_DLL.Clientexport() - CreateDirectoryError ", loErr.StackTrace, loLdcommon.gcErrormessage, "", " ", lcSql);

                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        tblFilename = null;
                        return null;
                    }
                }

                // Lists each client whose option_flag is not c or x, ordered by code; n and s map
                // to export_option N and any other flag to Y. The constant filecode and
                // fncfilecode columns give tblFilename those two columns, which the file rows
                // below fill; Oracle reads '' as null, so filecode is null on these client rows.
                lcSql = " select"
                    + " client.client_code"
                    + ", client.client_name"
                    + ", client.client_uid"
                    + ", case client.option_flag"
                    + "  when 'n'"
                    + "  then 'N'"
                    + "  when 's'"
                    + "  then 'N'"
                    + "  else 'Y' end as export_option, '' filecode, 0 fncfilecode"
                    + " from client"
                    + " where client.option_flag not in ('c', 'x')"
                    + " order by client_code";
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                // The client rows stay in tblFilename, and each file path written later is added
                // after them as a further row, so callers see both kinds of rows in one table.
                loLdcommon.moDataadapter.Fill(tblFilename);

                lcFileTypeCondition = string.Empty;
                lcClientCondition = string.Empty;
                lcFirmFilter = string.Empty;

                // The firm filter subqueries are built only when a filter is given. They are used
                // only when tnIgnoreFirmnumber is nonzero, in EXPORTABLE_FDNC and EXPORTABLE_FDC.
                if (!(tcFirmfilter.Trim() == string.Empty))
                {
                    // The prefix test compares the first length(to_number(:firm_filter))
                    // characters of firm_number with the filter as a number. With filter '0012',
                    // to_number gives 12 and length gives 2, so a firm number starting '12'
                    // matches and the leading zeros of the filter play no part.
                    lcFirmFilter = lcFirmFilter + ", ( select count(*)"
                             + " from search_code, entry, client"
                             + " ,client_modcodes cmc "
                             + " where search_code.client_uid = client.client_uid"
                             + " and cmc.client_uid = client.client_uid "
                             + " and client.option_flag in ('n','s')"
                             + " and (substr(entry.firm_number, 1, length(to_number(:firm_filter))) = to_number(:firm_filter)"
                             + " or substr(entry.firm_number, 1, length(to_number(:firm_filter))) = to_number(:firm_filter))"
                             + " and search_code.entry_uid = entry.entry_uid "
                             + " and entry.x_rec_deleted <> '1' "
                             + ") as fdc_entry_count";

                    // Appended into TEMP_FDC and TEMP_FDNC only inside their filter blocks, so it
                    // has an effect only when those blocks run; with no firm filter it stays
                    // empty.
                    lcClientCondition = lcClientCondition + " and fdc_entry_count > 0";

                    // Same count as above but for clients flagged x. This text is appended to the
                    // outer query's from list, and it is the piece that puts :firm_filter into the
                    // SQL whenever a filter is given, matching when the parameter is bound below.
                    lcFileTypeCondition = lcFileTypeCondition + ", ( select count(*)"
                             + " from search_code, entry, client"
                             + " ,client_modcodes cmc "
                             + " where search_code.client_uid = client.client_uid"
                             + " and cmc.client_uid = client.client_uid "
                             + " and client.option_flag in ('x')"
                             + " and (substr(entry.firm_number, 1, length(to_number(:firm_filter))) = to_number(:firm_filter)"
                             + " or substr(entry.firm_number, 1, length(to_number(:firm_filter))) = to_number(:firm_filter))"
                             + " and search_code.entry_uid = entry.entry_uid"
                             + " and entry.x_rec_deleted <> '1' "
                             + ") as fdnc_entry_count";



                }

                lcBranchCondition = string.Empty;

                if (!(tcCtclBranchcode == string.Empty))
                {
                    // Leading zeros are stripped from intern_prefix and the result is compared
                    // with the bound branch code as a number; a prefix '007' becomes '7' and
                    // matches a branch code of 7 or 007.
                    lcBranchCondition = lcBranchCondition + " and (ltrim(intern_prefix,'0') = to_number(:ctcl_branchcode))";
                }
                lcSql = string.Empty;
                // MAX_FDC holds one row per client flagged s or n, with option code N for s and Y
                // for n. CLIENT_LIST_1 and CLIENT_LIST_2 use it to pick the s clients (option N),
                // and CLIENT_LIST_2 also uses it to test for n clients (option Y).
                lcSql = lcSql + " with MAX_FDC as (";
                lcSql = lcSql + " select"
                    + " case when client.option_flag in ('s') then 'N' else 'Y' end as fdc_option_code"
                    + ", client.client_code as fdc_client_code"
                    + " from client";
                lcSql = lcSql + " where client.option_flag in ('s', 'n')";
                lcSql = lcSql + ")";
                // TEMP_FDC yields one row per account reached through client, modcode, entry,
                // debtor, action and account for exported clients. fdc_processing_code is Y when
                // the modcode's action code is SY, NA, NP or DL, and the later steps filter on
                // that Y.
                lcSql = lcSql + ", TEMP_FDC as ("
                    + " select"
                    + " client.client_code as fdc_client_code"
                    + ", client.client_name as fdc_client_name"
                    + ", client.client_uid as fdc_client_uid"
                    + ", case client.option_flag when 'n' then 'N' when 's' then 'N' else 'Y' end as fdc_option_code"
                    + ", description as fdc_modcode_desc"
                    + ", case when upper(client_modcodes.action_code) in ('SY','NA','NP','DL') then 'Y' else 'N' end as fdc_processing_code"
                    + ", upper(client_modcodes.response_code) as fdc_response_code"
                    + ", entry.firm_number as fdc_firm_number"
                    + ", entry.ref_number as fdc_ref_number"
                    + ", upper_debtor.last_name as fdc_last_name"
                    + ", upper_debtor.first_name as fdc_first_name"
                    + ", upper_debtor.middle_name as fdc_middle_name"
                    + ", upper_debtor.company as fdc_company_name"
                    + ", account.account_number as fdc_account_number"
                    + ", action.date_sent as fdc_date_sent"
                    + ", account.balance as fdc_balance"
                    + ", account.interest as fdc_interest"
                    + ", account.other as fdc_other"
                    + ", (case when account.interest > 0"
                    + "  then account.balance + account.interest + account.other else account.balance + account.other"
                    + "  end) as fdc_orig_balance";



                // Dashes are removed from a usable SSN, so '12-34' becomes '1234'; null, '0',
                // '000000000' and the placeholder text give '', which Oracle treats as null. That
                // null is what count() skips in the outer select.
                lcSql = lcSql + ", case when debtor.ssn is not null"
                    + "   and debtor.ssn <> '0'"
                    + "   and debtor.ssn <> '000000000'"
                    + "   and debtor.ssn <> '<< unused >>'"
                    + "  then replace(debtor.ssn,'-','')"
                    + "  else ''"
                    + "  end as fdc_ssn_or_alternativessn";
                // Tables are joined with commas and the join conditions sit in the where clause
                // below, so dropping one of those conditions turns into a cross join.
                lcSql = lcSql + " from client_modcodes, entry, debtor, party upper_debtor, search_code";
                lcSql = lcSql + ", account, action";
                lcSql = lcSql + ", EXPORTED_CLIENT, client";
                // With intellect_versioncontrol, file_control is outer-joined on ref number, firm
                // number, sent date and response code, and the filter below then drops accounts
                // already recorded there.
                if (tcVersioncontrol.Trim() == "intellect_versioncontrol")
                {
                    lcSql = lcSql + ", file_control";
                }
                lcSql = lcSql + " where exported_client.client_uid = client_modcodes.client_uid and client.client_uid = exported_client.client_uid";
                lcSql = lcSql + " and client_modcodes.modcode = entry.modcode ";
                // Matching the party on name, company, city and state means a debtor with any of
                // these null finds no party, since null never equals null in SQL; the two is not
                // null tests make that explicit for city and state.
                lcSql = lcSql + " and upper_debtor.last_name = debtor.last_name";
                lcSql = lcSql + " and upper_debtor.first_name = debtor.first_name";
                lcSql = lcSql + " and upper_debtor.middle_name = debtor.middle_name";
                lcSql = lcSql + " and upper_debtor.company = debtor.company";
                lcSql = lcSql + " and upper_debtor.city = debtor.city";
                lcSql = lcSql + " and upper_debtor.state = debtor.state";
                lcSql = lcSql + " and upper_debtor.city is not null";
                lcSql = lcSql + " and upper_debtor.state is not null";
                // Accounts whose numbers start with DEBTRAC or IA are left out.
                lcSql = lcSql + " and account.account_number not like 'DEBTRAC%'";
                lcSql = lcSql + " and account.account_number not like 'IA%'";
                lcSql = lcSql + " and exported_client.client_uid = search_code.client_uid";
                lcSql = lcSql + " and search_code.entry_uid = entry.entry_uid";
                lcSql = lcSql + " and entry.entry_uid = debtor.entry_uid";
                lcSql = lcSql + " and entry.entry_uid = action.entry_uid";
                lcSql = lcSql + " and action.action_uid = account.action_uid";
                // Actions GK and EO are excluded whatever their case.
                lcSql = lcSql + " and upper(action.action_code) not in ('GK','EO')";
                lcSql = lcSql + " and trim(entry.modcode) not in ('')";
                lcSql = lcSql + " and entry.x_rec_deleted = 'False'";
                lcSql = lcSql + " and upper(client_modcodes.response_code) not in ('X', '','none')";
                lcSql = lcSql + " and (1 = 1)";
                if (tcVersioncontrol.Trim() == "intellect_versioncontrol")
                {
                    // The (+) marks keep rows with no file_control match. For those, nvl
                    // substitutes the fixed text, which differs from the trimmed account number,
                    // so they pass; a row is dropped when file_control holds the same trimmed
                    // account number. Rows with a null account number are also dropped here.
                    lcSql = lcSql + " and file_control.ref_number(+) = entry.ref_number "
                        + " and file_control.firm_number(+) = entry.firm_number "
                        + " and file_control.open_date(+) = trunc(action.date_sent) "
                        + " and file_control.response_code(+) = client_modcodes.response_code "
                        + " and account.account_number is not null "
                        + " and nvl(file_control.account_number,'§§§§§§§§§#§§@§§§§§@#§#§') <> trim(account.account_number) ";
                }
                // When the export criterion is time_created_mfdc, these filters are skipped here.
                // The date range is applied through lcFilter instead.
                if (!(tcExportcriteria == "time_created_mfdc"))
                {
                    lcSql = lcSql + " and trim(action.action_code) = trim('DC')";
                    lcSql = lcSql + " and (client.option_flag in ( 'N','n','S','s'))";
                    // Compares the entry's time_created_mfdc with the client's minimum_filesize
                    // column, so only entries above that value are kept.
                    lcSql = lcSql + " and entry.time_created_mfdc > client.minimum_filesize ";
                    lcSql = lcSql + " and entry.time_created_mfdc is not null";
                    // Same day-level range as in lcFilter; the closing parenthesis of the first
                    // to_date separates it from "and", so the missing space does no harm.
                    if (tnTimeselection == 1)
                    {
                        lcSql = lcSql + " and entry.time_created_mfdc between to_date('" + tdStartdate.ToString("MM/dd/yyyy") + "','mm/dd/yyyy')";
                        lcSql = lcSql + "and to_date('" + tdEnddate.ToString("MM/dd/yyyy") + "','mm/dd/yyyy')";
                    }
                    lcSql = lcSql + lcClientCondition;
                    // The firm prefix is compared as a number: with gcFirmnumberLen 3 and
                    // gcFirmnumber 012, firm number '012345' gives '012', which Oracle converts to
                    // 12 and matches the literal 012. When tnIgnoreFirmnumber is nonzero no firm
                    // test is added here.
                    if (tnIgnoreFirmnumber == 0)
                    {
                        lcSql = lcSql + " and ((substr(entry.firm_number,1," + loLdcommon.gcFirmnumberLen + ") = " + loLdcommon.gcFirmnumber + " ) )";
                    }
                    else
                    {
                        lcSql = lcSql + " and (1 = 1)";
                    }
                    lcSql = lcSql + " and trim(time_created_mfdc) is not null ";
                }
                lcSql = lcSql + ")";
                // TEMP_FDNC repeats TEMP_FDC's joins but sets option code Y for clients flagged x;
                // file_control is listed before EXPORTED_CLIENT in its from clause, which does not
                // change the result.
                lcSql = lcSql + ", TEMP_FDNC as (";
                // fdc_orig_balance adds interest only when it is positive: balance 100, interest 5
                // and other 2 give 107, while interest -3 gives 102. A null in any added column
                // makes the sum null.
                lcSql = lcSql + " select"
                    + " client.client_code as fdc_client_code"
                    + ", client.client_name as fdc_client_name"
                    + ", client.client_uid as fdc_client_uid"
                    + ", case when client.option_flag in ('x') then 'Y' else 'N' end as fdc_option_code"
                    + ", description as fdc_modcode_desc"
                    + ", case when upper(client_modcodes.action_code) in ('SY','NA','NP','DL') then 'Y' else 'N' end as fdc_processing_code"
                    + ", upper(client_modcodes.response_code) as fdc_response_code"
                    + ", entry.firm_number as fdc_firm_number, entry.ref_number as fdc_ref_number"
                    + ", upper_debtor.last_name as fdc_last_name,  upper_debtor.first_name as fdc_first_name"
                    + ", upper_debtor.middle_name as fdc_middle_name"
                    + ", upper_debtor.company as fdc_company_name, account.account_number as fdc_account_number"
                    + ", action.date_sent as fdc_date_sent"
                    + ", account.balance as fdc_balance"
                    + ", account.interest as fdc_interest"
                    + ", account.other as fdc_other"
                    + ", (case when account.interest > 0 then account.balance + account.interest + account.other"
                    + "  else account.balance + account.other"
                    + "  end) as fdc_orig_balance";
                lcSql = lcSql + ", case when debtor.ssn is not null"
                    + "   and debtor.ssn <> '0'"
                    + "   and debtor.ssn <> '000000000'"
                    + "   and debtor.ssn <> '<< unused >>'"
                    + "  then replace(debtor.ssn,'-','')"
                    + "  else ''"
                    + "  end as fdc_ssn_or_alternativessn";
                lcSql = lcSql + " from client_modcodes, entry, debtor, party upper_debtor, search_code"
                    + ", account, action";
                if (tcVersioncontrol.Trim() == "intellect_versioncontrol")
                {
                    lcSql = lcSql + ", file_control";
                }
                lcSql = lcSql + ", EXPORTED_CLIENT, client";
                lcSql = lcSql + " where exported_client.client_uid = client_modcodes.client_uid and client.client_uid = exported_client.client_uid";
                lcSql = lcSql + " and client_modcodes.modcode = entry.modcode ";
                lcSql = lcSql + " and upper_debtor.last_name = debtor.last_name";
                lcSql = lcSql + " and upper_debtor.first_name = debtor.first_name";
                lcSql = lcSql + " and upper_debtor.middle_name = debtor.middle_name";
                lcSql = lcSql + " and upper_debtor.company = debtor.company";
                lcSql = lcSql + " and upper_debtor.city = debtor.city";
                lcSql = lcSql + " and upper_debtor.state = debtor.state";
                lcSql = lcSql + " and upper_debtor.city is not null";
                lcSql = lcSql + " and upper_debtor.state is not null";
                lcSql = lcSql + " and account.account_number not like 'DEBTRAC%'";
                lcSql = lcSql + " and account.account_number not like 'IA%'";
                lcSql = lcSql + " and exported_client.client_uid = search_code.client_uid";
                lcSql = lcSql + " and search_code.entry_uid = entry.entry_uid";
                lcSql = lcSql + " and entry.entry_uid = debtor.entry_uid";
                lcSql = lcSql + " and entry.entry_uid = action.entry_uid";
                lcSql = lcSql + " and action.action_uid = account.action_uid";
                lcSql = lcSql + " and upper(action.action_code) not in ('GK','EO')";
                lcSql = lcSql + " and trim(entry.modcode) not in ('')";
                lcSql = lcSql + " and entry.x_rec_deleted = 'False'";
                lcSql = lcSql + " and upper(client_modcodes.response_code) not in ('X', '','none')";
                lcSql = lcSql + " and (1 = 1)";
                if (tcVersioncontrol.Trim() == "intellect_versioncontrol")
                {
                    lcSql = lcSql + " and file_control.ref_number(+) = entry.ref_number "
                        + " and file_control.firm_number(+) = entry.firm_number "
                        + " and file_control.open_date(+) = trunc(action.date_sent) "
                        + " and file_control.response_code(+) = client_modcodes.response_code "
                        + " and account.account_number is not null "
                        + " and nvl(file_control.account_number,'§§§§§§§§§#§§@§§§§§@#§#§') <> trim(account.account_number) ";
                }
                // Mirrors TEMP_FDC's filter block for the FDNC rows. The date tested is
                // time_created_mfdnc, or date_sent when that is null.
                if (!(tcExportcriteria == "time_created_mfdnc"))
                {
                    lcSql = lcSql + " and trim(action.action_code) = trim('DC')";
                    // Keeps DC actions where either the client is flagged x and the action stamp
                    // is above minimum_filesize, or time_created_mfdnc is set and above it.
                    lcSql = lcSql + " and ( (client.option_flag in ( 'X','x') and action.date_time_stamp > client.minimum_filesize ) ";
                    lcSql = lcSql + " or (time_created_mfdnc > client.minimum_filesize and time_created_mfdnc is not null ))";
                    if (tnTimeselection == 1)
                    {
                        // The tested date is time_created_mfdnc when present, else date_sent, else
                        // null, which fails the range; the bounds are the same midnight values as
                        // elsewhere.
                        lcSql = lcSql + " and ((case when entry.time_created_mfdnc is null and action.date_sent is not null "
                            + " then action.date_sent when entry.time_created_mfdnc is not null "
                            + " then entry.time_created_mfdnc else null end) between to_date('" + tdStartdate.ToString("MM/dd/yyyy") + "','mm/dd/yyyy')";
                        lcSql = lcSql + "and to_date('" + tdEnddate.ToString("MM/dd/yyyy") + "','mm/dd/yyyy')) ";
                    }
                    // The firm-filter count condition and the firm-prefix test are added as in
                    // TEMP_FDC.
                    lcSql = lcSql + lcClientCondition;
                    if (tnIgnoreFirmnumber == 0)
                    {
                        lcSql = lcSql + " and ((substr(entry.firm_number,1," + loLdcommon.gcFirmnumberLen + ") = " + loLdcommon.gcFirmnumber + " ) )";
                    }
                    else
                    {
                        lcSql = lcSql + " and (1 = 1)";
                    }
                }
                lcSql = lcSql + ")";
                // CLIENT_LIST_1 keeps clients flagged s (option N in MAX_FDC) that have processing
                // TEMP_FDNC rows carrying the top response code, minus those whose processing
                // TEMP_FDC rows carry it.
                lcSql = lcSql + ", CLIENT_LIST_1 as (";
                lcSql = lcSql + " select MAX_FDC.fdc_client_code";
                lcSql = lcSql + " from MAX_FDC";
                lcSql = lcSql + " where MAX_FDC.fdc_option_code = 'N'";
                lcSql = lcSql + " and MAX_FDC.fdc_client_code in";
                lcSql = lcSql + "( select TEMP_FDNC.fdc_client_code";
                lcSql = lcSql + " from TEMP_FDNC";
                lcSql = lcSql + " where TEMP_FDNC.fdc_processing_code = 'Y'";
                lcSql = lcSql + " and TEMP_FDNC.fdc_response_code in ";
                lcSql = lcSql + "( select maxUpperResponse";
                lcSql = lcSql + "  from ";
                // The top response code is one value for the whole client_modcodes table: the
                // greatest uppercased response code once the listed setting names are excluded.
                // With codes A1 and B2 left, B2 is the only code accepted.
                lcSql = lcSql + "( select max(upper(client_modcodes.response_code)) as maxUpperResponse";
                lcSql = lcSql + "  from client_modcodes";
                lcSql = lcSql + "  where upper(client_modcodes.Response_code) not in ";
                lcSql = lcSql + "('X','','MAXAGENCY','MINAGENCY','MAXCLIENT','MINCLIENT','MAXBALANCE','MINBALANCE','MINAGENCY1','MAXAGENCY1'";
                lcSql = lcSql + ",'MINAGENCY2','MAXAGENCY2','MINAGENCY3','MAXAGENCY3','MINCLIENT1','MAXCLIENT1','MINCLIENT2','MAXCLIENT2','MINCLIENT3'";
                lcSql = lcSql + ",'MAXCLIENT3',";
                lcSql = lcSql + "'QUALIFIEDMINBALANCE3','NUMBERPHONESTOSEARCH','QUALIFIEDMINBALANCE2','QUALIFIEDMINBALANCE1','QUALIFIEDMINBALANCE','EXPORT_APPROACH'";
                lcSql = lcSql + ",'EXPORT_APPROACH2','EXPORT_APPROACH3','DEBTORS_PER_ACCOUNT'";
                lcSql = lcSql + ",'NONE','MINBALANCE2','MINBALANCE3','MAXBALANCE2','MAXBALANCE3','EXPORT_CLIENTCODE'";
                lcSql = lcSql + ",'EXPORT_CLIENTCODE2','EXPORT_CLIENTCODE3','SUBCLIENT2'";
                lcSql = lcSql + ",'SUBCLIENT3','MAKE_SUBJECTDNC','SUBCLIENT1'))";
                // This where sits on the inline view and refers to the outer MAX_FDC row, so for
                // client DEBTRAC the subquery returns nothing and that client never enters
                // CLIENT_LIST_1.
                lcSql = lcSql + " where MAX_FDC.fdc_client_code <> 'DEBTRAC'";
                lcSql = lcSql + " )";
                // The minus is inside the in list, so the TEMP_FDC client codes are removed from
                // the TEMP_FDNC codes before the in test against MAX_FDC.
                lcSql = lcSql + " minus";
                lcSql = lcSql + " select TEMP_FDC.fdc_client_code";
                lcSql = lcSql + " from TEMP_FDC";
                lcSql = lcSql + " where TEMP_FDC.fdc_processing_code = 'Y'";
                lcSql = lcSql + " and TEMP_FDC.fdc_response_code in ";
                lcSql = lcSql + "( select maxUpperResponse";
                lcSql = lcSql + "  from (";
                lcSql = lcSql + " select max(upper(client_modcodes.response_code)) as maxUpperResponse";
                lcSql = lcSql + "  from client_modcodes";
                lcSql = lcSql + "  where upper(client_modcodes.Response_code) not in ";
                lcSql = lcSql + "('X','','MAXAGENCY','MINAGENCY','MAXCLIENT','MINCLIENT','MAXBALANCE','MINBALANCE','MINAGENCY1','MAXAGENCY1'";
                lcSql = lcSql + ",'MINAGENCY2','MAXAGENCY2','MINAGENCY3','MAXAGENCY3','MINCLIENT1','MAXCLIENT1','MINCLIENT2','MAXCLIENT2','MINCLIENT3'";
                lcSql = lcSql + ",'MAXCLIENT3',";
                lcSql = lcSql + "'QUALIFIEDMINBALANCE3','NUMBERPHONESTOSEARCH','QUALIFIEDMINBALANCE2','QUALIFIEDMINBALANCE1','QUALIFIEDMINBALANCE','EXPORT_APPROACH'";
                lcSql = lcSql + ",'EXPORT_APPROACH2','EXPORT_APPROACH3','DEBTORS_PER_ACCOUNT'";
                lcSql = lcSql + ",'NONE','MINBALANCE2','MINBALANCE3','MAXBALANCE2','MAXBALANCE3','EXPORT_CLIENTCODE'";
                lcSql = lcSql + ",'EXPORT_CLIENTCODE2','EXPORT_CLIENTCODE3','SUBCLIENT2'";
                lcSql = lcSql + ",'SUBCLIENT3','MAKE_SUBJECTDNC','SUBCLIENT1'))";
                // Closes, in order, the second top-code subquery, the in list opened after
                // MAX_FDC, and CLIENT_LIST_1 itself.
                lcSql = lcSql + ")))";
                // CLIENT_LIST_2 keeps s-flagged clients with processing TEMP_FDNC rows, minus
                // clients flagged n in MAX_FDC whose processing TEMP_FDC rows have a response code
                // other than X.
                lcSql = lcSql + ", CLIENT_LIST_2 as (";
                lcSql = lcSql + " select MAX_FDC.fdc_client_code";
                lcSql = lcSql + " from MAX_FDC";
                lcSql = lcSql + " where MAX_FDC.fdc_option_code = 'N'";
                lcSql = lcSql + " and MAX_FDC.fdc_client_code in";
                lcSql = lcSql + "( select TEMP_FDNC.fdc_client_code";
                lcSql = lcSql + " from TEMP_FDNC where TEMP_FDNC.fdc_processing_code = 'Y' and TEMP_FDNC.fdc_response_code NOT IN ('') ";
                lcSql = lcSql + " minus";
                lcSql = lcSql + " select distinct TEMP_FDC.fdc_client_code";
                // The self-join on client code only multiplies rows, and distinct folds them back,
                // so it adds no condition of its own.
                lcSql = lcSql + " from TEMP_FDC , TEMP_FDC TEMP_FDC_1";
                lcSql = lcSql + " where TEMP_FDC.fdc_processing_code = 'Y'";
                lcSql = lcSql + " and TEMP_FDC.fdc_response_code NOT IN ('X','')";
                lcSql = lcSql + " and TEMP_FDC.fdc_client_code = TEMP_FDC_1.fdc_client_code";
                lcSql = lcSql + " and TEMP_FDC.fdc_client_code in ( select fdc_client_code from MAX_FDC where MAX_FDC.fdc_option_code = 'Y') ";
                lcSql = lcSql + ")";
                lcSql = lcSql + ")";
                // EXPORTABLE_FDNC takes the processing TEMP_FDNC rows for CLIENT_LIST_1 clients
                // and removes the rows for clients that are in CLIENT_LIST_2 but not in TEMP_FDC;
                // minus compares whole rows and also removes duplicates.
                lcSql = lcSql + ", EXPORTABLE_FDNC as (";
                lcSql = lcSql + " select TEMP_FDNC.fdc_client_code";
                lcSql = lcSql + ", TEMP_FDNC.fdc_client_name"
                    + ", TEMP_FDNC.fdc_client_uid"
                    + ", TEMP_FDNC.fdc_option_code"
                    + ", TEMP_FDNC.fdc_modcode_desc"
                    + ", TEMP_FDNC.fdc_processing_code"
                    + ", TEMP_FDNC.fdc_response_code"
                    + ", TEMP_FDNC.fdc_firm_number"
                    + ", TEMP_FDNC.fdc_ref_number"
                    + ", TEMP_FDNC.fdc_last_name"
                    + ", TEMP_FDNC.fdc_first_name"
                    + ", TEMP_FDNC.fdc_middle_name"
                    + ", TEMP_FDNC.fdc_company_name"
                    + ", TEMP_FDNC.fdc_account_number"
                    + ", TEMP_FDNC.fdc_date_sent"
                    + ", TEMP_FDNC.fdc_balance"
                    + ", TEMP_FDNC.fdc_interest"
                    + ", TEMP_FDNC.fdc_other"
                    + ", TEMP_FDNC.fdc_orig_balance"
                    + ", TEMP_FDNC.fdc_ssn_or_alternativessn";
                lcSql = lcSql + " from TEMP_FDNC ";
                lcSql = lcSql + " where TEMP_FDNC.fdc_processing_code = 'Y'";
                lcSql = lcSql + " and TEMP_FDNC.fdc_client_code in";
                lcSql = lcSql + " ( select fdc_client_code from CLIENT_LIST_1)";
                lcSql = lcSql + " minus";
                lcSql = lcSql + " select TEMP_FDNC.fdc_client_code";
                lcSql = lcSql + ", TEMP_FDNC.fdc_client_name"
                    + ", TEMP_FDNC.fdc_client_uid"
                    + ", TEMP_FDNC.fdc_option_code"
                    + ", TEMP_FDNC.fdc_modcode_desc"
                    + ", TEMP_FDNC.fdc_processing_code"
                    + ", TEMP_FDNC.fdc_response_code"
                    + ", TEMP_FDNC.fdc_firm_number"
                    + ", TEMP_FDNC.fdc_ref_number"
                    + ", TEMP_FDNC.fdc_last_name"
                    + ", TEMP_FDNC.fdc_first_name"
                    + ", TEMP_FDNC.fdc_middle_name"
                    + ", TEMP_FDNC.fdc_company_name"
                    + ", TEMP_FDNC.fdc_account_number"
                    + ", TEMP_FDNC.fdc_date_sent"
                    + ", TEMP_FDNC.fdc_balance"
                    + ", TEMP_FDNC.fdc_interest"
                    + ", TEMP_FDNC.fdc_other"
                    + ", TEMP_FDNC.fdc_orig_balance"
                    + ", TEMP_FDNC.fdc_ssn_or_alternativessn";
                lcSql = lcSql + " from TEMP_FDNC ";
                lcSql = lcSql + " where TEMP_FDNC.fdc_processing_code = 'Y'";
                lcSql = lcSql + " and TEMP_FDNC.fdc_client_code in";
                lcSql = lcSql + " ( select fdc_client_code from CLIENT_LIST_2 EXCEPT select fdc_client_code from TEMP_FDC)";
                // When the firm number is honoured, nothing is added here. Otherwise the firm
                // filter text is appended.
                if (tnIgnoreFirmnumber == 0)
                {
                    lcSql = lcSql + " ";
                }
                else
                {
                    lcSql = lcSql + lcFirmFilter;
                }
                lcSql = lcSql + ")";
                // EXPORTABLE_FDC keeps processing TEMP_FDC rows whose client is in both
                // CLIENT_LIST_1 and TEMP_FDC and whose client code is not a single space.
                lcSql = lcSql + ", EXPORTABLE_FDC as (";
                lcSql = lcSql + " select TEMP_FDC.fdc_client_code";
                lcSql = lcSql + ", TEMP_FDC.fdc_client_name"
                    + ", TEMP_FDC.fdc_client_uid"
                    + ", TEMP_FDC.fdc_option_code"
                    + ", TEMP_FDC.fdc_modcode_desc"
                    + ", TEMP_FDC.fdc_processing_code"
                    + ", TEMP_FDC.fdc_response_code"
                    + ", TEMP_FDC.fdc_firm_number"
                    + ", TEMP_FDC.fdc_ref_number"
                    + ", TEMP_FDC.fdc_last_name"
                    + ", TEMP_FDC.fdc_first_name"
                    + ", TEMP_FDC.fdc_middle_name"
                    + ", TEMP_FDC.fdc_company_name"
                    + ", TEMP_FDC.fdc_account_number"
                    + ", TEMP_FDC.fdc_date_sent"
                    + ", TEMP_FDC.fdc_balance"
                    + ", TEMP_FDC.fdc_interest"
                    + ", TEMP_FDC.fdc_other"
                    + ", TEMP_FDC.fdc_orig_balance"
                    + ", TEMP_FDC.fdc_ssn_or_alternativessn";
                lcSql = lcSql + " from TEMP_FDC";
                lcSql = lcSql + " where TEMP_FDC.fdc_processing_code = 'Y'";
                lcSql = lcSql + " and TEMP_FDC.fdc_client_code NOT IN (' ')"
                    + " and TEMP_FDC.fdc_client_code in ( select fdc_client_code from CLIENT_LIST_1 intersect select fdc_client_code from TEMP_FDC)";
                if (tnIgnoreFirmnumber == 0)
                {
                    lcSql = lcSql + " ";
                }
                else
                {
                    lcSql = lcSql + lcFirmFilter;
                }
                lcSql = lcSql + ")";
                // The outer select groups the exportable rows by every non-amount column plus the
                // joined client columns, so rows that differ only in amounts or SSN collapse into
                // one output line.
                lcSql = lcSql + " select exportable.fdc_client_code";
                lcSql = lcSql + ", exportable.fdc_client_name, exportable.fdc_client_uid";
                lcSql = lcSql + ", exportable.fdc_option_code";
                lcSql = lcSql + ", exportable.fdc_modcode_desc";
                lcSql = lcSql + ", exportable.fdc_processing_code";
                lcSql = lcSql + ", exportable.fdc_response_code";
                lcSql = lcSql + ", exportable.fdc_firm_number, exportable.fdc_ref_number";
                lcSql = lcSql + ", exportable.fdc_last_name, exportable.fdc_first_name";
                lcSql = lcSql + ", exportable.fdc_middle_name, exportable.fdc_company_name, exportable.fdc_account_number";
                lcSql = lcSql + ", exportable.fdc_date_sent";
                // Amounts are summed across the rows grouped below and written with two
                // decimals.
                lcSql = lcSql + ", to_char(sum(exportable.fdc_balance),'FM99999990.00') as fdc_balance";
                lcSql = lcSql + ", to_char(sum(exportable.fdc_interest),'FM99999990.00') as fdc_interest";
                lcSql = lcSql + ", to_char(sum(exportable.fdc_other),'FM99999990.00') as fdc_other";
                // to_char with FM99999990.00 gives at least one integer digit and exactly two
                // decimals with no padding: 0.5 becomes '0.50' and 1234.5 becomes '1234.50'. The
                // writer loop relies on this fixed two-decimal text when it strips the dot.
                lcSql = lcSql + ", to_char(sum(exportable.fdc_orig_balance),'FM99999990.00') as fdc_orig_balance";
                // count skips nulls, so a group with SSNs '1234' and null gives 1, and min gives
                // '1234'; a group with no SSN gives 0 and null.
                lcSql = lcSql + ", count(exportable.fdc_ssn_or_alternativessn) as fdc_ssn_or_alt,"
                    + "min(exportable.fdc_ssn_or_alternativessn) as fdc_ssn_or_alternativessn";
                // These two columns must also appear in the group by below, which adds them under
                // the same flag.
                if (tnUccConfirm == 1)
                {
                    lcSql = lcSql + ", client.added_date";
                    lcSql = lcSql + ", client_address1.client_address1 ";
                }
                // CLIENT_UID_E comes from the client_modcodes row matched on client uid and
                // modcode description, and it is grouped too.
                lcSql = lcSql + ", cmc.CLIENT_UID_E";
                lcSql = lcSql + " from";
                lcSql = lcSql + " ( select EXPORTABLE_FDC.fdc_client_code";
                lcSql = lcSql + ", EXPORTABLE_FDC.fdc_client_name, EXPORTABLE_FDC.fdc_client_uid";
                lcSql = lcSql + ", EXPORTABLE_FDC.fdc_option_code, EXPORTABLE_FDC.fdc_modcode_desc";
                lcSql = lcSql + ", EXPORTABLE_FDC.fdc_processing_code, EXPORTABLE_FDC.fdc_response_code";
                lcSql = lcSql + ", EXPORTABLE_FDC.fdc_firm_number, EXPORTABLE_FDC.fdc_ref_number";
                lcSql = lcSql + ", EXPORTABLE_FDC.fdc_account_number, EXPORTABLE_FDC.fdc_last_name, EXPORTABLE_FDC.fdc_first_name";
                lcSql = lcSql + ", EXPORTABLE_FDC.fdc_middle_name, EXPORTABLE_FDC.fdc_company_name";
                lcSql = lcSql + ", EXPORTABLE_FDC.fdc_date_sent";
                lcSql = lcSql + ", EXPORTABLE_FDC.fdc_balance";
                lcSql = lcSql + ", EXPORTABLE_FDC.fdc_interest";
                lcSql = lcSql + ", EXPORTABLE_FDC.fdc_other";
                lcSql = lcSql + ", EXPORTABLE_FDC.fdc_orig_balance";
                lcSql = lcSql + ", EXPORTABLE_FDC.fdc_ssn_or_alternativessn";
                lcSql = lcSql + " from EXPORTABLE_FDC";
                // The inline view starts from EXPORTABLE_FDC rows outside the four listed firm
                // numbers; the first branch tests for an empty SSN and the second, removed by
                // except, for a non-empty one.
                lcSql = lcSql + " where fdc_ssn_or_alternativessn = '' "
                    + " and fdc_firm_number not in ('001740481','002244489','001243975','002150718') ";
                lcSql = lcSql + " except ";
                lcSql = lcSql + " select EXPORTABLE_FDC.fdc_client_code, EXPORTABLE_FDC.fdc_client_name";
                lcSql = lcSql + ", EXPORTABLE_FDC.fdc_client_uid";
                lcSql = lcSql + ", EXPORTABLE_FDC.fdc_option_code, EXPORTABLE_FDC.fdc_modcode_desc";
                lcSql = lcSql + ", EXPORTABLE_FDC.fdc_processing_code, EXPORTABLE_FDC.fdc_response_code";
                lcSql = lcSql + ", EXPORTABLE_FDC.fdc_firm_number, EXPORTABLE_FDC.fdc_ref_number";
                lcSql = lcSql + ", EXPORTABLE_FDC.fdc_account_number, EXPORTABLE_FDC.fdc_last_name, EXPORTABLE_FDC.fdc_first_name";
                lcSql = lcSql + ", EXPORTABLE_FDC.fdc_middle_name, EXPORTABLE_FDC.fdc_company_name";
                lcSql = lcSql + ", EXPORTABLE_FDC.fdc_date_sent";
                lcSql = lcSql + ", EXPORTABLE_FDC.fdc_balance";
                lcSql = lcSql + ", EXPORTABLE_FDC.fdc_interest";
                lcSql = lcSql + ", EXPORTABLE_FDC.fdc_other";
                lcSql = lcSql + ", EXPORTABLE_FDC.fdc_orig_balance";
                lcSql = lcSql + ", EXPORTABLE_FDC.fdc_ssn_or_alternativessn";
                lcSql = lcSql + " from EXPORTABLE_FDC";
                // lcFileTypeCondition is empty without a firm filter; with one, it is appended
                // after the client_modcodes alias in this from list.
                lcSql = lcSql + " where fdc_ssn_or_alternativessn <> ''"
                    + " and fdc_firm_number not in ('001740481','002244489','001243975','002150718') ) exportable"
                    + ", CLIENT, client_address1,client_modcodes CMC "
                    + lcFileTypeCondition;
                // Joins each exportable row back to its client, its client_address1 row and the
                // client_modcodes row with the same description; the branch test and lcFilter
                // follow, both starting with " and".
                lcSql = lcSql + " where exportable.fdc_client_uid = CLIENT.client_uid "
                    + " and exportable.fdc_client_uid = client_address1.client_uid and CMC.client_uid = CLIENT.client_uid and CMC.description = exportable.fdc_modcode_desc";
                lcSql = lcSql + lcBranchCondition;
                lcSql = lcSql + lcFilter;
                lcSql = lcSql + " group by exportable.fdc_client_code, exportable.fdc_client_name";
                lcSql = lcSql + ", exportable.fdc_client_uid";
                lcSql = lcSql + ", exportable.fdc_option_code";
                lcSql = lcSql + ", exportable.fdc_modcode_desc";
                lcSql = lcSql + ", exportable.fdc_processing_code";
                lcSql = lcSql + ", exportable.fdc_response_code";
                lcSql = lcSql + ", exportable.fdc_firm_number";
                lcSql = lcSql + ", exportable.fdc_ref_number";
                lcSql = lcSql + ", exportable.fdc_last_name";
                lcSql = lcSql + ", exportable.fdc_first_name";
                lcSql = lcSql + ", exportable.fdc_middle_name";
                lcSql = lcSql + ", exportable.fdc_company_name, exportable.fdc_account_number";
                lcSql = lcSql + ", exportable.fdc_date_sent";
                // Must match the select list: when tnUccConfirm is 1 both the select and the group
                // by gain these columns, and changing only one would make Oracle reject the query.
                if (tnUccConfirm == 1)
                {
                    lcSql = lcSql + ", client.added_date";
                    lcSql = lcSql + ", client_address1.client_address1 ";
                }
                lcSql = lcSql + ", cmc.CLIENT_UID_E";
                // This ordering is what makes the per-firm file switching below correct.
                lcSql = lcSql + " order by exportable.fdc_firm_number, exportable.fdc_ref_number";
                using OracleCommand loCommand = new OracleCommand(lcSql, loLdcommon.gcConn);
                // Binding by name lets every :firm_filter occurrence take its value from one named
                // parameter; ODP.NET binds by position otherwise.
                loCommand.BindByName = true;
                // Bound under the same test that put :firm_filter into the SQL text, so the
                // parameter and its placeholders appear together.
                if (!(tcFirmfilter.Trim() == string.Empty))
                {
                    loCommand.Parameters.Add("firm_filter", OracleDbType.Varchar2).Value = tcFirmfilter.Trim();
                }
                // Matches the test above that adds :ctcl_branchcode. The value is trimmed
                // here, but the test there is not.
                if (!(tcCtclBranchcode == string.Empty))
                {
                    loCommand.Parameters.Add("ctcl_branchcode", OracleDbType.Varchar2).Value = tcCtclBranchcode.Trim();
                }
                // Replaces the adapter on loLdcommon; the finally block disposes whichever adapter
                // is stored there last.
                loLdcommon.moDataadapter = new OracleDataAdapter(loCommand);
                DataTable loTable = new DataTable();
                loLdcommon.moDataadapter.Fill(loTable);
                // With no rows nothing is written and no file is created; the connection is
                // closed, both tables are disposed, and null is returned with tblFilename null.
                if (loTable.Rows.Count == 0)
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loLdcommon.gcErrormessage = "No record found.";
                    loTable?.Dispose();
                    loTable = null;
                    tblFilename?.Dispose();
                    tblFilename = null;

                    return null;
                }
                // lcFirmnumber tracks the firm whose file is open. The path is
                // folder\firm\filename, so folder C:\exp, firm 001 and file out.txt give
                // C:\exp\001\out.txt, and the firm subfolder is created if missing.
                String lcFirmnumber = Convert.ToString(loTable.Rows[0]["fdc_firm_number"]);
                String lcFullFilepath = lcFolder + @"\" + Convert.ToString(loTable.Rows[0]["fdc_firm_number"]) + @"\" + tcFilename;
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(lcFullFilepath)));
                // A StreamWriter built from a path alone overwrites an existing file of the same
                // name rather than appending.
                loStreamwriter = new StreamWriter(lcFullFilepath);

                if (tcVersioncontrol.Trim() == "original_format")
                {
                    // The first line of each file is a header that depends on the format. It is
                    // repeated below for every new firm file.
                    loStreamwriter.WriteLine("?");
                }
                else
                {
                    loStreamwriter.WriteLine("xuaiy45g9245y984ryn");
                }

                // Each file written gets one row in tblFilename holding its full path, with
                // fncfilecode 0.
                DataRow loFilerow = tblFilename.NewRow();
                loFilerow["filecode"] = lcFullFilepath;
                loFilerow["fncfilecode"] = 0;
                tblFilename.Rows.Add(loFilerow);

                loTable.TableName = "1";
                // Rows arrive sorted by firm number, so a change of firm means the previous firm's
                // rows are done: rows for firms A, A, B produce two data lines in A's file, then
                // B's file is opened.
                for (Int32 lnCount = 0; lnCount <= loTable.Rows.Count - 1; lnCount++)
                {
                    // The firm numbers are compared trimmed, but the new path is built from the
                    // untrimmed value.
                    if (lcFirmnumber.Trim() != Convert.ToString(loTable.Rows[lnCount]["fdc_firm_number"]).Trim())
                    {
                        // Closing here flushes the previous firm's lines before its writer is
                        // replaced.
                        if (!(loStreamwriter is null))
                        {
                            loStreamwriter.Close();
                        }
                        lcFirmnumber = Convert.ToString(loTable.Rows[lnCount]["fdc_firm_number"]);
                        lcFullFilepath = lcFolder + @"\" + Convert.ToString(loTable.Rows[lnCount]["fdc_firm_number"]) + @"\" + tcFilename;
                        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(lcFullFilepath)));
                        loStreamwriter = new StreamWriter(lcFullFilepath);
                        if (tcVersioncontrol.Trim() == "original_format")
                        {
                            loStreamwriter.WriteLine("?");
                        }
                        else
                        {
                            loStreamwriter.WriteLine("xuaiy45g9245y984ryn");
                        }
                        loFilerow = tblFilename.NewRow();
                        loFilerow["filecode"] = lcFullFilepath;
                        loFilerow["fncfilecode"] = 0;
                        tblFilename.Rows.Add(loFilerow);
                    }

                    if (tcVersioncontrol == "original_format")
                    {
                        // With original_format, fields are joined with no separators. The middle
                        // name is cut to 40 characters and trimmed; the balance loses leading and
                        // trailing zeros and a trailing dot and is left-padded with zeros to 9, so
                        // 120.50 gives 0000120.5, 100.00 gives 000000100 and a null gives nine
                        // zeros. The original balance is handled the same way to a width of 12, an
                        // empty value giving twelve zeros. Convert.ToString formats date_sent by
                        // the current culture.
                        loStreamwriter.WriteLine(
                            Convert.ToString(loTable.Rows[lnCount]["fdc_firm_number"])
                           + Convert.ToString(loTable.Rows[lnCount]["fdc_ref_number"])
                           + Convert.ToString(loTable.Rows[lnCount]["fdc_last_name"])
                           + Convert.ToString(loTable.Rows[lnCount]["fdc_first_name"]).Trim()
                           + Convert.ToString(loTable.Rows[lnCount]["fdc_middle_name"]).PadRight(40, ' ').Substring(0, 40).Trim()
                           + (Convert.ToString(loTable.Rows[lnCount]["fdc_option_code"]) == "Y" ? "Y" : "N")
                           + Convert.ToString(loTable.Rows[lnCount]["fdc_date_sent"])
                           + loTable.Rows[lnCount]["fdc_balance"]?.ToString().TrimStart('0').TrimEnd('0').TrimEnd('.').PadLeft(9, '0')
                           + Convert.ToString((string.IsNullOrEmpty(loTable.Rows[lnCount]["fdc_orig_balance"]?.ToString()) ? "0" : loTable.Rows[lnCount]["fdc_orig_balance"]?.ToString().TrimStart('0').TrimEnd('0').TrimEnd('.'))).Trim().PadLeft(12, '0')
                           + Convert.ToString(loTable.Rows[lnCount]["fdc_client_code"]).Trim()
                           + Convert.ToString(loTable.Rows[lnCount]["fdc_modcode_desc"]).Trim()
                           + Convert.ToString(loTable.Rows[lnCount]["CLIENT_UID_E"]).Trim());
                        continue;

                    }
                    // The other format also runs fields together. The account number appears
                    // twice, followed by a literal 0, then the original balance, balance, interest
                    // and other with the dot removed, the SSN, and balance, interest and other
                    // again. Because to_char always gives two decimals, dropping the dot yields
                    // hundredths: 120.50 becomes 12050.
                    loStreamwriter.WriteLine(
                         Convert.ToString(loTable.Rows[lnCount]["fdc_firm_number"])
                        + Convert.ToString(loTable.Rows[lnCount]["fdc_ref_number"])
                        + Convert.ToString(loTable.Rows[lnCount]["fdc_last_name"])
                        + Convert.ToString(loTable.Rows[lnCount]["fdc_date_sent"])
                        + (Convert.ToString(loTable.Rows[lnCount]["fdc_option_code"]) == "Y" ? "Y" : "N")
                        + Convert.ToString(loTable.Rows[lnCount]["fdc_processing_code"])
                        + Convert.ToString(loTable.Rows[lnCount]["fdc_account_number"]).Trim()
                        + Convert.ToString(loTable.Rows[lnCount]["fdc_first_name"]).Trim()
                        + Convert.ToString(loTable.Rows[lnCount]["fdc_middle_name"]).Trim()
                        + Convert.ToString(loTable.Rows[lnCount]["fdc_company_name"]).Trim()
                        + Convert.ToString(loTable.Rows[lnCount]["fdc_client_name"]).Trim()
                        + Convert.ToString((string.IsNullOrEmpty(loTable.Rows[lnCount]["fdc_account_number"]?.ToString()) ? string.Empty : loTable.Rows[lnCount]["fdc_account_number"]?.ToString()?.Trim())) + Convert.ToString(0) + Convert.ToString(loTable.Rows[lnCount]["fdc_orig_balance"]).Replace(".", "") + Convert.ToString(loTable.Rows[lnCount]["fdc_balance"]).Replace(".", "") + Convert.ToString(loTable.Rows[lnCount]["fdc_interest"]).Replace(".", "") + Convert.ToString(loTable.Rows[lnCount]["fdc_other"]).Replace(".", "") + Convert.ToString(loTable.Rows[lnCount]["fdc_ssn_or_alternativessn"])
                        + Convert.ToString(loTable.Rows[lnCount]["fdc_balance"]).Replace(".", "")
                        + Convert.ToString(loTable.Rows[lnCount]["fdc_interest"]).Replace(".", "")
                        + Convert.ToString(loTable.Rows[lnCount]["fdc_other"]).Replace(".", "")
                        + Convert.ToString(loTable.Rows[lnCount]["fdc_modcode_desc"])
                        + Convert.ToString(loTable.Rows[lnCount]["fdc_response_code"]));
                }

                // After the loop the last firm's writer is still open; closing it flushes that
                // file.
                if (!(loStreamwriter is null))
                {
                    loStreamwriter.Close();
                }
                // The count is of data rows, not lines written, since each file's header line is
                // not counted.
                loLdcommon.gcErrormessage = "All FILE Processing successfully completed. Number of rows exported: " + loTable.Rows.Count.ToString();
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Dispose after Close adds nothing for a StreamWriter; together with the null
                // assignment it clears the writer reference.
                loStreamwriter?.Dispose();
                loStreamwriter = null;
                lcSql = null;

                // The finally block still runs after this return and disposes the connection
                // before the caller gets the table.
                return loTable;
            }
            catch (Exception loErr)
            {

                int lnLinenumber = 0;
                if (Regex.IsMatch(loErr.StackTrace, @":line\s*\d+"))
                {
                    if (Regex.Match(loErr.StackTrace, @":line\s*\d+").Index > 0)
                    {
                        lnLinenumber = Convert.ToInt32(loErr.StackTrace.Substring(loErr.StackTrace.IndexOf(":line", 0) + 6).Split()[0]);
                    }
                }

                // The message combines the exception text, the method name from reflection and the
                // parsed line number; the log call also records the firm number, user id and the
                // SQL text built so far.
                loLdcommon.gcErrormessage = "Error: " + loErr.Message + Environment.NewLine + "LineNo: " + MethodBase.GetCurrentMethod().Name + " at line number : " + lnLinenumber.ToString();
                loLdcommon.WriteToErrorLog("Intellectfilexport_DLL.Intellectfilexport_DLL.Clientexport() ", loErr.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, lcSql);

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Closes a writer left open mid-loop, so the current firm's file keeps the lines
                // written before the failure.
                if (!(loStreamwriter is null))
                {
                    loStreamwriter.Close();
                }
                loStreamwriter?.Dispose();
                loStreamwriter = null;
                // tblFilename is not cleared here, so the caller still receives the client rows
                // and file rows added before the failure.
                return null;

            }
            finally
            {

                // Runs after every return inside the try, including the folder-error and no-rows
                // paths; since gcConn is set to null, the caller must assign and open a new
                // connection before calling again.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}

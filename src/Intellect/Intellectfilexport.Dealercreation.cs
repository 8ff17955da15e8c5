/*
 * Exports one day's transactions for the current firm from Oracle into pipe-delimited text files,
 * one file per reference number, each in its own subfolder under the export path. dealercreation
 * checks the shared connection and the process bitness, resolves the output folder, builds an
 * empty file-list table, then runs the main join query bound to the firm and date. Rows are
 * written in query order, and a new file starts when the reference number changes; each file's
 * path is added to tblFilename. Status goes back through loLdcommon.gcErrormessage, and once
 * inside the try block the finally disposes and nulls the shared adapter and connection, so a
 * later call needs a new open connection.
 */
using System;
using System.Data;
using System.IO;
using BLL;
using Oracle.ManagedDataAccess.Client;
using Ldcommon;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Intellect {
	public partial class Intellectfilexport : BllDisposable {
		/// <summary>
		/// Returns the exported rows on success and null on any failure or empty result; on success
		/// tblFilename holds one row per written file, with RowCount left at 0.
		/// </summary>
		public DataTable dealercreation(DateTime tdTransactiondate, string tcFilepath, string tcFilename, ldclasslibrary loLdcommon, out DataTable tblFilename, string tcFirmfilter, int tnSurvFlag, int tnSurvOnoff) {
			if (loLdcommon.gcConn.State != ConnectionState.Open) {
				loLdcommon.gcErrormessage = "File Conection Error";
				tblFilename = null;
				return null;
			}

			// A 32-bit process on a 64-bit OS is rejected, and the connection is closed before
			// returning.
			if (Environment.Is64BitOperatingSystem == true && Environment.Is64BitProcess == false) {
				loLdcommon.gcErrormessage = "Unable to Allocate Memory (Memory:9300102)";
				if (loLdcommon.gcConn.State == ConnectionState.Open) {
					loLdcommon.gcConn.Close();
				}
				tblFilename = null;
				return null;
			}
			StreamWriter loStreamwriter = null;
			tblFilename = new DataTable();
			DataTable ldtDatacheck;

			string lcSql = string.Empty;
			string lcFilepath;

			try {
				// A blank or whitespace-only path falls back to the user's temp folder; a null
				// path throws on Trim and ends in the catch block.
				if (tcFilepath.Trim() == "") {
					lcFilepath = Path.GetTempPath();
				} else {
					lcFilepath = tcFilepath.Trim();
				}

				// If the folder cannot be created the method returns null; the finally block still
				// disposes the connection.
				if (!Directory.Exists(lcFilepath)) {
					try {
						Directory.CreateDirectory(lcFilepath);
					} catch (Exception loex) {
						loLdcommon.gcErrormessage = "Error - Interface Path Does Not Found at '" + lcFilepath + "'. Kindly Please Contact The Technical Support Team To Create The 'Interface' Folder in Specified Application Directory To Continue With The Current Operation.";
						loLdcommon.WriteToErrorLog("Exception-801", loex.StackTrace, loLdcommon.gcErrormessage, "", "Intellect", lcSql);


						if (loLdcommon.gcConn.State == ConnectionState.Open) {
							loLdcommon.gcConn.Close();
						}

						tblFilename = null;
						return null;
					}
				}
				lcSql = string.Empty;


				// Of these columns only Filename and RowCount are filled by the export loop;
				// keyfld and keyflagvalue stay empty.
				lcSql += "select a.keyfld,a.keyflagvalue,'' Filename,0 RowCount from cbsSetup a  where  a.cmContactkeyfld='IN'";
				lcSql += " and rtrim(a.setupkeyfld)='3' and 1=0";
				lcSql += " order by a.keyfld";
				loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
				// Reads no row into tblFilename: the table only gets its schema from this query
				// before the file rows are added to it.
				loLdcommon.moDataadapter.Fill(tblFilename);

				lcSql = string.Empty;
				lcSql += " select lap_mst_bill_tax.MOC , lap_mst_bill_tax.MOC_TEXT";
				lcSql += ",msttransactionmain.Transactiondate";
				lcSql += ",msttransactionmain.Transactiontypekey";
				lcSql += ",Case msttransactionmain.Debitcreditflag ";
				lcSql += "When 'D' Then 'DR'";
				lcSql += "Else 'CR' End as Debitcreditflag";
				lcSql += ",msttransactionmain.Glcheckkeyfld";
				lcSql += ",Acchead2.ACC_SUB_CODE";
				lcSql += ",mstchqcardtrn.Bankreference";
				lcSql += ",mstchqcardtrn.Bankchequedate";
				lcSql += ", nvl(Lap_Mst_Bill_Subhead.BILL_SUBHEAD_CODE,'N')  as BILL_SUBHEAD_CODE";
				lcSql += ",Acchead3.ACC_SUB_CODE as ACC_SUB_CODE_17";
				lcSql += ",nvl(Accusers.Fingervalue,0) as Fingervalue";
				lcSql += ",Accusers.AB_BRANCH_CODE";
				lcSql += ",nvl(lap_mst_bill_tax.composite_indicator,'N') as composite_indicator";
				lcSql += ",nvl(msttransactionmain.contrafirmkey,'000000000000N') contrafirmkey";
				lcSql += ",msttransactionmain.Referencenumber";
				lcSql += ",msttransactionmain.Transactionamount,MOE_GL_CODE,MOE,acchead.COA_NATURE,acchead.COA_ENTITY_TYPE,INTERNAL_REF_NO";
				lcSql += " From Mstfirm";
				lcSql += " Inner Join Mstchqcardtrn on Mstfirm.FirmKeyfld = Mstchqcardtrn.Firmkeyfld";
				lcSql += " Inner join msttransactionmain on msttransactionmain.firmkeyfld=mstchqcardtrn.firmkeyfld And msttransactionmain.mstchqcardtrnkeyfld=mstchqcardtrn.keyfld";
				lcSql += " Inner Join acchead on Acchead.FirmKeyfld = Mstchqcardtrn.FirmKeyfld and Acchead.AccheadKeyfld = Mstchqcardtrn.AccountKeyfld";
				lcSql += " left outer join Acchead Acchead2 on Acchead2.FirmKeyfld = Mstchqcardtrn.FirmKeyfld and Acchead2.AccheadKeyfld = Mstchqcardtrn.OffsetAccHeadKeyfld";
				lcSql += " left outer join Acchead Acchead3 on Acchead3.FirmKeyfld = Mstchqcardtrn.FirmKeyfld and Acchead3.AccheadKeyfld = Mstchqcardtrn.Offsetaccheadkeyfld2";
				lcSql += " left outer join Lap_Mst_Bill_Subhead on Lap_Mst_Bill_Subhead.BILL_SUBHEAD_CODE='INT'";
				lcSql += " left join cbsSetup on cbsSetup.keyflagvalue = 'on' and rtrim(cbsSetup.setupkeyfld)='3'";
				lcSql += " and cbsSetup.cmContactkeyfld='IN' and cbsSetup.keyflagvalue is not null ";
				lcSql += " left outer join lap_mst_bill_tax on lap_mst_bill_tax.MOC=rtrim(cbsSetup.SETUPKEYFLD) ";

				lcSql += " left outer join accusers";
				lcSql += " on Accusers.Authoriseduser = msttransactionmain.lastuserid";
				// Rows appear only when a cbsSetup row for 'IN' with setup key '3' has flag 'on'
				// and a tax row with MOC '3' exists, since MOC must be non-null.
				lcSql += " WHERE lap_mst_bill_tax.MOC is not null and nvl(Lap_Mst_Bill_Subhead.BILL_SUBHEAD_CODE,'N') not in('INT') and mstchqcardtrn.Bankchequedate ";
				// Both bounds are the same truncated date, so only that single day is exported.
				lcSql += " Between trunc(to_date(:trandate,'mm/dd/yyyy')) And trunc(to_date(:trandate,'mm/dd/yyyy')) And Mstfirm.FirmKeyfld=:firmnumber";
				lcSql += " order by msttransactionmain.Referencenumber";
				loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
				// Needed because :trandate appears twice and the parameters are added out of
				// order; positional binding would mismatch them.
				loLdcommon.moDataadapter.SelectCommand.BindByName = true;
				loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("firmnumber", loLdcommon.gcFirmnumber));
				loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("trandate", tdTransactiondate.ToString("MM/dd/yyyy")));
				ldtDatacheck = new DataTable();

				loLdcommon.moDataadapter.Fill(ldtDatacheck);
				// An empty result closes the connection and returns null, leaving no files
				// written.
				if (ldtDatacheck.Rows.Count == 0) {
					if (loLdcommon.gcConn.State == ConnectionState.Open) {
						loLdcommon.gcConn.Close();
					}
					loLdcommon.gcErrormessage = "No Trasactions are Processed for Export File";
					tblFilename?.Rows?.Clear();
					tblFilename?.Dispose();
					tblFilename = null;

					ldtDatacheck?.Rows?.Clear();
					ldtDatacheck?.Dispose();
					ldtDatacheck = null;
					return null;
				}

				// Seeds the current reference from the first row so the loop does not reopen the
				// first file at row 0.
				string lcReferencenumber = Convert.ToString(ldtDatacheck.Rows[0]["ReferenceNumber"]);
				// The reference number becomes a subfolder under the export path, created before
				// its file is written.
				string lcFullpath = lcFilepath + "\\" + Convert.ToString(ldtDatacheck.Rows[0]["ReferenceNumber"]).Trim() + "\\" + tcFilename;
				// GetDirectoryName of the full path is the reference subfolder; CreateDirectory
				// does nothing if it already exists.
				Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(lcFullpath)));
				// StreamWriter overwrites any file already at this path.
				loStreamwriter = new StreamWriter(lcFullpath);

				DataRow loRow = tblFilename.NewRow();
				loRow["Filename"] = lcFullpath;
				loRow["RowCount"] = 0;
				tblFilename.Rows.Add(loRow);

				for (int i = 0; i <= ldtDatacheck.Rows.Count - 1; i++) {
					// A new file starts whenever ReferenceNumber differs from the previous row; the
					// query orders by it, so each reference's rows land in one file.
					if (lcReferencenumber != Convert.ToString(ldtDatacheck.Rows[i]["ReferenceNumber"])) {

						// Closes the previous reference's file before the next one is opened, so
						// only one writer is open at a time.
						if (loStreamwriter != null) {
							loStreamwriter.Close();
						}

						lcReferencenumber = Convert.ToString(ldtDatacheck.Rows[i]["ReferenceNumber"]);
						lcFullpath = lcFilepath + "\\" + Convert.ToString(ldtDatacheck.Rows[i]["ReferenceNumber"]).Trim() + "\\" + tcFilename;
						Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(lcFullpath)));
						loStreamwriter = new StreamWriter(lcFullpath);

						loRow = tblFilename.NewRow();
						loRow["Filename"] = lcFullpath;
						loRow["RowCount"] = 0;
						tblFilename.Rows.Add(loRow);
					}

					loStreamwriter.WriteLine(Convert.ToString(ldtDatacheck.Rows[i]["Transactiondate"]) + "|" + Convert.ToString(ldtDatacheck.Rows[i]["Transactiontypekey"]) +
													"|" + Convert.ToString(ldtDatacheck.Rows[i]["Debitcreditflag"]).Trim() + "|" + Convert.ToString(ldtDatacheck.Rows[i]["Glcheckkeyfld"]).PadRight(40, ' ').Substring(0, 40).Trim() +
													"|" + ((Convert.ToString(ldtDatacheck.Rows[i]["MOE_GL_CODE"]).Trim().Length == 0) ? Convert.ToString(ldtDatacheck.Rows[i]["MOE"]).Trim() : Convert.ToString(ldtDatacheck.Rows[i]["MOE_GL_CODE"]).Trim()) +
													"|" + Convert.ToString(ldtDatacheck.Rows[i]["Debitcreditflag"]).Trim() + "|" + Convert.ToDouble(ldtDatacheck.Rows[i]["Transactionamount"]).ToString() + "|" + Convert.ToString(ldtDatacheck.Rows[i]["ACC_SUB_CODE"]).Trim() + "|" + Convert.ToString(ldtDatacheck.Rows[i]["COA_NATURE"]).Trim() + "|" +
													Convert.ToString(ldtDatacheck.Rows[i]["COA_ENTITY_TYPE"]).Trim() + "|" + Convert.ToString(ldtDatacheck.Rows[i]["Bankreference"]).Trim() + "|" +
													Convert.ToString(ldtDatacheck.Rows[i]["Bankreference"]).Trim() + "|" + Convert.ToString(ldtDatacheck.Rows[i]["contrafirmkey"]) + "|" + Convert.ToString(ldtDatacheck.Rows[i]["MOC"]) + "|" + "2500" + "|" + Convert.ToString(ldtDatacheck.Rows[i]["MOC_TEXT"]) + "|" + Convert.ToString(ldtDatacheck.Rows[i]["Bankreference"]) +
													"|" + Convert.ToString(ldtDatacheck.Rows[i]["INTERNAL_REF_NO"]) + "|" + Convert.ToString(ldtDatacheck.Rows[i]["Bankreference"]) + "|" + Convert.ToString(ldtDatacheck.Rows[i]["Bankreference"]) + "|" +
													Convert.ToString(ldtDatacheck.Rows[i]["AB_BRANCH_CODE"]).Trim() + "|" + Convert.ToString(ldtDatacheck.Rows[i]["ACC_SUB_CODE"]).Trim() + "|" +
													Convert.ToString(ldtDatacheck.Rows[i]["ACC_SUB_CODE_17"]).Trim() + "|" + Convert.ToString(ldtDatacheck.Rows[i]["Fingervalue"]).Trim());
				}

				if (loStreamwriter != null) {
					loStreamwriter.Close();
				}
				// The count covers rows across all files, not per file.
				loLdcommon.gcErrormessage = "No Of Rows Transferred Is " + ldtDatacheck.Rows.Count;
				if (loLdcommon.gcConn.State == ConnectionState.Open) {
					loLdcommon.gcConn.Close();
				}

				// The writer is already closed here; Dispose only releases the reference's
				// resources again.
				loStreamwriter?.Dispose();
				loStreamwriter = null;
				lcSql = null;
				return ldtDatacheck;
			} catch (Exception loexception) {
				int lnlinenumber = 0;
				if (Regex.IsMatch(loexception.StackTrace, @":line ([0-9]+)")) {
					if (Regex.Match(loexception.StackTrace, @":line ([0-9]+)").Index > 0) {
						lnlinenumber = Convert.ToInt32(Regex.Match(loexception.StackTrace, @":line ([0-9]+)").Groups[1].Value);
					}
				}

				// GetCurrentMethod().Name puts "dealercreation" into the message.
				loLdcommon.gcErrormessage = "Cannot Execute The Procedure Error Code (10001) " + loexception.Message + Environment.NewLine + "at" + Environment.NewLine + MethodBase.GetCurrentMethod().Name + " line number - " + lnlinenumber.ToString();
				loLdcommon.WriteToErrorLog("Exception-10000", loexception.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, lcSql);

				if (loLdcommon.gcConn.State == ConnectionState.Open) {
					loLdcommon.gcConn.Close();
				}
				if (loStreamwriter != null) {
					loStreamwriter.Close();
				}

				loStreamwriter?.Dispose();
				loStreamwriter = null;
				// The caller gets no partial file list, although files already written stay on
				// disk.
				tblFilename = null;
				return null;
			} finally {
				// Runs on every exit from the try block, including success and the empty-result
				// return, so loLdcommon.gcConn is always null afterwards.
				loLdcommon.moDataadapter?.Dispose();
				loLdcommon.moDataadapter = null;
				loLdcommon.gcConn.Dispose();
				loLdcommon.gcConn = null;
			}
		}
	}
}

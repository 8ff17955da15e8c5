-- The tables and columns that the export SQL reads, in the plainest form SQLite takes.
-- Number columns are typed so that they compare with text as Oracle's do; dates are 'yyyy-mm-dd' text.

-- Setup parameters, read by ldclasslibrary.getsetupparameters
create table Setupparameters (Opt_group integer, Opt_param_name text, Opt_param_value text);

-- Clientbankcreation
create table tcclientbankexport (firm_seqn integer, stname text, bankname_c17a text, soldtobankacctnumber text,
    soldtobankacctname text, soldtobankaccttype text, soldto_swift_code_l11 text, soldto_aba_no text, notes_c254 text);

-- Clientdpidcreation
create table Firmmast (BO_NO_DEM, OI_NO_DEM, SO_NO_DEM, CL_NO_DEM, FC_NO_DEM, FM_I_BRNO, FM_I_DPID, FM_OLD_ACNO, FM_DEM_CHK,
    FM_NAME1, FM_NAME2, FM_PHDCODE, FM_TPHONE, FM_POA_VR, FM_POA_BC, FM_PENNO);
create table FMNIOR (Bo_NO_cnf integer, bo_status integer, YFINYEAR integer, YFIRMNO integer, FMCOMP text, FMCOMP3 text,
    YACNO text, YOLDAC text, Y3TAX text, YNANME text, Y2NAME text, YALASNAM text, YNALIAS text, Y7PHONE text, Y8PHONE text,
    Y4PHONE text, Y5FAX text, Y6EMAIL text, Y11CODE1 text, Y12CODE1 text, Y1BANK1 text, Y1BANK2 text, Y1BNAME text,
    Y1ACNO text, Y3BANK1 text, Y3BRNAME text, Y3BANK2 text, Y3BANKCD text, Y3BANADD text, Y3BANCTY text, Y3BCNTRY text,
    Y3BANKST text, Y3BANKZC text, Y9STATE text, YZONE text, YAREA text, YROUTE text, Y1CADD1 text, Y1CADD2 text,
    Y1CADD3 text, Y1CZIP text, Y2CADD1 text, Y2CADD2 text, Y2CADD3 text, Y2CZIP text, Y13CODE text, Y14CODE text,
    Y15CODE text, YMARITAL text, YHFROM text, YACTIVE text, YTYPE text, YCLASS text, YTAX text, YFLAG3TAX text,
    Y16HONOUR text, YFATHER text, YSEX text, YNRI_FLAG text, Ydalbedorrmscode text, Ydalbedorsbuscode text,
    YBS_CODE text, YACCBRK text, YUCC text);

-- dealercreation
create table cbsSetup (keyfld integer, keyflagvalue text, cmContactkeyfld text, setupkeyfld text);
create table Mstfirm (FirmKeyfld integer);
create table Mstchqcardtrn (keyfld integer, Firmkeyfld integer, AccountKeyfld integer, OffsetAccHeadKeyfld integer,
    Offsetaccheadkeyfld2 integer, Bankreference text, Bankchequedate text);
create table msttransactionmain (firmkeyfld integer, mstchqcardtrnkeyfld integer, Transactiondate text, Transactiontypekey text,
    Debitcreditflag text, Glcheckkeyfld text, contrafirmkey text, Referencenumber text, Transactionamount numeric,
    lastuserid text, INTERNAL_REF_NO text);
create table Acchead (FirmKeyfld integer, AccheadKeyfld integer, ACC_SUB_CODE text, COA_NATURE text, COA_ENTITY_TYPE text);
create table Lap_Mst_Bill_Subhead (BILL_SUBHEAD_CODE text);
create table lap_mst_bill_tax (MOC integer, MOC_TEXT text, composite_indicator text, MOE_GL_CODE text, MOE text);
create table Accusers (Authoriseduser text, Fingervalue integer, AB_BRANCH_CODE text);

-- Clientexport
create table client (client_uid integer, client_code text, client_name text, option_flag text, internet_client integer,
    minimum_filesize integer, added_date text, intern_prefix text);
create table client_address1 (client_uid integer, client_address1 text, time_created_mfdc text);
create table client_modcodes (client_uid integer, modcode text, description text, action_code text, response_code text, CLIENT_UID_E text);
create table EXPORTED_CLIENT (client_uid integer);
create table search_code (client_uid integer, entry_uid integer);
create table entry (entry_uid integer, firm_number integer, ref_number text, modcode text, x_rec_deleted text,
    time_created_mfdc text, time_created_mfdnc text);
create table debtor (entry_uid integer, last_name text, first_name text, middle_name text, company text, city text, state text, ssn text);
create table party (last_name text, first_name text, middle_name text, company text, city text, state text);
create table action (action_uid integer, entry_uid integer, action_code text, date_sent text, date_time_stamp text);
create table account (action_uid integer, account_number text, balance numeric, interest numeric, other numeric);
create table file_control (ref_number text, firm_number integer, open_date text, response_code text, account_number text);

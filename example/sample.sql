-- A few rows for the example: firm 101 is the session's firm, firm 202 another one.

insert into Setupparameters values (5, 'Entertheloginidtoprocess', 'NO');

insert into tcclientbankexport (firm_seqn, stname, bankname_c17a, soldtobankacctnumber, soldtobankacctname, soldtobankaccttype, soldto_swift_code_l11) values
  (101, 'CITI', 'CITIBANK', '5001', 'Rao, K', 'SAVINGS', 'CITIUS33'),
  (101, 'CITI', 'CITIBANK', '5002', 'Mehta S', 'CURRENT', 'CITIUS33'),
  (101, 'HDFC', 'HDFC', '7001', 'Iyer P', 'SAVINGS', 'HDFCINBB'),
  (202, 'AXIS', 'AXIS', '9001', 'Other Firm', 'SAVINGS', 'AXISINBB');

insert into FMNIOR (Bo_NO_cnf, bo_status, YFINYEAR, YFIRMNO, FMCOMP, FMCOMP3, YACNO, YOLDAC, Y3TAX, YNANME, Y2NAME) values
  (101, 1, 2026, 101, 'B01', 'ALPHA BROKING', 'C001', 'OLD001', 'AAAPA1111A', 'ANIL KUMAR', 'ANIL K'),
  (101, 2, 2026, 101, 'B01', 'ALPHA BROKING', 'C002', 'OLD002', 'AAAPB2222B', 'BINA SHAH', 'BINA S'),
  (101, 1, 2026, 101, 'B02', 'BETA SECURITIES', 'C003', 'OLD003', 'AAAPC3333C', 'CHAND RAO', 'CHAND R'),
  (101, 1, 2025, 101, 'B01', 'ALPHA BROKING', 'C009', 'OLD009', 'AAAPD4444D', 'LAST YEAR', 'LAST Y'),
  (202, 1, 2026, 202, 'B03', 'GAMMA STOCKS', 'C010', 'OLD010', 'AAAPE5555E', 'OTHER FIRM', 'OTHER F');

insert into cbsSetup values (1, 'on', 'IN', '3');
insert into lap_mst_bill_tax values (3, 'CHEQUE', 'N', 'GL100', 'MOE1');
insert into Accusers values ('ADMIN', 7, 'BR01');
insert into Mstfirm values (101), (202);
insert into Acchead values (101, 10, 'ACC10', 'ASSET', 'CLIENT'), (101, 20, 'ACC20', 'INCOME', 'BANK'), (101, 30, 'ACC30', 'TAX', 'GST'),
  (202, 10, 'ACC10', 'ASSET', 'CLIENT');
insert into Mstchqcardtrn values
  (1, 101, 10, 20, 30, 'CHQ001', '2026-12-14'),
  (2, 101, 10, 20, 30, 'CHQ002', '2026-12-14'),
  (3, 101, 10, 20, 30, 'CHQ003', '2026-12-14'),
  (4, 101, 10, 20, 30, 'CHQ004', '2026-12-13'),
  (5, 202, 10, 20, 30, 'CHQ005', '2026-12-14');
insert into msttransactionmain values
  (101, 1, '2026-12-14', 'RCPT', 'D', 'Receipt for invoice 1001 against the December bill', null, 'R1', 1500.5, 'ADMIN', 'INT001'),
  (101, 2, '2026-12-14', 'RCPT', 'C', 'Receipt for invoice 1002', '000000000101N', 'R1', 250, 'ADMIN', 'INT002'),
  (101, 3, '2026-12-14', 'PYMT', 'D', 'Payment 2001', null, 'R2', 75.25, 'ADMIN', 'INT003'),
  (101, 4, '2026-12-13', 'PYMT', 'D', 'Payment of the day before', null, 'R2', 10, 'ADMIN', 'INT004'),
  (202, 5, '2026-12-14', 'RCPT', 'D', 'Other firm receipt', null, 'R9', 99, 'ADMIN', 'INT005');

-- Clientexport: client C1 has an FDC entry in each firm; its FDNC entry carries the top response code.
-- Client C3 is closed (option flag 'c') and stays out.
insert into client values (1, 'C1', 'ACME LTD', 's', 0, 5, '2026-01-10', '0012'), (3, 'C3', 'CLOSED CO', 'c', 0, 5, '2026-01-10', '0012');
insert into client_address1 values (1, '1 MAIN ST', '2026-12-01'), (3, '3 HILL RD', '2026-12-01');
insert into client_modcodes values (1, 'M1', 'TOP', 'SY', 'ZZ', 'E1'), (1, 'M2', 'COLLECT', 'SY', 'AA', 'E2'), (3, 'M3', 'CLOSED', 'SY', 'AA', 'E3');
insert into EXPORTED_CLIENT values (1), (3);
insert into search_code values (1, 10), (1, 11), (1, 12), (3, 30);
insert into entry values (10, 101, 'R0001', 'M2', 'False', '2026-12-01', null), (11, 202, 'R0002', 'M2', 'False', '2026-12-05', null),
  (12, 101, 'R0003', 'M1', 'False', null, '2026-12-02'), (30, 101, 'R0009', 'M3', 'False', '2026-12-01', null);
insert into debtor values (10, 'SMITH', 'JOHN', 'Q', 'ACME', 'PUNE', 'MH', null), (11, 'DAS', 'RITA', 'K', 'ACME', 'DELHI', 'DL', null),
  (12, 'ROY', 'AMIT', 'B', 'ACME', 'PUNE', 'MH', null), (30, 'LAL', 'VIJAY', 'C', 'CLOSED', 'PUNE', 'MH', null);
insert into party values ('SMITH', 'JOHN', 'Q', 'ACME', 'PUNE', 'MH'), ('DAS', 'RITA', 'K', 'ACME', 'DELHI', 'DL'),
  ('ROY', 'AMIT', 'B', 'ACME', 'PUNE', 'MH'), ('LAL', 'VIJAY', 'C', 'CLOSED', 'PUNE', 'MH');
insert into action values (100, 10, 'DC', '2026-12-03', '2026-12-03'), (110, 11, 'DC', '2026-12-06', '2026-12-06'),
  (120, 12, 'DC', '2026-12-04', '2026-12-04'), (130, 30, 'DC', '2026-12-03', '2026-12-03');
insert into account values (100, 'ACC-1', 100.5, 10, 0), (110, 'ACC-2', 200, 0, 5), (120, 'ACC-3', 50, 0, 0), (130, 'ACC-9', 1, 0, 0);

-- A small ledger in the tables the ledger reader queries, for the OLE DB stand-in (stubs/OleDb).
-- Build it with: sqlite3 ledger.xpa < ledger.sql
-- Dates are ISO text (yyyy-MM-dd); amounts are debits positive, credits negative; flags are
-- 0 (no) and -1 (yes). Year 1 runs 2020-07-01 to 2021-06-30, year 2 the year after it.

CREATE TABLE Details (Filename TEXT, Organisation TEXT, ACN TEXT);
INSERT INTO Details VALUES ('ledger.xpa', 'Harbour Street Trading Pty Ltd', '123 456 789');

CREATE TABLE [Period Dates] ([Year Number] INTEGER, [Year Start Date] DATETIME, [Year End Date] DATETIME,
  [Period End Date 1] DATETIME, [Period End Date 2] DATETIME, [Period End Date 3] DATETIME,
  [Period End Date 4] DATETIME, [Period End Date 5] DATETIME, [Period End Date 6] DATETIME,
  [Period End Date 7] DATETIME, [Period End Date 8] DATETIME, [Period End Date 9] DATETIME,
  [Period End Date 10] DATETIME, [Period End Date 11] DATETIME, [Period End Date 12] DATETIME,
  [Period End Date 13] DATETIME);
INSERT INTO [Period Dates] VALUES
  (1, '2020-07-01', '2021-06-30', '2020-07-31', '2020-08-31', '2020-09-30', '2020-10-31', '2020-11-30',
   '2020-12-31', '2021-01-31', '2021-02-28', '2021-03-31', '2021-04-30', '2021-05-31', '2021-06-30', NULL),
  (2, '2021-07-01', '2022-06-30', '2021-07-31', '2021-08-31', '2021-09-30', '2021-10-31', '2021-11-30',
   '2021-12-31', '2022-01-31', '2022-02-28', '2022-03-31', '2022-04-30', '2022-05-31', '2022-06-30', NULL);

-- Codes give the class: 100 revenue, 240 and 300 expenses, 500 capital, 650 to 800 assets,
-- 880 liabilities. Type "C" accounts own the "S" sub-accounts sharing their code.
CREATE TABLE Accounts ([Account Code] INTEGER, [Account SubCode] TEXT, [Account Type] TEXT,
  [Account Title] TEXT, [Major Chart Area] TEXT, [Minor Chart Area] TEXT, [Expected Sign] TEXT);
INSERT INTO Accounts VALUES
  (100, NULL, 'P', 'Sales', NULL, 'R', 'C'),
  (240, NULL, 'P', 'Wages', NULL, 'E', 'D'),
  (300, NULL, 'P', 'Rent', NULL, 'E', 'D'),
  (500, NULL, 'P', 'Share Capital', NULL, 'C', 'C'),
  (650, NULL, 'P', 'Cash at Bank', NULL, 'A', 'D'),
  (750, NULL, 'C', 'Trade Debtors', NULL, 'A', 'D'),
  (750, '10', 'S', 'Alpha Pty Ltd', NULL, 'A', 'D'),
  (750, '20', 'S', 'Beta Pty Ltd', NULL, 'A', 'D'),
  (800, NULL, 'C', 'Plant and Equipment', NULL, 'A', 'D'),
  (800, '01', 'S', 'Motor Vehicles', NULL, 'A', 'D'),
  (880, NULL, 'P', 'Trade Creditors', NULL, 'L', 'C');

CREATE TABLE Balances ([Account Code] INTEGER, [Account SubCode] TEXT, [Year Number] INTEGER,
  [Opening Value] DECIMAL, [PTD Value Period 1] DECIMAL, [PTD Value Period 2] DECIMAL,
  [PTD Value Period 3] DECIMAL, [PTD Value Period 4] DECIMAL, [PTD Value Period 5] DECIMAL,
  [PTD Value Period 6] DECIMAL, [PTD Value Period 7] DECIMAL, [PTD Value Period 8] DECIMAL,
  [PTD Value Period 9] DECIMAL, [PTD Value Period 10] DECIMAL, [PTD Value Period 11] DECIMAL,
  [PTD Value Period 12] DECIMAL, [PTD Value Period 13] DECIMAL, [Year End Adjustment Value] DECIMAL);
INSERT INTO Balances ([Account Code], [Account SubCode], [Year Number], [Opening Value],
  [PTD Value Period 1], [PTD Value Period 2], [PTD Value Period 3], [PTD Value Period 5],
  [PTD Value Period 6], [PTD Value Period 12], [Year End Adjustment Value]) VALUES
  (100, NULL, 1, 0, 0, 0, -1000, -300, 0, -200, 0),
  (240, NULL, 1, 0, 0, 0, 400, 50, 0, 100, 0),
  (500, NULL, 1, -1000, 0, 0, 0, 0, 0, 0, 0),
  (650, NULL, 1, 1000, 100, 0, 0, 0, 0, 200, 0),
  (750, '10', 1, 0, 0, 0, 0, 0, 0, 300, 0),
  (750, '20', 1, 50, 0, 0, 0, 0, 0, 0, 0),
  (800, '01', 1, 500, 0, 0, 0, 0, 0, 0, 0),
  (880, NULL, 1, -100, 0, 0, 0, 0, 0, -100, 0),
  (100, NULL, 2, 0, -400, 0, 0, 0, -600, -500, -200),
  (240, NULL, 2, 0, 200, 0, 0, 0, 300, 100, 0),
  (300, NULL, 2, 0, 0, 0, 0, 0, 0, 0, 0),
  (500, NULL, 2, -1000, 0, 0, 0, 0, 0, 0, 0),
  (650, NULL, 2, 1300, 50, 0, 0, 0, -30, 20, 10),
  (750, NULL, 2, 350, 0, 0, 0, 0, 0, 0, 0),
  (750, '10', 2, 300, 0, 100, 0, 0, 0, 0, 0),
  (750, '20', 2, 50, 0, 0, 0, 0, -20, 0, 0),
  (800, '01', 2, 500, 0, 0, 0, 0, 0, 0, 0),
  (880, NULL, 2, -200, 0, 0, 0, 0, -50, 0, 0);

CREATE TABLE Entries ([Transaction Date] DATETIME, [Account Code] INTEGER, [Account SubCode] TEXT,
  Amount DECIMAL, Quantity DECIMAL, Description TEXT, [Audit Flag] INTEGER, [Delete Flag] INTEGER,
  [Unposted Flag] INTEGER);
INSERT INTO Entries VALUES
  ('2021-06-30', 650, NULL, 100, 0, 'Prior year receipt', 0, 0, 0),
  ('2021-07-01', 650, NULL, 50, 0, 'Customer receipt', 0, 0, 0),
  ('2021-08-01', 650, NULL, 99, 0, 'Audit journal', -1, 0, 0),
  ('2021-09-01', 650, NULL, 77, 0, 'Deleted receipt', 0, -1, 0),
  ('2021-10-01', 650, NULL, 66, 0, 'Unposted receipt', 0, 0, -1),
  ('2021-12-10', 650, NULL, -30, 0, 'Bank fees', 0, 0, 0),
  ('2022-06-30', 650, NULL, 20, 0, 'Interest', 0, 0, 0),
  ('2022-07-01', 650, NULL, 5, 0, 'Next year interest', 0, 0, 0),
  ('2021-08-15', 750, '10', 100, 0, 'Invoice 1001', 0, 0, 0),
  ('2021-12-01', 750, '20', -20, 0, 'Credit note 2001', 0, 0, 0),
  ('2021-07-20', 100, NULL, -400, 2, 'Sales July', 0, 0, 0);

-- Schema of the local database CalsaNex2015 (and its server copy): the tables and columns the
-- programs read and write, plus the rows they need to start (options, user 1, privileges,
-- words). Loaded by `bash scripts/db.sh load`. Table names are lower case
-- (lower_case_table_names=1).

SET NAMES utf8mb4;

-- Program options: OptionId is the key the code asks for (SystemOptions.GetVal), OptionVal its value.
CREATE TABLE IF NOT EXISTS systemoptions (
  OptionId VARCHAR(100) NOT NULL PRIMARY KEY,
  OptionDesc VARCHAR(255) NOT NULL DEFAULT '',
  OptionVal TEXT
) DEFAULT CHARSET=utf8mb4;

-- Print and upload status of each invoice; statuses are the enum names as text.
CREATE TABLE IF NOT EXISTS invoicestatus (
  Id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  InvoiceId BIGINT NOT NULL,
  PrintStatus VARCHAR(20) NOT NULL DEFAULT 'None',
  InvStatus VARCHAR(20) NOT NULL DEFAULT 'None',
  KEY (InvoiceId)
) DEFAULT CHARSET=utf8mb4;

-- ---------------------------------------------------------------------------------------------
-- Print service (CydeLio): the tables its print and upload path reads and writes.

-- Invoice headers (Invoices.insert/update/retreiveInvoice).
CREATE TABLE IF NOT EXISTS invoices (
  InvoiceId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  InvoiceDate DATETIME,
  InvoiceNote TEXT,
  invoiceType VARCHAR(20),
  theAccountId VARCHAR(30),
  ManualId VARCHAR(100) DEFAULT '',
  GetDate DATETIME,
  MaintenanceId INT NOT NULL DEFAULT 0,
  ResourceId INT NOT NULL DEFAULT 0,
  totValue DOUBLE NOT NULL DEFAULT 0,
  TaxId INT NOT NULL DEFAULT 0,
  DiscountValue VARCHAR(100) DEFAULT '',
  DiscountId INT NOT NULL DEFAULT 0,
  theProjectId BIGINT NOT NULL DEFAULT 1,
  ImagesCount INT NOT NULL DEFAULT 0
) DEFAULT CHARSET=utf8mb4;

-- Invoice lines (InvoicesDet.insert/retreiveInvoiceDetList); DetId is numbered per invoice.
CREATE TABLE IF NOT EXISTS invoicesdet (
  theInvoiceId BIGINT NOT NULL,
  DetId INT NOT NULL AUTO_INCREMENT,
  Quantity DOUBLE NOT NULL DEFAULT 0,
  `Status` VARCHAR(50) DEFAULT '',
  Col1 DOUBLE NOT NULL DEFAULT 0,
  Col2 DOUBLE NOT NULL DEFAULT 0,
  Col3 DOUBLE NOT NULL DEFAULT 0,
  Col4 DOUBLE NOT NULL DEFAULT 0,
  Col5 VARCHAR(255) DEFAULT '',
  Col6 VARCHAR(255) DEFAULT '',
  SPCol7 VARCHAR(255) DEFAULT '',
  SPCol8 VARCHAR(255) DEFAULT '',
  SPCol9 VARCHAR(255) DEFAULT '',
  Size VARCHAR(255) DEFAULT '',
  Color VARCHAR(255) DEFAULT '',
  tSize VARCHAR(255) DEFAULT '',
  tQnts VARCHAR(255) DEFAULT '',
  UnitId BIGINT DEFAULT 0,
  Note1 VARCHAR(255) DEFAULT '',
  Note2 VARCHAR(255) DEFAULT '',
  InvCost VARCHAR(255) DEFAULT '',
  Price DOUBLE NOT NULL DEFAULT 0,
  StoreId INT NOT NULL DEFAULT 1,
  theItemId VARCHAR(100),
  Used DOUBLE NOT NULL DEFAULT 0,
  PRIMARY KEY (theInvoiceId, DetId)
) ENGINE=MyISAM DEFAULT CHARSET=utf8mb4;

-- Profile lines of invoice items (InvoicesDetProfiles), numbered per (invoice, line).
CREATE TABLE IF NOT EXISTS invoicesdetprofiles (
  Id INT AUTO_INCREMENT,
  SubItemId VARCHAR(30),
  Quantity DOUBLE,
  Price DOUBLE,
  Height DOUBLE,
  theInvoiceId BIGINT,
  theItemId VARCHAR(30),
  theDetId INT,
  PRIMARY KEY (theInvoiceId, theDetId, Id)
) ENGINE=MyISAM DEFAULT CHARSET=utf8mb4;

-- Items (Items.retreiveItem).
CREATE TABLE IF NOT EXISTS items (
  ItemId VARCHAR(100) NOT NULL PRIMARY KEY,
  Barcode VARCHAR(100) DEFAULT '',
  ExpDays INT NOT NULL DEFAULT 0,
  ItemCost DOUBLE DEFAULT 0,
  ItemUnit VARCHAR(50) DEFAULT '',
  ItemDefStore INT NOT NULL DEFAULT 1,
  ItemParent VARCHAR(100) DEFAULT '',
  ItemMax INT NOT NULL DEFAULT 0,
  ItemMin1 INT NOT NULL DEFAULT 0,
  ItemMin2 INT NOT NULL DEFAULT 0,
  ItemNote TEXT,
  ItemString VARCHAR(300),
  ItemType VARCHAR(100) DEFAULT 'a_store',
  ChRange INT NOT NULL DEFAULT 0,
  prop1 VARCHAR(255) DEFAULT '',
  prop2 VARCHAR(255) DEFAULT '',
  prop3 VARCHAR(255) DEFAULT '',
  prop4 VARCHAR(255) DEFAULT '',
  prop5 VARCHAR(255) DEFAULT '',
  prop6 VARCHAR(255) DEFAULT '',
  prop7 VARCHAR(255) DEFAULT '',
  prop8 VARCHAR(255) DEFAULT '',
  prop9 VARCHAR(255) DEFAULT '',
  isActive CHAR(1) NOT NULL DEFAULT 'Y'
) DEFAULT CHARSET=utf8mb4;

-- Units of an item (ItemUnitEquivalent; read by column position).
CREATE TABLE IF NOT EXISTS itemunitequivalent (
  id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ItemUnit VARCHAR(50),
  Quantity DOUBLE NOT NULL DEFAULT 1,
  Barcode VARCHAR(100) DEFAULT '',
  theItemId VARCHAR(100),
  OrderNum INT NOT NULL DEFAULT 0
) DEFAULT CHARSET=utf8mb4;

-- Accounts (Accounts.RetreiveAccountString/RetreiveAccountType; type 2 = parent account).
CREATE TABLE IF NOT EXISTS accounts (
  AccountId VARCHAR(30) NOT NULL PRIMARY KEY,
  AccountString VARCHAR(300),
  AccountType INT NOT NULL DEFAULT 1,
  ParentId VARCHAR(30) NOT NULL DEFAULT '0',
  DefPrc VARCHAR(30) NOT NULL DEFAULT '1',
  IsActive CHAR(1) NOT NULL DEFAULT 'T',
  SpecialId VARCHAR(100) NOT NULL DEFAULT '',
  Tel1 VARCHAR(50) NOT NULL DEFAULT '',
  EmployeeId VARCHAR(30) NOT NULL DEFAULT '',
  KEY (ParentId)
) DEFAULT CHARSET=utf8mb4;

-- Stores and their accounts (Stores.retreiveStore; read by column position).
CREATE TABLE IF NOT EXISTS stores (
  StoreId BIGINT NOT NULL PRIMARY KEY,
  StoreString VARCHAR(300),
  DefAccount VARCHAR(30) DEFAULT '',
  SDefAccount VARCHAR(30) DEFAULT '',
  RBDefAccount VARCHAR(30) DEFAULT '',
  RSDefAccount VARCHAR(30) DEFAULT '',
  FDefAccount VARCHAR(30) DEFAULT '',
  isActive CHAR(1) NOT NULL DEFAULT 'Y'
) DEFAULT CHARSET=utf8mb4;

-- Users (Users.retreiveUser).
CREATE TABLE IF NOT EXISTS users (
  UserId INT NOT NULL PRIMARY KEY,
  theCategoryId BIGINT NOT NULL DEFAULT 1,
  UserString VARCHAR(100),
  UserPassword VARCHAR(100) DEFAULT '',
  AUserPassword VARCHAR(100) DEFAULT '',
  LastDate DATETIME NOT NULL DEFAULT '2000-01-01 00:00:00',
  LastPlace VARCHAR(100) DEFAULT '',
  UserPriv VARCHAR(100) DEFAULT '',
  UserTen VARCHAR(100) DEFAULT '',
  DefStore VARCHAR(30) DEFAULT '1',
  DefProject VARCHAR(30) DEFAULT '1',
  DefCurrency VARCHAR(30) DEFAULT '1',
  DefResource VARCHAR(30) DEFAULT '',
  DefMoneyBox VARCHAR(30) DEFAULT '',
  DefCheckInBox VARCHAR(30) DEFAULT '',
  DefCheckOutBox VARCHAR(30) DEFAULT '',
  DefDiscountInBox VARCHAR(30) DEFAULT '',
  DefDiscountOutBox VARCHAR(30) DEFAULT '',
  DefBuyBox VARCHAR(30) DEFAULT '',
  DefSellBox VARCHAR(30) DEFAULT '',
  DefCapitalAcc VARCHAR(30) DEFAULT '',
  DefMExchAcc VARCHAR(30) DEFAULT '',
  MinPriceList VARCHAR(30) DEFAULT '',
  BankAcc VARCHAR(30) DEFAULT '',
  ItemsRoot VARCHAR(100) DEFAULT '',
  isActive CHAR(1) NOT NULL DEFAULT 'Y'
) DEFAULT CHARSET=utf8mb4;

-- Words of the interface language (Words.fillLangTable).
CREATE TABLE IF NOT EXISTS words (
  WordId VARCHAR(100) NOT NULL,
  LangId VARCHAR(10) NOT NULL,
  WordString VARCHAR(300),
  type VARCHAR(50) NOT NULL DEFAULT '',
  KEY (WordId, LangId)
) DEFAULT CHARSET=utf8mb4;

-- Closing entries of invoices (InvoiceClosed; read by column position).
CREATE TABLE IF NOT EXISTS invoiceclosed (
  Id BIGINT AUTO_INCREMENT,
  InvoiceType VARCHAR(10) DEFAULT '',
  DateOfClosed DATETIME,
  IsClosed BOOL,
  theInvoiceId BIGINT DEFAULT 0,
  PRIMARY KEY (Id)
) ENGINE=MyISAM DEFAULT CHARSET=utf8mb4;

-- Accounting entries the upload writes for each invoice (Money.Insert, MoneyDet.insert).
CREATE TABLE IF NOT EXISTS money (
  MoneyId BIGINT AUTO_INCREMENT,
  MoneyType VARCHAR(20),
  MoneyString VARCHAR(300),
  MoneyDate DATETIME,
  MoneyInsertDate DATETIME,
  CurrId INT,
  CurrVal DOUBLE,
  MoneyUserId INT,
  TypeCNTR INT,
  MoneyNotes1 TEXT,
  MoneyNotes2 TEXT,
  MonayHand TEXT,
  MoneyPrjId BIGINT,
  FileId BIGINT,
  isActive CHAR(1),
  PRIMARY KEY (MoneyId)
) ENGINE=MyISAM DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS moneydet (
  MoneyId BIGINT,
  DetId BIGINT AUTO_INCREMENT,
  theAccountId VARCHAR(30),
  MoneyDetString VARCHAR(300),
  MoneyDetType VARCHAR(300) DEFAULT '',
  MoneyPos DOUBLE,
  MoneyNeg DOUBLE,
  Checks BIGINT,
  theInvoiceId BIGINT,
  PRIMARY KEY (MoneyId, DetId)
) ENGINE=MyISAM DEFAULT CHARSET=utf8mb4;

-- Options the receipt printing reads (RunPrinting.PrintCasher). InvoiceID-Base is the running
-- receipt number; Print-Decimal-Places holds the quantity|price|line-total formats.
INSERT IGNORE INTO systemoptions (OptionId, OptionDesc, OptionVal) VALUES
  ('HTTP-Port', 'Port of the files web server', '8080'),
  ('Items-Unit-Equivalent', 'Items have unit equivalents (Y/N)', 'N'),
  ('Touch-Orders-Zero-Number', 'Print 0 as the receipt number (Y/N)', 'N'),
  ('Print-Decimal-Places', 'Receipt number formats: quantity|price|line total', '0.##|0.00|0.00'),
  ('InvoiceID-Base', 'Last receipt number', '0'),
  ('Print-Footer-Note', 'Receipt footer note (C|, R| or L| then the text)', ''),
  ('Report-FontSize', 'Receipt font size in points', '9'),
  ('CashPhoneNumber', 'Phone number printed on the receipt', ''),
  ('Order-Show-AccName', 'Print the customer name: Y, then -id-id of accounts to hide', 'Y'),
  ('Order-Show-UserNum', 'Print the user number (Y/N)', 'N');

-- User 1, the user the print service works as.
INSERT IGNORE INTO users (UserId, theCategoryId, UserString) VALUES (1, 1, 'admin');

-- Invoice type names used in the accounting entry text.
INSERT IGNORE INTO words (WordId, LangId, WordString, type) VALUES
  ('Sell', 'ar', 'بيع', ''),
  ('Buy', 'ar', 'شراء', ''),
  ('ReturnSell', 'ar', 'مرتجع بيع', ''),
  ('ReturnBuy', 'ar', 'مرتجع شراء', '');

-- POS sale (POSFORM): prices, tax and discount types, projects, currencies and item types the
-- sale screen reads.
CREATE TABLE IF NOT EXISTS itemsprices (
  PriceListId BIGINT NOT NULL,
  ItemId VARCHAR(50) NOT NULL,
  SellPrice DOUBLE NOT NULL DEFAULT 0,
  BuyPrice DOUBLE NOT NULL DEFAULT 0,
  itemunit VARCHAR(50) NOT NULL DEFAULT '',
  Equation VARCHAR(100) NOT NULL DEFAULT '',
  PRIMARY KEY (PriceListId, ItemId, itemunit)
) DEFAULT CHARSET=utf8mb4;

-- TaxType / DiscountType: the enum's number; TaxValue / DiscountValue: a value or 'n%'.
CREATE TABLE IF NOT EXISTS taxes (
  TaxId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  TaxString VARCHAR(100) NOT NULL DEFAULT '',
  TaxType INT NOT NULL DEFAULT 0,
  TaxDesc VARCHAR(255) NOT NULL DEFAULT '',
  TaxValue VARCHAR(20) NOT NULL DEFAULT '0',
  AccountId VARCHAR(50) NOT NULL DEFAULT '',
  isActive CHAR(1) NOT NULL DEFAULT 'Y'
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS discounts (
  DiscountId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  DiscountString VARCHAR(100) NOT NULL DEFAULT '',
  DiscountType INT NOT NULL DEFAULT 0,
  DiscountDesc VARCHAR(255) NOT NULL DEFAULT '',
  DiscountValue VARCHAR(20) NOT NULL DEFAULT '0',
  BuyAccountId VARCHAR(50) NOT NULL DEFAULT '',
  SellAccountId VARCHAR(50) NOT NULL DEFAULT '',
  isActive CHAR(1) NOT NULL DEFAULT 'Y'
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS projects (
  ProjectId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ProjectString VARCHAR(255) NOT NULL DEFAULT '',
  ProjectDescription VARCHAR(255) NOT NULL DEFAULT '',
  ProjectAcc VARCHAR(50) NOT NULL DEFAULT '',
  isActive CHAR(1) NOT NULL DEFAULT 'Y'
) DEFAULT CHARSET=utf8mb4;
INSERT IGNORE INTO projects (ProjectId, ProjectString) VALUES (1, 'Main');

CREATE TABLE IF NOT EXISTS currency (
  CurrId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  CurrString VARCHAR(50) NOT NULL DEFAULT '',
  CurrVal DOUBLE NOT NULL DEFAULT 1
) DEFAULT CHARSET=utf8mb4;
INSERT IGNORE INTO currency (CurrId, CurrString, CurrVal) VALUES (1, 'Local', 1);

-- Item types of the 2024 screens: the enum member names as text.
CREATE TABLE IF NOT EXISTS itemstypes24 (
  ItemTypeId VARCHAR(50) NOT NULL PRIMARY KEY,
  ItemTypeString VARCHAR(100) NOT NULL DEFAULT '',
  Quantity VARCHAR(10) NOT NULL DEFAULT 'D2',
  Price VARCHAR(10) NOT NULL DEFAULT 'D2',
  Color VARCHAR(10) NOT NULL DEFAULT 'None',
  Size VARCHAR(10) NOT NULL DEFAULT 'None',
  Note VARCHAR(10) NOT NULL DEFAULT 'None',
  IDate VARCHAR(10) NOT NULL DEFAULT 'None',
  Bonus VARCHAR(10) NOT NULL DEFAULT 'None',
  Serial VARCHAR(10) NOT NULL DEFAULT 'None',
  SubItem VARCHAR(10) NOT NULL DEFAULT 'None',
  Dimention VARCHAR(10) NOT NULL DEFAULT 'None',
  OrderNum INT NOT NULL DEFAULT 0,
  isActive CHAR(1) NOT NULL DEFAULT 'Y'
) DEFAULT CHARSET=utf8mb4;
INSERT IGNORE INTO itemstypes24 (ItemTypeId, ItemTypeString) VALUES ('a_store', 'a_store');

-- ---------------------------------------------------------------------------------------------
-- GARDETIA: the tables its data classes read and write on the POS, invoice and start-up paths.

-- Kinds of account (AccountTypes.AllAccountType); 2 = parent account.
CREATE TABLE IF NOT EXISTS accounttypes (
  AccountTypeId INT NOT NULL PRIMARY KEY,
  AccountTypeString VARCHAR(100) NOT NULL DEFAULT '',
  Isemp CHAR(1) NOT NULL DEFAULT 'N'
) DEFAULT CHARSET=utf8mb4;

-- Last price of an item for an account (ItemsLastPrices).
CREATE TABLE IF NOT EXISTS itemslastprices (
  theAccountId VARCHAR(30) NOT NULL,
  theItemId VARCHAR(100) NOT NULL,
  Cost DOUBLE NOT NULL DEFAULT 0,
  Field1 DOUBLE NOT NULL DEFAULT 0,
  itemunit VARCHAR(50) NOT NULL DEFAULT '',
  PRIMARY KEY (theAccountId, theItemId, itemunit)
) DEFAULT CHARSET=utf8mb4;

-- Dated batches of items (ItemDate): pieces in and out per item and date.
CREATE TABLE IF NOT EXISTS itemdate (
  ItemId VARCHAR(100) NOT NULL,
  IDate DATE NOT NULL,
  INum DOUBLE NOT NULL DEFAULT 0,
  UsedINum DOUBLE NOT NULL DEFAULT 0,
  PRIMARY KEY (ItemId, IDate)
) DEFAULT CHARSET=utf8mb4;

-- Serial numbers on invoice lines (ItemSerialNew); LInvId/LDetId/RefId point at the source row.
CREATE TABLE IF NOT EXISTS itemserialnew (
  SerialId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  SerialString VARCHAR(300) NOT NULL DEFAULT '',
  InvId BIGINT NOT NULL DEFAULT 0,
  DetId INT NOT NULL DEFAULT 0,
  ItemId VARCHAR(100) NOT NULL DEFAULT '',
  Quantity DECIMAL(30,6) NOT NULL DEFAULT 0,
  InvType VARCHAR(20) NOT NULL DEFAULT '',
  EndDate DATE,
  LInvId BIGINT NOT NULL DEFAULT 0,
  LDetId INT NOT NULL DEFAULT 0,
  RefId BIGINT NOT NULL DEFAULT 0,
  KEY (InvId),
  KEY (SerialString)
) DEFAULT CHARSET=utf8mb4;

-- Extra costs of making an item (ItemAccounts).
CREATE TABLE IF NOT EXISTS itemaccounts (
  Id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ItemId VARCHAR(100) NOT NULL DEFAULT '',
  AccountId VARCHAR(30) NOT NULL DEFAULT '',
  ItemPrice DOUBLE NOT NULL DEFAULT 0
) DEFAULT CHARSET=utf8mb4;

-- Options of Android profiles (AndroidSystemOptions).
CREATE TABLE IF NOT EXISTS androidsystemoptions (
  OptionId VARCHAR(100) NOT NULL,
  ProfileID VARCHAR(30) NOT NULL,
  OptionVal TEXT,
  PRIMARY KEY (OptionId, ProfileID)
) DEFAULT CHARSET=utf8mb4;

-- Cheques of money vouchers (Check; written and read by column position). MoneyId is the
-- voucher's id * 10 + 1 or 2.
CREATE TABLE IF NOT EXISTS checksdet (
  CheckId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  MoneyId BIGINT NOT NULL DEFAULT 0,
  Status VARCHAR(20) NOT NULL DEFAULT '',
  CheckDate DATE,
  CheckValue DOUBLE NOT NULL DEFAULT 0,
  ChID VARCHAR(100) NOT NULL DEFAULT '',
  BankId INT NOT NULL DEFAULT 0,
  CheckString VARCHAR(300) NOT NULL DEFAULT '',
  CheckNote TEXT,
  CheckBack VARCHAR(300) NOT NULL DEFAULT '',
  BranchBank VARCHAR(100) NOT NULL DEFAULT '',
  Returned VARCHAR(10) NOT NULL DEFAULT '',
  AccountOwnerNo VARCHAR(100) NOT NULL DEFAULT '',
  RefId BIGINT NOT NULL DEFAULT 0,
  KEY (MoneyId)
) DEFAULT CHARSET=utf8mb4;

-- Commission count of cheques per money voucher (Check.UpdateCommissionCounter).
CREATE TABLE IF NOT EXISTS checkscommission (
  CheckId BIGINT NOT NULL,
  MoneyId BIGINT NOT NULL,
  Counter INT NOT NULL DEFAULT 0,
  PRIMARY KEY (CheckId, MoneyId)
) DEFAULT CHARSET=utf8mb4;

-- Privileges of each user category (Privileges.fillPrivilegesTable).
CREATE TABLE IF NOT EXISTS privileges (
  PrivilegeId VARCHAR(100) NOT NULL,
  theCategoryId BIGINT NOT NULL,
  PrivilegeVal VARCHAR(10) NOT NULL DEFAULT 'F',
  PrivilegeDesc VARCHAR(255) NOT NULL DEFAULT '',
  PRIMARY KEY (PrivilegeId, theCategoryId)
) DEFAULT CHARSET=utf8mb4;

-- Options GARDETIA reads at start (StaticVars.InitializeVar) and on the POS path.
INSERT IGNORE INTO systemoptions (OptionId, OptionDesc, OptionVal) VALUES
  ('Item-Searcher-Width', 'Width of the item searcher, percent of the line', '25'),
  ('Enable-Shipment-Order', 'Shipment orders (Y/N)', 'N'),
  ('Invoice-Multiple-Stores', 'Several stores in one invoice (Y/N)', 'N'),
  ('Invoice-Allow-InOut', 'In and out lines in one invoice (Y/N)', 'N'),
  ('Order-Status-Date', 'Order status dates (Y/N)', 'N'),
  ('Orders-Show-Stores', 'Show the stores box (Y/N)', 'N'),
  ('Return-Item-Invoice-Allow', 'Return items without their invoice (Y/N)', 'Y'),
  ('BARCODE-Not-Found-Alarm', 'Sound when a barcode is not found (Y/N)', 'N'),
  ('Enable-Spec-Shoes-Barcode', 'Shoes barcodes: Y-digits or N', 'N'),
  ('Account-Gold', 'Gold accounts (Y/N)', 'N'),
  ('Invoice-Shoes-Map-Barcode', 'Shoes map barcodes (Y/N)', 'N'),
  ('2024-Item-Cost', 'Item cost shown on the POS', ''),
  ('isActive-Projects', 'Projects (Y/N)', 'N'),
  ('2024-Zero-Quantity', 'Allow zero quantity lines (Y/N)', 'N'),
  ('2024-Cost-Panel', 'Cost panel fields, separated by |', ''),
  ('3rod-More-Than-One-Item', 'Offers on more than one item (Y/N)', 'N'),
  ('Show-Offer-Price', 'Show the offer price (Y/N)', 'N'),
  ('Decimal-Places', 'Decimal places of amounts', '2'),
  ('Searcher-Speed-Threshold', 'Milliseconds between keys that mark a barcode scanner', '50'),
  ('Aluminum-Round', 'Rounding of aluminium lengths, percent', '0'),
  ('Print-Without-Save', 'Print an invoice without saving it (Y/N)', 'N'),
  ('Commission-Sys', 'Cheque commissions (Y/N)', 'N'),
  ('Accounts-Default-ID', 'Parent of accounts added from a searcher', '1'),
  ('Items-Default-ID', 'Parent of items added from a searcher', '0'),
  ('Android-GetData-InMonth', 'Months of data sent to Android', '1');

-- The account types.
INSERT IGNORE INTO accounttypes (AccountTypeId, AccountTypeString, Isemp) VALUES (1, 'حساب', 'N'), (2, 'حساب رئيسي', 'N');

-- Privileges of user 1's category.
INSERT IGNORE INTO privileges (PrivilegeId, theCategoryId, PrivilegeVal, PrivilegeDesc) VALUES
  ('Closing-Invoices', 1, 'T', 'Close invoices (cost linking)'),
  ('Invoice-Item-Cost', 1, 'T', 'See item costs on invoices'),
  ('Sell-Price-Unlimited', 1, 'T', 'Sell below the minimum price'),
  ('Edit-Item', 1, 'T', 'Edit items'),
  ('Add-Account', 1, 'T', 'Add accounts from a searcher'),
  ('Prices-SeeSell', 1, 'T', 'See sell prices'),
  ('Prices-SeeBuy', 1, 'T', 'See buy prices'),
  ('Prices-SeeMachine', 1, 'T', 'See machine prices'),
  ('Orders-SeeAll', 1, 'T', 'See all orders'),
  ('Orders-SeeSell', 1, 'T', 'See sell orders'),
  ('Orders-SeeBuy', 1, 'T', 'See buy orders'),
  ('Invoices-SeeSell', 1, 'T', 'See sell invoices'),
  ('Invoices-SeeBuy', 1, 'T', 'See buy invoices'),
  ('Invoices-SeeReturnSell', 1, 'T', 'See sell return invoices'),
  ('Invoices-SeeReturnBuy', 1, 'T', 'See buy return invoices'),
  ('Invoices-SeeMachine', 1, 'T', 'See machine invoices');

-- POS buttons (POSButtons.LoadButtons → PosButtonsUi.Build): Action and Hotkey hold enum names;
-- ItemId names an item, or for ItemsList a 'c_cont' category whose items ItemsListPanel shows.
CREATE TABLE IF NOT EXISTS posbuttons (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  `Text` VARCHAR(300) NOT NULL DEFAULT '',
  `Row` INT NOT NULL DEFAULT 0,
  `Col` INT NOT NULL DEFAULT 0,
  ColSpan INT NOT NULL DEFAULT 1,
  RowSpan INT NOT NULL DEFAULT 1,
  Action VARCHAR(50) NOT NULL DEFAULT 'NONE',
  Hotkey VARCHAR(30) NOT NULL DEFAULT 'None',
  ItemId VARCHAR(30) NOT NULL DEFAULT '',
  IsActive TINYINT(1) NOT NULL DEFAULT 1
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Item categories (ItemsTypes; ItemsListPanel joins items to it).
CREATE TABLE IF NOT EXISTS itemstypes (
  ItemTypeId VARCHAR(50) NOT NULL PRIMARY KEY,
  ItemTypeString VARCHAR(100) NOT NULL DEFAULT '',
  Tag1 CHAR(1) NOT NULL DEFAULT '2',
  Tag2 CHAR(1) NOT NULL DEFAULT '2',
  Tag3 CHAR(1) NOT NULL DEFAULT '2',
  Tag4 CHAR(1) NOT NULL DEFAULT '2',
  OrderNum INT NOT NULL DEFAULT 1,
  isActive CHAR(1) NOT NULL DEFAULT 'Y'
) DEFAULT CHARSET=utf8mb4;
INSERT IGNORE INTO itemstypes (ItemTypeId, ItemTypeString) VALUES ('a_store', 'a_store'), ('c_cont', 'c_cont');

-- Cost links of invoice lines (CostsDet): each sold line's quantity and cost, and the bought line
-- (relatedInvoiceId, relatedDetId) it was costed from.
CREATE TABLE IF NOT EXISTS costsdet (
  theInvoiceId BIGINT NOT NULL,
  DetId INT NOT NULL,
  Quantity DOUBLE NOT NULL DEFAULT 0,
  Cost DOUBLE NOT NULL DEFAULT 0,
  Price DOUBLE NOT NULL DEFAULT 0,
  theItemId VARCHAR(100),
  relatedDetId INT NOT NULL DEFAULT 0,
  relatedInvoiceId BIGINT NOT NULL DEFAULT 0,
  KEY (theInvoiceId, DetId)
) DEFAULT CHARSET=utf8mb4;

-- Items whose last price is kept per account (ItemLastPriceManage).
CREATE TABLE IF NOT EXISTS itemlastpricemanage (
  theItemId VARCHAR(100) NOT NULL PRIMARY KEY,
  isActive BOOL NOT NULL DEFAULT FALSE
) DEFAULT CHARSET=utf8mb4;

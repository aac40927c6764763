-- Schema of the local database CalsaNex2015 (and its server copy): the tables and columns the
-- programs' jobs read and write, plus the rows they need to start (options, user 1, privileges,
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

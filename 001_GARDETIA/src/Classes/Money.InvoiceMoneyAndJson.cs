/*
 * Builds a JSON fragment of money records whose MoneyDate is later than a given sync time, deletes
 * two kinds of invoice detail rows, escapes text for JSON and holds the table's creation SQL.
 * GetMoney reads rows through the shared MySQLClass.cmd1 command and writes each row as an object.
 * String fields pass through JsonEsc and numeric fields through JsonNum. It also returns the row
 * ids through its ref parameter. Both database methods set CommandText on that shared command just
 * before executing it, and show errors in a message box instead of throwing.
 */
using System;
using System.Windows.Forms;
using GARDETIA.Classes.Database;

namespace GARDETIA.Classes {
    public partial class Money : ICloneable {

        /// <summary>
        /// ids is cleared on entry and comes back as a comma-separated list of the MoneyId values
        /// written to the JSON, in the same order.
        /// </summary>
        public static string GetMoney(DateTime LastDateSync, string progid, ref string ids)
        {
            MySQLClass.cmd1.CommandText = "SELECT money.*, theaccountid FROM money join moneydet on moneydet.moneyid = money.moneyid where detid = 1 and monayhand != '$$$' and MoneyDate > '" + LastDateSync.ToString("yyyy-MM-dd HH:mm:ss") + "' ORDER BY money.moneyid";
            MySql.Data.MySqlClient.MySqlDataReader Con = null;
            string MoneyStr = "";
            ids = "";
            try
            {
                Con = MySQLClass.cmd1.ExecuteReader();
                while (Con.Read()) {
                    // MoneyId is emitted unquoted, so the JSON treats it as a number.
                    ids += Con.GetValue<string>(Con.GetOrdinal("MoneyId")) + ",";
                    MoneyStr += "{\"MoneyId\":" + Con.GetValue<string>(Con.GetOrdinal("MoneyId")) + ",";
                    MoneyStr += "\"MoneyType\":\"" + JsonEsc(Con.GetValue<string>(Con.GetOrdinal("MoneyType"))) + "\",";
                    MoneyStr += "\"MoneyString\":\"" + JsonEsc(Con.GetValue<string>(Con.GetOrdinal("MoneyString"))) + "\",";
                    MoneyStr += "\"MoneyDate\":\"" + Con.GetDateTime(Con.GetOrdinal("MoneyDate")).ToString("yyyy-MM-dd HH:mm:ss") + "\",";
                    MoneyStr += "\"MoneyInsertDate\":\"" + Con.GetDateTime(Con.GetOrdinal("MoneyInsertDate")).ToString("yyyy-MM-dd HH:mm:ss") + "\",";
                    MoneyStr += "\"CurrId\":" + JsonNum(Con, "CurrId") + ",";
                    MoneyStr += "\"CurrVal\":" + JsonNum(Con, "CurrVal") + ",";
                    MoneyStr += "\"MoneyUserId\":" + JsonNum(Con, "MoneyUserId") + ",";
                    MoneyStr += "\"TypeCNTR\":" + JsonNum(Con, "TypeCNTR") + ",";
                    MoneyStr += "\"MoneyNotes1\":\"" + JsonEsc(Con.GetValue<string>(Con.GetOrdinal("MoneyNotes1"))) + "\",";
                    MoneyStr += "\"MoneyNotes2\":\"" + JsonEsc(Con.GetValue<string>(Con.GetOrdinal("MoneyNotes2"))) + "\",";
                    // The stored MonayHand value is not copied; every exported row carries progid
                    // wrapped in dollar signs instead.
                    MoneyStr += "\"MonayHand\":\"" + "$" + progid + "$" + "\",";
                    MoneyStr += "\"MoneyPrjId\":" + JsonNum(Con, "MoneyPrjId") + ",";
                    MoneyStr += "\"FileId\":" + JsonNum(Con, "FileId") + ",";
                    MoneyStr += "\"isActive\":\"" + JsonEsc(Con.GetValue<string>(Con.GetOrdinal("isActive"))) + "\",";
                    // Each object ends with a comma, and the last one is stripped once the loop
                    // ends.
                    MoneyStr += "\"theAccountId\":\"" + JsonEsc(Con.GetValue<string>(Con.GetOrdinal("theaccountid"))) + "\"},";
                }
            }
            catch (Exception ex)
            {
                // Rows read before a failure stay in MoneyStr and ids, so a partial result is
                // still returned.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (Con != null)
                {
                    Con.Close();
                }
            }

            if (!string.IsNullOrWhiteSpace(ids))
            {
                // Drops the trailing comma; rows 5 and 7 give "5,7," and then "5,7".
                ids = ids.Substring(0, ids.Length - 1);
            }
            MoneyStr = MoneyStr.Trim();
            if (!string.IsNullOrWhiteSpace(MoneyStr))
            {
                MoneyStr = MoneyStr.Substring(0, MoneyStr.Length - 1);
            }
            // With no rows this gives {"Money":[]}, and the text always ends with a comma after
            // the closing brace.
            MoneyStr = "{\"Money\":[" + MoneyStr + "]},";
            return MoneyStr;
        }

        public static void deleteDofaaFromInvoice(string invoiceID) {
            try {
                MySQLClass.cmd1.CommandText = "DELETE FROM moneydet WHERE (moneydettype ='dofaaAcc' OR moneydettype ='dofaaBox') AND theinvoiceid = @invoiceID ;";
                // cmd1 is shared, so earlier parameters are cleared before this query's single
                // parameter is added.
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@invoiceID", invoiceID);
                MySQLClass.cmd1.ExecuteNonQuery();
            } catch (Exception ex) {
                MessageBox.Show(ex.Message);
            }
        }

        internal static string JsonEsc(string s) {
            if (s == null) return "";
            var sb = new System.Text.StringBuilder();
            foreach (char c in s) {
                switch (c) {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        private static string JsonNum(MySql.Data.MySqlClient.MySqlDataReader r, string col) {
            int i = r.GetOrdinal(col);
            // A database NULL becomes the JSON literal null, and any other value is inserted as
            // its raw text without quotes.
            return r.IsDBNull(i) ? "null" : r.GetValue<string>(i);
        }

        /// <summary>
        /// Defines the table GetMoney reads; theAccountId in the output comes from the moneydet
        /// join, not from this table.
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS Money (MoneyId BIGINT AUTO_INCREMENT,MoneyType VARCHAR(20),MoneyString VARCHAR(300),MoneyDate DateTime,MoneyInsertDate DateTime,CurrId INT,CurrVal DOUBLE,MoneyUserId INT,TypeCNTR INT,MoneyNotes1 text,MoneyNotes2 text,MonayHand text,MoneyPrjId BIGINT,FileId BIGINT,isActive CHAR(1),PRIMARY KEY(MoneyId)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";
    }
}

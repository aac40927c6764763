/*
 * Reads and writes the money table: it holds the table's create statement, a word search over
 * moneynotes1, loading of salary-linked records with their details, a flat comma-separated export,
 * a lookup from an invoice to its cash record, two JSON builders for syncing rows newer than a
 * date, and a delete of down-payment detail rows. Each querying method, except GetMoneyList when
 * given its own cmd, overwrites MySQLClass.Localcmd.CommandText before running. Calls must
 * therefore not overlap, and any reader opened on that command must be closed before the next
 * query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using CydeLio.Classes.Database;
using CydeLio.Global;
using MySql.Data.MySqlClient;

namespace CydeLio.Classes
{
    public partial class Money : ICloneable
    {

        /// <summary>
        /// The column order here is the order m.* returns, which RetreiveListEmpSalaryMoney relies
        /// on when it reads fields by position.
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS Money " +
                                       "(MoneyId BIGINT AUTO_INCREMENT," +
                                       "MoneyType VARCHAR(20)," +
                                       "MoneyString VARCHAR(300)," +
                                       "MoneyDate DateTime," +
                                       "MoneyInsertDate DateTime," +
                                       "CurrId INT," +
                                       "CurrVal DOUBLE," +
                                       "MoneyUserId INT," +
                                       "TypeCNTR INT," +
                                       "MoneyNotes1 text," +
                                       "MoneyNotes2 text," +
                                       "MonayHand text," +
                                       "MoneyPrjId BIGINT," +
                                       "FileId BIGINT," +
                                       "isActive CHAR(1)," +
                                       "PRIMARY KEY(MoneyId)" +
                                       ") ENGINE=MyISAM DEFAULT CHARSET=utf8;";


        /// <summary>
        /// Returns MoneyId and a display text for rows of type MoneyIn, MoneyOut or matching
        /// invoice whose moneynotes1 matches every word of SearchStr. Limit, when not blank, is
        /// appended as a clause, e.g. "20" gives " LIMIT 20".
        /// </summary>
        public static DataTable MoneySearcher(string SearchStr, string Limit = "")
        {

            if (!string.IsNullOrWhiteSpace(Limit))
            {
                Limit = " LIMIT " + Limit;
            }
            // Repeated spaces leave empty entries in the split, which the check below skips.
            var wordsTable = SearchStr.Split(' ');
            SearchStr = "";
            var columnName = "moneynotes1";

            var SearchStrStringMayContainNull = "";

          

            for (var i = 0; i < wordsTable.Length; i++)
            {
                if (!wordsTable[i].Equals(""))
                {
                    // Each word is rewritten by StringChangeUsingREGEXP before escaping, and a
                    // word it turns blank adds no condition.
                    SearchStrStringMayContainNull = FunctionsClass.StringChangeUsingREGEXP(wordsTable[i]);
                    if (!string.IsNullOrWhiteSpace(SearchStrStringMayContainNull))
                    {
                        // Conditions end with "and ", so the type condition in the query completes
                        // the last one; for rewritten words A and B the text is " moneynotes1 like
                        // 'A' and  moneynotes1 like 'B' and ".
                        SearchStr += " " + columnName + " like '" + MySqlHelper.EscapeString(SearchStrStringMayContainNull) + "' and ";
                    }
                }
            }

            if (!SearchStr.Trim().Equals(""))
            {
                // The display column appends " رقم " and typecntr when moneystring contains the
                // given word; otherwise it is moneystring alone.
                MySQLClass.Localcmd.CommandText = " SELECT MoneyId,CONCAT(moneystring,IF(moneystring LIKE '%سند%',CONCAT(' رقم ',typecntr),''))  FROM money  WHERE " + SearchStr +
                                                  " (moneytype = 'MoneyIn' || moneytype = 'MoneyOut' || moneytype LIKE 'Invoice%')" + Limit + "; ";
            }
            else
            {
                // With no usable word only the type filter remains.
                MySQLClass.Localcmd.CommandText = " SELECT MoneyId,CONCAT(moneystring,IF(moneystring LIKE '%سند%',CONCAT(' رقم ',typecntr),''))  FROM money  WHERE (moneytype = 'MoneyIn' || moneytype = 'MoneyOut' || moneytype LIKE 'Invoice%') " + Limit;
            }


            // The whole command, search words and type literals included, is lowercased, every
            // "like" becomes REGEXP and every % is dropped, so all the LIKE tests run as
            // regular-expression matches; e.g. moneytype LIKE 'Invoice%' becomes moneytype regexp
            // 'invoice', which matches any type containing that text.
            MySQLClass.Localcmd.CommandText = MySQLClass.Localcmd.CommandText.ToLower().Replace("like", "REGEXP").Replace(@"%", "");

            var dt = new DataTable();
            var da = new MySqlDataAdapter(MySQLClass.Localcmd);
            da.Fill(dt);

            return dt;
        }


        /// <summary>
        /// Loads every EmpSalary money row whose fileid equals EmpSalId and has a matching
        /// EmployeesSalaries id, then fills each one's MoneyDetailList from moneydet. A
        /// MySqlException is swallowed, and the records read so far are returned, possibly none.
        /// </summary>
        public static List<Money> RetreiveListEmpSalaryMoney(string EmpSalId)
        {
            var moneyLst = new List<Money>();
            MySqlDataReader dataReader = null;
            try
            {
                MySQLClass.Localcmd.CommandText = "SELECT m.*  FROM money AS m " +
                                                  " JOIN EmployeesSalaries AS emps ON emps.id = m.fileid " +
                                                  $" Where moneytype = '{Enums.MoneyType.EmpSalary}' AND fileid = '{MySqlHelper.EscapeString(EmpSalId ?? "")}';";

                dataReader = MySQLClass.Localcmd.ExecuteReader();
                while (dataReader.Read())
                {
                    var money = new Money();
                    // ss walks the columns in the create-statement order, so positions 0 to 13 map
                    // to MoneyId through FileId; isActive is not read.
                    var ss = 0;
                    money.MoneyId = dataReader.GetInt64(ss++);
                    money.MoneyType = dataReader.GetValue<string>(ss++);
                    money.MoneyString = dataReader.GetValue<string>(ss++);
                    money.MoneyDate = dataReader.GetDateTime(ss++);
                    money.MoneyInsertDate = dataReader.GetDateTime(ss++);
                    money.CurrId = dataReader.GetInt32(ss++);
                    money.CurrVal = dataReader.GetDouble(ss++);
                    money.MoneyUserId = dataReader.GetInt32(ss++);
                    money.TypeCNTR = dataReader.GetInt32(ss++);
                    money.MoneyNotes1 = dataReader.GetValue<string>(ss++);
                    money.MoneyNotes2 = dataReader.GetValue<string>(ss++);
                    money.MoneyHand = dataReader.GetValue<string>(ss++);
                    money.MoneyPrjId = dataReader.GetInt64(ss++);
                    money.FileId = dataReader.GetInt64(ss++);
                    moneyLst.Add(money);
                }
                // The reader is closed before the detail loop because retreiveMoneyDetList is
                // given the same Localcmd, and a MySQL connection allows only one open reader.
                dataReader.Close();

                for (var y = 0; y < moneyLst.Count; y++)
                {
                    moneyLst[y].MoneyDetailList = moneyLst[y].retreiveMoneyDetList(MySQLClass.Localcmd, "moneydet");
                }
            }
            catch (MySqlException)
            {
            }
            finally
            {
                // Closes the reader when an exception skipped the Close inside the try.
                if(dataReader != null)
                {
                    dataReader.Close();
                }
             
            }

            return moneyLst;
        }



        /// <summary>
        /// export main data
        /// </summary>
        public static string ExportMoney(string Ids)
        {
            if (string.IsNullOrWhiteSpace(Ids))
            {
                return "";
            }

            // Each comma-separated part is trimmed and kept only if it parses as a long, then
            // written back from the number. So "5, x,7" yields the IN list 5,7, and a list with no
            // valid number returns an empty string.
            var safeIds = new List<string>();
            foreach (var id in Ids.Split(','))
            {
                long parsedId;
                if (long.TryParse(id.Trim(), out parsedId))
                {
                    safeIds.Add(parsedId.ToString());
                }
            }
            if (safeIds.Count == 0)
            {
                return "";
            }

            var rows = "";
            // Dates are formatted as yyyy-MM-dd HH:mm:ss, every * in both notes columns is
            // replaced by $$*&, and rows come newest MoneyId first.
            MySQLClass.Localcmd.CommandText = "SELECT moneyid,moneytype,moneystring,DATE_FORMAT(m.MoneyDate, '%Y-%m-%d %H:%i:%s'),DATE_FORMAT(m.Moneyinsertdate, '%Y-%m-%d %H:%i:%s'), currid,currval,moneyuserid,typecntr,REPLACE(moneynotes1,'*','$$*&'),REPLACE(moneynotes2,'*','$$*&'),monayhand,moneyprjid,fileid,isactive " + Environment.NewLine +
                                              " FROM money AS m " + Environment.NewLine +
                                              " WHERE  m.moneyid IN (" + string.Join(",", safeIds) + ") " + Environment.NewLine +
                                              @" ORDER BY m.MoneyId DESC;";

            var dataReader = MySQLClass.Localcmd.ExecuteReader();

            while (dataReader.Read())
            {
                // Each row adds columns 0 to 12 and 14, each followed by a comma, with no
                // separator between rows, so every record contributes 14 values without fileid;
                // two records give 28 values in one string.
                rows += dataReader.GetValue<string>(0) + @",";
                rows += dataReader.GetValue<string>(1) + @",";
                rows += dataReader.GetValue<string>(2) + @",";
                rows += dataReader.GetValue<string>(3) + @",";
                rows += dataReader.GetValue<string>(4) + @",";
                rows += dataReader.GetValue<string>(5) + @",";
                rows += dataReader.GetValue<string>(6) + @",";
                rows += dataReader.GetValue<string>(7) + @",";
                rows += dataReader.GetValue<string>(8) + @",";
                rows += dataReader.GetValue<string>(9) + @",";
                rows += dataReader.GetValue<string>(10) + @",";
                rows += dataReader.GetValue<string>(11) + @",";
                rows += dataReader.GetValue<string>(12) + @",";
                rows += dataReader.GetValue<string>(14) + @",";
            }

            if (!rows.Equals(""))
            {
                // Drops the comma after the last value.
                rows = rows.Substring(0, rows.Length - 1);
            }
            dataReader.Close();
            return rows;
        }


        /// <summary>
        /// Returns the MoneyId of a MoneyIn or MoneyOut record with a moneydet row pointing at
        /// invoiceID, or 0 when invoiceID is 0, nothing matches or a MySqlException occurs; LIMIT 1
        /// means at most one row is read.
        /// </summary>
        public static long getInOutIdFromInvoice(long invoiceID)
        {
            long id = 0;
            if (invoiceID == 0)
            {
                return 0;
            }

            MySqlDataReader dataReader = null;
            try
            {
                MySQLClass.Localcmd.CommandText = @"SELECT DISTINCT m.moneyid FROM money m " +
                                                  $@" JOIN moneydet AS mdet ON m.moneyid = mdet.moneyid WHERE mdet.theinvoiceid = '{invoiceID}' " +
                                                  @" AND (m.moneytype = 'MoneyIn' OR m.moneytype = 'MoneyOut') LIMIT 1;";
                dataReader = MySQLClass.Localcmd.ExecuteReader();

                while (dataReader.Read())
                {
                    id = dataReader.GetInt64(0);
                }
                dataReader.Close();
            }
            catch (MySqlException)
            {
            }
            finally
            {
                if(dataReader != null)
                {
                    dataReader.Close();
                }
              
            }
            return id;
        }
      
        /// <summary>
        /// return Row : [MoneyId , money json]
        /// </summary>
        public static Dictionary<string, string> GetMoneyList(DateTime LastDateSync, string progid, ref string ids, string key = "@", MySqlCommand cmd = null)
        {
            // Without a caller's command the shared Localcmd is used and its CommandText
            // overwritten.
            if (cmd == null)
            {
                cmd = MySQLClass.Localcmd;
            }
            Dictionary<string, string> return1 = new Dictionary<string, string>();

            // A joined detail is kept when it has a nonzero theinvoiceid and moneydettype '1', or
            // a zero theinvoiceid and detid 1; theaccountid comes from that detail. Rows whose
            // monayhand is the key three times are excluded, so the default "@" excludes "@@@",
            // and only MoneyDate strictly after LastDateSync passes.
            cmd.CommandText = " SELECT money.*, theaccountid FROM money join moneydet on moneydet.moneyid = money.moneyid  WHERE IF(theinvoiceid != 0 ,moneydettype = '1', detid = 1) "
                              + " AND monayhand != '" + MySqlHelper.EscapeString(key + key + key) + @"' and MoneyDate > '" + LastDateSync.ToString("yyyy-MM-dd HH:mm:ss")
                              + "'  ORDER BY money.moneyid";

            MySqlDataReader dataReader = null;
            string jo = "";

            // ids is reset and rebuilt as a comma list of the MoneyIds read, with the trailing
            // comma removed after the loop.
            ids = "";
            try
            {
                dataReader = cmd.ExecuteReader();
                while (dataReader.Read())
                {
                    ids += dataReader.GetValue<string>(dataReader.GetOrdinal("MoneyId")) + ",";
                    // Free-text field values are JSON-escaped. MonayHand is replaced
                    // by key+progid+key, which marks this program as the source.
                    jo = "{\"MoneyId\":" + dataReader.GetValue<string>(dataReader.GetOrdinal("MoneyId")) + @",""MoneyType"":""" + dataReader.GetValue<string>(dataReader.GetOrdinal("MoneyType")) +
                         @""",""MoneyString"":""" + JsonEsc(dataReader.GetValue<string>(dataReader.GetOrdinal("MoneyString"))) + @""",""MoneyDate"":""" + dataReader.GetDateTime(dataReader.GetOrdinal("MoneyDate")).ToString("yyyy-MM-dd HH:mm:ss") +
                         @""",""MoneyInsertDate"":""" + dataReader.GetDateTime(dataReader.GetOrdinal("MoneyInsertDate")).ToString("yyyy-MM-dd HH:mm:ss") + @""",""CurrId"":" + dataReader.GetValue<string>(dataReader.GetOrdinal("CurrId")) +
                         ",\"CurrVal\":" + dataReader.GetValue<string>(dataReader.GetOrdinal("CurrVal")) + ",\"MoneyUserId\":" + dataReader.GetValue<string>(dataReader.GetOrdinal("MoneyUserId")) +
                         ",\"TypeCNTR\":" + dataReader.GetValue<string>(dataReader.GetOrdinal("TypeCNTR")) + @",""MoneyNotes1"":""" + JsonEsc(dataReader.GetValue<string>(dataReader.GetOrdinal("MoneyNotes1"))) +
                         @""",""MoneyNotes2"":""" + JsonEsc(dataReader.GetValue<string>(dataReader.GetOrdinal("MoneyNotes2"))) + @""",""MonayHand"":""" + key + progid + key + @""",""MoneyPrjId"":" + dataReader.GetValue<string>(dataReader.GetOrdinal("MoneyPrjId")) +
                         @",""FileId"":" + dataReader.GetValue<string>(dataReader.GetOrdinal("FileId")) + @",""isActive"":""" + dataReader.GetValue<string>(dataReader.GetOrdinal("isActive")) + @""",""theAccountId"":""" + dataReader.GetValue<string>(dataReader.GetOrdinal("theaccountid")) + @"""}";
                    // Add throws on a MoneyId already present, e.g. when two details of one record
                    // pass the filter. The catch then shows the message and ends the loop, leaving
                    // that id in ids but not in the dictionary.
                    return1.Add(dataReader.GetValue<string>(dataReader.GetOrdinal("MoneyId")), jo);
                }
            }
            catch (Exception ex)
            {
                // A failure is shown to the user, and the rows read before it are still returned.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
            if (!string.IsNullOrWhiteSpace(ids))
            {
                ids = ids.Substring(0, ids.Length - 1);
            }

            return return1;

        }

        /// <summary>
        /// Like GetMoneyList with key "$" (same $$$ exclusion and $progid$ marker), but it filters
        /// only on detid = 1 and returns one string of JSON objects wrapped as {"Money":[...]}
        /// followed by a comma.
        /// </summary>
        public static string GetMoney(DateTime LastDateSync, string progid, ref string ids)
        {
            MySQLClass.Localcmd.CommandText = "SELECT money.*, theaccountid FROM money join moneydet on moneydet.moneyid = money.moneyid where detid = 1 and monayhand != '$$$' and MoneyDate > '" +
                                              LastDateSync.ToString("yyyy-MM-dd HH:mm:ss") + "' ORDER BY money.moneyid";
            MySqlDataReader dataReader = null;
            string retValueString = "";
            ids = "";
            try
            {
                dataReader = MySQLClass.Localcmd.ExecuteReader();
                while (dataReader.Read())
                {
                    ids += dataReader.GetValue<string>(dataReader.GetOrdinal("MoneyId")) + @",";
                    // Numeric fields go through JsonNum, so NULL becomes a bare null; text fields
                    // go through JsonEsc, and each object ends with a comma.
                    retValueString += "{\"MoneyId\":" + dataReader.GetValue<string>(dataReader.GetOrdinal("MoneyId")) + @",""MoneyType"":""" + JsonEsc(dataReader.GetValue<string>(dataReader.GetOrdinal("MoneyType"))) +
                                      @""",""MoneyString"":""" + JsonEsc(dataReader.GetValue<string>(dataReader.GetOrdinal("MoneyString"))) + @""",""MoneyDate"":""" + dataReader.GetDateTime(dataReader.GetOrdinal("MoneyDate")).ToString("yyyy-MM-dd HH:mm:ss") +
                                      @""",""MoneyInsertDate"":""" + dataReader.GetDateTime(dataReader.GetOrdinal("MoneyInsertDate")).ToString("yyyy-MM-dd HH:mm:ss") + @""",""CurrId"":" + JsonNum(dataReader, "CurrId") +
                                      ",\"CurrVal\":" + JsonNum(dataReader, "CurrVal") + ",\"MoneyUserId\":" + JsonNum(dataReader, "MoneyUserId") +
                                      ",\"TypeCNTR\":" + JsonNum(dataReader, "TypeCNTR") + @",""MoneyNotes1"":""" + JsonEsc(dataReader.GetValue<string>(dataReader.GetOrdinal("MoneyNotes1"))) +
                                      @""",""MoneyNotes2"":""" + JsonEsc(dataReader.GetValue<string>(dataReader.GetOrdinal("MoneyNotes2"))) + @""",""MonayHand"":""$" + progid + @"$""" +
                                      ",\"MoneyPrjId\":" + JsonNum(dataReader, "MoneyPrjId") + ",\"FileId\":" + JsonNum(dataReader, "FileId") + ",\"isActive\":\"" +
                                      JsonEsc(dataReader.GetValue<string>(dataReader.GetOrdinal("isActive"))) + "\",\"theAccountId\":\"" + JsonEsc(dataReader.GetValue<string>(dataReader.GetOrdinal("theaccountid"))) + "\"},";
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if(dataReader != null)
                {
                    dataReader.Close();
                }
                
            }
            if (!string.IsNullOrWhiteSpace(ids))
            {
                ids = ids.Substring(0, ids.Length - 1);
            }

            retValueString = retValueString.Trim();
            // Removes the comma after the last object; with no rows the result becomes
            // {"Money":[]},.
            if (!string.IsNullOrWhiteSpace(retValueString))
            {
                retValueString = retValueString.Substring(0, retValueString.Length - 1);
            }


            // The wrapper keeps its own trailing comma, so one row gives {"Money":[{...}]},.
            retValueString = "{\"Money\":[" + retValueString + "]},";
            return retValueString;
        }
   
        /// <summary>
        /// Removes only the down-payment detail lines of the invoice, from both the account and the
        /// cash box. An error is shown in a message box.
        /// </summary>
        public static void deleteDofaaFromInvoice(string invoiceID)
        {
            try
            {
                // A null invoiceID is treated as an empty string before escaping.
                MySQLClass.Localcmd.CommandText = "DELETE FROM moneydet WHERE (moneydettype ='dofaaAcc' OR moneydettype ='dofaaBox') AND theinvoiceid = '" + MySqlHelper.EscapeString(invoiceID ?? "") + "' ;";
                        
                MySQLClass.Localcmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // A failure is shown in a message box and the method returns normally.
                MessageBox.Show(ex.Message);
            }
           
        }

        internal static string JsonEsc(string s)
        {
            if (s == null) return "";
            var sb = new System.Text.StringBuilder();
            foreach (char c in s)
            {
                switch (c)
                {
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

        /// <summary>
        /// Returns a bare JSON token for a column: null for DBNull, otherwise the unquoted text
        /// GetValue&lt;string&gt; gives for the value.
        /// </summary>
        private static string JsonNum(MySqlDataReader r, string col)
        {
            int i = r.GetOrdinal(col);
            return r.IsDBNull(i) ? "null" : r.GetValue<string>(i);
        }

    }

}

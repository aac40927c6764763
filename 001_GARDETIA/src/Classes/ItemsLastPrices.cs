/*
 * Reads and writes per-account, per-item last cost rows in the itemslastprices table, together
 * with a second numeric value (Field1) and an optional item unit. Nearly every method runs on the
 * shared static command MySQLClass.cmd1, replacing its CommandText and Parameters each time, so
 * calls must not overlap and each reader must be closed before the next query on that command. A
 * row is keyed in queries by theItemId and theAccountId, and by itemunit when one is given. Some
 * methods return DataTables for grids, and others export all rows as a list or as one delimited
 * string built from HelperVars.SEPD2 and SEPR2.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using MySql.Data.MySqlClient;
using System.Windows.Forms;
using GARDETIA.Classes;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using System.Threading.Tasks;

namespace GARDETIA.Classes
{
    [Serializable]
    public class ItemsLastPrices
    {
        /// <summary>
        /// حقل القراءة Account Id
        /// </summary>
        public string theAccountId { get; set; }
        /// <summary>
        /// حقل القراءة Item Id
        /// </summary>
        public string theItemId { get; set; }
        /// <summary>
        ///  حقل القراءة التكلفةCost
        /// </summary>
        public double Cost { get; set; }

        public double Field1 { get; set; }

        public string itemunit { get; set; }

        /// <summary>
        /// Leaves the account, item, Cost and Field1 at their defaults and sets the unit to an
        /// empty string, so an unfilled instance does not add a unit filter when passed to a query.
        /// </summary>
        public ItemsLastPrices()
        {
            itemunit = "";
        }

        /// <summary>
        /// Retrieve one item data from itemslastprices where AccountId and ItemId , then set this class (memebers) values to retrieved item values 
        /// </summary>
        /// <param name="AccountId">Account Id</param>
        /// <param name="ItemId">Item Id</param>
        public ItemsLastPrices(string AccountId, string ItemId, string itemunit)
        {
            // Stores the key fields before the lookup so that LastCostOf receives the same values
            // this instance keeps; Field1 is not loaded and stays 0.
            theAccountId = AccountId;
            theItemId = ItemId;
            this.itemunit = itemunit;
            // When no stored row matches, LastCostOf returns 0, so a missing price and a zero
            // price look the same here.
            Cost = LastCostOf(theAccountId, theItemId,this.itemunit);
        }

        /// <summary>
        /// Removes every row for the item across all accounts and units, returning false only when
        /// the driver raises a MySqlException.
        /// </summary>
        public static bool Permenantdelete(string ItemId)
        {
            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM itemslastprices WHERE theItemId = ?ItemId;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemId", ItemId));
                MySQLClass.cmd1.ExecuteNonQuery();
                // The query is logged only after the delete has run without throwing.
                if (Vars.SaveQueries)
                    Functions.SaveLogQueries(MySQLClass.cmd1.CommandText, MySQLClass.cmd1.Parameters);
                return true;
            }
            catch (MySqlException ex) { return false; }
        }

        public static DataTable GetLastPriceStr(string InvId, bool EnableItemUnitEquivalent)
        {
            // Builds the select list. With unit equivalence on, item names get the unit in
            // brackets and both prices are scaled by the unit's quantity; C3 is this invoice's
            // line price and C4 is another invoice's line price, each formatted to one decimal,
            // and C4 and C5 show '-' when they are null.
            string str = "SELECT ideto.theitemid AS C1,"+(EnableItemUnitEquivalent?"CONCAT(it.itemstring,' [',itq.itemunit,']')": "it.itemstring") +" AS C2,FORMAT(ideto.price " + (EnableItemUnitEquivalent ? " * itq.quantity " : " ") + ",1) AS C3,IFNULL(FORMAT(idet.price " + (EnableItemUnitEquivalent ? " * itq.quantity " : " ") + ",1),'-') AS C4,IFNULL(ac.accountstring,'-') AS C5,ideto.detid AS C6 " + Environment.NewLine +
               " FROM invoicesdet AS ideto " +
               " JOIN  invoicesdet AS idet ON ideto.`theitemid` = idet.theitemid AND idet.theinvoiceid != ?InvId AND idet.quantity > 0 " + (EnableItemUnitEquivalent ? " JOIN itemunitequivalent AS itq ON itq.id = ideto.spcol8 " : " ") + Environment.NewLine +
               " LEFT JOIN invoices AS i ON i.invoiceid = idet.theinvoiceid " + Environment.NewLine +
               " LEFT JOIN accounts AS ac ON ac.accountid = i.theaccountid " + Environment.NewLine +
               " JOIN items AS it ON it.itemid = ideto.theitemid " + Environment.NewLine +
               " WHERE ";
            string str2 = "";
            // Pairs each line of this invoice with lines of other invoices for the same item whose
            // price is at or below it; without unit equivalence, the two lines must also share
            // spcol8.
            str2 += "(idet.theitemid = ideto.theitemid " + " AND idet.price <= ideto.price "+(EnableItemUnitEquivalent? " ": " AND idet.spcol8 = ideto.spcol8 ")+" ) OR" + Environment.NewLine ;
            if (string.IsNullOrWhiteSpace(str2)) { return null; }
            str2 = str2.Trim();
            // After Trim drops the trailing newline, the text ends in " OR", and removing the last
            // three characters leaves only the bracketed condition.
            str2 = str2.Substring(0, str2.Length - 3);
            // Adds the Buy invoice type, the '***' manual id exclusion and the invoice id. In SQL,
            // AND binds tighter than OR, so the final ISNULL test is an alternative to the whole
            // chain before it.
            str += "(" + str2 + ") AND i.invoicetype = 'Buy' AND i.manualid != '***' AND ideto.theinvoiceid = ?InvId OR ISNULL(idet.theinvoiceid) ";
            // Groups results so that each item, or each item and unit when equivalence is on,
            // yields one row per supplier account, ordered by the line id of this invoice.
            str += " GROUP BY ideto.theitemid "+ (EnableItemUnitEquivalent?" ,itq.itemunit ": "  ")+ ",ac.accountstring " + Environment.NewLine +
               " ORDER BY ideto.detid;";
            MySQLClass.cmd1.CommandText = str;
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?InvId", InvId));
            MySqlDataAdapter adapter = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet dt = null;
            try
            {
                dt = new DataSet();
                adapter.Fill(dt);
            }
            catch
            {
                return null;
            }

            // Fill puts the query result in the first table; any exception while filling returns
            // null instead.
            return dt.Tables[0];
        }



        /// <summary>
        /// Empties the whole table and resets its auto-increment counter to 1 in a single
        /// two-statement command; all errors are swallowed and nothing reports them to the caller.
        /// </summary>
        public static void DeleteAll()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM itemslastprices;" +
                    "ALTER TABLE itemslastprices AUTO_INCREMENT = 1;";
                MySQLClass.cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries)
                    Functions.SaveLogQueries(MySQLClass.cmd1.CommandText);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Moves every stored price from one item id to another across all accounts and units;
        /// errors are swallowed.
        /// </summary>
        public static void UpdateItemId(string OldId, string NewId)
        {
            try
            {
                MySQLClass.cmd1.CommandText = "UPDATE itemslastprices SET theItemId = ?NewId WHERE theItemId = ?OldId;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?NewId", NewId));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?OldId", OldId));
                MySQLClass.cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries)
                    Functions.SaveLogQueries(MySQLClass.cmd1.CommandText, MySQLClass.cmd1.Parameters);
            }
            catch
            {
            }
        }



        /// <summary>
        /// Returns the stored Cost for the account and item, or 0 when no row matches.
        /// </summary>
        public static double LastCostOf(string AccountId, string ItemId,string itemunit= "")
        {
            double c = 0;

            // The unit filter is added only when itemunit has non-whitespace text. With itemunit
            // "", for example, any one unit's row for that account and item may be returned
            // because of LIMIT 1.
            MySQLClass.cmd1.CommandText = "SELECT * FROM itemslastprices WHERE theItemId = ?ItemId AND theAccountId = ?AccountId "+ (string.IsNullOrWhiteSpace(itemunit)?"" : " AND itemunit = ?itemunit " ) +" LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemId", ItemId));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?AccountId", AccountId));
            // The ?itemunit parameter is bound even when the SQL has no placeholder for it, and in
            // that case it has no effect.
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?itemunit", itemunit));
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            if (reader.Read())
            {
                c = reader.GetDouble(reader.GetOrdinal("Cost"));

            }
            reader.Close();
            return c;
        }
        /// <summary>
        /// ضيف تكلفة جديدة
        /// </summary>
        /// <returns></returns>
        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "START TRANSACTION;";
                MySQLClass.cmd1.CommandText = " INSERT INTO itemslastprices " +
                 " (theAccountId, theItemId, Cost, Field1,itemunit) " +
                   " VALUES " +
                 " (?theAccountId, ?theItemId,?Cost,?Field1,?itemunit );";
                MySQLClass.cmd1.Parameters.Clear();
                // The parameters are explicitly typed, so the account id, item id and unit go as
                // strings and Cost and Field1 as doubles.
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?theAccountId", MySqlDbType.VarString)).Value = theAccountId;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?theItemId", MySqlDbType.VarString)).Value = theItemId;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Cost", MySqlDbType.Double)).Value = Cost;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Field1", MySqlDbType.Double)).Value = Field1;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?itemunit", MySqlDbType.VarString)).Value = itemunit;
                // ExecuteScalar runs the INSERT, and its return value is not used.
                MySQLClass.cmd1.ExecuteScalar();
                MySQLClass.cmd1.CommandText = "COMMIT;";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;

            }
            catch (MySqlException e) { }
            return false;
        }
        //--------------------------------------------------------------
        /// <summary>
        /// تعديل تكلفة موجودة بشكل مسبق
        /// </summary>
        /// <returns></returns>
        public bool update(MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
            {
                cmd1 = MySQLClass.cmd1;
            }
            try
            {
                // With REPLACE INTO, MySQL deletes any existing row that has the same primary or
                // unique key and then inserts this one; with no such row, it simply inserts.
                cmd1.CommandText = " REPLACE INTO itemslastprices " +
                 " (theAccountId, theItemId, Cost,Field1,itemunit) " +
                   " VALUES " +
                 " (?theAccountId, ?theItemId, ?Cost,?Field1,?itemunit);";
                cmd1.Parameters.Clear();
                cmd1.Parameters.Add(new MySqlParameter("?theItemId", theItemId));
                cmd1.Parameters.Add(new MySqlParameter("?theAccountId", theAccountId));
                cmd1.Parameters.Add(new MySqlParameter("?Cost", Cost));
                cmd1.Parameters.Add(new MySqlParameter("?Field1", Field1));
                cmd1.Parameters.Add(new MySqlParameter("?itemunit", itemunit));
                cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries)
                    Functions.SaveLogQueries(cmd1.CommandText, cmd1.Parameters);
                // Returns true once the statement and optional logging are done, or false on a
                // MySqlException.
                return true;
            }
            catch (MySqlException ex) { }
            return false;
        }
        //--------------------------------------------------------------
        /// <summary>
        /// مسح تكلفة من تكلفة الحسابات 
        /// </summary>
        /// <returns></returns>
        public bool Delete()
        {
            bool sure = true;
            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM itemslastprices WHERE theItemId = ?ItemId AND theAccountId = ?AccountId ; ";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemId", theItemId));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?AccountId", theAccountId));
                MySQLClass.cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries)
                    Functions.SaveLogQueries(MySQLClass.cmd1.CommandText, MySQLClass.cmd1.Parameters);
            }
            catch (System.Exception ex) { sure = false; }
            return sure;
        }
        //--------------------------------------------------------------
        /// <summary>
        /// لتعديل  كود حساب  سعر الصنف خاص في حالة تعديل كود الحساب
        /// </summary>
        /// <param name="AccountID">الحساب الجديد</param>
        /// <returns></returns>
        public bool UpdateAccountId(string AccountID)
        {
            try
            {
                MySQLClass.cmd1.CommandText = "UPDATE itemslastprices SET theAccountId = ?NewAccountId WHERE theAccountId = ?OldAccountId;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?NewAccountId", AccountID));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?OldAccountId", theAccountId));
                MySQLClass.cmd1.ExecuteNonQuery();
                // The field changes only after the UPDATE succeeds, so later calls on this
                // instance use the new id.
                theAccountId = AccountID;
                if (Vars.SaveQueries)
                    Functions.SaveLogQueries(MySQLClass.cmd1.CommandText, MySQLClass.cmd1.Parameters);
                return true;
            }
            catch (MySqlException e)
            {
                // When the error message contains "Duplicate", the method still reports success,
                // but the exception came before the field assignment, so theAccountId keeps its
                // old value.
                if (e.Message.Contains("Duplicate"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// SELECT EXISTS always returns one row holding 0 or 1, so the HasRows branch runs and the
        /// result is true only when the account has at least one price row.
        /// </summary>
        public bool CheckExist(string AccountID)
        {
            try
            {
                MySQLClass.cmd1.CommandText = "SELECT EXISTS(SELECT 1 FROM itemslastprices WHERE theAccountId = ?AccountId)";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?AccountId", AccountID));
                MySqlDataReader MdrReader = MySQLClass.cmd1.ExecuteReader();
                if (MdrReader.HasRows)
                {
                    MdrReader.Read();
                    int sure = MdrReader.GetInt32(0);
                    MdrReader.Close();
                    if (sure == 1)
                        return true;
                    else
                        return false;
                }
            }
            catch (MySqlException ex) { }
            return false;
        }

        /// <summary>
        /// Same check as CheckExist, but by item id across all accounts.
        /// </summary>
        public bool CheckExistForItems(string ItemID)
        {
            try
            {
                MySQLClass.cmd1.CommandText = "SELECT EXISTS(SELECT 1 FROM itemslastprices WHERE theItemId = ?ItemId)";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemId", ItemID));
                MySqlDataReader MdrReader = MySQLClass.cmd1.ExecuteReader();
                if (MdrReader.HasRows)
                {
                    MdrReader.Read();
                    int sure = MdrReader.GetInt32(0);
                    MdrReader.Close();
                    if (sure == 1)
                        return true;
                    else
                        return false;
                }
            }
            catch (MySqlException ex) { }
            return false;
        }

        /// <summary>
        /// دالة ارجاع عدادات الأصناف
        /// </summary>
        /// <param name="accid"></param>
        /// <returns></returns>
        public static DataTable GetItemsCounters(string accid)
        {
            MySQLClass.cmd1.CommandText = "SELECT theitemid,itemstring,field1 from itemslastprices left join items on items.itemid = itemslastprices.theitemid where theaccountid = ?accid and (ifnull(field1,0)+0)!=0 order by itemstring";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?accid", accid));
            MySqlDataAdapter adapter = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet dS = null;
            try
            {
                dS = new DataSet();
                adapter.Fill(dS);
            }
            catch
            {
                return null;
            }

            return dS.Tables[0];
        }
        /// <summary>
        /// دالة اظهار تكلفة الصنف في بند الاسعار الافتتاحية
        /// حسب اللون المظلل
        /// </summary>
        /// <param name="AccId">الحساب المحدد</param>
        /// <param name="ItemId">الصنف المحدد</param>
        /// <returns></returns>
        public static DataTable GetDetailLastPrices(string AccId, string ItemId, string itemtype,bool DiscountPercent)
        {
            string query = "";
            // An empty or whitespace AccId adds no account filter. If the account type is not "2",
            // only that account matches; otherwise any account whose parentid contains AccId
            // matches.
            if (AccId.Trim() != "")
            {
                if (Accounts.RetreiveAccountType(AccId) != "2")
                    query = " AND ac.accountid = ?AccId ";
                else
                    query = " AND ac.parentid like CONCAT('%', ?AccId, '%') ";
            }
            string q2 = "";
            // An item id of "0" or blank means all items. For itemtype "c_cont", the filter
            // switches to the item's children by itemparent.
            if (!string.IsNullOrWhiteSpace(ItemId) && ItemId != "0")
            {
                q2 = " AND i.itemid = ?ItemId ";
                if (itemtype.Equals("c_cont"))
                {
                    q2 = " AND itemparent = ?ItemId ";
                }
            }
            // The discount mode limits rows to items of type c_cont, in addition to any item
            // filter above.
            if (DiscountPercent)
            {
                q2 += " AND (i.itemtype = 'c_cont')  ";
            }
            // When the Items-Unit-Equivalent option is "Y", each account and item pair is expanded
            // into one row per equivalent unit, and prices are matched by unit as well.
            if (SystemOptions.GetVal("Items-Unit-Equivalent").Equals("Y"))
            {
                // The INNER JOIN between accounts and items has no ON clause, so every matching
                // account is paired with every matching item. Cost is returned as text, empty when
                // there is no price, with a constant isEdit of '0' and Field1 under an Arabic
                // alias.
                MySQLClass.cmd1.CommandText = "SELECT ac.accountstring,i.itemstring,iu.itemunit,concat(IFNULL(lp.cost,'')),ac.accountid,i.itemid ,'0' as isEdit,itemtype,IFNULL(lp.field1,'') AS 'نسبة الخصم' " + Environment.NewLine +
                    " FROM accounts AS ac INNER JOIN items AS i " + Environment.NewLine +
                    " LEFT JOIN itemunitequivalent AS iu ON iu.theitemid = i.itemid " + Environment.NewLine +
                    " LEFT JOIN itemslastprices AS lp ON lp.theitemid = iu.theitemid AND lp.itemunit = iu.itemunit AND lp.theaccountid = ac.accountid " + Environment.NewLine +
                    " WHERE ac.accounttype != 2 " + query + q2;
            }
            else
            {
                // Without unit equivalence, the item's own unit column is shown, and prices are
                // matched by item and account only.
                MySQLClass.cmd1.CommandText = "SELECT ac.accountstring,i.itemstring,i.itemunit,concat(IFNULL(lp.cost,'')),ac.accountid,i.itemid ,'0' as isEdit,itemtype,IFNULL(lp.field1,'') AS 'نسبة الخصم'  FROM accounts AS ac INNER JOIN items AS i " + Environment.NewLine +
                      " LEFT JOIN itemslastprices AS lp ON lp.theitemid = i.itemid AND lp.theaccountid = ac.accountid " + Environment.NewLine +
                      " WHERE ac.accounttype != 2 " + query + q2;
            }
            MySQLClass.cmd1.Parameters.Clear();
            // Both parameters are always bound, even when the built filters use neither of them.
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?AccId", AccId));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemId", ItemId));
            MySqlDataAdapter adapter = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet dS = null;
            try
            {
                dS = new DataSet();
                adapter.Fill(dS);
            }
            catch
            {
                return null;
            }

            return dS.Tables[0];
        }

        /// <summary>
        /// Works like LastCostOf but returns the whole row as a new instance, Field1 and unit
        /// included, or null when no row matches.
        /// </summary>
        public static ItemsLastPrices GetLastCostOf(string AccountId, string ItemId, string itemunit = "")
        {
            ItemsLastPrices lp = null;
            MySQLClass.cmd1.CommandText = "SELECT * FROM itemslastprices WHERE theItemId = ?ItemId AND theAccountId = ?AccountId " + (string.IsNullOrWhiteSpace(itemunit) ? "" : " AND itemunit = ?itemunit ") + " LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemId", ItemId));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?AccountId", AccountId));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?itemunit", itemunit));
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            try
            {
                if (reader.Read())
                {
                    lp = new ItemsLastPrices();
                    lp.Cost = reader.GetDouble(reader.GetOrdinal("Cost"));
                    lp.theAccountId = reader.GetValue<string>(reader.GetOrdinal("theAccountId"));
                    lp.theItemId = reader.GetValue <string>(reader.GetOrdinal("theItemId"));
                    lp.Field1 = reader.GetDouble(reader.GetOrdinal("Field1"));
                    lp.itemunit = reader.GetValue<string>(reader.GetOrdinal("itemunit"));
                }
            }
            finally
            {
                // The reader is closed in finally so that the shared command can run another query
                // even if reading a column throws.
                reader.Close();
            }
            return lp;
        }

        /// <summary>
        /// دالة تصدير بند الاسعار الافتتاحي
        /// </summary>
        public async static Task<List<ItemsLastPrices>> ExportItemsLastPrices(MySqlCommand cmd1)
        {
            if (cmd1 == null)
            {
                // When no command is passed, the query runs on MySQLClass.cmd3 instead of the
                // shared cmd1.
                cmd1 = MySQLClass.cmd3;
            }
            string strCode = " SELECT theAccountId,theItemId,Cost,Field1,itemslastprices.itemunit  FROM itemslastprices JOIN items ON itemslastprices.theItemId = items.itemid " +
                " WHERE  items.itemid LIKE CONCAT(?ItemsRoot, '%') " + Environment.NewLine +
                " GROUP BY theAccountId,theItemId,itemslastprices.itemunit;";
            List<ItemsLastPrices> ListItemsPrices = new List<ItemsLastPrices>();
            DbDataReader Reader = null;
            try
            {
                cmd1.CommandText = strCode;
                cmd1.Parameters.Clear();
                cmd1.Parameters.Add(new MySqlParameter("?ItemsRoot", UserParameter.CurrentUser.ItemsRoot));
                Reader = await cmd1.ExecuteReaderAsync();
                while (Reader.Read())
                {
                    ItemsLastPrices lp = new ItemsLastPrices();
                    lp.Cost = Reader.GetDouble(Reader.GetOrdinal("Cost"));
                    lp.theAccountId = Reader.GetValue<string>(Reader.GetOrdinal("theAccountId"));
                    lp.theItemId = Reader.GetValue<string>(Reader.GetOrdinal("theItemId"));
                    lp.Field1 = Reader.GetDouble(Reader.GetOrdinal("Field1"));
                    lp.itemunit = Reader.GetValue<string>(Reader.GetOrdinal("itemunit"));
                    ListItemsPrices.Add(lp);
                }
                // The list is returned from inside try; any exception is swallowed, and the method
                // then returns null instead of a partial list.
                return ListItemsPrices;
            }
            catch
            {
            }
            finally
            {
                if (Reader != null)
                    Reader.Close();
            }
            return null;
        }

        /// <summary>
        /// Builds one string of all price rows for items under the current user's ItemsRoot. Each
        /// row is joined in SQL with SEPD2 between fields and ends with SEPR2.
        /// </summary>
        public static string GetItemsLastPricesInStringTest(MySqlCommand cmd1,string PrevAcc)
        {
            // Because PrevAcc is emptied here, the query below is built without the NOT IN clause.
            PrevAcc = "";
            string ItemsLastPrices = "";

            string strCode = " SELECT " +
                $@"CONCAT(theAccountId,'{HelperVars.SEPD2}'," +
                $@"theItemId,'{HelperVars.SEPD2}'," +
                $@"Cost,'{HelperVars.SEPD2}'," +
                $@"Field1,'{HelperVars.SEPD2}'," +
                $@"itemslastprices.itemunit,'{HelperVars.SEPR2}') " +
                " FROM itemslastprices JOIN items ON itemslastprices.theItemId = items.itemid " +
                " WHERE " + (!string.IsNullOrWhiteSpace(PrevAcc) ? " theAccountId NOT IN (" + PrevAcc + ") AND " : "") + " items.itemid LIKE CONCAT(?ItemsRoot, '%') " + Environment.NewLine +
                " GROUP BY theAccountId,theItemId,itemslastprices.itemunit;";
            MySQLClass.cmd1.CommandText = strCode;
            MySqlDataReader reader = null;
            // With no command passed, the query runs on MySQLClass.cmd3, with the ItemsRoot
            // parameter bound the same way.
            if (cmd1 == null)
            {
                MySQLClass.cmd3.CommandText = strCode;
                MySQLClass.cmd3.Parameters.Clear();
                MySQLClass.cmd3.Parameters.Add(new MySqlParameter("?ItemsRoot", UserParameter.CurrentUser.ItemsRoot));
                reader = MySQLClass.cmd3.ExecuteReader();
            }
            else
            {
                cmd1.CommandText = strCode;
                cmd1.Parameters.Clear();
                cmd1.Parameters.Add(new MySqlParameter("?ItemsRoot", UserParameter.CurrentUser.ItemsRoot));
                reader = cmd1.ExecuteReader();
            }

            List<string> LList = new List<string>();

            int c = 0;
            while (reader.Read())
            {
                ItemsLastPrices += reader.GetValue<string>(0);
                // The counter starts at 0, so the first batch is moved to the list when c is
                // 10000, right after the 10001st row is appended; later batches move every 10000
                // rows after that.
                if (c != 0 && c % 10000 == 0)
                {
                    LList.Add(ItemsLastPrices);
                    ItemsLastPrices = "";
                }
                c++;
            }
            // Any rows left after the last full batch are added as the final piece.
            if (ItemsLastPrices.Trim() != "")
            {
                LList.Add(ItemsLastPrices);
                ItemsLastPrices = "";
            }
            reader.Close();

            ItemsLastPrices = "";
            // The pieces are joined back together in their original order.
            LList.ForEach((string it) =>
            {
                ItemsLastPrices += it;
            });
            if (!ItemsLastPrices.Equals(""))
            {
                // Removes one character from the end, where the last row's SEPR2 was appended.
                ItemsLastPrices = ItemsLastPrices.Substring(0, ItemsLastPrices.Length - 1);
            }
            else
            {
                // With no rows, a single space is returned instead of an empty string.
                ItemsLastPrices = " ";
            }
            return ItemsLastPrices;
        }

        /// <summary>
        /// Builds the same delimited text as the method above, but it joins the five columns in C#,
        /// sends no ItemsRoot filter, and binds no parameters.
        /// </summary>
        public static string GetItemsLastPricesInString(MySqlCommand cmd1, string PrevAcc)
        {
            PrevAcc = "";
            string ItemsLastPrices = "";

            string strCode = " SELECT theAccountId,theItemId,Cost,Field1,itemslastprices.itemunit  FROM itemslastprices JOIN items ON itemslastprices.theItemId = items.itemid " +
            (!string.IsNullOrWhiteSpace(PrevAcc) ? " WHERE theAccountId NOT IN (" + PrevAcc + ") " : "") + " GROUP BY theAccountId,theItemId,itemslastprices.itemunit;";
            MySqlDataReader reader = null;
            if (cmd1 == null)
            {
                MySQLClass.cmd3.CommandText = strCode;
                reader = MySQLClass.cmd3.ExecuteReader();
            }
            else
            {
                cmd1.CommandText = strCode;
                reader = cmd1.ExecuteReader();
            }
            while (reader.Read())
            {
                // Each row is read as five strings, with SEPD2 between fields and SEPR2 after the
                // unit.
                ItemsLastPrices += reader.GetValue<string>(0) + HelperVars.SEPD2
                 + reader.GetValue<string>(1) + HelperVars.SEPD2
                 + reader.GetValue<string>(2) + HelperVars.SEPD2
                 + reader.GetValue<string>(3) + HelperVars.SEPD2
                 + reader.GetValue<string>(4) + HelperVars.SEPR2;
            }
            if (!ItemsLastPrices.Equals(""))
            {
                // Drops the final character, where the last SEPR2 sits; an empty result becomes a
                // single space.
                ItemsLastPrices = ItemsLastPrices.Substring(0, ItemsLastPrices.Length - 1);
            }
            else
            {
                ItemsLastPrices = " ";
            }
            reader.Close();
            return ItemsLastPrices;
        }



    }
}

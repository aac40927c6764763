/*
 * Keeps rows of the discounts table in step with Discounts objects. Instance methods write the
 * current property values through insert, update or a soft delete. Static methods read rows back
 * as one object, as lists, as "id SEP name" strings or as one delimited text block. Unless a
 * caller passes its own command, every method runs on the shared MySQLClass.cmd1 and overwrites
 * its CommandText, and usually its Parameters, so calls must run one at a time. Each reader is
 * closed before the method returns so the connection is free for the next statement.
 */
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Drawing.Printing;
using System.Threading.Tasks;
using System.Windows.Forms;
using GARDETIA.Classes.Database;

namespace GARDETIA.Classes
{
    public class Discounts
    {
        public int DiscountId { get; set; }
        public string DiscountString { get; set; }
        /// <summary>
        /// Stored in an Int32 column as the enum's ordinal, and cast back from that int when rows
        /// are read.
        /// </summary>
        public Type DiscountType { get; set; }
        public string DiscountDesc { get; set; }
        public string DiscountValue { get; set; }
        /// <summary>
        /// Account ids are kept as strings. A new object starts with "0" in both BuyAccountId and
        /// SellAccountId.
        /// </summary>
        public string BuyAccountId { get; set; }
        public string SellAccountId { get; set; }
        /// <summary>
        /// 'Y' or 'N'. delete sets 'N' and keeps the row, and the list loaders return only 'Y'
        /// rows.
        /// </summary>
        public Char isActive { get; set; }

        /// <summary>
        /// Gives every string a non-null value so insert never binds null from a fresh object, and
        /// marks the discount active.
        /// </summary>
        public Discounts()
        {
            isActive = 'Y';
            DiscountDesc = "";
            DiscountString = "";
            DiscountValue = "";
            BuyAccountId = "0";
            SellAccountId = "0";
        }

        /// <summary>
        /// Writes all eight columns, including the caller-chosen DiscountId. It returns true once
        /// ExecuteNonQuery completes. It returns false on any exception, such as a duplicate key,
        /// and the exception is not reported further.
        /// </summary>
        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.CommandText = " INSERT INTO discounts (DiscountId,DiscountString,DiscountType,DiscountDesc,DiscountValue,BuyAccountId,SellAccountId,isActive) VALUES (?DiscountId,?DiscountString,?DiscountType,?DiscountDesc,?DiscountValue,?BuyAccountId,?SellAccountId,?isActive);";
                // Removes parameters left on the shared command by an earlier call, so each named
                // parameter below is bound exactly once.
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add("?DiscountId", MySqlDbType.Int32).Value = DiscountId;
                MySQLClass.cmd1.Parameters.Add("?DiscountDesc", MySqlDbType.Text).Value = DiscountDesc;
                MySQLClass.cmd1.Parameters.Add("?DiscountString", MySqlDbType.VarChar).Value = DiscountString;
                // The enum is bound to an Int32 parameter: accDiscountsExclusive is stored as 0
                // and ItemCostExclusive as 1.
                MySQLClass.cmd1.Parameters.Add("?DiscountType", MySqlDbType.Int32).Value = DiscountType;
                MySQLClass.cmd1.Parameters.Add("?DiscountValue", MySqlDbType.VarChar).Value = DiscountValue;
                MySQLClass.cmd1.Parameters.Add("?BuyAccountId", MySqlDbType.VarChar).Value = BuyAccountId;
                MySQLClass.cmd1.Parameters.Add("?SellAccountId", MySqlDbType.VarChar).Value = SellAccountId;
                // The char is sent as a one-character VarChar, 'Y' or 'N'.
                MySQLClass.cmd1.Parameters.Add("?isActive", MySqlDbType.VarChar).Value = isActive;
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (Exception)
            {
            }
            return false;

        }

        /// <summary>
        /// Overwrites every column of the row whose DiscountId matches. It still returns true when
        /// no row matches, because ExecuteNonQuery does not throw for zero affected rows. Only
        /// MySqlException is turned into false; other exceptions reach the caller.
        /// </summary>
        public bool update()
        {
            try
            {
                MySQLClass.cmd1.CommandText = " UPDATE discounts SET " +
                        " DiscountString = ?DiscountString," +
                        " DiscountType = ?DiscountType," +
                        " DiscountDesc = ?DiscountDesc," +
                        " DiscountValue = ?DiscountValue," +
                        " BuyAccountId = ?BuyAccountId," +
                        " SellAccountId = ?SellAccountId," +
                        " isActive = ?isActive" +
                    " WHERE DiscountId = ?DiscountId" +
                    ";";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add("?DiscountId", MySqlDbType.Int32).Value = DiscountId;
                MySQLClass.cmd1.Parameters.Add("?DiscountDesc", MySqlDbType.Text).Value = DiscountDesc;
                MySQLClass.cmd1.Parameters.Add("?DiscountString", MySqlDbType.VarChar).Value = DiscountString;
                MySQLClass.cmd1.Parameters.Add("?DiscountType", MySqlDbType.Int32).Value = DiscountType;
                MySQLClass.cmd1.Parameters.Add("?DiscountValue", MySqlDbType.VarChar).Value = DiscountValue;
                MySQLClass.cmd1.Parameters.Add("?BuyAccountId", MySqlDbType.VarChar).Value = BuyAccountId;
                MySQLClass.cmd1.Parameters.Add("?SellAccountId", MySqlDbType.VarChar).Value = SellAccountId;
                MySQLClass.cmd1.Parameters.Add("?isActive", MySqlDbType.VarChar).Value = isActive;
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException e)
            {
            }
            return false;
        }
        /// <summary>
        /// Has no WHERE clause, so every row, active or not, gets the same AccountId in both
        /// BuyAccountId and SellAccountId. The single ?AccountId parameter fills both placeholders.
        /// </summary>
        public static bool updateAll(string AccountId)
        {
            try
            {
                MySQLClass.cmd1.CommandText = " UPDATE discounts SET " +
                        " BuyAccountId = ?AccountId," +
                        " SellAccountId = ?AccountId" +
                    ";";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?AccountId", AccountId));
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException e)
            {
            }
            return false;
        }
        /// <summary>
        /// Soft delete: the row stays, so retreiveDiscount still finds it while AllDiscounts and
        /// AllDiscountsAsync skip it. Exceptions are not caught here. The in-memory flag changes
        /// only after the statement has run without throwing.
        /// </summary>
        public bool delete()
        {
            MySQLClass.cmd1.CommandText = " UPDATE discounts SET " +
                    " isActive = 'N' " +
                " WHERE DiscountId = '" + DiscountId.ToString() + "'" +
                ";";
            MySQLClass.cmd1.ExecuteNonQuery();
            isActive = 'N';
            return true;
        }
        /// <summary>
        /// Values are persisted by position, so reordering or inserting members changes the meaning
        /// of rows already stored.
        /// </summary>
        public enum Type { accDiscountsExclusive, ItemCostExclusive };

        /// <summary>
        /// Returns null when no row has this id. Otherwise it returns an object with every column
        /// copied, including inactive rows.
        /// </summary>
        public static Discounts retreiveDiscount(int ID)
        {
            Discounts pItem = null;
            MySQLClass.cmd1.CommandText = @"SELECT * FROM discounts WHERE DiscountId = ?ID LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ID", ID));
            MySqlDataReader dr1 = MySQLClass.cmd1.ExecuteReader();
            if (dr1.Read())
            {
                pItem = new Discounts();
                pItem.DiscountId = dr1.GetInt32(dr1.GetOrdinal("DiscountId"));
                // The "as string" casts turn database NULL into a null property instead of
                // throwing.
                pItem.DiscountDesc = (dr1["DiscountDesc"] as string);
                pItem.DiscountString = (dr1["DiscountString"] as string);
                pItem.DiscountType = (Type)(dr1.GetInt32(dr1.GetOrdinal("DiscountType")));
                pItem.DiscountValue = (dr1["DiscountValue"] as string);
                pItem.BuyAccountId = (dr1["BuyAccountId"] as string);
                pItem.SellAccountId = (dr1["SellAccountId"] as string);
                // GetChar reads the first character of the stored flag.
                pItem.isActive = (dr1.GetChar(dr1.GetOrdinal("isActive")));
            }
            // Closing the reader frees the connection for the next command on cmd1.
            dr1.Close();
            return pItem;
        }


        /// <summary>
        /// Returns every row, active or not, ordered by id, as the id and DiscountString joined by
        /// HelperVars.SEP. An empty table yields an empty list. The optional command lets a caller
        /// use a connection other than cmd1's.
        /// </summary>
        public static List<string> allDiscounts(MySqlCommand cmd = null)
        {
            if (cmd ==null)
            {
                cmd = MySQLClass.cmd1;
            }
            List<string> Discounts = new();
            cmd.CommandText = @" SELECT DiscountId, DiscountString FROM discounts ORDER BY DiscountId ASC;";
            MySqlDataReader dr1 = cmd.ExecuteReader();
            if (dr1.HasRows)
            {
                Discounts = new();
                while (dr1.Read())
                    Discounts.Add(dr1.GetValue<string>(0) + HelperVars.SEP + dr1.GetValue<string>(1));
            }
            dr1.Close();
            return Discounts;
        }

        /// <summary>
        /// Loads only active rows, in the order the server returns them. With AddNothing set, a
        /// placeholder with DiscountId -1 and isActive 'N' is placed at index 0, ahead of all
        /// database rows.
        /// </summary>
        public static async Task<List<Discounts>> AllDiscountsAsync(bool AddNothing = false, MySqlCommand cmd = null)
        {
            if (cmd == null)
            {
                cmd = MySQLClass.cmd1;
            }
            List<Discounts> discounts = new();
            if (AddNothing)
            {
                Discounts pItem = new();
                pItem.DiscountId = -1;
                pItem.DiscountDesc = "";
                pItem.DiscountString = "لا يوجد";
                pItem.DiscountValue = "";
                pItem.BuyAccountId = "";
                pItem.SellAccountId = "";
                pItem.isActive = 'N';
                discounts.Add(pItem);
            }
            cmd.CommandText = @"SELECT * FROM discounts WHERE isActive = 'Y';";
            DbDataReader dr1 = await cmd.ExecuteReaderAsync();
            // Only the query execution is awaited; the rows themselves are read synchronously.
            while (dr1.Read())
            {
                Discounts pItem = new();
                pItem.DiscountId = dr1.GetInt32(dr1.GetOrdinal("DiscountId"));
                pItem.DiscountDesc = (dr1["DiscountDesc"] as string);
                pItem.DiscountString = (dr1["DiscountString"] as string);
                pItem.DiscountType = (Discounts.Type)(dr1.GetInt32(dr1.GetOrdinal("DiscountType")));
                pItem.DiscountValue = (dr1["DiscountValue"] as string);
                pItem.BuyAccountId = (dr1["BuyAccountId"] as string);
                pItem.SellAccountId = (dr1["SellAccountId"] as string);
                // Set directly because the WHERE clause already limits the results to 'Y' rows.
                pItem.isActive = 'Y';
                discounts.Add(pItem);
            }
            dr1.Close();
            return discounts;
        }

        /// <summary>
        /// Synchronous version of AllDiscountsAsync with the same query, the same placeholder and
        /// the same column mapping, so a change to one should be made in both.
        /// </summary>
        public static List<Discounts> AllDiscounts(bool AddNothing = false, MySqlCommand cmd = null)
        {
            if (cmd == null)
            {
                cmd = MySQLClass.cmd1;
            }
            List<Discounts> discounts = new();
            if (AddNothing)
            {
                Discounts pItem = new();
                pItem.DiscountId = -1;
                pItem.DiscountDesc = "";
                pItem.DiscountString = "لا يوجد";
                pItem.DiscountValue = "";
                pItem.BuyAccountId = "";
                pItem.SellAccountId = "";
                pItem.isActive = 'N';
                discounts.Add(pItem);
            }
            cmd.CommandText = @"SELECT * FROM discounts WHERE isActive = 'Y';";
            MySqlDataReader dr1 = cmd.ExecuteReader();
            while (dr1.Read())
            {
                Discounts pItem = new();
                pItem.DiscountId = dr1.GetInt32(dr1.GetOrdinal("DiscountId"));
                pItem.DiscountDesc = (dr1["DiscountDesc"] as string);
                pItem.DiscountString = (dr1["DiscountString"] as string);
                pItem.DiscountType = (Discounts.Type)(dr1.GetInt32(dr1.GetOrdinal("DiscountType")));
                pItem.DiscountValue = (dr1["DiscountValue"] as string);
                pItem.BuyAccountId = (dr1["BuyAccountId"] as string);
                pItem.SellAccountId = (dr1["SellAccountId"] as string);
                pItem.isActive = 'Y';
                discounts.Add(pItem);
            }
            dr1.Close();
            return discounts;
        }
        /// <summary>
        /// Reports whether any invoice references this discount id. EXISTS returns a single row
        /// holding 0 or 1, so only 1 gives true. A MySqlException yields false.
        /// </summary>
        public static bool CheckExistForDisIn(string DiscountId)
        {
            try
            {
                MySQLClass.cmd1.CommandText = @"SELECT EXISTS(SELECT 1 FROM invoices WHERE DiscountId = ?DiscountId)";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?DiscountId", DiscountId));
                MySqlDataReader Dr1 = MySQLClass.cmd1.ExecuteReader();
                if (Dr1.HasRows)
                {
                    Dr1.Read();
                    int R1 = Dr1.GetInt32(0);
                    Dr1.Close();
                    if (R1 == 1)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (MySqlException e)
            {
            }
            return false;
        }
        /// <summary>
        /// The one value is compared against both DiscountId and DiscountString. For example, "5"
        /// matches the discount with id 5 and also a discount whose name is "5". Inactive rows
        /// count as existing.
        /// </summary>
        public static bool CheckExist(string DiscountId)
        {
            try
            {
                MySQLClass.cmd1.CommandText = @"SELECT EXISTS(SELECT 1 FROM discounts WHERE DiscountId = ?DiscountId OR DiscountString = ?DiscountId)";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?DiscountId", DiscountId));
                MySqlDataReader Dr1 = MySQLClass.cmd1.ExecuteReader();
                if (Dr1.HasRows)
                {
                    Dr1.Read();
                    int R1 = Dr1.GetInt32(0);
                    Dr1.Close();
                    if (R1 == 1)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (MySqlException e)
            {
            }
            return false;
        }


        /// <summary>
        /// Serialises every row, active or not, ordered by id. Fields are joined with
        /// HelperVars.SEPD2 and each row ends with HelperVars.SEPR2. A non-null cmd1 argument is
        /// used in place of the shared command.
        /// </summary>
        public static string AndroidDiscountsData(MySqlCommand cmd1)
        {
            MySqlDataReader dr1 = null; string RetText = "";
            try
            {
                string StrQ = @"SELECT * FROM discounts ORDER BY DiscountId;";

                if (cmd1 == null)
                {
                    MySQLClass.cmd1.CommandText = StrQ;
                    dr1 = MySQLClass.cmd1.ExecuteReader();
                }
                else
                {
                    cmd1.CommandText = StrQ;
                    dr1 = cmd1.ExecuteReader();
                }
                while (dr1.Read())
                {
                    RetText = RetText + dr1.GetValue<string>(dr1.GetOrdinal("DiscountId")) + HelperVars.SEPD2 +
                                            dr1.GetValue<string>(dr1.GetOrdinal("DiscountString")) + HelperVars.SEPD2 +
                                            dr1.GetValue<string>(dr1.GetOrdinal("DiscountType")) + HelperVars.SEPD2 +
                                            dr1.GetValue<string>(dr1.GetOrdinal("DiscountDesc")) + HelperVars.SEPD2 +
                                            dr1.GetValue<string>(dr1.GetOrdinal("DiscountValue")) + HelperVars.SEPD2 +
                                            dr1.GetValue<string>(dr1.GetOrdinal("BuyAccountId")) + HelperVars.SEPD2 +
                                            dr1.GetValue<string>(dr1.GetOrdinal("SellAccountId")) + HelperVars.SEPD2 +
                                            dr1.GetValue<string>(dr1.GetOrdinal("isActive")) + HelperVars.SEPR2;
                }

                // Trims one character from the end, where the last row's SEPR2 was appended.
                if (!RetText.Equals(""))
                {
                    RetText = RetText.Substring(0, RetText.Length - 1);
                }
                else
                {
                    RetText = " "; //So the string wont be totaly empty, which will cause a trouble for android
                }
            }
            catch
            {
            }
            finally
            {
                // Runs on success and on failure. dr1 is still null only if the reader was never
                // opened. After a swallowed exception, the text built so far is returned without
                // the trim.
                if (dr1 != null) dr1.Close();
            }
            return RetText;
        }


        /// <summary>
        /// Asks MySQL to run REPAIR TABLE on discounts and ignores any error.
        /// </summary>
        public static void Repair()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "REPAIR TABLE discounts;";
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch { }
        }
    }
}

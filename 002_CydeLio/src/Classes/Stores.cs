/*
 * Maps rows of the MySQL stores table to Stores objects and back, through static lookups and bulk
 * account updates plus per-instance insert, update and soft delete. Nearly every method runs on
 * the shared MySQLClass.Localcmd command, replacing its CommandText and usually clearing its
 * Parameters first. Calls must therefore run one at a time, and a reader opened on that command
 * must be closed before the next call; several lookups accept another command instead. The
 * positional readers and Insert both depend on the table's column order: StoreId, StoreString, the
 * five account columns, then isActive. Most failures come back as false, null, an empty string or
 * 0 rather than as exceptions.
 */
using CydeLio.Classes.Database;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Text.Json.Serialization;
namespace CydeLio.Classes
{
    /// <summary>
    /// One store row: an id, a display string, five account id columns and an active flag ('Y' or
    /// 'N'), plus two values that live only in memory.
    /// </summary>
    public class Stores
    {
        public long StoreId { get; set; }
        public string StoreString { get; set; }
        public string DefAccount { get; set; }
        public string SDefAccount { get; set; }
        public string RBDefAccount { get; set; }
        public string RSDefAccount { get; set; }
        public string FDefAccount { get; set; }
        public char isActive { get; set; }
        /// <summary>
        /// Quant and Price are excluded from JSON, and no method here reads them from or writes
        /// them to the database; they only carry values in memory.
        /// </summary>
        [JsonIgnore]
        public double Quant { get; set; }
        [JsonIgnore]
        public double Price { get; set; }
        /// <summary>
        /// The defaults make a new object insertable at once. The flag is active and all account
        /// ids are empty, while StoreString stays null and is sent as "" by the write methods.
        /// </summary>
        public Stores()
        {
            this.isActive = 'Y';
            this.DefAccount = "";
            this.SDefAccount = "";
            this.RBDefAccount = "";
            this.RSDefAccount = "";
            this.FDefAccount = "";
            this.Quant = 0;
            this.Price = 0;
        }

        /// <summary>
        /// Empties the whole table with TRUNCATE and returns false on any exception, not just
        /// MySqlException. The parameters are not cleared, which does no harm because the statement
        /// has no placeholders.
        /// </summary>
        public static bool DeleteAll()
        {
            try
            {
                MySQLClass.Localcmd.CommandText = "TRUNCATE TABLE stores;";
                MySQLClass.Localcmd.ExecuteNonQuery();
                return true;
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Sets defaccount on every row, because the UPDATE has no WHERE. A null argument is stored
        /// as "". Only MySqlException is turned into false; other exceptions reach the caller.
        /// </summary>
        public static bool UpdateDefAccount(String AccountId)
        {
            try
            {
                MySQLClass.Localcmd.CommandText = " UPDATE stores SET defaccount = @AccountId;";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("@AccountId", AccountId ?? "");
                MySQLClass.Localcmd.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException) { }
            return false;
        }
        /// <summary>
        /// Same pattern as UpdateDefAccount, but it writes FDefAccount on every row of the table.
        /// </summary>
        public static bool UpdateFDefAccount(String AccountId)
        {
            try
            {
                MySQLClass.Localcmd.CommandText =
                    " UPDATE stores SET FDefAccount = @AccountId;";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("@AccountId", AccountId ?? "");
                MySQLClass.Localcmd.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException) { }
            return false;
        }
        /// <summary>
        /// Writes SDefAccount on every row, with null sent as "".
        /// </summary>
        public static bool UpdateSellAcc(String AccountId)
        {
            try
            {
                MySQLClass.Localcmd.CommandText = " UPDATE stores SET SDefAccount = @AccountId;";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("@AccountId", AccountId ?? "");
                MySQLClass.Localcmd.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException) { }
            return false;
        }
        /// <summary>
        /// Writes DefAccount on every row. This does the same thing as UpdateDefAccount, since
        /// MySQL column names are not case sensitive.
        /// </summary>
        public static bool UpdateBuyAcc(String AccountId)
        {
            try
            {
                MySQLClass.Localcmd.CommandText =
                    " UPDATE stores SET DefAccount = @AccountId;";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("@AccountId", AccountId ?? "");
                MySQLClass.Localcmd.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException) { }
            return false;
        }
        /// <summary>
        /// Writes RSDefAccount on every row of the table.
        /// </summary>
        public static bool UpdateRSellAcc(String AccountId)
        {
            try
            {
                MySQLClass.Localcmd.CommandText =
                    " UPDATE stores SET RSDefAccount = @AccountId;";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("@AccountId", AccountId ?? "");
                MySQLClass.Localcmd.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException) { }
            return false;
        }
        /// <summary>
        /// Writes RBDefAccount on every row of the table.
        /// </summary>
        public static bool UpdateRBuyAcc(String AccountId)
        {
            try
            {
                MySQLClass.Localcmd.CommandText =
                    " UPDATE stores SET RBDefAccount = @AccountId;";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("@AccountId", AccountId ?? "");
                MySQLClass.Localcmd.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException) { }
            return false;
        }
        /// <summary>
        /// Loads one store by numeric id, using cmd1 when given and the shared command otherwise.
        /// Returns null when no row matches or when any exception is thrown; on an exception the
        /// reader is closed if it was opened.
        /// </summary>
        public static Stores retreiveStore(long ID, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = MySQLClass.Localcmd;
            Stores st = null;
            MySqlDataReader dr = null;
            try
            {
                // ID is a long, so concatenating it can only produce digits and a sign. The
                // parameters left on the command are not used by this text.
                cmd1.CommandText = "SELECT * FROM stores WHERE StoreId = " + ID + " LIMIT 1;";
                dr = cmd1.ExecuteReader();
                if (dr.Read())
                {
                    st = new Stores();
                    int i = 0;
                    // Columns are read by ordinal in the table's column order, so adding or
                    // reordering columns shifts every value after the change.
                    st.StoreId = dr.GetInt64(i++);
                    st.StoreString = dr.GetValue<string>(i++);
                    st.DefAccount = dr.GetValue<string>(i++);
                    st.SDefAccount = dr.GetValue<string>(i++);
                    st.RBDefAccount = dr.GetValue<string>(i++);
                    st.RSDefAccount = dr.GetValue<string>(i++);
                    st.FDefAccount = dr.GetValue<string>(i++);
                    st.isActive = dr.GetChar(i++);
                    dr.Close();
                }
                else
                {
                    dr.Close();
                    st = null;
                }
            }
            catch (Exception)
            {
                if (dr != null)
                    dr.Close();
            }
            return st;
        }

        /// <summary>
        /// Finds the first store whose SDefAccount equals AccID, with null matched as "". The
        /// mapping and failure handling are the same as in retreiveStore.
        /// </summary>
        public static Stores retreiveStoreBySDefAccid(string AccID, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = MySQLClass.Localcmd;
            Stores st = null;
            MySqlDataReader dr = null;
            try
            {
                cmd1.CommandText = "SELECT * FROM stores WHERE SDefAccount = @AccID LIMIT 1;";
                cmd1.Parameters.Clear();
                cmd1.Parameters.AddWithValue("@AccID", AccID ?? "");
                dr = cmd1.ExecuteReader();
                if (dr.Read())
                {
                    st = new Stores();
                    int i = 0;
                    st.StoreId = dr.GetInt64(i++);
                    st.StoreString = dr.GetValue<string>(i++);
                    st.DefAccount = dr.GetValue<string>(i++);
                    st.SDefAccount = dr.GetValue<string>(i++);
                    st.RBDefAccount = dr.GetValue<string>(i++);
                    st.RSDefAccount = dr.GetValue<string>(i++);
                    st.FDefAccount = dr.GetValue<string>(i++);
                    st.isActive = dr.GetChar(i++);
                    dr.Close();
                }
                else
                {
                    dr.Close();
                    st = null;
                }
            }
            catch (Exception)
            {
                if (dr != null)
                    dr.Close();
            }
            return st;
        }
        /// <summary>
        /// Fills this instance instead of returning a new object. One string is compared with both
        /// StoreId and StoreString; for example, "12" matches the row with StoreId 12 or the row
        /// whose StoreString is "12", whichever LIMIT 1 returns first. When no row matches, the
        /// fields are left unchanged. There is no try block, so database errors reach the caller
        /// and leave the reader open.
        /// </summary>
        public void retreiveStore1(string ID)
        {
            MySQLClass.Localcmd.CommandText = "SELECT * FROM stores WHERE StoreId = @ID or StoreString = @ID LIMIT 1;";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("@ID", ID ?? "");
            MySqlDataReader dr = MySQLClass.Localcmd.ExecuteReader();
            if (dr.Read())
            {
                var i = 0;
                this.StoreId = dr.GetInt64(i++);
                this.StoreString = dr.GetValue<string>(i++);
                this.DefAccount = dr.GetValue<string>(i++);
                this.SDefAccount = dr.GetValue<string>(i++);
                this.RBDefAccount = dr.GetValue<string>(i++);
                this.RSDefAccount = dr.GetValue<string>(i++);
                this.FDefAccount = dr.GetValue<string>(i++);
                this.isActive = dr.GetChar(i++);
                dr.Close();
            }
            else
            {
                dr.Close();
                return;
            }
        }
        /// <summary>
        /// Replaces this store's five account ids with AccountID in every row that shares the old
        /// values, not only in this store. For example, if this object holds DefAccount "A1" and
        /// SDefAccount "B2", a call with "C3" rewrites DefAccount to "C3" in each row whose
        /// DefAccount is "A1", and SDefAccount in each row whose SDefAccount is "B2".
        /// </summary>
        public bool UpdateAccountId(string AccountID)
        {
            try
            {
                MySQLClass.Localcmd.CommandText =
                    "UPDATE stores SET DefAccount = @AccountID" +
                    "  WHERE DefAccount = @OldDefAccount;" +
                    "UPDATE stores SET SDefAccount = @AccountID" +
                    "  WHERE SDefAccount = @OldSDefAccount;" +
                    "UPDATE stores SET RBDefAccount = @AccountID" +
                    "  WHERE RBDefAccount = @OldRBDefAccount;" +
                    "UPDATE stores SET RSDefAccount = @AccountID" +
                    "  WHERE RSDefAccount = @OldRSDefAccount;" +
                    "UPDATE stores SET FDefAccount = @AccountID" +
                    "  WHERE FDefAccount = @OldFDefAccount; ";
                // The old values are taken from this object's fields, so they must hold what is in
                // the database. A null field becomes "", which matches the rows that have an empty
                // account.
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("@AccountID", AccountID ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("@OldDefAccount", this.DefAccount ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("@OldSDefAccount", this.SDefAccount ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("@OldRBDefAccount", this.RBDefAccount ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("@OldRSDefAccount", this.RSDefAccount ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("@OldFDefAccount", this.FDefAccount ?? "");
                MySQLClass.Localcmd.ExecuteNonQuery();
                // The local fields change only after the batch succeeds, so a MySqlException
                // leaves this object unchanged.
                this.DefAccount = AccountID;
                this.SDefAccount = AccountID;
                this.RBDefAccount = AccountID;
                this.RSDefAccount = AccountID;
                this.FDefAccount = AccountID;
                return true;
            }
            catch (MySqlException) { }
            return false;
        }
        /// <summary>
        /// Returns the storeid of the first row in the given detail table whose theinvoiceid
        /// matches. The result is 0 when the table name is rejected, when no row matches, or when
        /// any exception occurs.
        /// </summary>
        public static int GetStoreIDFromInvoice(long invoiceID, string invoicedetTable)
        {
            int res = 0;
            // A table name cannot be passed as a parameter, so it is concatenated into the SQL.
            // Only letters, digits and underscores are accepted, and a null or empty name is
            // rejected because the pattern needs at least one character.
            if (!Regex.IsMatch(invoicedetTable ?? "", "^[A-Za-z0-9_]+$"))
                return res;
            MySqlDataReader dr = null;
            try
            {
                MySQLClass.Localcmd.CommandText = "SELECT storeid FROM " + invoicedetTable +
                    " where theinvoiceid = " + invoiceID + " LIMIT 1;";
                dr = MySQLClass.Localcmd.ExecuteReader();
                if (dr.Read())
                {
                    // The value is read as a 32-bit int, while the rest of this class keeps
                    // StoreId as a long.
                    res = dr.GetInt32(0);
                    dr.Close();
                }
                else
                {
                    dr.Close();
                }
            }
            catch (Exception)
            {
                if (dr != null)
                    dr.Close();
            }
            return res;
        }

        /// <summary>
        /// Finds the first store whose DefAccount equals accId, always using the shared command. It
        /// returns null when nothing matches or on any exception.
        /// </summary>
        public static Stores GetStoreFromAccountId(string accId)
        {
            Stores st = null;
            MySqlDataReader dr = null;
            try
            {
                MySQLClass.Localcmd.CommandText = "SELECT * FROM stores WHERE DefAccount = @accId LIMIT 1;";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("@accId", accId ?? "");
                dr = MySQLClass.Localcmd.ExecuteReader();
                if (dr.Read())
                {
                    st = new Stores();
                    int i = 0;
                    st.StoreId = dr.GetInt64(i++);
                    st.StoreString = dr.GetValue<string>(i++);
                    st.DefAccount = dr.GetValue<string>(i++);
                    st.SDefAccount = dr.GetValue<string>(i++);
                    st.RBDefAccount = dr.GetValue<string>(i++);
                    st.RSDefAccount = dr.GetValue<string>(i++);
                    st.FDefAccount = dr.GetValue<string>(i++);
                    st.isActive = dr.GetChar(i++);
                    dr.Close();
                }
                else
                {
                    dr.Close();
                    st = null;
                }
            }
            catch (Exception)
            {
                if (dr != null)
                    dr.Close();
            }
            return st;
        }
        /// <summary>
        /// Writes every field of this object to the row with its StoreId. START TRANSACTION and the
        /// UPDATE run as one batch, and COMMIT runs as a second command. The result is true even if
        /// no row had that id.
        /// </summary>
        public bool Update()
        {
            try
            {
                MySQLClass.Localcmd.CommandText = "START TRANSACTION;";
                MySQLClass.Localcmd.CommandText +=
                    "UPDATE stores SET " +
                    " StoreString = @StoreString, " +
                    " DefAccount = @DefAccount, " +
                    " SDefAccount = @SDefAccount, " +
                    " RBDefAccount = @RBDefAccount, " +
                    " RSDefAccount = @RSDefAccount, " +
                    " FDefAccount = @FDefAccount, " +
                    " isActive = @isActive" +
                    " WHERE StoreId = " + this.StoreId + ";";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("@StoreString", this.StoreString ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("@DefAccount", this.DefAccount ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("@SDefAccount", this.SDefAccount ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("@RBDefAccount", this.RBDefAccount ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("@RSDefAccount", this.RSDefAccount ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("@FDefAccount", this.FDefAccount ?? "");
                // The char flag is sent as a one-character string, for example 'N' becomes "N".
                MySQLClass.Localcmd.Parameters.AddWithValue("@isActive", this.isActive.ToString());
                MySQLClass.Localcmd.ExecuteNonQuery();
                MySQLClass.Localcmd.CommandText = "COMMIT;";
                MySQLClass.Localcmd.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
                // Any open transaction is rolled back before returning false, so the shared
                // connection is not left inside it.
                MySQLClass.RollbackQuietly(MySQLClass.Localcmd);
            }
            return false;
        }
        /// <summary>
        /// Inserts this object as a new row and stores the generated id in StoreId. The isActive
        /// field is ignored, because the statement always writes 'Y'.
        /// </summary>
        public bool Insert()
        {
            try
            {
                MySQLClass.Localcmd.CommandText = "START TRANSACTION;";
                // The values are positional and must match the table's eight columns. The null in
                // the first position lets the database assign the id.
                MySQLClass.Localcmd.CommandText +=
                    "INSERT INTO stores VALUES (" +
                    "null" + "," +
                    "@StoreString," +
                    "@DefAccount," +
                    "@SDefAccount," +
                    "@RBDefAccount," +
                    "@RSDefAccount," +
                    "@FDefAccount," +
                    " 'Y' );";
                MySQLClass.Localcmd.CommandText += "SELECT LAST_INSERT_ID();";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("@StoreString", this.StoreString ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("@DefAccount", this.DefAccount ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("@SDefAccount", this.SDefAccount ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("@RBDefAccount", this.RBDefAccount ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("@RSDefAccount", this.RSDefAccount ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("@FDefAccount", this.FDefAccount ?? "");
                // The START TRANSACTION and INSERT statements return no result set, so
                // ExecuteScalar reads the LAST_INSERT_ID() value from the final SELECT.
                this.StoreId = Convert.ToInt64(MySQLClass.Localcmd.ExecuteScalar());
                MySQLClass.Localcmd.CommandText = "COMMIT;";
                MySQLClass.Localcmd.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
                MySQLClass.RollbackQuietly(MySQLClass.Localcmd);
            }
            return false;
        }
        /// <summary>
        /// Inserts a row using the StoreId and isActive already held by this object. Unlike Insert,
        /// it uses no transaction and returns false on any exception, for example when a row with
        /// that id already exists.
        /// </summary>
        public bool InsertWithId()
        {
            try
            {
                MySQLClass.Localcmd.CommandText =
                    "INSERT INTO stores VALUES (" +
                    "'" + this.StoreId + "'," +
                    "@StoreString," +
                    "@DefAccount," +
                    "@SDefAccount," +
                    "@RBDefAccount," +
                    "@RSDefAccount," +
                    "@FDefAccount," +
                    " @isActive);";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("@StoreString", this.StoreString ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("@DefAccount", this.DefAccount ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("@SDefAccount", this.SDefAccount ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("@RBDefAccount", this.RBDefAccount ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("@RSDefAccount", this.RSDefAccount ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("@FDefAccount", this.FDefAccount ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("@isActive", this.isActive.ToString());
                MySQLClass.Localcmd.ExecuteNonQuery();
                return true;
            }
            catch { }
            return false;
        }
        /// <summary>
        /// A soft delete that sets isActive to 'N' on this store's row and in this object, and
        /// leaves the row in place. The active-only lists below then skip it, while the id lookups
        /// still return it.
        /// </summary>
        public bool delete()
        {
            try
            {
                MySQLClass.Localcmd.CommandText =
                    " UPDATE stores SET " +
                    "  isActive = 'N' " +
                    " WHERE StoreId = '" + this.StoreId + "';";
                MySQLClass.Localcmd.ExecuteNonQuery();
                this.isActive = 'N';
                return true;
            }
            catch (MySqlException) { }
            return false;
        }

        /// <summary>
        /// Returns all active stores in result order, or an empty list when there are none. Columns
        /// are read by name except StoreId, which is read at ordinal 0. An 'as string' cast turns a
        /// database NULL into null. Only the query is awaited; the rows are then read
        /// synchronously.
        /// </summary>
        public static async Task<List<Stores>> AllStoresAsync(MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = MySQLClass.Localcmd;
            List<Stores> stores = new List<Stores>();
            cmd1.CommandText = "SELECT * FROM stores WHERE isActive = 'Y';";
            var dr = await cmd1.ExecuteReaderAsync();
            while (dr.Read())
            {
                Stores a = new Stores()
                {
                    isActive = 'Y',
                    StoreId = dr.GetInt64(0),
                    StoreString = dr["StoreString"] as string,
                    DefAccount = dr["DefAccount"] as string,
                    SDefAccount = dr["SDefAccount"] as string,
                    RBDefAccount = dr["RBDefAccount"] as string,
                    RSDefAccount = dr["RSDefAccount"] as string,
                    FDefAccount = dr["FDefAccount"] as string
                };
                stores.Add(a);

            }
            dr.Close();
            return stores;
        }
        /// <summary>
        /// Returns the StoreString of each active store in result order, with null for a NULL
        /// value. Exceptions reach the caller.
        /// </summary>
        public static List<String> AllStoresString()
        {
            List<String> stores = new List<String>();
            MySQLClass.Localcmd.CommandText = "SELECT StoreString FROM stores WHERE isActive = 'Y';";
            MySqlDataReader dr = MySQLClass.Localcmd.ExecuteReader();
            while (dr.Read())
            {
                stores.Add(dr["StoreString"] as string);
            }
            dr.Close();
            return stores;
        }
        /// <summary>
        /// Returns the DefAccount of the given store, with NULL turned into "" by ifnull. The
        /// result is also "" when no row matches or when any error occurs, and the finally block
        /// closes the reader in every case.
        /// </summary>
        public static string StoresAccount(string storeid, MySqlCommand cmd1 = null)
        {
            MySqlDataReader dr = null;
            string accountid = "";

            try
            {
                string txtsql = " SELECT ifnull(DefAccount,'')  FROM stores AS str  "
                    + " where str.storeid = @storeid  ORDER BY storeid;";
                if (cmd1 == null)
                {
                    MySQLClass.Localcmd.CommandText = txtsql;
                    MySQLClass.Localcmd.Parameters.Clear();
                    MySQLClass.Localcmd.Parameters.AddWithValue("@storeid", storeid ?? "");
                    dr = MySQLClass.Localcmd.ExecuteReader();
                }
                else
                {
                    cmd1.CommandText = txtsql;
                    cmd1.Parameters.Clear();
                    cmd1.Parameters.AddWithValue("@storeid", storeid ?? "");
                    dr = cmd1.ExecuteReader();
                }
                if (dr.Read())
                {
                    accountid = dr.GetValue<string>(0);
                }


            }
            catch
            {
            }
            finally
            {
                if (dr != null)
                    dr.Close();
            }
            return accountid;
        }
        /// <summary>
        /// Same lookup as StoresAccount, but it reads FDefAccount.
        /// </summary>
        public static string FStoresAccount(string storeid, MySqlCommand cmd1 = null)
        {
            MySqlDataReader dr = null;
            string accountid = "";

            try
            {
                string txtsql = " SELECT ifnull(FDefAccount,'')  FROM stores AS str  "
                    + " where str.storeid = @storeid  ORDER BY storeid;";
                if (cmd1 == null)
                {
                    MySQLClass.Localcmd.CommandText = txtsql;
                    MySQLClass.Localcmd.Parameters.Clear();
                    MySQLClass.Localcmd.Parameters.AddWithValue("@storeid", storeid ?? "");
                    dr = MySQLClass.Localcmd.ExecuteReader();
                }
                else
                {
                    cmd1.CommandText = txtsql;
                    cmd1.Parameters.Clear();
                    cmd1.Parameters.AddWithValue("@storeid", storeid ?? "");
                    dr = cmd1.ExecuteReader();
                }
                if (dr.Read())
                {
                    accountid = dr.GetValue<string>(0);
                }


            }
            catch
            {
            }
            finally
            {
                if (dr != null)
                    dr.Close();
            }
            return accountid;
        }
        /// <summary>
        /// Returns the storeid of the first row whose storestring matches, converted to a string.
        /// It returns "" when no row matches or when reading fails.
        /// </summary>
        public static string retreiveStoreId(string storestring)
        {
            MySqlDataReader dr = null;
            string accountid = "";

            try
            {
                string txtsql = " SELECT storeid   FROM stores  "
                    + " where storestring = @storestring ";
                MySQLClass.Localcmd.CommandText = txtsql;
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("@storestring", storestring ?? "");
                dr = MySQLClass.Localcmd.ExecuteReader();
                if (dr.Read())
                {
                    accountid = dr.GetValue<string>(0);
                }


            }
            catch
            {
            }
            finally
            {
                if (dr != null)
                    dr.Close();
            }
            return accountid;
        }
        /// <summary>
        /// Builds the column name by putting name in front of DefAccount. For example, "S" selects
        /// SDefAccount, "RB" selects RBDefAccount and "" selects DefAccount itself. A non-matching
        /// prefix makes the query fail, and the method then returns "".
        /// </summary>
        public static string StoresAccountByNAME(string name, string storeid, MySqlCommand cmd1 = null)
        {
            MySqlDataReader dr = null;
            string accountid = "";
            // Uses * rather than +, so an empty prefix passes the check. Any other character is
            // refused before the name reaches the SQL text.
            if (!Regex.IsMatch(name ?? "", "^[A-Za-z0-9_]*$"))
                return accountid;

            try
            {
                string txtsql = " SELECT ifnull(" + name + "DefAccount,'')  FROM stores AS str  "
                    + " where str.storeid = @storeid  ORDER BY storeid;";
                if (cmd1 == null)
                {
                    MySQLClass.Localcmd.CommandText = txtsql;
                    MySQLClass.Localcmd.Parameters.Clear();
                    MySQLClass.Localcmd.Parameters.AddWithValue("@storeid", storeid ?? "");
                    dr = MySQLClass.Localcmd.ExecuteReader();
                }
                else
                {
                    cmd1.CommandText = txtsql;
                    cmd1.Parameters.Clear();
                    cmd1.Parameters.AddWithValue("@storeid", storeid ?? "");
                    dr = cmd1.ExecuteReader();
                }
                if (dr.Read())
                {
                    accountid = dr.GetValue<string>(0);
                }


            }
            catch
            {
            }
            finally
            {
                if (dr != null)
                    dr.Close();
            }
            return accountid;
        }
        /// <summary>
        /// Runs REPAIR TABLE on stores and ignores any exception, including the case where the
        /// table's storage engine does not support repair.
        /// </summary>
        public static void Repair()
        {
            try
            {
                MySQLClass.Localcmd.CommandText =
                    "REPAIR TABLE stores;";
                MySQLClass.Localcmd.ExecuteNonQuery();
            }
            catch { }
        }
        /// <summary>
        /// EXISTS always returns one row holding 1 or 0, so the method returns true only when the
        /// value is 1. It returns false for a missing id and for a MySqlException.
        /// </summary>
        public static bool CheckExist(string StoreId)
        {
            try
            {
                MySQLClass.Localcmd.CommandText =
                    "SELECT EXISTS(SELECT 1 FROM stores WHERE storeId = @StoreId)";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("@StoreId", StoreId ?? "");
                MySqlDataReader dr = MySQLClass.Localcmd.ExecuteReader();
                if (dr.HasRows)
                {
                    dr.Read();
                    int num = dr.GetInt32(0);
                    dr.Close();
                    if (num == 1)
                        return true;
                    else
                        return false;
                }
            }
            catch (MySqlException) { }
            return false;
        }
    }
}

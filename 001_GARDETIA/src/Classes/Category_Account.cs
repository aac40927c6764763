/*
 * Maps rows of the category_account table, each of which gives a privileges category (Cat_user) a
 * privilege string on an account, running its SQL through the shared MySqlCommand objects of
 * MySQLClass unless a command is passed in. Instance methods write one row from the object's
 * properties; static methods read rows back as objects, counts, a separator-joined string, or a
 * list of active places with their privilege. The static AccUserPriv dictionary caches
 * user-to-account privileges: PrepareCat_User_Acc_Privilege fills it, and insert, update and
 * delete set it to null so it has to be rebuilt after a change. Methods close their readers before
 * returning normally, leaving the shared command free for the next call.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;

namespace GARDETIA.Classes
{
    public class Category_Account
    {
        /// <summary>
        /// Primary key of the row; insert sets it from LAST_INSERT_ID, and update and delete use it
        /// as their WHERE key.
        /// </summary>
        public long Category_AccountId { get; set; }

        /// <summary>
        /// Holds a privileges category id: the queries join it to privilegescategories.CategoryID,
        /// not to a user id.
        /// </summary>
        public long Cat_user { get; set; }

        public string AccountId { get; set; }

        public string Privilege { get; set; }

        /// <summary>
        /// Cache keyed by "userid_accountId" with the privilege string as value, e.g. user 7 and
        /// account A12 give the key "7_A12"; null means it has not been built or was invalidated.
        /// </summary>
        public static Dictionary<string, string> AccUserPriv;

        /// <summary>
        /// Starts both strings empty rather than null.
        /// </summary>
        public Category_Account()
        {
            AccountId = "";
            Privilege = "";
        }

        /// <summary>
        /// The cache is cleared before the try, so it is dropped even when the insert fails.
        /// </summary>
        public bool insert()
        {
            // Invalidate cache
            AccUserPriv = null;

            // Only MySqlException becomes false; any other exception reaches the caller.
            try
            {
                // The shared command keeps the parameters of its previous use, so they are cleared
                // before this query adds its own.
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = " INSERT INTO category_account (Cat_user,AccountId,Privilege) VALUES ('" + Cat_user.ToString() + "', @AccountId, @Privilege);";
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                // Null strings are stored as empty text.
                MySQLClass.cmd1.Parameters.AddWithValue("@AccountId", AccountId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@Privilege", Privilege ?? "");
                // The INSERT and SELECT LAST_INSERT_ID() run as one batch, so ExecuteScalar
                // returns the key just generated on this connection, which becomes
                // Category_AccountId.
                Category_AccountId = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySqlException) { }

            return false;
        }

        public bool update()
        {
            try
            {
                // Invalidate cache
                AccUserPriv = null;

                MySQLClass.cmd1.Parameters.Clear();
                // Rewrites all three columns of the row whose key is Category_AccountId; if no row
                // has that key nothing changes and the method still returns true.
                MySQLClass.cmd1.CommandText = " UPDATE category_account " +
                             "SET  Cat_user = '" + Cat_user.ToString() + "', " +
                                  " AccountId = @AccountId, " +
                                  " Privilege = @Privilege " +
                                  " WHERE Category_AccountId = '" + Category_AccountId.ToString() + "';";
                MySQLClass.cmd1.Parameters.AddWithValue("@AccountId", AccountId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@Privilege", Privilege ?? "");

                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException) { }

            return false;
        }

        public bool delete()
        {
            try
            {
                // Invalidate cache
                AccUserPriv = null;

                // Deletes by key alone; any exception, not only MySqlException, is returned as
                // false.
                MySQLClass.cmd1.CommandText = "DELETE FROM category_account WHERE Category_AccountId = '" + Category_AccountId.ToString() + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Rebuilds AccUserPriv from scratch, using MySQLClass.cmd3 when no command is given. The
        /// query goes from each account privilege through its category to every user in that
        /// category, grouped so that each user and account pair appears once.
        /// </summary>
        public static void PrepareCat_User_Acc_Privilege(MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = MySQLClass.cmd3;

            AccUserPriv = new Dictionary<string, string>();
            cmd1.CommandText = "SELECT usr.userid,catacc.accountId,catacc.Privilege FROM category_account AS catacc JOIN privilegescategories AS catusr ON catacc.Cat_user = catusr.CategoryID JOIN users AS usr ON usr.theCategoryId = catusr.CategoryID  group by usr.userid,catacc.accountId ;";

            MySqlDataReader reader = cmd1.ExecuteReader();
            string dum = "";

            while (reader.Read())
            {
                dum = reader.GetValue<string>(0) + "_" + reader.GetValue<string>(1);

                // If a key repeats, the later row's privilege replaces the earlier one instead of
                // Add throwing on the duplicate; a NULL Privilege is stored as null through the as
                // cast.
                if (AccUserPriv.ContainsKey(dum))
                    AccUserPriv[dum] = reader["Privilege"] as string;
                else
                    AccUserPriv.Add(dum, reader["Privilege"] as string);
            }
            reader.Close();
        }

        /// <summary>
        /// Counts the category_account rows reachable by the user through their category; a null,
        /// empty or whitespace UserId means the user in UserParameter.CurrentUser.
        /// </summary>
        public static int Count_Cat_User_Acc_Privilege(string UserId = "")
        {
            if (string.IsNullOrWhiteSpace(UserId))
                UserId = UserParameter.CurrentUser.UserId.ToString();

            MySQLClass.cmd3.Parameters.Clear();
            MySQLClass.cmd3.CommandText = "SELECT Count(ca.category_accountId) FROM category_account AS ca JOIN privilegescategories AS cu ON ca.Cat_user = cu.CategoryID JOIN users AS us ON us.theCategoryId = cu.CategoryID WHERE us.USERID = @UserId;";
            MySQLClass.cmd3.Parameters.AddWithValue("@UserId", UserId ?? "");

            MySqlDataReader reader = MySQLClass.cmd3.ExecuteReader();
            int result = 0;

            // COUNT returns one row even when nothing matches, so a user with no privileges gives
            // 0; the initial 0 covers a missing row.
            if (reader.Read())
            {
                result = reader.GetInt32(0);
            }
            reader.Close();
            return result;
        }

        /// <summary>
        /// Loads the first row whose Cat_user equals the argument into this object; with no match
        /// the properties keep their current values. Columns are read by position 0 to 3 from
        /// SELECT *, so the table's column order has to match the order of assignments here.
        /// </summary>
        public void retrieveCatAcc(string Cat_user)
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.CommandText = "SELECT * FROM category_account WHERE Cat_user = @Cat_user LIMIT 1;";
            MySQLClass.cmd1.Parameters.AddWithValue("@Cat_user", Cat_user ?? "");

            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            try
            {
                if (reader.Read())
                {
                    Category_AccountId = reader.GetInt64(0);
                    this.Cat_user = reader.GetInt64(1);
                    AccountId = reader.GetValue<string>(2);
                    Privilege = reader.GetValue<string>(3);
                }
            }
            catch { }
            finally
            {
                reader.Close();
            }
        }

        /// <summary>
        /// Returns every account privilege row of the category the given user belongs to; an
        /// unknown user gives an empty list.
        /// </summary>
        public static List<Category_Account> AllCategoryAccounts(string UserId)
        {
            List<Category_Account> resources = new List<Category_Account>();
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.CommandText = "SELECT CA.* FROM category_account AS CA JOIN privilegescategories AS PC ON CA.Cat_user = PC.CategoryID JOIN users AS US ON US.theCategoryId = PC.CategoryID WHERE US.USERID = @UserId;";
            MySQLClass.cmd1.Parameters.AddWithValue("@UserId", UserId ?? "");

            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();

            while (reader.Read())
            {
                Category_Account temp = new Category_Account();
                temp.Category_AccountId = reader.GetInt64(0);
                temp.Cat_user = reader.GetInt64(1);
                temp.AccountId = reader.GetValue<string>(2);
                temp.Privilege = reader.GetValue<string>(3);
                resources.Add(temp);
            }
            reader.Close();
            return resources;
        }

        /// <summary>
        /// Counts rows whose Cat_user equals UserId and whose AccountId equals AccountID. With flag
        /// true it returns true only for exactly one row, with flag false only for two or more: a
        /// count of 2 gives false and true, and a count of 0 gives false either way. A
        /// MySqlException also gives false.
        /// </summary>
        public static bool CheckIFHas2PrivlgesExist(string UserId, string AccountID, bool flag)
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = "SELECT Count(category_account.Category_AccountId) FROM category_account WHERE Cat_user = @UserId AND AccountId = @AccountID;";
                MySQLClass.cmd1.Parameters.AddWithValue("@UserId", UserId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@AccountID", AccountID ?? "");

                MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();

                if (reader.HasRows)
                {
                    reader.Read();
                    int count = reader.GetInt32(0);
                    reader.Close();

                    if (flag)
                    {
                        if (count == 1)
                            return true;
                        else
                            return false;
                    }
                    else if (count > 1)
                        return true;
                    else
                        return false;
                }
            }
            catch (MySqlException) { }
            return false;
        }

        /// <summary>
        /// Lists every active place with the privilege that category userID holds on it through the
        /// place's account.
        /// </summary>
        public static List<Tuple<Places, int>> GetPlacesPrivileges(int userID)
        {
            List<Tuple<Places, int>> output = new List<Tuple<Places, int>>();
            MySqlDataReader reader = null;

            try
            {
                // The derived table maps each account to its place id, or -1 when the account has
                // no place, one row per address. The LEFT JOIN adds this category's privilege
                // where there is one, the RIGHT JOIN on places keeps active places that have no
                // account or privilege, and IFNULL turns a missing privilege into -1.
                MySQLClass.cmd1.CommandText = "SELECT p.`addressid`, p.`addressstring`, IFNULL(privilege,-1) FROM " +
                    "(SELECT accountid AS accid, IFNULL(addressid, -1) AS placeid FROM accounts " +
                    "LEFT JOIN places ON address = addressid GROUP BY address) AS ap LEFT JOIN category_account " +
                    "ON accountid = ap.accid AND cat_user = " + userID.ToString() + " RIGHT JOIN places AS p ON ap.placeid = p.addressid " +
                    "WHERE p.isactive = 'Y' ;";

                reader = MySQLClass.cmd1.ExecuteReader();

                // With no rows at all, the method falls back to Places.AllPlaces(false), pairing
                // each place with Privileges.Priv_NoActionRequired; the reader is closed before
                // that call.
                if (!reader.HasRows)
                {
                    reader.Close();
                    foreach (Places place in Places.AllPlaces(false))
                    {
                        output.Add(new Tuple<Places, int>(place, Privileges.Priv_NoActionRequired));
                    }
                }
                else
                    while (reader.Read())
                    {
                        Places place = new Places(reader.GetInt32(0), reader.GetValue<string>(1));
                        // Only active places pass the WHERE, so isActive is set to 'Y' directly.
                        place.isActive = 'Y';

                        output.Add(new Tuple<Places, int>(place, reader.GetInt32(2)));
                    }
            }
            catch (MySqlException) { }
            // Also runs after a caught MySqlException, so a reader left open mid-loop is still
            // closed; output then holds the rows added before the failure.
            if (reader != null && !reader.IsClosed)
                reader.Close();

            return output;
        }

        /// <summary>
        /// Serialises the whole table, ordered by key, into one string: fields are joined by
        /// HelperVars.SEPD2 and each record ends with HelperVars.SEPR2. MySQLClass.cmd1 is used
        /// when cmd1 is null.
        /// </summary>
        public static string AndroidData(MySqlCommand cmd1)
        {
            MySqlDataReader reader = null;
            string result = "";

            try
            {
                string StringCmd = "SELECT Category_AccountId,Cat_user,AccountId,Privilege FROM category_account ORDER BY Category_AccountId;";

                if (cmd1 == null)
                {
                    MySQLClass.cmd1.CommandText = StringCmd;
                    reader = MySQLClass.cmd1.ExecuteReader();
                }
                else
                {
                    cmd1.CommandText = StringCmd;
                    reader = cmd1.ExecuteReader();
                }

                while (reader.Read())
                {
                    result += reader.GetValue<string>(0) + HelperVars.SEPD2 +
                                reader.GetValue<string>(1) + HelperVars.SEPD2 +
                                reader.GetValue<string>(2) + HelperVars.SEPD2 +
                                reader.GetValue<string>(3) + HelperVars.SEPR2;
                }

                // Removes the last character, the end of the SEPR2 written after the final record.
                // If reading throws, the catch returns the text built so far, untrimmed.
                if (!result.Equals(""))
                    result = result.Substring(0, result.Length - 1);
                else
                    result = " ";// instead of empty to not miss record on android side

            }
            catch { }
            finally { reader?.Close(); }

            return result;
        }

        /// <summary>
        /// Builds the same list as AllCategory, but only opening the reader is awaited; the rows
        /// are then read synchronously. The explicit column list matches the positional reads 0 to
        /// 3.
        /// </summary>
        public static async Task<List<Category_Account>> AllCategoryAsync(MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = MySQLClass.cmd1;

            List<Category_Account> resources = new List<Category_Account>();
            cmd1.CommandText = "SELECT Category_AccountId,Cat_user,AccountId,Privilege FROM category_account ORDER BY Category_AccountId;";

            DbDataReader reader = await cmd1.ExecuteReaderAsync();

            while (reader.Read())
            {
                Category_Account temp = new Category_Account();
                temp.Category_AccountId = reader.GetInt64(0);
                temp.Cat_user = reader.GetInt64(1);
                temp.AccountId = reader.GetValue<string>(2);
                temp.Privilege = reader.GetValue<string>(3);
                resources.Add(temp);
            }
            reader.Close();
            return resources;
        }

        /// <summary>
        /// Loads every row, ordered by key, through the given command, or through MySQLClass.cmd1
        /// when it is null.
        /// </summary>
        public static List<Category_Account> AllCategory(MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = MySQLClass.cmd1;

            List<Category_Account> resources = new List<Category_Account>();
            cmd1.CommandText = "SELECT Category_AccountId,Cat_user,AccountId,Privilege FROM category_account ORDER BY Category_AccountId;";

            MySqlDataReader reader = cmd1.ExecuteReader();

            while (reader.Read())
            {
                Category_Account temp = new Category_Account();
                temp.Category_AccountId = reader.GetInt64(0);
                temp.Cat_user = reader.GetInt64(1);
                temp.AccountId = reader.GetValue<string>(2);
                temp.Privilege = reader.GetValue<string>(3);
                resources.Add(temp);
            }
            reader.Close();
            return resources;
        }
    }
}

/*
 * Maps rows of the accounttitles table to AccountTitle objects, each a title string with a gender
 * char and a Y/N active flag. Every method runs on the shared MySQLClass.cmd1 command unless
 * getAccountTitle is handed another one. Removal is a soft delete that flips isActive to N;
 * retreiveAccountTitle and the two All methods skip such rows, while getAccountTitle and
 * CheckExist do not. The write methods turn a MySqlException into false, while the read methods
 * let exceptions pass to the caller.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDETIA.Classes
{
    public class AccountTitle
    {
        // Attributes
        public Int64 AccountTitleId { get; set; }
        public string AccountTitleString { get; set; }
        public char AccountGender { get; set; }
        public char isActive { get; set; }

        // Constructor
        public AccountTitle()
        {
            // New titles default to male and active, so insert() without setting these stores M
            // and Y.
            AccountTitleString = "";
            AccountGender = 'M';
            isActive = 'Y';
        }

        // create a methode to hundle insert for AccountTitle in database queries 
        public bool insert()
        {
            try
            {
                // The INSERT and SELECT LAST_INSERT_ID() run as one batch on the same connection;
                // ExecuteScalar returns the id generated for this row, which is stored in
                // AccountTitleId. The char fields are sent as one-character strings.
                MySQLClass.cmd1.CommandText = " INSERT INTO accounttitles (AccountTitleString,AccountGender,isActive) VALUES (?AccountTitleString, ?AccountGender, ?isActive);";
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?AccountTitleString", AccountTitleString);
                MySQLClass.cmd1.Parameters.AddWithValue("?AccountGender", AccountGender.ToString());
                MySQLClass.cmd1.Parameters.AddWithValue("?isActive", isActive.ToString());
                AccountTitleId = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySqlException ex)
            {
            }
            return false;
        }

        public bool update()
        {
            try
            {
                // Matches by AccountTitleId and returns true even when no row has that id, because
                // the affected-row count is not checked.
                MySQLClass.cmd1.CommandText = " UPDATE accounttitles SET " + " AccountTitleString = ?AccountTitleString, AccountGender = ?AccountGender, isActive = ?isActive" + " WHERE AccountTitleId = ?AccountTitleId;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?AccountTitleString", AccountTitleString);
                MySQLClass.cmd1.Parameters.AddWithValue("?AccountGender", AccountGender.ToString());
                MySQLClass.cmd1.Parameters.AddWithValue("?isActive", isActive.ToString());
                MySQLClass.cmd1.Parameters.AddWithValue("?AccountTitleId", AccountTitleId.ToString());
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException ex)
            {
            }
            return false;
        }

        public bool delete()
        {
            try
            {
                // The in-memory flag changes only after the statement succeeds, so a failed call
                // leaves the object showing Y.
                MySQLClass.cmd1.CommandText = " UPDATE accounttitles SET " + " isActive = 'N'" + " WHERE AccountTitleId = '" + AccountTitleId.ToString() + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                isActive = 'N';
                return true;
            }
            catch (MySqlException ex)
            {
            }
            return false;
        }


        public void retreiveAccountTitle(string accountTitId)
        {
            // Fills this instance instead of returning one; if the id is missing or inactive, the
            // fields keep their previous values.
            MySQLClass.cmd1.CommandText = "SELECT * FROM  accounttitles WHERE AccountTitleId = ?accountTitId AND isActive = 'Y';";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("?accountTitId", accountTitId);
            var reader = MySQLClass.cmd1.ExecuteReader();
            while (reader.Read())
            {
                isActive = 'Y';
                AccountTitleId = reader.GetInt64(reader.GetOrdinal("AccountTitleId"));
                AccountTitleString = reader["AccountTitleString"] as string;
                AccountGender = reader.GetChar(reader.GetOrdinal("AccountGender"));
            }
            reader.Close();
        }

        /// <summary>
        /// Passing cmd1 lets a caller run this lookup on its own command; otherwise it uses the
        /// shared one. Returns an empty string when the account is missing or its AccountTitle
        /// matches no title, and the last row if several match. The join does not filter on
        /// isActive.
        /// </summary>
        public static string getAccountTitle(string AccId, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = MySQLClass.cmd1;
            cmd1.CommandText = "SELECT AccountTitleString FROM  accounttitles as acct join accounts as acc on  acc.AccountTitle=acct.AccountTitleId WHERE acc.accountid = ?AccId;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("?AccId", AccId);
            var reader = cmd1.ExecuteReader();
            string AccountTitle = "";
            while (reader.Read())
            {
                AccountTitle = reader["AccountTitleString"] as string;
            }
            reader.Close();
            return AccountTitle;
        }

        public static List<string> AllAccountTitleString()
        {
            List<string> accountsTitle = new List<string>();
            // Get all account
            MySQLClass.cmd1.CommandText = "Select AccountTitleString from accounttitles where isActive='Y' ORDER BY AccountTitleId";
            var reader = MySQLClass.cmd1.ExecuteReader();
            while (reader.Read())
            {
                accountsTitle.Add(reader["AccountTitleString"] as string);
            }
            reader.Close();
            return accountsTitle;
        }

        public static List<AccountTitle> AllAccountTitles()
        {
            List<AccountTitle> accounts = new List<AccountTitle>();
            // Get all account
            MySQLClass.cmd1.CommandText = "SELECT * FROM  accounttitles WHERE isActive = 'Y';";
            var reader = MySQLClass.cmd1.ExecuteReader();
            while (reader.Read())
            {
                AccountTitle accAT = new AccountTitle();
                // isActive is set rather than read, since the query already returns only Y rows.
                accAT.isActive = 'Y';
                accAT.AccountTitleId = reader.GetInt64(reader.GetOrdinal("AccountTitleId"));
                accAT.AccountTitleString = reader["AccountTitleString"] as string;
                accAT.AccountGender = reader.GetChar(reader.GetOrdinal("AccountGender"));
                accounts.Add(accAT);
            }
            reader.Close();
            return accounts;
        }
        public static void Repair()
        {
            try
            {
                // Any error from REPAIR TABLE is discarded.
                MySQLClass.cmd1.CommandText = "REPAIR TABLE accounttitles;";
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Counts a title whatever its isActive value, so a soft-deleted id still reports true.
        /// </summary>
        public static bool CheckExist(String AccountTitleId)
        {
            try
            {
                MySQLClass.cmd1.CommandText = "SELECT EXISTS(SELECT 1 FROM accounttitles WHERE AccountTitleId = ?AccountTitleId)";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?AccountTitleId", AccountTitleId);

                MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
                if (reader.HasRows)
                {
                    reader.Read();
                    int exist = reader.GetInt32(0);
                    reader.Close();
                    if (exist == 1)
                        return true;
                    else
                        return false;
                }
            }
            catch (MySqlException ex)
            {
            }
            return false;
        }
    }
}

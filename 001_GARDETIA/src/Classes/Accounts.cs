using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;

namespace GARDETIA.Classes
{
    /// <summary>
    /// An account (customer, supplier, box, …) of table accounts. Ids form a tree: a child id is
    /// its parent's id followed by its own number; AccountType 2 marks a parent account.
    /// </summary>
    public class Accounts
    {
        public string AccountId { get; set; }
        public string AccountString { get; set; }
        public string ParentId { get; set; }
        /// <summary>The account's default price list.</summary>
        public string DefPrc { get; set; }
        public int AccountType { get; set; }
        public string IsActive { get; set; }

        public Accounts()
        {
            AccountId = "0";
            AccountString = "";
            ParentId = "0";
            DefPrc = "1";
            AccountType = 1;
            IsActive = "T";
        }

        public Accounts(bool isActive) : this()
        {
            IsActive = isActive ? "T" : "F";
        }

        /// <summary>
        /// Writes the account as a new row; false when the id is taken or the write fails.
        /// </summary>
        public bool insert(MySqlCommand cmd1 = null)
        {
            try
            {
                cmd1 = cmd1 ?? MySQLClass.cmd1;
                cmd1.Parameters.Clear();
                cmd1.CommandText = "INSERT INTO accounts (AccountId, AccountString, ParentId, AccountType, DefPrc, IsActive) VALUES (@AccountId, @AccountString, @ParentId, @AccountType, @DefPrc, @IsActive);";
                cmd1.Parameters.AddWithValue("@AccountId", AccountId ?? "");
                cmd1.Parameters.AddWithValue("@AccountString", AccountString ?? "");
                cmd1.Parameters.AddWithValue("@ParentId", ParentId ?? "");
                cmd1.Parameters.AddWithValue("@AccountType", AccountType);
                cmd1.Parameters.AddWithValue("@DefPrc", DefPrc ?? "");
                cmd1.Parameters.AddWithValue("@IsActive", IsActive ?? "T");
                cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries)
                    Functions.SaveLogQueries(cmd1.CommandText, cmd1.Parameters);
                return true;
            }
            catch (MySqlException)
            { }
            return false;
        }

        /// <summary>
        /// The next free child id under parentID: one more than its largest child, or the parent's
        /// id followed by 001 for its first child.
        /// </summary>
        public static string getNextIdOf(string parentID, MySqlCommand cmd1 = null)
        {
            string max = Functions.GetVal2Param("MAX(CAST(AccountId AS UNSIGNED))", "accounts", "ParentId = @p0", cmd1, parentID ?? "");
            if (string.IsNullOrEmpty(max) || !long.TryParse(max, out long last))
                return (parentID ?? "") + "001";
            return (last + 1).ToString();
        }

        public static string RetreiveAccountString(string AccountId, MySqlCommand cmd1 = null)
        {
            return Functions.GetVal("AccountString", "accounts", "AccountId", AccountId ?? "", cmd1);
        }

        /// <summary>
        /// The account's type as text ("2" for a parent account), "" when there is no such account.
        /// </summary>
        public static string RetreiveAccountType(string AccountId, MySqlCommand cmd1 = null)
        {
            return Functions.GetVal("AccountType", "accounts", "AccountId", AccountId ?? "", cmd1);
        }

        public static string RetreiveIsActive(string AccountId, MySqlCommand cmd1 = null)
        {
            return Functions.GetVal("IsActive", "accounts", "AccountId", AccountId ?? "", cmd1);
        }

        /// <summary>
        /// The account whose column FieldName holds Value (e.g. AccountId, Tel1, SpecialId), or
        /// null when none does. FieldName must be a column of accounts.
        /// </summary>
        public static Accounts staticRetreiveAccount(string FieldName, string Value, MySqlCommand cmd1 = null)
        {
            if (string.IsNullOrWhiteSpace(FieldName) || !System.Text.RegularExpressions.Regex.IsMatch(FieldName, "^[A-Za-z0-9_]+$"))
                return null;
            MySqlConnection own = null;
            try
            {
                if (cmd1 == null)
                {
                    own = MySQLClass.GetTempConnection();
                    cmd1 = own.CreateCommand();
                }
                cmd1.Parameters.Clear();
                cmd1.CommandText = "SELECT AccountId, AccountString, ParentId, AccountType, DefPrc, IsActive FROM accounts WHERE `" + FieldName + "` = @Value LIMIT 1;";
                cmd1.Parameters.AddWithValue("@Value", Value ?? "");
                using (var rd = cmd1.ExecuteReader())
                {
                    if (!rd.Read())
                        return null;
                    var acc = new Accounts();
                    acc.AccountId = Convert.ToString(rd["AccountId"]);
                    acc.AccountString = Convert.ToString(rd["AccountString"]);
                    acc.ParentId = Convert.ToString(rd["ParentId"]);
                    acc.AccountType = rd["AccountType"] == DBNull.Value ? 0 : Convert.ToInt32(rd["AccountType"]);
                    acc.DefPrc = Convert.ToString(rd["DefPrc"]);
                    acc.IsActive = Convert.ToString(rd["IsActive"]);
                    return acc;
                }
            }
            finally
            {
                own?.Dispose();
            }
        }
    }
}

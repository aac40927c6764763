using CydeLio.Classes.Database;
using MySql.Data.MySqlClient;
using System;

namespace CydeLio.Classes
{
    /// <summary>
    /// Look-ups on the accounts table (AccountId, AccountString, AccountType, …).
    /// </summary>
    public class Accounts
    {
        /// <summary>
        /// A new account has id "0", the id that stands for "no account".
        /// </summary>
        public string AccountId { get; set; } = "0";

        /// <summary>
        /// The account's name; "" when there is no such account.
        /// </summary>
        public static string RetreiveAccountString(string AccountId, MySqlCommand cmd1 = null)
        {
            return RetreiveField("AccountString", AccountId, cmd1);
        }

        /// <summary>
        /// The account's type as text ("2" for a parent account); "" when there is no such
        /// account.
        /// </summary>
        public static string RetreiveAccountType(string AccountId, MySqlCommand cmd1 = null)
        {
            return RetreiveField("AccountType", AccountId, cmd1);
        }

        static string RetreiveField(string Field, string AccountId, MySqlCommand cmd1)
        {
            cmd1 = cmd1 ?? MySQLClass.Localcmd;
            cmd1.CommandText = "SELECT " + Field + " FROM accounts WHERE AccountId = ?AccountId LIMIT 1;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?AccountId", AccountId ?? ""));
            object res = cmd1.ExecuteScalar();
            return (res == null || res == DBNull.Value) ? "" : Convert.ToString(res);
        }
    }
}

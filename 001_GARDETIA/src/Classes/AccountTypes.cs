using GARDETIA.Classes.Database;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;

namespace GARDETIA.Classes
{
    /// <summary>
    /// The kinds of account, table accounttypes (AccountTypeId, AccountTypeString, Isemp).
    /// </summary>
    public class AccountTypes
    {
        public int AccountTypeId { get; set; }
        public string AccountTypeString { get; set; }

        /// <summary>
        /// The account types whose id meets condition (an SQL tail such as " IN (1) " or
        /// " Not IN (2,3)"); all of them when it is empty.
        /// </summary>
        public static List<AccountTypes> AllAccountType(string condition)
        {
            var list = new List<AccountTypes>();
            using (var con = MySQLClass.GetTempConnection())
            {
                if (con == null)
                    return list;
                var cmd = con.CreateCommand();
                cmd.CommandText = "SELECT AccountTypeId, AccountTypeString FROM accounttypes" + (string.IsNullOrWhiteSpace(condition) ? "" : " WHERE AccountTypeId " + condition) + " ORDER BY AccountTypeId;";
                using (var rd = cmd.ExecuteReader())
                {
                    while (rd.Read())
                        list.Add(new AccountTypes { AccountTypeId = Convert.ToInt32(rd[0]), AccountTypeString = Convert.ToString(rd[1]) });
                }
            }
            return list;
        }
    }

    /// <summary>
    /// Account types the code tests by value (accounts.AccountType).
    /// </summary>
    public enum AccountType
    {
        Parent = 2
    }
}

/*
 * Reads, for one item, its rows in the itemaccounts table: extra costs of making the item, each
 * charged to an account and with its own price. The query runs on a temporary connection that is
 * disposed at the end of the call, so it does not touch the shared MySQLClass.cmd1.
 */
using GARDETIA.Classes.Database;
using System;
using System.Collections.Generic;

namespace GARDETIA.Classes
{
    /// <summary>
    /// An extra cost of making an item, charged to an account, table itemaccounts (Id, ItemId,
    /// AccountId, ItemPrice).
    /// </summary>
    public class ItemAccounts
    {
        public long Id { get; set; }
        public string ItemId { get; set; }
        public string AccountId { get; set; }
        public double ItemPrice { get; set; }

        /// <summary>
        /// Returns the item's rows in Id order. A null ItemId is sent as the empty string, and an
        /// empty list comes back when no temporary connection can be opened.
        /// </summary>
        public static List<ItemAccounts> AllItemAccounts(string ItemId)
        {
            var list = new List<ItemAccounts>();
            // The using block disposes the connection even when reading throws, though the
            // exception itself still reaches the caller.
            using (var con = MySQLClass.GetTempConnection())
            {
                if (con == null)
                    return list;
                var cmd = con.CreateCommand();
                cmd.CommandText = "SELECT Id, ItemId, AccountId, ItemPrice FROM itemaccounts WHERE ItemId = @ItemId ORDER BY Id;";
                cmd.Parameters.AddWithValue("@ItemId", ItemId ?? "");
                using (var rd = cmd.ExecuteReader())
                {
                    while (rd.Read())
                        list.Add(new ItemAccounts
                        {
                            Id = Convert.ToInt64(rd["Id"]),
                            ItemId = Convert.ToString(rd["ItemId"]),
                            AccountId = Convert.ToString(rd["AccountId"]),
                            ItemPrice = Convert.ToDouble(rd["ItemPrice"]),
                        });
                }
            }
            return list;
        }
    }
}

using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace GARDETIA.Classes
{
    /// <summary>
    /// A dated batch (e.g. expiry date) of an item, table itemdate (ItemId, IDate, INum,
    /// UsedINum): INum pieces came in with that date and UsedINum of them went out.
    /// </summary>
    [Serializable]
    public class ItemDate
    {
        public string ItemId { get; set; }
        public DateTime IDate { get; set; }
        public double INum { get; set; }
        public double UsedINum { get; set; }

        public ItemDate()
        {
            ItemId = "";
            IDate = DateTime.Now.Date;
        }

        /// <summary>
        /// The batch of the item with this date (HelperVars.DateOnlyFormat text), or null.
        /// </summary>
        public static ItemDate retreiveItemDate(string ItemId, string IDate, MySqlCommand cmd1 = null)
        {
            if (!DateTime.TryParse(IDate, out DateTime date))
                return null;
            cmd1 = cmd1 ?? MySQLClass.cmd1;
            cmd1.CommandText = "SELECT ItemId, IDate, INum, UsedINum FROM itemdate WHERE ItemId = @ItemId AND IDate = @IDate LIMIT 1;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@ItemId", ItemId ?? "");
            cmd1.Parameters.AddWithValue("@IDate", date.Date);
            using (var rd = cmd1.ExecuteReader())
            {
                if (!rd.Read())
                    return null;
                return new ItemDate
                {
                    ItemId = Convert.ToString(rd["ItemId"]),
                    IDate = Convert.ToDateTime(rd["IDate"]),
                    INum = Convert.ToDouble(rd["INum"]),
                    UsedINum = Convert.ToDouble(rd["UsedINum"]),
                };
            }
        }

        /// <summary>
        /// Writes the batch, replacing the stored row of the same item and date.
        /// </summary>
        public bool Replace(MySqlCommand cmd1 = null)
        {
            try
            {
                cmd1 = cmd1 ?? MySQLClass.cmd1;
                cmd1.CommandText = "REPLACE INTO itemdate (ItemId, IDate, INum, UsedINum) VALUES (@ItemId, @IDate, @INum, @UsedINum);";
                cmd1.Parameters.Clear();
                cmd1.Parameters.AddWithValue("@ItemId", ItemId ?? "");
                cmd1.Parameters.AddWithValue("@IDate", IDate.Date);
                cmd1.Parameters.AddWithValue("@INum", INum);
                cmd1.Parameters.AddWithValue("@UsedINum", UsedINum);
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
        /// Drops the batches left with nothing in and nothing out (emptied by edits).
        /// </summary>
        public static void Repair(MySqlCommand cmd1 = null)
        {
            try
            {
                cmd1 = cmd1 ?? MySQLClass.cmd1;
                cmd1.Parameters.Clear();
                cmd1.CommandText = "DELETE FROM itemdate WHERE INum <= 0 AND UsedINum <= 0;";
                cmd1.ExecuteNonQuery();
            }
            catch (MySqlException)
            { }
        }

        /// <summary>
        /// The quantity left in the batch (in minus out).
        /// </summary>
        public static double getInvItemDetUsed(string ItemId, string IDate, MySqlCommand cmd1 = null)
        {
            var d = retreiveItemDate(ItemId, IDate, cmd1);
            return d == null ? 0 : d.INum - d.UsedINum;
        }

        /// <summary>
        /// The item's batches with pieces left, oldest first: column "ID" shows
        /// "date   (quantity)", column "Val" holds the date. The pieces the invoice InvoiceId
        /// took from a batch count as left, so the invoice can be edited.
        /// </summary>
        public static DataTable GetAvailableItemDate(string ItemId, string InvoiceId, MySqlCommand cmd1 = null)
        {
            cmd1 = cmd1 ?? MySQLClass.cmd1;
            cmd1.CommandText = "SELECT d.IDate, d.INum - d.UsedINum + IFNULL((SELECT SUM(ABS(idet.Quantity)) FROM invoicesdet AS idet "
                + "WHERE idet.theInvoiceId = @InvoiceId AND idet.theItemId = d.ItemId AND idet.SPCol7 = DATE_FORMAT(d.IDate, '%Y-%m-%d') AND idet.Quantity < 0), 0) AS qnt "
                + "FROM itemdate AS d WHERE d.ItemId = @ItemId HAVING qnt > 0 ORDER BY d.IDate;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@ItemId", ItemId ?? "");
            cmd1.Parameters.AddWithValue("@InvoiceId", string.IsNullOrWhiteSpace(InvoiceId) ? "0" : InvoiceId);
            var dt = new DataTable();
            dt.Columns.Add("ID");
            dt.Columns.Add("Val");
            using (var rd = cmd1.ExecuteReader())
            {
                while (rd.Read())
                {
                    string date = Convert.ToDateTime(rd[0]).ToString(HelperVars.DateOnlyFormat);
                    dt.Rows.Add(date + "   (" + Convert.ToDouble(rd[1]) + ")", date);
                }
            }
            return dt;
        }

        /// <summary>
        /// Checks the batches of the given (item, date) pairs: a message naming each batch that
        /// has more out than in, "" when all are sound.
        /// </summary>
        public static async Task<string> CheckItemDate(List<Tuple<string, string>> itemIdDate, MySqlCommand cmd1 = null)
        {
            string msg = "";
            foreach (var pair in itemIdDate)
            {
                var d = retreiveItemDate(pair.Item1, pair.Item2, cmd1);
                if (d != null && d.UsedINum > d.INum)
                    msg += "الكمية سالبة للصنف بتاريخ ( " + Items.retreiveItemString(pair.Item1) + " " + pair.Item2 + " )" + Environment.NewLine;
            }
            return await Task.FromResult(msg);
        }
    }
}

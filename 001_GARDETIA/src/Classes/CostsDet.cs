/*
 * Reads and writes rows of the costsdet table, where each row is a cost line of an invoice keyed
 * by (theInvoiceId, DetId) and may point to another row through relatedInvoiceId and relatedDetId.
 * The static readers fill CostsDet objects field by field from a data reader. They can list every
 * row of an invoice, list the rows that point back to a given row, or pick one row whose
 * relatedDetId is still 0 for an item in a store. The insert and update methods write a single
 * object. costsdetsFromInvoice builds new, unsaved rows from an invoice's lines, which the caller
 * can then pass to insert. Most methods reuse a MySqlCommand supplied by the caller, resetting its
 * text and parameters each time, so each call's reader must be closed before the next call on that
 * command.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using System.Data;

namespace GARDETIA.Classes
{
    /// <summary>
    /// One costsdet row. A relatedDetId of 0 marks a row that retriveInvoicePending can still pick;
    /// non-zero related ids name the row it is tied to, which hasConnectionWith searches from the
    /// other side.
    /// </summary>
    public class CostsDet
    {
        public Int64 theInvoiceId { set; get; }
        public Int32 DetId { set; get; }
        public double Quantity { set; get; }
        public double Cost { set; get; }
        public double Price { set; get; }
        public string theItemId { set; get; }
        public Int64 relatedInvoiceId { set; get; }
        public Int32 relatedDetId { set; get; }
        public bool InsertMe { set; get; }
        public CostsDet()
        {
            InsertMe = false;
        }

        /// <summary>
        /// Returns every row of the invoice in DetId order. If an exception is thrown, it returns
        /// the rows already read, which may be an empty list.
        /// </summary>
        public static List<CostsDet> retreiveCostsDetList(Int64 InvoiceID, MySqlCommand cmd1)
        {

            List<CostsDet> List = new List<CostsDet>();
            cmd1.CommandText = "SELECT * FROM costsdet WHERE theInvoiceId = ?theInvoiceId ORDER BY DetId;";
            // The command is shared between calls, so parameters left by an earlier query are
            // removed before this one's parameter is added.
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?theInvoiceId", InvoiceID));
            try
            {
                MySqlDataReader Records = cmd1.ExecuteReader();
                while (Records.Read())
                {
                    CostsDet temp = new CostsDet();
                    temp.DetId = Records.GetInt32(Records.GetOrdinal("DetId"));
                    temp.theInvoiceId = Records.GetInt64(Records.GetOrdinal("theInvoiceId"));
                    // The as cast yields null for a NULL theItemId instead of throwing, unlike the
                    // typed getters used for the other columns.
                    temp.theItemId = Records["theItemId"] as string;
                    temp.Quantity = Records.GetDouble(Records.GetOrdinal("Quantity"));
                    temp.Cost = Records.GetDouble(Records.GetOrdinal("Cost"));
                    temp.Price = Records.GetDouble(Records.GetOrdinal("Price"));
                    temp.relatedDetId = Records.GetInt32(Records.GetOrdinal("relatedDetId"));
                    temp.relatedInvoiceId = Records.GetInt64(Records.GetOrdinal("relatedInvoiceId"));
                    List.Add(temp);
                }
                Records.Close();
            }
            catch (Exception Ex) { }
            return List;
        }
        
        /// <summary>
        /// Returns the first row for the item whose relatedDetId is 0, whose Quantity is at most
        /// amount, and whose matching invoicesdet line has this StoreId. Returns null when no row
        /// matches or an exception is thrown. Since costsdetsFromInvoice stores negated quantities,
        /// sale rows are negative: with amount 5, a row with Quantity -3 qualifies (-3 &lt;= 5),
        /// and so does one with 4, but not one with 6.
        /// </summary>
        public static CostsDet retriveInvoicePending(string itemId, double amount, Int64 storeId, MySqlCommand cmd1)
        {
            CostsDet saleInv = null;

            // The WHERE test on invoicesdet.StoreId drops rows with no matching invoicesdet line,
            // because their StoreId is NULL. The query has no ORDER BY, so when several rows
            // match, it does not fix which one LIMIT 1 keeps.
            cmd1.CommandText = "SELECT costdet.theInvoiceId , costdet.DetId , costdet.Quantity , costdet.Cost, costdet.Price ,costdet.theItemId , costdet.relatedInvoiceId , costdet.relatedDetId  FROM costsdet AS costdet LEFT JOIN invoicesdet ON costdet.theInvoiceId =invoicesdet.theInvoiceId AND costdet.DetId = invoicesdet.DetId  WHERE costdet.theItemId= ?itemId AND costdet.relatedDetId=0 AND costdet.Quantity <= ?amount AND invoicesdet.StoreId = ?storeId LIMIT 1 ; ";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?itemId", itemId));
            cmd1.Parameters.Add(new MySqlParameter("?amount", amount));
            cmd1.Parameters.Add(new MySqlParameter("?storeId", storeId));
            try
            {
                MySqlDataReader Records = cmd1.ExecuteReader();
                // Only one row is read, and saleInv stays null when the query returns nothing.
                if (Records.Read())
                {
                    saleInv = new CostsDet();
                    saleInv.DetId = Records.GetInt32(Records.GetOrdinal("DetId"));
                    saleInv.theInvoiceId = Records.GetInt64(Records.GetOrdinal("theInvoiceId"));
                    saleInv.theItemId = Records["theItemId"] as string;
                    saleInv.Quantity = Records.GetDouble(Records.GetOrdinal("Quantity"));
                    saleInv.Cost = Records.GetDouble(Records.GetOrdinal("Cost"));
                    saleInv.Price = Records.GetDouble(Records.GetOrdinal("Price"));
                    saleInv.relatedDetId = Records.GetInt32(Records.GetOrdinal("relatedDetId"));
                    saleInv.relatedInvoiceId = Records.GetInt64(Records.GetOrdinal("relatedInvoiceId"));

                }
                Records.Close();
            }
            catch (Exception Ex) { }
            return saleInv;
        }

        /// <summary>
        /// Lists the rows whose relatedInvoiceId and relatedDetId name the given invoice line. It
        /// runs on the global MySQLClass.cmd1 rather than a caller's command, so it cannot be
        /// called while a reader on that command is still open.
        /// </summary>
        public static List<CostsDet> hasConnectionWith(Int64 invoiceId, Int32 detId)
        {
            List<CostsDet> returnValue = new List<CostsDet>();
            MySQLClass.cmd1.CommandText = "SELECT * FROM costsdet WHERE relatedDetId = " + detId + " AND relatedInvoiceId = " + invoiceId + ";";
            try
            {
                MySqlDataReader Records = MySQLClass.cmd1.ExecuteReader();
                while (Records.Read())
                {
                    CostsDet temp = new CostsDet();
                    temp.DetId = Records.GetInt32(Records.GetOrdinal("DetId"));
                    temp.theInvoiceId = Records.GetInt64(Records.GetOrdinal("theInvoiceId"));
                    temp.theItemId = Records["theItemId"] as string;
                    temp.Quantity = Records.GetDouble(Records.GetOrdinal("Quantity"));
                    temp.Cost = Records.GetDouble(Records.GetOrdinal("Cost"));
                    temp.Price = Records.GetDouble(Records.GetOrdinal("Price"));
                    temp.relatedDetId = Records.GetInt32(Records.GetOrdinal("relatedDetId"));
                    temp.relatedInvoiceId = Records.GetInt64(Records.GetOrdinal("relatedInvoiceId"));
                    returnValue.Add(temp);
                }
                Records.Close();
            }
            catch (Exception Ex) { }
            return returnValue;
        }
        
        /// <summary>
        /// Deletes every costsdet row of the invoice. It returns true even when no row existed and
        /// false when any exception is thrown; the query is logged only after a successful delete.
        /// </summary>
        public static bool deleteInvoiceDetList(Int64 InvoiceID, MySqlCommand cmd1)
        {

            bool finalResult = true;
            try
            {

                cmd1.CommandText = "DELETE FROM costsdet WHERE theInvoiceId = ?theInvoiceId;";
                cmd1.Parameters.Clear();
                cmd1.Parameters.Add(new MySqlParameter("?theInvoiceId", MySqlDbType.Int64)).Value = InvoiceID;
                cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries)
                    Functions.SaveLogQueries(cmd1.CommandText, cmd1.Parameters);

            }
            catch (Exception Ex)
            {
                finalResult = false;
            }
            return finalResult;
        }
        
        /// <summary>
        /// Writes this object as a new row under the DetId already set on it, for example the 1, 2,
        /// 3 numbering from costsdetsFromInvoice. Any exception reaches the caller.
        /// </summary>
        public void insert(MySqlCommand cmd1)
        {
            try
            {
                cmd1.CommandText = "INSERT INTO costsdet(theInvoiceId, DetId, Quantity, Cost, Price, theItemId,relatedDetId,relatedInvoiceId ) VALUES  (?theInvoiceId, ?DetId, ?Quantity, ?Cost, ?Price, ?theItemId, ?relatedDetId, ?relatedInvoiceId); ";
                cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                cmd1.Parameters.Clear();
                cmd1.Parameters.Add(new MySqlParameter("?theInvoiceId", theInvoiceId));
                cmd1.Parameters.Add(new MySqlParameter("?DetId", DetId));
                cmd1.Parameters.Add(new MySqlParameter("?Quantity", Quantity));
                cmd1.Parameters.Add(new MySqlParameter("?Cost", Cost));
                cmd1.Parameters.Add(new MySqlParameter("?Price", Price));
                cmd1.Parameters.Add(new MySqlParameter("?theItemId", theItemId));
                cmd1.Parameters.Add(new MySqlParameter("?relatedDetId", relatedDetId));
                cmd1.Parameters.Add(new MySqlParameter("?relatedInvoiceId", relatedInvoiceId));

                // Both statements run; DetId keeps the number set before the insert.
                cmd1.ExecuteNonQuery();

                // Logs only when Vars.SaveQueries is on, recording the two-statement text and the
                // parameters that were just executed.
                if (Vars.SaveQueries)
                    Functions.SaveLogQueries(cmd1.CommandText, cmd1.Parameters);
            }
            catch { throw; }

        }

        /// <summary>
        /// Finds the row by (DetId, theInvoiceId) and overwrites every other column from this
        /// object, so the key itself is never changed. Matching no row is not an error, and
        /// exceptions reach the caller.
        /// </summary>
        public void update(MySqlCommand cmd1)
        {
            try
            {
                cmd1.CommandText = "UPDATE costsdet SET  theItemId = ?theItemId,  Quantity = ?Quantity,  Cost = ?Cost,  Price = ?Price,  relatedInvoiceId = ?relatedInvoiceId,  relatedDetId = ?relatedDetId  WHERE DetId = ?DetId AND theInvoiceId = ?theInvoiceId;";
                cmd1.Parameters.Clear();

                cmd1.Parameters.Add(new MySqlParameter("?theInvoiceId", MySqlDbType.Int64)).Value = theInvoiceId;
                cmd1.Parameters.Add(new MySqlParameter("?DetId", MySqlDbType.Int32)).Value = DetId;
                cmd1.Parameters.Add(new MySqlParameter("?Cost", MySqlDbType.Decimal)).Value = Cost;
                cmd1.Parameters.Add(new MySqlParameter("?Price", MySqlDbType.Decimal)).Value = Price;
                cmd1.Parameters.Add(new MySqlParameter("?theItemId", MySqlDbType.VarChar)).Value = theItemId;
                cmd1.Parameters.Add(new MySqlParameter("?Quantity", MySqlDbType.Decimal)).Value = Quantity;
                cmd1.Parameters.Add(new MySqlParameter("?relatedInvoiceId", MySqlDbType.Int64)).Value = relatedInvoiceId;
                cmd1.Parameters.Add(new MySqlParameter("?relatedDetId", MySqlDbType.Int32)).Value = relatedDetId;
                cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries)
                    Functions.SaveLogQueries(cmd1.CommandText, cmd1.Parameters);
            }
            catch (MySqlException) { throw; }

        }

        /// <summary>
        /// Builds one unsaved row per invoice line whose item type does not start with "b_". Cost
        /// and the related ids are left at 0 (relatedDetId 0 is what retriveInvoicePending looks
        /// for), and the cmd1 argument is not used here.
        /// </summary>
        public static List<CostsDet> costsdetsFromInvoice(Invoices invoice, MySqlCommand cmd1)
        {
            List<CostsDet> temp = new List<CostsDet>();
            Int32 i = 1;
            foreach (InvoicesDet invDet in invoice.InvoiceDetailList)
            {
                // Each line costs one lookup of the item's ItemType in the items table.
                if (!Functions.GetVal("ItemType", "items", "itemid", invDet.theItemId).StartsWith("b_"))
                {
                    CostsDet c = new CostsDet();
                    c.theInvoiceId = invoice.InvoiceId;
                    // DetId counts only the kept lines. For lines A, B (type "b_x") and C, A gets
                    // 1 and C gets 2, so numbers follow the invoice order with no gap.
                    c.DetId = i++;
                    c.theItemId = invDet.theItemId;
                    // Quantity is stored negated: an invoice line of 2 becomes -2, and 1.5 becomes
                    // -1.5.
                    c.Quantity = -invDet.Quantity;
                    c.Price = invDet.Price;
                    temp.Add(c);
                }
            }


            return temp;


        }
    }
}

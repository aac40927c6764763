/*
 * Maps rows of the costsdet table, where each cost line is keyed by an invoice id and a line
 * number (DetId) and carries an item, quantity, cost, price and a link to another line through
 * relatedInvoiceId and relatedDetId, with relatedDetId 0 used by the queries below to mean a line
 * not yet linked. The static methods read, write and delete these rows, some through the shared
 * MySQLClass.Localcmd and others through a command the caller passes in. Almost every method
 * overwrites the command's text and clears its parameters, so calls that share one command must
 * run one after another, and a reader opened on a connection has to be closed before the next
 * statement runs on it. Writes can be echoed to Functions.SaveLogQueries when Vars.SaveQueries is
 * set. costsdetsFromInvoice and costsdetsFromInvoiceNew build fresh unlinked lines from an
 * invoice's detail lines, which insert then stores one by one.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using CydeLio.Classes.Database;
using CydeLio.Global;
using System.Data;

namespace CydeLio.Classes
{
    public class CostsDet
    {
        /// <summary>
        /// With DetId this forms the key used by update, retreiveInvoiceDet and the delete methods.
        /// </summary>
        public Int64 theInvoiceId { set; get; }
        public Int32 DetId { set; get; }
        public double Quantity { set; get; }
        public double Cost { set; get; }
        public double Price { set; get; }
        public string theItemId { set; get; }
        /// <summary>
        /// Together with relatedDetId this points at another cost line; the pending queries treat
        /// relatedDetId 0 as no link.
        /// </summary>
        public Int64 relatedInvoiceId { set; get; }
        public Int32 relatedDetId { set; get; }
        public bool InsertMe { set; get; }
        public CostsDet()
        {
            InsertMe = false;
        }

        /// <summary>
        /// Renames an item across all cost lines. Failures are passed on to the caller.
        /// </summary>
        public static void UpdateItemId(string OldId, string NewId)
        {
            try
            {
                MySQLClass.Localcmd.CommandText = "UPDATE costsdet SET theItemId = ?NewId WHERE theItemId = ?OldId;";
                // The shared command keeps parameters from whatever ran on it last, so they are
                // cleared before this statement's own are added.
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?NewId", NewId));
                MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?OldId", OldId));
                MySQLClass.Localcmd.ExecuteNonQuery();
                // Logging runs only after ExecuteNonQuery returns, so a statement that throws is
                // never logged.
                if (Vars.SaveQueries)
                    Functions.SaveLogQueries(MySQLClass.Localcmd.CommandText, MySQLClass.Localcmd.Parameters);
            }
            catch { throw; }
        }

        /// <summary>
        /// Returns null when no row matches the invoice id and line number; exceptions from the
        /// query reach the caller.
        /// </summary>
        public static CostsDet retreiveInvoiceDet(Int64 InvoiceId, Int32 DetId)
        {
            CostsDet Res = null;
            MySQLClass.Localcmd.CommandText = "SELECT * FROM costsdet WHERE theInvoiceId = ?theInvoiceId AND DetId = ?DetID LIMIT 1;";

            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?theInvoiceId", InvoiceId));
            MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?DetId", DetId));

            MySqlDataReader Records = MySQLClass.Localcmd.ExecuteReader();
            if (Records.Read())
            {
                Res = new CostsDet();
                // Columns are looked up by name through GetOrdinal, so the column order produced
                // by SELECT * does not matter.
                Res.DetId = Records.GetInt32(Records.GetOrdinal("DetId"));
                Res.theInvoiceId = Records.GetInt64(Records.GetOrdinal("theInvoiceId"));
                // The as cast turns a NULL item id into null instead of throwing.
                Res.theItemId = Records["theItemId"] as string;
                Res.Quantity = Records.GetDouble(Records.GetOrdinal("Quantity"));
                Res.Cost = Records.GetDouble(Records.GetOrdinal("Cost"));
                Res.Price = Records.GetDouble(Records.GetOrdinal("Price"));
                Res.relatedDetId = Records.GetInt32(Records.GetOrdinal("relatedDetId"));
                Res.relatedInvoiceId = Records.GetInt64(Records.GetOrdinal("relatedInvoiceId"));
            }
            Records.Close();
            return Res;
        }

        /// <summary>
        /// Lines come back ordered by DetId; if any step throws, the rows read up to that point are
        /// returned, which may be an empty list.
        /// </summary>
        public static List<CostsDet> retreiveCostsDetList(Int64 InvoiceID, MySqlCommand cmd1)
        {

            List<CostsDet> List = new List<CostsDet>();
            cmd1.CommandText = "SELECT * FROM costsdet WHERE theInvoiceId = ?theInvoiceId ORDER BY DetId;";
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
        /// Returns three strings: [0] and [1] are the related invoice id and related line id of the
        /// first costsdet row for the invoice, and [2] is the first moneyid found in moneydet for
        /// it. For example relatedinvoiceid 15 and relateddetid 3 come back as "15-3" and split
        /// into "15" and "3". Any entry whose read fails, or that has no row, stays null.
        /// </summary>
        public static string[] GetRelatedInvoiceFromCostsDet(string invid)
        {
            string[] list = new string[3];

            MySQLClass.Localcmd.CommandText = "SELECT CONCAT(relatedinvoiceid,'-',relateddetid) AS res FROM costsdet WHERE theinvoiceid = ?invid";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?invid", invid));
            MySqlDataReader Records = MySQLClass.Localcmd.ExecuteReader();

            try
            {
                Records.Read();
                string relatedIds = Records.GetValue<string>(0);
                var temp = relatedIds.Split('-');

                list[0] = temp[0];
                list[1] = temp[1];
            }
            catch
            {
            }
            finally
            {
                Records.Close();
            }

            Records = null;

            // Parameters are not cleared here, so this query reuses the ?invid value added for the
            // first query.
            MySQLClass.Localcmd.CommandText = "SELECT DISTINCT moneyid FROM moneydet WHERE theinvoiceid =  ?invid";

            Records = MySQLClass.Localcmd.ExecuteReader();

            try
            {
                Records.Read();
                var at = Records.GetValue<string>(0);
                list[2] = at;
            }
            catch
            {
            }
            finally
            {
                Records.Close();
            }
            return list;
        }

        /// <summary>
        /// The result starts at 1 and is replaced by MAX(detId) when the read succeeds. For an
        /// invoice with no lines MAX gives a single NULL row, GetInt32 throws, and the catch leaves
        /// the result at 1.
        /// </summary>
        public static int GetLastDetIdFromInvoiceId(Int64 InvoiceID)
        {
            int detIDResualt = 1;
            MySQLClass.Localcmd.CommandText = "SELECT MAX(detId) FROM costsdet WHERE theInvoiceId = ?theInvoiceId";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?theInvoiceId", InvoiceID));
            try
            {
                MySqlDataReader Records = MySQLClass.Localcmd.ExecuteReader();
                if (Records.Read())
                {
                    detIDResualt = Records.GetInt32(0);
                }
                Records.Close();
            }
            catch (Exception Ex) { }
            return detIDResualt;
        }
        
        /// <summary>
        /// Finds one unlinked line (relatedDetId 0) for the item whose quantity is at most amount.
        /// It is matched to invoicesdet on the same invoice id and line number so it can be
        /// filtered by store. Because the WHERE clause tests invoicesdet.StoreId, lines with no
        /// matching invoicesdet row drop out. Lines made by costsdetsFromInvoice hold negative
        /// quantities, so with amount 5 a line of -3 qualifies. There is no ORDER BY, so which
        /// match comes back is up to the server; null is returned when none match or the query
        /// fails.
        /// </summary>
        public static CostsDet retriveInvoicePending(string itemId, double amount, Int64 storeId, MySqlCommand cmd1)
        {
            CostsDet saleInv = null;

            cmd1.CommandText = "SELECT costdet.theInvoiceId , costdet.DetId , costdet.Quantity , costdet.Cost, costdet.Price ,costdet.theItemId , costdet.relatedInvoiceId , costdet.relatedDetId  FROM costsdet AS costdet LEFT JOIN invoicesdet ON costdet.theInvoiceId =invoicesdet.theInvoiceId AND costdet.DetId = invoicesdet.DetId  WHERE costdet.theItemId= ?itemId AND costdet.relatedDetId=0 AND costdet.Quantity <= ?amount AND invoicesdet.StoreId = ?storeId LIMIT 1 ; ";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?itemId", itemId));
            cmd1.Parameters.Add(new MySqlParameter("?amount", amount));
            cmd1.Parameters.Add(new MySqlParameter("?storeId", storeId));
            try
            {
                MySqlDataReader Records = cmd1.ExecuteReader();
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
        /// Same join and filter as retriveInvoicePending, but with no quantity limit and with every
        /// match returned; an empty list means none matched or the query failed.
        /// </summary>
        public static List<CostsDet> retriveCostPending(string itemId, Int64 storeId, MySqlCommand cmd1)
        {
            List<CostsDet> Invlist = new List<CostsDet>();

            cmd1.CommandText = "SELECT costdet.theInvoiceId , costdet.DetId , costdet.Quantity , costdet.Cost, costdet.Price ,costdet.theItemId ,  costdet.relatedInvoiceId , costdet.relatedDetId  FROM costsdet AS costdet LEFT JOIN invoicesdet  ON costdet.theInvoiceId =invoicesdet.theInvoiceId AND costdet.DetId = invoicesdet.DetId  WHERE costdet.theItemId= ?itemId AND costdet.relatedDetId=0 AND invoicesdet.StoreId = ?storeId; ";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?itemId", itemId));
            cmd1.Parameters.Add(new MySqlParameter("?storeId", storeId));
            try
            {
                MySqlDataReader Records = cmd1.ExecuteReader();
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
                    Invlist.Add(temp);
                }
                Records.Close();
            }
            catch (Exception Ex) { }
            return Invlist;
        }

        /// <summary>
        /// Rows are read in ascending relatedDetId order and then reversed, so the highest
        /// relatedDetId comes first. For example 0, 2, 5 becomes 5, 2, 0, which puts unlinked lines
        /// last as long as the other values are positive.
        /// </summary>
        public static List<CostsDet> hasItem(string itemId)
        {
            List<CostsDet> returnValue = new List<CostsDet>();
            MySQLClass.Localcmd.CommandText = "SELECT * FROM costsdet WHERE theItemId=?itemId ORDER by relatedDetId;";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?itemId", itemId));
            try
            {
                MySqlDataReader Records = MySQLClass.Localcmd.ExecuteReader();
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
            returnValue.Reverse();
            return returnValue;
        }
        
        public static List<CostsDet> retrivePending()
        {
            List<CostsDet> returnValue = new List<CostsDet>();
            // The statement has no placeholders, so parameters left on the shared command by an
            // earlier call are not referenced.
            MySQLClass.Localcmd.CommandText = "SELECT * FROM costsdet WHERE relatedDetId=0;";
            try
            {
                MySqlDataReader Records = MySQLClass.Localcmd.ExecuteReader();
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
        /// Returns the lines whose link points at the given invoice line, i.e. the lines tied to
        /// it.
        /// </summary>
        public static List<CostsDet> hasConnectionWith(Int64 invoiceId, Int32 detId)
        {
            List<CostsDet> returnValue = new List<CostsDet>();
            // Both ids are numeric types, so they are written into the statement text as digits
            // rather than passed as parameters.
            MySQLClass.Localcmd.CommandText = "SELECT * FROM costsdet WHERE relatedDetId = " + detId + " AND relatedInvoiceId = " + invoiceId + ";";
            try
            {
                MySqlDataReader Records = MySQLClass.Localcmd.ExecuteReader();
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
        /// Removes every cost line of the invoice. Failures are swallowed, and nothing is logged.
        /// </summary>
        public static void deleteCosts(String invid)
        {
            MySQLClass.Localcmd.CommandText = "Delete from costsdet where theinvoiceid = ?invid";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?invid", invid));
            try
            {
                MySQLClass.Localcmd.ExecuteNonQuery();

            }
            catch { }
        }

        /// <summary>
        /// Same delete as deleteCosts, run through the caller's command. It reports failure by
        /// returning false instead of throwing, and it logs the statement on success.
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
        
        public void insert(MySqlCommand cmd1)
        {
            try
            {
                // The key pair comes from the object as the caller set it, and no line number is
                // generated here; costsdetsFromInvoice numbers its lines from 1. Any failure, such
                // as a duplicate key, is rethrown to the caller.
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

                if (Vars.SaveQueries)
                    Functions.SaveLogQueries(cmd1.CommandText, cmd1.Parameters);
            }
            catch { throw; }

        }

        public void update(MySqlCommand cmd1)
        {
            try
            {
                // Only the row with this invoice id and line number is changed, and all of its
                // other columns are overwritten. If no row matches, nothing changes and no error
                // is raised.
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
        /// Note the sense of the result: true means an error was found, false means the line is
        /// valid.
        /// </summary>
        public bool checkValidationErrors()
        {
            string error = "";
            return checkValidationErrors(ref error);
        }
        public bool checkValidationErrors(ref string error)
        {
            error = "";
            // An item id that is null, blank, or equal to the ItemId a fresh Items instance starts
            // with counts as no item, and a message is appended.
            if (theItemId == null || theItemId.Trim() == "" || theItemId == new Items().ItemId)
                error += "لا يمكن أن يكون جزء الطلبية بدون صنف محدد. \n";
            if (error.Trim().Equals(""))
                return false;
            else
                return true;
        }

        /// <summary>
        /// Builds one unsaved cost line per invoice detail line, skipping items whose type, looked
        /// up with one Functions.GetVal query per line, starts with "b_". DetId counts only the
        /// kept lines, so detail lines A, B (type "b_") and C get DetIds 1 and 2. Quantity is
        /// negated, so 4 becomes -4. Cost and both link fields stay 0, so every new line is
        /// pending.
        /// </summary>
        public static List<CostsDet> costsdetsFromInvoice(Invoices invoice, MySqlCommand cmd1)
        {
            List<CostsDet> temp = new List<CostsDet>();
            Int32 i = 1;
            foreach (InvoicesDet invDet in invoice.InvoiceDetailList)
            {
                if (!Functions.GetVal("ItemType", "items", "itemid", invDet.theItemId).StartsWith("b_"))
                {
                    CostsDet c = new CostsDet();
                    c.theInvoiceId = invoice.InvoiceId;
                    c.DetId = i++;
                    c.theItemId = invDet.theItemId;
                    c.Quantity = -invDet.Quantity;
                    c.Price = invDet.Price;
                    temp.Add(c);
                }
            }


            return temp;


        }

        /// <summary>
        /// Same output as costsdetsFromInvoice, but item types come from the supplied dictionary
        /// instead of a query per line.
        /// </summary>
        public static List<CostsDet> costsdetsFromInvoiceNew(Dictionary<string, Items> DicItems, Invoices invoice, MySqlCommand cmd1)
        {
            List<CostsDet> temp = new List<CostsDet>();
            Int32 i = 1;
            foreach (InvoicesDet invDet in invoice.InvoiceDetailList)
            {
                try
                {
                    // A detail item missing from the dictionary, or one with a null type, throws
                    // here and is skipped just like a "b_" item.
                    if (DicItems[invDet.theItemId].ItemType.StartsWith("b_"))
                        continue;
                }
                catch { continue; }
                CostsDet c = new CostsDet();
                c.theInvoiceId = invoice.InvoiceId;
                c.DetId = i++;
                c.theItemId = invDet.theItemId;
                c.Quantity = -invDet.Quantity;
                c.Price = invDet.Price;
                temp.Add(c);
            }


            return temp;
        }

        /// <summary>
        /// Returns lines with zero cost and no link, ordered by invoice and then line number, or an
        /// empty list on failure.
        /// </summary>
        public static List<CostsDet> hasNoConnection(MySqlCommand cmd1)
        {
            List<CostsDet> List = new List<CostsDet>();
            cmd1.CommandText = "SELECT * FROM costsdet WHERE cost = '0' AND relatedDetId = '0' AND relatedInvoiceId = '0' ORDER BY theinvoiceid ,detid;";
            try
            {
                MySqlDataReader Records = cmd1.ExecuteReader();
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
                    List.Add(temp);
                }
                Records.Close();
            }
            catch { }
            return List;
        }

        public bool CheckExistForItems(String ItemID)
        {
            try
            {
                // EXISTS yields exactly one row holding 0 or 1, so the method returns true only
                // for 1 and false on no match or a MySqlException.
                MySQLClass.Localcmd.CommandText = "SELECT EXISTS(SELECT 1 FROM costsdet WHERE theItemId = ?ItemID)";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?ItemID", ItemID));

                MySqlDataReader Records = MySQLClass.Localcmd.ExecuteReader();
                if (Records.HasRows)
                {
                    Records.Read();
                    Int32 resualt = Records.GetInt32(0);
                    Records.Close();
                    if (resualt == 1)
                        return true;
                    else
                        return false;
                }

            }
            catch (MySqlException) { }
            return false;
        }

        /// <summary>
        /// Same delete as deleteCosts, but exceptions reach the caller, and the statement is logged
        /// when logging is on.
        /// </summary>
        public void PermenantDelete(string invoiceId)
        {
            MySQLClass.Localcmd.CommandText = "DELETE FROM costsdet where theinvoiceid = ?invoiceId ;";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?invoiceId", invoiceId));
            MySQLClass.Localcmd.ExecuteNonQuery();
            if (Vars.SaveQueries)
                Functions.SaveLogQueries(MySQLClass.Localcmd.CommandText, MySQLClass.Localcmd.Parameters);
        }

        /// <summary>
        /// Falls back to the shared command when none is given. When FIFO is set it takes
        /// precedence over STN, and when neither is set nothing happens.
        /// </summary>
        public static void RepairItemCost(String ItemId, MySqlCommand cmd = null)
        {
            if (cmd == null)
                cmd = MySQLClass.Localcmd;

            if (GlobalVars.FIFO)
                RepairCode(ItemId.Trim(), cmd);
            else if (GlobalVars.STN)
                Items.UpdateItemsCost("'" + ItemId.Trim() + "'", "", cmd);

        }

        static void RepairCode(string theitemid, MySqlCommand cmdtemp)
        {
        }
    }
}

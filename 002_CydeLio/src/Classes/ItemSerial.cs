/*
 * Maps rows of the MySQL itemserials table to ItemSerial objects and runs this class's reads and
 * writes against that table. Each row records the invoice line that brought a serial in
 * (InvoiceId, InvoiceDetId), a Status string compared against Buy, Sell, ReturnBuy and ReturnSell,
 * and, in UsedInvoice and UsedInvoiceDetId, the invoice line that later consumed it, with zero in
 * both meaning the serial is free. Most methods share MySQLClass.Localcmd unless handed another
 * command, so each one overwrites CommandText and clears Parameters before binding text values
 * through AddParameter, and each reader has to be closed before the next call reuses that command.
 * Row reads go through FillItemserialValues, which relies on the column order set by
 * CreateItemSerialMYSQLQuery.
 */
using CydeLio.Classes.Database;
using CydeLio.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;

namespace CydeLio.Classes
{
    /// <summary>
    /// One instance holds one itemserials row. The eight properties follow the table's column
    /// order, and FillItemserialValues and Insert depend on that order.
    /// </summary>
    public class ItemSerial
    {
        /// <summary>
        /// Insert, Update and the lookups trim this before use, and reads trim it again. Calling
        /// Trim on it means it must be non-null when written.
        /// </summary>
        public string SerialString { get; set; }
        /// <summary>
        /// Together with InvoiceDetId, identifies the invoice line that created this row. Update
        /// and Delete use both as part of the row key.
        /// </summary>
        public long InvoiceId { get; set; }
        public int InvoiceDetId { get; set; }
        public string ItemId { get; set; }
        /// <summary>
        /// Queries compare this against the literals Buy, Sell, ReturnBuy and ReturnSell. Buy or
        /// ReturnSell counts as in stock, and Sell or ReturnBuy counts as sold.
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// Stored as a DATE written with HelperVars.DateOnlyFormat. GetItemSerialDateExpDate adds
        /// the item's expdays to this value.
        /// </summary>
        public DateTime EndDate { get; set; }
        /// <summary>
        /// Zero here and in UsedInvoiceDetId marks the serial as unused. The availability queries
        /// filter on UsedInvoice = 0, and UpdateConnection and RemoveItemSerialByInvoiceId reset
        /// both fields to zero to release a serial.
        /// </summary>
        public long UsedInvoice { get; set; }
        public int UsedInvoiceDetId { get; set; }

        /// <summary>
        /// A new object starts free. UsedInvoiceDetId is already 0 as an int default, so only
        /// UsedInvoice is set explicitly.
        /// </summary>
        public ItemSerial()
        {
            this.UsedInvoice = 0;
        }

        public static string CreateItemSerialMYSQLQuery()
        {
            // Insert and InsertString use VALUES without a column list, and FillItemserialValues
            // reads by position. A column added or moved here must be matched in all three.
            return "CREATE TABLE IF NOT EXISTS ItemSerials(SerialString VARCHAR(300),InvoiceId BIGINT,InvoiceDetId INT,ItemId VARCHAR(100),Status VARCHAR(100),EndDate DATE,UsedInvoice BIGINT,UsedInvoiceDetId INT) ENGINE=MyISAM DEFAULT CHARSET=utf8;";
        }

        /// <summary>
        /// Writes this object as a new row, using the given command or the shared Localcmd. It
        /// returns true when the batch runs and false on a MySqlException; any other exception
        /// propagates.
        /// </summary>
        public bool Insert(MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
            {
                cmd1 = MySQLClass.Localcmd;
            }

            try
            {
                // The three statements are sent as one CommandText. The numbers and the formatted
                // EndDate are written into the text, and the three strings are bound as
                // parameters.
                cmd1.CommandText = "START TRANSACTION;";
                cmd1.CommandText += "INSERT INTO itemserials VALUES (@SerialString," + InvoiceId.ToString() + "," + InvoiceDetId.ToString() + ",@ItemId,@Status,'" + EndDate.ToString(HelperVars.DateOnlyFormat) + "', '" + UsedInvoice.ToString() + "','" + UsedInvoiceDetId.ToString() + "' );";
                cmd1.CommandText += "COMMIT;";
                // The command may be shared with other calls, so parameters left over from a
                // previous query are cleared before this one's are bound.
                cmd1.Parameters.Clear();
                AddParameter(cmd1, "@SerialString", SerialString.Trim());
                AddParameter(cmd1, "@ItemId", ItemId);
                AddParameter(cmd1, "@Status", Status);
                cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException ex)
            {
            }
            return false;
        }

        /// <summary>
        /// Builds the same INSERT as Insert but returns it as text without executing it. String
        /// values are escaped with MySqlHelper.EscapeString, and a null ItemId or Status becomes an
        /// empty string, the same as AddParameter would bind.
        /// </summary>
        public string InsertString()
        {
            return "INSERT INTO itemserials VALUES ('" + MySqlHelper.EscapeString(SerialString.Trim()) + "'," + InvoiceId.ToString() + "," + InvoiceDetId.ToString() + ",'" + MySqlHelper.EscapeString(ItemId ?? "") + "','" + MySqlHelper.EscapeString(Status ?? "") + "','" + EndDate.ToString(HelperVars.DateOnlyFormat) + "', '" + UsedInvoice.ToString() + "','" + UsedInvoiceDetId.ToString() + "' );";
        }

        /// <summary>
        /// Finds the row by its full key (SerialString, InvoiceId, InvoiceDetId, ItemId) and
        /// overwrites Status, EndDate and both used fields. It returns true even when no row
        /// matched, because the affected count from ExecuteNonQuery is not checked.
        /// </summary>
        public bool Update(MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
            {
                cmd1 = MySQLClass.Localcmd;
            }

            try
            {
                cmd1.CommandText = "UPDATE itemserials SET "
                    + " Status = @Status, EndDate = '" + EndDate.ToString(HelperVars.DateOnlyFormat) + "', UsedInvoice = '" + UsedInvoice.ToString() + "', UsedInvoiceDetId = '" + UsedInvoiceDetId.ToString() + "' "
                    + " WHERE SerialString = @SerialString "
                    + " AND InvoiceId = '" + InvoiceId.ToString() + "' "
                    + " AND InvoiceDetId = '" + InvoiceDetId.ToString() + "' "
                    + " AND ItemId = @ItemId;";
                cmd1.Parameters.Clear();
                AddParameter(cmd1, "@Status", Status);
                AddParameter(cmd1, "@SerialString", SerialString.Trim());
                AddParameter(cmd1, "@ItemId", ItemId);
                cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException ex)
            {
            }
            return false;
        }

        /// <summary>
        /// Works like Update, but the match leaves out InvoiceDetId and writes this object's
        /// InvoiceDetId into the row. Every row with the same serial, invoice and item is moved to
        /// that line. It always runs on Localcmd.
        /// </summary>
        public bool UpdateErr()
        {
            try
            {
                MySQLClass.Localcmd.CommandText = "UPDATE itemserials SET "
                    + " InvoiceDetId = '" + InvoiceDetId.ToString() + "', "
                    + " Status = @Status, EndDate = '" + EndDate.ToString(HelperVars.DateOnlyFormat) + "', UsedInvoice = '" + UsedInvoice.ToString() + "', UsedInvoiceDetId = '" + UsedInvoiceDetId.ToString() + "' "
                    + " WHERE SerialString = @SerialString "
                    + " AND InvoiceId = '" + InvoiceId.ToString() + "' "
                    + " AND ItemId = @ItemId;";
                MySQLClass.Localcmd.Parameters.Clear();
                AddParameter(MySQLClass.Localcmd, "@Status", Status);
                AddParameter(MySQLClass.Localcmd, "@SerialString", SerialString.Trim());
                AddParameter(MySQLClass.Localcmd, "@ItemId", ItemId);
                MySQLClass.Localcmd.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException ex)
            {
            }
            return false;
        }

        /// <summary>
        /// Empties the whole table on Localcmd. Any exception is caught and ignored, so the caller
        /// gets no sign of failure.
        /// </summary>
        public static void DeleteAll()
        {
            try
            {
                MySQLClass.Localcmd.CommandText = "DELETE FROM itemserials;";
                MySQLClass.Localcmd.ExecuteNonQuery();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Releases serials that invoice InvoiceId consumed when that invoice has no matching row
        /// of its own. Each in-stock row whose UsedInvoice equals InvoiceId is self-joined to a row
        /// with the same serial and item recorded under the consuming invoice line. Rows with no
        /// partner are reset to 0/0 and saved through Update.
        /// </summary>
        public static bool UpdateConnection(String InvoiceId)
        {
            try
            {
                string Query = "SELECT its2.* FROM itemserials AS its2 LEFT JOIN itemserials AS its1 ON its1.invoiceid = its2.usedinvoice AND its1.invoicedetid = its2.usedinvoicedetid AND its2.serialstring = its1.serialstring AND its2.itemid = its1.itemid WHERE its2.usedinvoice = @InvoiceId AND ISNULL(its1.serialstring) AND (its2.status ='Buy' OR its2.status ='ReturnSell');";

                MySQLClass.Localcmd.CommandText = Query;
                MySQLClass.Localcmd.Parameters.Clear();
                AddParameter(MySQLClass.Localcmd, "@InvoiceId", InvoiceId);
                List<ItemSerial> SerialValue = new List<ItemSerial>();
                MySqlDataReader Reader = MySQLClass.Localcmd.ExecuteReader();

                while (Reader.Read())
                {
                    SerialValue.Add(FillItemserialValues(Reader));
                }
                // The reader must be closed before the loop, because Update reuses Localcmd on the
                // same connection.
                Reader.Close();

                for (int i = 0; i < SerialValue.Count; i++)
                {
                    SerialValue[i].UsedInvoice = 0;
                    SerialValue[i].UsedInvoiceDetId = 0;
                    // Update matches on the row's own key, which this loop leaves unchanged, so
                    // only the two used fields change in the database.
                    SerialValue[i].Update();
                }
                return true;
            }
            catch (MySqlException ex)
            {
            }
            return false;
        }

        /// <summary>
        /// Deletes only the row matching all four key columns. It returns false on a
        /// MySqlException.
        /// </summary>
        public bool Delete()
        {
            try
            {
                MySQLClass.Localcmd.CommandText = "DELETE FROM itemserials WHERE SerialString = @SerialString AND InvoiceId ='" + InvoiceId.ToString() + "' AND InvoiceDetId ='"+ InvoiceDetId.ToString() + "' AND ItemId = @ItemId;";
                MySQLClass.Localcmd.Parameters.Clear();
                AddParameter(MySQLClass.Localcmd, "@SerialString", SerialString.Trim());
                AddParameter(MySQLClass.Localcmd, "@ItemId", ItemId);
                MySQLClass.Localcmd.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException ex)
            {
            }
            return false;
        }

        /// <summary>
        /// Renames an item id across every serial row. Errors are swallowed, so a failed rename is
        /// silent.
        /// </summary>
        public static void UpdateItemId(String OldId, string NewId)
        {
            try
            {
                MySQLClass.Localcmd.CommandText = "UPDATE itemserials SET ItemId = @NewId WHERE ItemId = @OldId;";
                MySQLClass.Localcmd.Parameters.Clear();
                AddParameter(MySQLClass.Localcmd, "@NewId", NewId);
                AddParameter(MySQLClass.Localcmd, "@OldId", OldId);
                MySQLClass.Localcmd.ExecuteNonQuery();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns the first in-stock, unconsumed row for the trimmed serial, or null. When
        /// usedInvoiced is positive, rows already consumed by that invoice also qualify. For
        /// example, 55 accepts UsedInvoice 0 or 55, so an invoice being edited still sees its own
        /// serials.
        /// </summary>
        public static ItemSerial GetItemserialAvailable(string serialString, long usedInvoiced = 0, MySqlCommand cmd = null)
        {
            if (cmd == null)
            {
                cmd = MySQLClass.Localcmd;
            }

            ItemSerial Value = null;
            if (usedInvoiced > 0)
            {
                cmd.CommandText = "SELECT * FROM  itemserials WHERE SerialString = @SerialString AND (Status = 'Buy' OR Status = 'ReturnSell') AND ( UsedInvoice = 0 OR UsedInvoice = " + usedInvoiced.ToString() + ") LIMIT 1;";
            }
            else
            {
                cmd.CommandText = "SELECT * FROM  itemserials WHERE SerialString = @SerialString AND (Status = 'Buy' OR Status = 'ReturnSell') AND ( UsedInvoice = 0 ) LIMIT 1;";
            }
            cmd.Parameters.Clear();
            AddParameter(cmd, "@SerialString", serialString.Trim());
            // ExecuteReader is outside the try, so database errors here propagate. Only errors
            // while reading the row are swallowed, and those leave the result null.
            MySqlDataReader Reader = cmd.ExecuteReader();
            try
            {
                if (Reader.Read())
                {
                    Value = FillItemserialValues(Reader);
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                Reader.Close();
            }

            return Value;
        }

        /// <summary>
        /// Returns the in-stock row for the serial that is consumed by exactly this invoice and
        /// line, or null.
        /// </summary>
        public static ItemSerial GetItemserialUsed(string serialString, long usedInvoiced, int usedInvoiceDetId)
        {

            ItemSerial Value = null;
            MySQLClass.Localcmd.CommandText = "SELECT * FROM  itemserials "
                                   + "WHERE SerialString = @SerialString "
                                   + "AND (Status = 'Buy' OR Status = 'ReturnSell') "
                                   + "AND UsedInvoice = " + usedInvoiced.ToString() + " "
                                   + "AND UsedInvoiceDetId = " + usedInvoiceDetId.ToString() + "  "
                                   + " LIMIT 1;";
            MySQLClass.Localcmd.Parameters.Clear();
            AddParameter(MySQLClass.Localcmd, "@SerialString", serialString.Trim());

            MySqlDataReader Reader = MySQLClass.Localcmd.ExecuteReader();
            try
            {
                if (Reader.Read())
                {
                    Value = FillItemserialValues(Reader);
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                Reader.Close();
            }

            return Value;
        }

        /// <summary>
        /// Overload that also takes a line id. With two numeric arguments the call resolves to the
        /// overload above, and a third int argument selects this one. Type is a raw SQL condition
        /// inserted into the WHERE clause as written. The default matches the in-stock statuses.
        /// </summary>
        public static ItemSerial GetItemserialAvailable(string serialString, long usedInvoiced, int usedInvoiceDetId, string Type = "(Status = 'Buy' OR Status = 'ReturnSell')", MySqlCommand cmd = null)
        {
            if (cmd == null)
            {
                cmd = MySQLClass.Localcmd;
            }


            ItemSerial Value = null;
            // The invoice and line tests are separate ORs. With usedInvoiced 55 and
            // usedInvoiceDetId 2, a row with UsedInvoice 55 and UsedInvoiceDetId 0 also matches,
            // and so does a row with 0 and 2.
            cmd.CommandText = "SELECT * FROM  itemserials "
                                   + "WHERE SerialString = @SerialString "
                                   + " AND " + Type + " "
                                   + "AND (UsedInvoice = '0' OR UsedInvoice = '" + usedInvoiced.ToString() + "') "
                                   + "AND (UsedInvoiceDetId ='0' OR UsedInvoiceDetId = '" + usedInvoiceDetId.ToString() + "')  "
                                   + " LIMIT 1;";
            cmd.Parameters.Clear();
            AddParameter(cmd, "@SerialString", serialString.Trim());

            MySqlDataReader Reader = cmd.ExecuteReader();
            try
            {
                if (Reader.Read())
                {
                    Value = FillItemserialValues(Reader);
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                Reader.Close();
            }

            return Value;
        }

        /// <summary>
        /// Same lookup as the overload above, but also filtered by item id, with the status
        /// condition chosen from an integer code. Codes 1 and 3 look for in-stock rows (Buy or
        /// ReturnSell), and 4 looks for sold rows (Sell or ReturnBuy). Only these three codes are
        /// mapped.
        /// </summary>
        public static ItemSerial GetItemserialAvailableNew(string itemid, string serialString, long usedInvoiced, int usedInvoiceDetId ,int Type , MySqlCommand cmd = null)
        {
            if (cmd == null)
            {
                cmd = MySQLClass.Localcmd;
            }


            ItemSerial Value = null;
            MySqlDataReader Reader;

            string Opstring = "";
            if (Type == 1 || Type == 3)
            {
                Opstring = " (Status = 'Buy' OR Status = 'ReturnSell') ";
            }
            else if (Type == 4)
            {
                Opstring = " (Status = 'Sell' OR Status = 'ReturnBuy') ";
            }

            cmd.CommandText = 
                   "SELECT * FROM itemserials "
                   + "WHERE SerialString = @SerialString "
                   + " AND " + Opstring + " " 
                   + "AND (UsedInvoice = '0' OR UsedInvoice = '" + usedInvoiced.ToString() + "') "
                   + "AND (UsedInvoiceDetId ='0' OR UsedInvoiceDetId = '" + usedInvoiceDetId.ToString() + "') "
                   + "AND itemid = @ItemId "
                   + "LIMIT 1;";
            cmd.Parameters.Clear();
            AddParameter(cmd, "@SerialString", serialString.Trim());
            AddParameter(cmd, "@ItemId", itemid);
         

            Reader = cmd.ExecuteReader();
            try
            {
                if (Reader.Read())
                {
                    Value = FillItemserialValues(Reader);
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                Reader.Close();
            }

            return Value;
        }

        /// <summary>
        /// Same as GetItemserialAvailableNew, with the status chosen by OpType. A Sell or a
        /// ReturnBuy needs a serial that is in stock, so those types search Buy or ReturnSell rows.
        /// A ReturnSell needs one that was sold, so it searches Sell or ReturnBuy rows.
        /// </summary>
        public static ItemSerial GetItemserialAvailable24(string itemid, string serialString, long usedInvoiced, int usedInvoiceDetId, Enums.OpType opType , MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
            {
                cmd1 = MySQLClass.Localcmd;
            }


            ItemSerial Value = null;
            MySqlDataReader Reader;
            string Opstring = "";
            if (opType == Enums.OpType.Sell || opType == Enums.OpType.ReturnBuy)
            {
                Opstring = " (Status = 'Buy' OR Status = 'ReturnSell') ";
            }
            else if (opType == Enums.OpType.ReturnSell)
            {
                Opstring = " (Status = 'Sell' OR Status = 'ReturnBuy') ";
            }

            cmd1.CommandText =
                   "SELECT * FROM itemserials "
                   + "WHERE SerialString = @SerialString "
                   + " AND " + Opstring + " "
                   + "AND (UsedInvoice = '0' OR UsedInvoice = '" + usedInvoiced.ToString() + "') "
                   + "AND (UsedInvoiceDetId ='0' OR UsedInvoiceDetId = '" + usedInvoiceDetId.ToString() + "') "
                   + "AND itemid = @ItemId "
                   + "LIMIT 1;";
            cmd1.Parameters.Clear();
            AddParameter(cmd1, "@SerialString", serialString.Trim());
            AddParameter(cmd1, "@ItemId", itemid);


            Reader = cmd1.ExecuteReader();
            try
            {
                if (Reader.Read())
                {
                    Value = FillItemserialValues(Reader);
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                Reader.Close();
            }

            return Value;
        }

        /// <summary>
        /// Returns the row that the given invoice line created for this serial, or null. There is
        /// no item or status filter, so if several items share the serial under that line, the
        /// first row returned wins.
        /// </summary>
        public static ItemSerial GetItemserialBySerailStringAndInvoiceId(string serialString, long invoiceId,int invoiceDetId)
        {

            ItemSerial Value = null;
            MySQLClass.Localcmd.CommandText = "SELECT * FROM  itemserials "
                                   + "WHERE SerialString = @SerialString "
                                   + "AND InvoiceId = '" + invoiceId.ToString() + "' "
                                   + "AND InvoiceDetId = '" + invoiceDetId.ToString() + "' "
                                   + " LIMIT 1;";
            MySQLClass.Localcmd.Parameters.Clear();
            AddParameter(MySQLClass.Localcmd, "@SerialString", serialString.Trim());

            MySqlDataReader Reader = MySQLClass.Localcmd.ExecuteReader();
            try
            {
                if (Reader.Read())
                {
                    Value = FillItemserialValues(Reader);
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                Reader.Close();
            }

            return Value;
        }

        /// <summary>
        /// Returns every row created by one invoice line for one item, in any status and whether
        /// used or not. An empty list means none were found or reading failed partway.
        /// </summary>
        public static List<ItemSerial> GetItemserialBy3Parameter(long invoiceId, int invoiceDetId, string itemId)
        {

            List<ItemSerial> Value = new List<ItemSerial>();
            MySQLClass.Localcmd.CommandText = "SELECT * FROM  itemserials "
                                   + "WHERE InvoiceId = " + invoiceId.ToString() + " "
                                   + "AND InvoiceDetId = " + invoiceDetId.ToString() + " "
                                   + " AND ItemId = @ItemId ;";
            MySQLClass.Localcmd.Parameters.Clear();
            AddParameter(MySQLClass.Localcmd, "@ItemId", itemId);

            MySqlDataReader Reader = MySQLClass.Localcmd.ExecuteReader();
            try
            {
                while (Reader.Read())
                {
                    ItemSerial SerialValue = null;
                    SerialValue = FillItemserialValues(Reader);
                    Value.Add(SerialValue);
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                Reader.Close();
            }

            return Value;
        }

        /// <summary>
        /// Returns rows that this invoice created and that a later invoice has since consumed, i.e.
        /// UsedInvoice is non-zero. The id is bound as text.
        /// </summary>
        public static List<ItemSerial> GetItemSerialByInvoiceId(string invoiceId, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
            {
                cmd1 = MySQLClass.Localcmd;
            }
            List<ItemSerial> Value = new List<ItemSerial>();
            cmd1.CommandText = "SELECT * FROM  itemserials "
                                   + "WHERE InvoiceId = @InvoiceId AND usedinvoice != '0';";
            cmd1.Parameters.Clear();
            AddParameter(cmd1, "@InvoiceId", invoiceId);
            MySqlDataReader Reader = cmd1.ExecuteReader();
            try
            {
                while (Reader.Read())
                {
                    ItemSerial SerialValue = null;
                    SerialValue = FillItemserialValues(Reader);
                    Value.Add(SerialValue);
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                Reader.Close();
            }

            return Value;
        }

        /// <summary>
        /// Joins the serial strings of one invoice line and item with newlines. The final Trim
        /// removes the trailing newline. The result is an empty string when there are no rows.
        /// </summary>
        public static string GetItemserialAsListString(long invoiceId, string DetID, string itemId, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
            {
                cmd1 = MySQLClass.Localcmd;
            }

            string Value = "";
            cmd1.CommandText = "SELECT SerialString FROM  itemserials "
                                   + "WHERE InvoiceId = '" + invoiceId.ToString() 
                                   + "' AND InvoiceDetId = @DetID "
                                   + " AND ItemId = @ItemId ;";
            cmd1.Parameters.Clear();
            AddParameter(cmd1, "@DetID", DetID);
            AddParameter(cmd1, "@ItemId", itemId);

            MySqlDataReader Reader = cmd1.ExecuteReader();
            try
            {
                while (Reader.Read())
                {
                    Value = Value + Reader.GetValue<string>(0) + Environment.NewLine;
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                Reader.Close();
            }

            return Value.Trim();
        }
        /// <summary>
        /// Same as GetItemserialAsListString, but it also writes the EndDate of the last row read
        /// into dt. dt is left unchanged when there are no rows. The returned text is not trimmed,
        /// so it ends with a newline.
        /// </summary>
        public static string GetItemserialAsListStringDate(long invoiceId, string DetID, string itemId, ref DateTime dt , MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
            {
                cmd1 = MySQLClass.Localcmd;
            }

            string Value = "";
            cmd1.CommandText = "SELECT SerialString,EndDate FROM  itemserials "
                                   + "WHERE InvoiceId = '" + invoiceId.ToString()
                                   + "' AND InvoiceDetId = @DetID "
                                   + " AND ItemId = @ItemId ;";
            cmd1.Parameters.Clear();
            AddParameter(cmd1, "@DetID", DetID);
            AddParameter(cmd1, "@ItemId", itemId);

            MySqlDataReader Reader = cmd1.ExecuteReader();
            try
            {
                while (Reader.Read())
                {
                    Value = Value + Reader.GetValue<string>(0) + Environment.NewLine;
                    dt = Reader.GetDateTime(1);
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                Reader.Close();
            }

            return Value;
        }

        /// <summary>
        /// Builds an ItemSerial from the current reader row by column position 0 to 7. Every query
        /// passed here must return all eight columns in table order, as SELECT * and its.* do.
        /// </summary>
        static ItemSerial FillItemserialValues(MySqlDataReader Reader)
        {
            ItemSerial SerialValue = new ItemSerial();
            int c = 0;
            SerialValue.SerialString = Reader.GetValue<string>(c++).Trim();
            SerialValue.InvoiceId = Reader.GetInt64(c++);
            SerialValue.InvoiceDetId = Reader.GetInt32(c++);
            SerialValue.ItemId = Reader.GetValue<string>(c++);
            SerialValue.Status = Reader.GetValue<string>(c++);
            SerialValue.EndDate = Reader.GetDateTime(c++);

            SerialValue.UsedInvoice = Reader.GetInt64(c++);
            SerialValue.UsedInvoiceDetId = Reader.GetInt32(c++);

            return SerialValue;
        }

        /// <summary>
        /// Every value is bound as a string. A null becomes an empty string, so the query never
        /// receives a NULL through this helper.
        /// </summary>
        static void AddParameter(MySqlCommand cmd, string name, string value)
        {
            cmd.Parameters.AddWithValue(name, value ?? "");
        }

        /// <summary>
        /// Deletes the rows created by one invoice line. Serials that this line consumed from other
        /// rows keep their used fields. This overload runs only on Localcmd and takes an int line
        /// id.
        /// </summary>
        public static bool RemoveItemSerialByInvoiceId(long invoiceId, int invoiceDetId)
        {
            try
            {
                MySQLClass.Localcmd.CommandText = "DELETE FROM itemserials WHERE InvoiceId = '" + invoiceId.ToString() + "'" 
                    + "AND InvoiceDetId = '" + invoiceDetId.ToString() + "';";
                MySQLClass.Localcmd.ExecuteNonQuery();
            }
            catch (MySqlException ex)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Removes everything tied to one invoice in a single batch. It first deletes the rows the
        /// invoice created, then releases serials it consumed by resetting their used fields to 0.
        /// It returns false on a MySqlException.
        /// </summary>
        public static bool RemoveItemSerialByInvoiceId(long invoiceId, MySqlCommand cmd1 = null)
        {
            try
            {
                if (cmd1 == null)
                {
                    cmd1 = MySQLClass.Localcmd;
                }
                cmd1.CommandText = string.Format("DELETE FROM itemserials WHERE InvoiceId = '{0}';", invoiceId)
                    + string.Format("UPDATE itemserials SET usedinvoice = '0',usedinvoicedetid = '0' WHERE usedinvoice = '{0}'", invoiceId);
                cmd1.ExecuteNonQuery();
            }
            catch (MySqlException ex)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns every row of the given invoice and item, regardless of status or use. DISTINCT
        /// drops rows that are identical in all columns.
        /// </summary>
        public static List<ItemSerial> GetAvailSerialsByItemId(string InvoiceId, string ItemId)
        {
            List<ItemSerial> Value = new List<ItemSerial>();
            MySQLClass.Localcmd.CommandText = "SELECT DISTINCT * FROM itemserials AS its  "
                                              + "WHERE InvoiceId = @InvoiceId AND ItemId = @ItemId;";
            MySQLClass.Localcmd.Parameters.Clear();
            AddParameter(MySQLClass.Localcmd, "@InvoiceId", InvoiceId);
            AddParameter(MySQLClass.Localcmd, "@ItemId", ItemId);
            MySqlDataReader Reader = MySQLClass.Localcmd.ExecuteReader();

            try
            {
                while (Reader.Read())
                {
                    Value.Add(FillItemserialValues(Reader));
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
            }

            return Value;
        }

        /// <summary>
        /// Reports whether a free row with this item, serial and status exists other than the one
        /// at OrderId/OrderdetId. The parenthesised OR excludes only a row matching both ids, so a
        /// row on the same invoice but a different line still counts. EXISTS yields 0 or 1, which
        /// GetBoolean reads.
        /// </summary>
        public static bool CheckIFExist(string ItemId, string SerialString,string status, string OrderId = "" , string OrderdetId = "",MySqlCommand cmd = null)
        {
            if (cmd == null)
            {
                cmd = MySQLClass.Localcmd;
            }

            MySqlDataReader Reader = null;
            cmd.CommandText = "SELECT EXISTS (SELECT 1 FROM itemserials AS its " +
                    "WHERE its.itemid = @ItemId " +
                    "AND its.serialstring = @SerialString " +
                    "AND its.status = @Status " +
                    "AND (its.invoiceid != @OrderId " +
                    "OR its.invoicedetid != @OrderdetId) " +
                    "AND usedinvoice = '0' AND usedinvoicedetid = '0') AS res";
            cmd.Parameters.Clear();
            AddParameter(cmd, "@ItemId", ItemId);
            AddParameter(cmd, "@SerialString", SerialString.Trim());
            AddParameter(cmd, "@Status", status);
            AddParameter(cmd, "@OrderId", OrderId);
            AddParameter(cmd, "@OrderdetId", OrderdetId);

            bool value = false;
            try
            {
                Reader = cmd.ExecuteReader();
                if (Reader.Read())
                {

                    value = Reader.GetBoolean(0) ;
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
            }

            return value;
        }

        /// <summary>
        /// Returns distinct serial strings for a picker. The query is built from a base case and
        /// then replaced as index and all dictate, and the checks run in order, so all=true
        /// overrides any index. Column 0 is SerialString in every variant. Duplicates are dropped
        /// with a linear Contains check, which keeps first-seen order.
        /// </summary>
        public static List<string> GetListOfAvailableItemserial(string invoiceid, string ItemId, int index, string Srch = "", bool all = false, string Detid = "", MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
            {
                cmd1 = MySQLClass.Localcmd;
            }

            List<string> Values = new List<string>();

            // Srch is reused to hold the SQL fragment, while SrchValue keeps the user's text for
            // the @Srch parameter. An empty or whitespace search adds no filter.
            string SrchValue = Srch;
            if (!string.IsNullOrWhiteSpace(Srch))
            {
                Srch = " AND SerialString like CONCAT('%', @Srch, '%') ";
            }
            // عملية الشراء 
            // عملية تعديل فاتورة مبيعات 
            // عملية تعديل مردود شراء 
            cmd1.CommandText = "SELECT * FROM itemserials AS its "
                + " WHERE (its.status = 'Buy' OR its.status = 'ReturnSell') " + Srch
                + " AND usedinvoice = '0' AND usedinvoicedetid = '0' AND ItemId = @ItemId "
                + (string.IsNullOrWhiteSpace(invoiceid) ? "" : " OR ((its.status = 'ReturnBuy' OR its.status = 'Sell') AND InvoiceId = @InvoiceId AND ItemId = @ItemId); ");
            // عملية فاتورة مبيعات 
            if (index == 4)
            {
                // Index 4 replaces the base query with free rows whose status is Sell only.
                cmd1.CommandText = "SELECT * FROM itemserials AS its "
                    + " WHERE (its.status = 'Sell' ) " + Srch
                    + " AND usedinvoice = '0' AND usedinvoicedetid = '0' AND ItemId = @ItemId;";
            }
            // البضاعة المفقودة شراء وبيع
            if (index == 7)
            {
                // Index 7 takes free rows that are either Sell or Buy.
                cmd1.CommandText = "SELECT * FROM itemserials AS its "
                    + " WHERE (its.status = 'Sell' || its.status = 'Buy') " + Srch
                    + " AND usedinvoice = '0' AND usedinvoicedetid = '0' AND ItemId = @ItemId;";
            }
            if (index == -1)
            {
                // Index -1 lists serials of one invoice line that a later invoice has consumed.
                // This is the only variant that uses @Detid.
                cmd1.CommandText = "SELECT SerialString FROM  itemserials "
                                   + "WHERE InvoiceId = @InvoiceId "
                                   + "AND InvoiceDetId = @Detid "
                                   + "AND ItemId = @ItemId "
                                   + "AND usedinvoice != '0';";
            }
            if (all)
            {
                // With all=true, every row of the invoice and item is returned whatever its status
                // or use.
                cmd1.CommandText = "SELECT DISTINCT * FROM itemserials AS its  "
                                              + "WHERE InvoiceId = @InvoiceId AND ItemId = @ItemId;";
            }
            // All four parameters are bound every time, whichever query text was chosen, so the
            // same binding serves every variant.
            cmd1.Parameters.Clear();
            AddParameter(cmd1, "@Srch", SrchValue);
            AddParameter(cmd1, "@ItemId", ItemId);
            AddParameter(cmd1, "@InvoiceId", invoiceid);
            AddParameter(cmd1, "@Detid", Detid);
            MySqlDataReader Reader = cmd1.ExecuteReader();
            try
            {
                string Value = "";
                while (Reader.Read())
                {
                    Value = Reader.GetValue<string>(0);
                    if (!Values.Contains(Value))
                    {
                        Values.Add(Value);
                    }
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
            }

            return Values;
        }

        /// <summary>
        /// Like GetListOfAvailableItemserial, but it maps each serial to its UsedInvoice. In the
        /// index 4 variant, the invoice branch takes ReturnSell rows of that invoice instead of
        /// none.
        /// </summary>
        public static Dictionary<string, long> AvailableItemSerialDictionary(string invoiceid, string ItemId, int index, string Srch = "", bool all = false, string Detid = "")
        {
            Dictionary<string, long> Values = new Dictionary<string, long>();

            string SrchValue = Srch;
            if (!string.IsNullOrWhiteSpace(Srch))
            {
                Srch = " AND SerialString like CONCAT('%', @Srch, '%') ";
            }
            // عملية الشراء 
            // عملية تعديل فاتورة مبيعات 
            // عملية تعديل مردود شراء 
            MySQLClass.Localcmd.CommandText = "SELECT SerialString,UsedInvoice FROM itemserials AS its "
                + " WHERE (its.status = 'Buy' OR its.status = 'ReturnSell') " + Srch
                + " AND usedinvoice = '0' AND usedinvoicedetid = '0' AND ItemId = @ItemId "
                + (string.IsNullOrWhiteSpace(invoiceid) ? "" : " OR ((its.status = 'ReturnBuy' OR its.status = 'Sell') AND InvoiceId = @InvoiceId AND ItemId = @ItemId); ");
            // عملية فاتورة مبيعات 
            if (index == 4)
            {
                MySQLClass.Localcmd.CommandText = "SELECT SerialString,UsedInvoice FROM itemserials AS its "
                    + " WHERE (its.status = 'Sell' ) " + Srch
                    + " AND usedinvoice = '0' AND usedinvoicedetid = '0' AND ItemId = @ItemId " 
                    + (string.IsNullOrWhiteSpace(invoiceid) ? "" : " OR ((its.status = 'ReturnSell') AND InvoiceId = @InvoiceId AND ItemId = @ItemId); ") 
                    ;
            }
            // البضاعة المفقودة شراء وبيع
            if (index == 7)
            {
                MySQLClass.Localcmd.CommandText = "SELECT SerialString,UsedInvoice FROM itemserials AS its "
                    + " WHERE (its.status = 'Sell' || its.status = 'Buy') " + Srch
                    + " AND usedinvoice = '0' AND usedinvoicedetid = '0' AND ItemId = @ItemId;";
            }
            if (index == -1)
            {
                MySQLClass.Localcmd.CommandText = "SELECT SerialString,UsedInvoice FROM  itemserials "
                                   + "WHERE InvoiceId = @InvoiceId "
                                   + "AND InvoiceDetId = @Detid "
                                   + "AND ItemId = @ItemId "
                                   + "AND usedinvoice != '0';";
            }
            if (all)
            {
                MySQLClass.Localcmd.CommandText = "SELECT DISTINCT SerialString,UsedInvoice FROM itemserials AS its  "
                                              + "WHERE InvoiceId = @InvoiceId AND ItemId = @ItemId;";
            }
            MySQLClass.Localcmd.Parameters.Clear();
            AddParameter(MySQLClass.Localcmd, "@Srch", SrchValue);
            AddParameter(MySQLClass.Localcmd, "@ItemId", ItemId);
            AddParameter(MySQLClass.Localcmd, "@InvoiceId", invoiceid);
            AddParameter(MySQLClass.Localcmd, "@Detid", Detid);
            MySqlDataReader Reader = MySQLClass.Localcmd.ExecuteReader();
            try
            {
                string Value = "";
                while (Reader.Read())
                {
                    Value = Reader.GetValue<string>(0);
                    // When a serial repeats, the first non-zero UsedInvoice is kept. For example,
                    // rows (X, 0) then (X, 55) give X: 55, and rows (X, 55) then (X, 0) also give
                    // X: 55.
                    if (!Values.ContainsKey(Value))
                    {
                        Values.Add(Value, Reader.GetInt64(1));
                    }
                    else if (Values[Value] == 0)
                    {
                        Values[Value] = Reader.GetInt64(1);
                    }
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
            }

            return Values;
        }

        /// <summary>
        /// OpType version of the dictionary lookup with an optional colour filter. Only ReturnSell
        /// replaces the base in-stock query, and all=true still overrides it.
        /// </summary>
        public static Dictionary<string, long> AvailableItemSerialDictionary(string invoiceid, string ItemId, Enums.OpType type, string Srch = "", bool all = false, string Detid = "" , string ColorStr = "")
        {
            Dictionary<string, long> Values = new Dictionary<string, long>();

            string SrchValue = Srch;
            if (!string.IsNullOrWhiteSpace(Srch))
            {
                Srch = " AND SerialString like CONCAT('%', @Srch, '%') ";
            }
            // عملية الشراء 
            // عملية تعديل فاتورة مبيعات 
            // عملية تعديل مردود شراء 
            string ColorFilter = string.IsNullOrWhiteSpace(ColorStr)
                                    ? ""
                                    : " JOIN invoicesdet AS idet\r\nON invoiceid = idet.theinvoiceid AND invoicedetid = idet.detid\r\n AND TRIM(SUBSTR(idet.Color, LOCATE('█', idet.Color) +1)) = @ColorStr ";
            
            MySQLClass.Localcmd.CommandText = " SELECT SerialString,UsedInvoice "
                +" FROM itemserials AS its "+ ColorFilter
                + " WHERE (its.status = 'Buy' OR its.status = 'ReturnSell') " + Srch
                + " AND usedinvoice = '0' AND usedinvoicedetid = '0' AND ItemId = @ItemId "
                + (string.IsNullOrWhiteSpace(invoiceid) ? "" : " OR ((its.status = 'ReturnBuy' OR its.status = 'Sell') AND InvoiceId = @InvoiceId AND ItemId = @ItemId); ");
            // عملية فاتورة مبيعات 
            if (type == Enums.OpType.ReturnSell)
            {
                // A sales return needs serials that were sold, so this variant takes free Sell
                // rows, plus ReturnSell rows of the given invoice when one is given.
                MySQLClass.Localcmd.CommandText = " SELECT SerialString,UsedInvoice "
                    + " FROM itemserials AS its " + ColorFilter + " " 
                    + " WHERE (its.status = 'Sell' ) " + Srch
                    + " AND usedinvoice = '0' AND usedinvoicedetid = '0' AND ItemId = @ItemId "
                    + (string.IsNullOrWhiteSpace(invoiceid) ? "" : " OR ((its.status = 'ReturnSell') AND InvoiceId = @InvoiceId AND ItemId = @ItemId); ");
            }
            if (all)
            {
                MySQLClass.Localcmd.CommandText = " SELECT DISTINCT SerialString,UsedInvoice "
                    + " FROM itemserials AS its "+ ColorFilter + " " 
                    + "WHERE InvoiceId = @InvoiceId AND ItemId = @ItemId;";
            }
            // @ColorStr is bound even when ColorFilter is empty.
            MySQLClass.Localcmd.Parameters.Clear();
            AddParameter(MySQLClass.Localcmd, "@Srch", SrchValue);
            AddParameter(MySQLClass.Localcmd, "@ItemId", ItemId);
            AddParameter(MySQLClass.Localcmd, "@InvoiceId", invoiceid);
            AddParameter(MySQLClass.Localcmd, "@ColorStr", ColorStr);

            
            MySqlDataReader Reader = MySQLClass.Localcmd.ExecuteReader();
            try
            {
                string Value = "";
                while (Reader.Read())
                {
                    Value = Reader.GetValue<string>(0);
                    // Same first-non-zero rule as the int overload: a later row overwrites only a
                    // stored 0.
                    if (!Values.ContainsKey(Value))
                    {
                        Values.Add(Value, Reader.GetInt64(1));
                    }
                    else if (Values[Value] == 0)
                    {
                        Values[Value] = Reader.GetInt64(1);
                    }
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
            }

            return Values;
        }

        /// <summary>
        /// Looks up the sold, unconsumed row for this item and serial. It returns the warranty end
        /// date (invoice date plus the item's expdays, as yyyy-MM-dd) and the remaining days, or a
        /// fixed label when the count is 0 or below. For example, an invoice 30 days old with
        /// expdays 365 gives 335. Both entries stay null when nothing matches.
        /// </summary>
        public static string[] GetItemserialState(string ItemId, string ItemSerial)
        {
            string[] Value = new string[2];

            MySQLClass.Localcmd.CommandText = "SELECT DISTINCT DATE_FORMAT(ADDDATE(i.invoicedate, it.expdays),'%Y-%m-%d') AS 'تاريخ إنتهاء الكفالة',"
                + "IF(TIMESTAMPDIFF(DAY,NOW(),ADDDATE(i.invoicedate, it.expdays)) <= 0,'منتهي',  TIMESTAMPDIFF(DAY,NOW(),ADDDATE(i.invoicedate, it.expdays))) AS 'الأيام المتبقية' "
                + " FROM itemserials AS its "
                + " JOIN Items AS it ON it.itemid = its.itemid "
                + " JOIN invoices AS i ON i.invoiceid = its.invoiceid "
                + " WHERE its.status = 'Sell' AND its.usedinvoice = '0' AND its.usedinvoicedetid = '0' "
                + " AND its.ItemId = @ItemId"
                + " AND its.serialstring = @ItemSerial"
                + " ORDER BY it.itemString,i.invoicedate; ";
            MySQLClass.Localcmd.Parameters.Clear();
            AddParameter(MySQLClass.Localcmd, "@ItemId", ItemId);
            AddParameter(MySQLClass.Localcmd, "@ItemSerial", ItemSerial.Trim());
            MySqlDataReader Reader = MySQLClass.Localcmd.ExecuteReader();
            try
            {

                if (Reader.Read())
                {
                    Value[0] = Reader.GetValue<string>(0);
                    Value[1] = Reader.GetValue<string>(1);
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
            }
            return Value;
        }
        /// <summary>
        /// Returns serial, status, invoice date and invoice date plus expdays for the first free
        /// row whose serial contains the search text. All four are empty strings when nothing
        /// matches. The join to accounts keeps only invoices whose account row exists.
        /// </summary>
        public static string[] GetItemSerialData(string ItemId, string ItemSerial)
        {
            string[] Value = new string[4];
            MySqlDataReader Reader = null;
            MySQLClass.Localcmd.CommandText = "SELECT DISTINCT its.serialstring,its.status,DATE_FORMAT(i.invoicedate,'%Y-%m-%d'),DATE_FORMAT(DATE(ADDDATE(i.invoicedate, it.expdays)),'%Y-%m-%d') "
                    + " FROM itemserials AS its "
                    + " JOIN Items AS it ON it.itemid = its.itemid "
                    + " JOIN invoices AS i ON i.invoiceid = its.invoiceid "
                    + " JOIN accounts AS ac ON ac.accountid = i.theaccountid "
                    + " WHERE its.usedinvoice = '0' AND its.usedinvoicedetid = '0' AND its.ItemId = @ItemId " 
                    + " AND DATE(i.invoicedate) "
                    + " AND its.serialstring LIKE CONCAT('%', @ItemSerial, '%') LIMIT 1;";
            MySQLClass.Localcmd.Parameters.Clear();
            AddParameter(MySQLClass.Localcmd, "@ItemId", ItemId);
            AddParameter(MySQLClass.Localcmd, "@ItemSerial", ItemSerial.Trim());
            try
            {
                Reader = MySQLClass.Localcmd.ExecuteReader();
                if (Reader.Read())
                {
                    Value[0] = Reader.GetValue<string>(0);
                    Value[1] = Reader.GetValue<string>(1);
                    Value[2] = Reader.GetValue<string>(2);
                    Value[3] = Reader.GetValue<string>(3);
                }
                else
                {
                    Value[0] = "";
                    Value[1] = "";
                    Value[2] = "";
                    Value[3] = "";
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
            }
            return Value;
        }
        /// <summary>
        /// Returns EndDate plus the item's expdays as yyyy-MM-dd for the first row of the item
        /// whose serial contains the text. It returns an empty string when nothing matches or
        /// reading fails.
        /// </summary>
        public static string GetItemSerialDateExpDate(string ItemId, string ItemSerial)
        {
            string Value = "";
            MySqlDataReader Reader = null;
            MySQLClass.Localcmd.CommandText = "SELECT DISTINCT DATE_FORMAT(DATE(ADDDATE(its.enddate, it.expdays)),'%Y-%m-%d') "
                    + " FROM itemserials AS its "
                    + " JOIN Items AS it ON it.itemid = its.itemid "
                    + " WHERE its.ItemId = @ItemId "
                    + " AND its.serialstring LIKE CONCAT('%', @ItemSerial, '%') LIMIT 1;";
            MySQLClass.Localcmd.Parameters.Clear();
            AddParameter(MySQLClass.Localcmd, "@ItemId", ItemId);
            AddParameter(MySQLClass.Localcmd, "@ItemSerial", ItemSerial.Trim());
            try
            {
                Reader = MySQLClass.Localcmd.ExecuteReader();
                if (Reader.Read())
                {
                    Value = Reader.GetValue<string>(0);
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
            }
            return Value;
        }

        /// <summary>
        /// For the first Buy row whose serial contains the text, returns the invoice's account name
        /// and invoice date. Both are empty strings when nothing matches.
        /// </summary>
        public static string[] GetBuyItemSerialData(string ItemId, string ItemSerial)
        {
            string[] Value = new string[2];
            MySqlDataReader Reader = null;
            MySQLClass.Localcmd.CommandText = "SELECT DISTINCT ac.accountstring,DATE_FORMAT(i.invoicedate,'%Y-%m-%d') "
                    + " FROM itemserials AS its "
                    + " JOIN Items AS it ON it.itemid = its.itemid "
                    + " JOIN invoices AS i ON i.invoiceid = its.invoiceid "
                    + " JOIN accounts AS ac ON ac.accountid = i.theaccountid "
                    + " WHERE its.status = 'Buy' "
                    + " AND its.ItemId = @ItemId AND its.serialstring LIKE CONCAT('%', @ItemSerial, '%') LIMIT 1;";
            MySQLClass.Localcmd.Parameters.Clear();
            AddParameter(MySQLClass.Localcmd, "@ItemId", ItemId);
            AddParameter(MySQLClass.Localcmd, "@ItemSerial", ItemSerial.Trim());
            try
            {
                Reader = MySQLClass.Localcmd.ExecuteReader();
                if (Reader.Read())
                {
                    Value[0] = Reader.GetValue<string>(0);
                    Value[1] = Reader.GetValue<string>(1);
                }
                else
                {
                    Value[0] = "";
                    Value[1] = "";
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
            }
            return Value;
        }

        /// <summary>
        /// Returns a DataTable of every invoice that touched this serial of this item, ordered by
        /// invoice date, with headed columns for display. Only invoices linked through moneydet to
        /// a money row appear. There is no try block, so query errors reach the caller.
        /// </summary>
        public static DataTable SerialMovement(string ItemId, string SerialString)
        {
            MySQLClass.Localcmd.CommandText = @"
                    SELECT DISTINCT i.invoiceid,it.ItemString AS 'اسم الصنف',
                    m.moneystring AS 'الفاتورة',ac.accountstring AS 'اسم الحساب',DATE_FORMAT(i.invoicedate,'%Y-%m-%d') AS 'التاريخ',
                    idet.price AS 'القيمة' 

                    FROM itemserials AS its JOIN Items AS it ON it.itemid = its.itemid  JOIN invoices AS i ON i.invoiceid = its.invoiceid 
                    JOIN moneydet AS mdet ON mdet.theinvoiceid = i.invoiceid  

                    JOIN money AS m ON m.moneyid = mdet.moneyid  JOIN accounts AS ac ON ac.accountid = i.theaccountid 

                    JOIN invoicesdet AS idet ON i.invoiceid = idet.theinvoiceid AND idet.theitemid = it.itemid AND idet.detid = its.invoicedetid  

                    WHERE  it.itemtype LIKE 'a_SerialNumber%'  AND it.ItemId = @ItemId  
                    AND serialstring = @SerialString

                    ORDER BY i.invoicedate;";
            MySQLClass.Localcmd.Parameters.Clear();
            AddParameter(MySQLClass.Localcmd, "@ItemId", ItemId);
            AddParameter(MySQLClass.Localcmd, "@SerialString", SerialString);

            DataTable Dt = new DataTable();
            MySqlDataAdapter adapt = new MySqlDataAdapter(MySQLClass.Localcmd);
            adapt.Fill(Dt);
            return Dt;
        }
        /// <summary>
        /// Builds a report DataTable of free serials. Index 0 means in stock, 1 sold with warranty
        /// left, 2 sold with warranty expired, and 3 returned to the supplier. The item filter, the
        /// date range and the serial search are each optional and are added only when supplied.
        /// </summary>
        public static DataTable GetDTOfAvailableItemserial(string ItemId, string from, string to, int index, string srchstr, bool useDate = true, string itemtype = "")
        {
            string usedString = "";
            if (index == 0)
            {
                usedString = " (its.status = 'Buy' OR its.status = 'ReturnSell') ";
            }
            else if (index == 1)
            {
                // expdays 0 counts as never expiring, so such sales always land in index 1 and
                // never in index 2. For example, expdays 30 on an invoice 40 days old gives a
                // difference of -10, which lands in index 2.
                usedString = " (its.status = 'Sell') AND IF(it.expdays =0,TRUE,TIMESTAMPDIFF(DAY,NOW(),ADDDATE(i.invoicedate, it.expdays)) > 0) ";
            }
            else if (index == 2)
            {
                usedString = " (its.status = 'Sell') AND IF(it.expdays =0,FALSE,TIMESTAMPDIFF(DAY,NOW(),ADDDATE(i.invoicedate, it.expdays)) <= 0) ";
            }
            else if (index == 3)
            {
                usedString = " (its.status = 'ReturnBuy') ";
            }

            string ItemidStr = "";
            if (!string.IsNullOrWhiteSpace(ItemId))
            {
                // For item type c_cont, the id is matched against Itemparent, so serials of all
                // child items are listed. Otherwise the id must match the item itself.
                if (itemtype == "c_cont")
                {
                    ItemidStr = " AND it.Itemparent = @ItemId ";
                }
                else
                {
                    ItemidStr = " AND it.ItemId = @ItemId ";
                }
            }

            // For index 0 the two warranty columns show '-'. The other indexes compute the end
            // date and the remaining days the same way as GetItemserialState.
            MySQLClass.Localcmd.CommandText = "SELECT DISTINCT i.invoiceid,it.ItemString as 'اسم الصنف',serialstring AS 'رقم السيريال',"
                    + "m.moneystring AS 'الفاتورة',ac.accountstring as 'اسم الحساب',DATE_FORMAT(i.invoicedate,'%Y-%m-%d') AS 'التاريخ',"
                    + "idet.price AS 'القيمة', "  + (index == 0 ? "'-'" : " DATE_FORMAT(ADDDATE(i.invoicedate, it.expdays),'%Y-%m-%d')") + " AS 'تاريخ انتهاء الكفالة'," +
                    ( index == 0 ? "'-'" : " IF(TIMESTAMPDIFF(DAY,NOW(),ADDDATE(i.invoicedate, it.expdays)) <= 0,'منتهي'," 
                    + "TIMESTAMPDIFF(DAY,NOW(),ADDDATE(i.invoicedate, it.expdays)))")
                    + " AS 'الأيام المتبقية' "
                    + " FROM itemserials AS its "
                    + " JOIN Items as it on it.itemid = its.itemid "
                    + " JOIN invoices as i on i.invoiceid = its.invoiceid "
                    + " JOIN moneydet AS mdet ON mdet.theinvoiceid = i.invoiceid  " // for serial used in money invoices only
                    + " JOIN money AS m ON m.moneyid = mdet.moneyid  "
                    + " JOIN accounts as ac ON ac.accountid = i.theaccountid "
                    + " JOIN invoicesdet as idet on i.invoiceid = idet.theinvoiceid AND idet.theitemid = it.itemid AND idet.detid = its.invoicedetid  "
                    + " WHERE " + usedString + " AND its.usedinvoice = '0' AND its.usedinvoicedetid = '0'" 
                    + "  AND it.itemtype LIKE CONCAT(@ItemType, '%') " 
                    + ItemidStr 
                    + (useDate ? " AND DATE(i.invoicedate) BETWEEN DATE(@From) AND DATE(@To) " : "")
                    + (string.IsNullOrWhiteSpace(srchstr) ? "" : " AND serialstring LIKE CONCAT('%', @Srch, '%') ")
                    + " Order By it.itemString,i.invoicedate;";
            MySQLClass.Localcmd.Parameters.Clear();
            // An empty itemtype falls back to the a_SerialNumber prefix for the LIKE match.
            AddParameter(MySQLClass.Localcmd, "@ItemType", !string.IsNullOrWhiteSpace(itemtype) ? itemtype : "a_SerialNumber");
            AddParameter(MySQLClass.Localcmd, "@ItemId", ItemId);
            AddParameter(MySQLClass.Localcmd, "@From", from);
            AddParameter(MySQLClass.Localcmd, "@To", to);
            AddParameter(MySQLClass.Localcmd, "@Srch", srchstr);

            DataTable Dt = new DataTable();
            MySqlDataAdapter adapt = new MySqlDataAdapter(MySQLClass.Localcmd);
            adapt.Fill(Dt);
            return Dt;
        }
        public static Dictionary<string, string> GetItemserialForAccBtDates(string AccountID, string DateFrom, string DateTo)
        {
            Dictionary<string, string> Value = new Dictionary<string, string>();
            MySqlDataReader Reader = null;
            MySQLClass.Localcmd.CommandText = "SELECT concat(i.invoiceid,'|',idet.detid,'|',its.itemid),its.serialstring "
                + " FROM invoices AS i JOIN invoicesdet AS idet ON i.invoiceid = idet.theinvoiceid "
                + " JOIN itemserials AS its ON its.invoiceid = idet.theinvoiceid AND its.invoicedetid = idet.detid "
                + " WHERE DATE(i.invoicedate) BETWEEN DATE(@DateFrom) AND DATE(@DateTo) "
                + " AND theaccountid = @AccountID "
                + " ORDER BY detid; ";
            MySQLClass.Localcmd.Parameters.Clear();
            AddParameter(MySQLClass.Localcmd, "@DateFrom", DateFrom);
            AddParameter(MySQLClass.Localcmd, "@DateTo", DateTo);
            AddParameter(MySQLClass.Localcmd, "@AccountID", AccountID);
            try
            {
                Reader = MySQLClass.Localcmd.ExecuteReader();
                while (Reader.Read())
                {
                    if (!Value.ContainsKey(Reader.GetValue<string>(0)))
                    {
                        Value.Add(Reader.GetValue<string>(0), Reader.GetValue<string>(1));
                    }
                    else
                    {
                        Value[Reader.GetValue<string>(0)] += ", " + Reader.GetValue<string>(1);
                    }
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
            }
            return Value;
        }

        /// <summary>
        /// Returns free in-stock rows grouped by ItemId. ItemId is looked up by column name for the
        /// key, while FillItemserialValues still reads by position.
        /// </summary>
        public static Dictionary<string, List<ItemSerial>> ItemSerialsFree()
        {
            Dictionary<string, List<ItemSerial>> Value = new Dictionary<string, List<ItemSerial>>();
            
            MySQLClass.Localcmd.CommandText = " SELECT * FROM itemserials "
                 + " WHERE usedinvoice  = '0' AND usedinvoicedetid = '0' "
                 + " AND (Status = 'Buy' OR Status = 'ReturnSell') "
                 + " ORDER BY itemid; ";

            MySqlDataReader Reader = MySQLClass.Localcmd.ExecuteReader();

            int c = 0;

            try
            {

                while (Reader.Read())
                {
                    c++;
                    ItemSerial SerialValue = new ItemSerial();
                    if (!Value.ContainsKey(Reader.GetValue<string>(Reader.GetOrdinal("ItemId"))))
                    {
                        Value.Add(Reader.GetValue<string>(Reader.GetOrdinal("ItemId"))
                            , new List<ItemSerial>());
                    }

                    Value[Reader.GetValue<string>(Reader.GetOrdinal("ItemId"))].Add(FillItemserialValues(Reader));
                }

            }
            catch (Exception ex)
            {
            }
            finally
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
            }

            return Value;
        }

        /// <summary>
        /// Maps every row as invoice id, then line id, then the line's serial strings. Each serial
        /// is appended to the line's text with no separator between them.
        /// </summary>
        public static Dictionary<long, Dictionary<int, string>> ItemSerialsAll()
        {
            Dictionary<long, Dictionary<int, string>> Value = new Dictionary<long, Dictionary<int, string>>();

            MySQLClass.Localcmd.CommandText = " SELECT * FROM itemserials "
                 + " ORDER BY itemid; ";

            MySqlDataReader Reader = MySQLClass.Localcmd.ExecuteReader();

            try
            {

                while (Reader.Read())
                {
                    ItemSerial SerialValue = FillItemserialValues(Reader);
                    //Dictionary Invoiceid: Dictionary (DetId : Itemsserials)
                    if(!Value.ContainsKey(SerialValue.InvoiceId))
                    {
                        Value.Add(SerialValue.InvoiceId, new Dictionary<int, string>());
                    }

                    if(!Value[SerialValue.InvoiceId].ContainsKey(SerialValue.InvoiceDetId))
                    {
                        Value[SerialValue.InvoiceId].Add(SerialValue.InvoiceDetId, "");
                    }

                    Value[SerialValue.InvoiceId][SerialValue.InvoiceDetId] += SerialValue.SerialString.Trim();

                }

            }
            catch (Exception ex)
            {
            }
            finally
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
            }

            return Value;
        }

        /// <summary>
        /// Finds Buy rows whose origin invoice line no longer exists in invoicesdet for the same
        /// invoice, line and item, using a LEFT JOIN where the detail id is NULL.
        /// </summary>
        public static List<ItemSerial> GetItemserialError()
        {

            List<ItemSerial> Value = new List<ItemSerial>();
            MySQLClass.Localcmd.CommandText = "SELECT its.* FROM itemserials AS its LEFT JOIN invoicesdet AS idet" +
                " ON its.invoiceid = idet.theinvoiceid AND its.itemid = idet.theitemid AND its.invoicedetid = idet.detid " +
                " WHERE its.status = 'Buy' AND ISNULL(idet.detid);";

            MySqlDataReader Reader = MySQLClass.Localcmd.ExecuteReader();
            try
            {
                while (Reader.Read())
                {
                    ItemSerial SerialValue = null;
                    SerialValue = FillItemserialValues(Reader);
                    Value.Add(SerialValue);
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                Reader.Close();
            }

            return Value;
        }

        /// <summary>
        /// Reads every row into a list. Columns are named in table order and read by position, as
        /// in FillItemserialValues. It defaults to MySQLClass.cmd3, not Localcmd. Any exception
        /// makes it return null, while an empty table returns an empty list.
        /// </summary>
        public static async Task<List<ItemSerial>> ExportAndroidSerials(MySqlCommand cmd1)
        {

            if (cmd1 == null)
            {
                cmd1 = MySQLClass.cmd3;
            }
            string Query = " SELECT SerialString,InvoiceId,InvoiceDetId,ItemId,Status,EndDate,UsedInvoice,UsedInvoiceDetId " +
                " FROM itemserials;";

            List<ItemSerial> ListItemsSerials = new List<ItemSerial>();
            DbDataReader Reader = null;
            try
            {
                cmd1.CommandText = Query;
                // Only opening the reader is awaited. The rows are then read synchronously with
                // Read.
                Reader = await cmd1.ExecuteReaderAsync();
                int c = 0;
                while (Reader.Read())
                {
                    c = 0;
                    ItemSerial SerialValue = new ItemSerial();
                    SerialValue.SerialString = Reader.GetValue<string>(c++).Trim();
                    SerialValue.InvoiceId = Reader.GetInt64(c++);
                    SerialValue.InvoiceDetId = Reader.GetInt32(c++);
                    SerialValue.ItemId = Reader.GetValue<string>(c++);
                    SerialValue.Status = Reader.GetValue<string>(c++);
                    SerialValue.EndDate = Reader.GetDateTime(c++);
                    
                    SerialValue.UsedInvoice = Reader.GetInt64(c++);
                    SerialValue.UsedInvoiceDetId = Reader.GetInt32(c++);
                    

                    ListItemsSerials.Add(SerialValue);
                }

                return ListItemsSerials;
            }
            catch
            {
                
            }
            finally
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
            }
            return null;
        }
        
        /// <summary>
        /// Serialises all rows except EndDate into one string, with HelperVars.SEPD2 between fields
        /// and SEPR2 after each row. It uses cmd3 when no command is given, and errors propagate.
        /// </summary>
        public static string GetItemSerialsInString(MySqlCommand cmd1)
        {
            string EXPMSG = "";
            string Query = " SELECT SerialString,InvoiceId,InvoiceDetId,ItemId,Status,UsedInvoice,UsedInvoiceDetId " +
                " FROM itemserials;";
            MySqlDataReader Reader = null;
            if (cmd1 == null)
            {
                MySQLClass.cmd3.CommandText = Query;
                Reader = MySQLClass.cmd3.ExecuteReader();
            }
            else
            {
                cmd1.CommandText = Query;
                Reader = cmd1.ExecuteReader();
            }
            while (Reader.Read())
            {
                EXPMSG = EXPMSG + Reader.GetValue<string>(0)
                        + HelperVars.SEPD2
                        + Reader.GetValue<string>(1)
                        + HelperVars.SEPD2
                        + Reader.GetValue<string>(2)
                        + HelperVars.SEPD2
                        + Reader.GetValue<string>(3)
                        + HelperVars.SEPD2
                        + Reader.GetValue<string>(4)
                        + HelperVars.SEPD2
                        + Reader.GetValue<string>(5)
                        + HelperVars.SEPD2
                        + Reader.GetValue<string>(6)
                        + HelperVars.SEPR2;
                
            }

            if (!EXPMSG.Equals(""))
            {
                // Drops the last character of the text, which is the end of the last row's SEPR2.
                // An empty table returns a single space instead of an empty string.
                EXPMSG = EXPMSG.Substring(0, EXPMSG.Length - 1);
            }
            else
            {
                EXPMSG = " ";
            }

            Reader.Close();
            return EXPMSG;
        }

        /// <summary>
        /// Takes a comma-separated list of invoice ids and returns the first seven columns of their
        /// rows, each followed by a comma, newest invoice first. Those columns run from
        /// SerialString to UsedInvoice, so UsedInvoiceDetId is left out. It returns an empty string
        /// when no usable id is given or any exception occurs.
        /// </summary>
        public static string ExportItemSerial(string Ids)
        {
            string RetQury = "";

            string[] IdList = (Ids ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> IdNames = new List<string>();

            try
            {
                // Parameters are cleared before the loop, because the id parameters are added one
                // by one and would otherwise mix with a previous query's.
                MySQLClass.Localcmd.Parameters.Clear();
                for (int i = 0; i < IdList.Length; i++)
                {
                    // Each entry is stripped of spaces, quotes and line breaks and bound as @Id
                    // plus its position. For example, "10, '11'" binds @Id0=10 and @Id1=11, and IN
                    // (@Id0,@Id1) follows. Skipped blank entries leave gaps in the numbering,
                    // which does no harm.
                    string IdValue = IdList[i].Trim(' ', '\'', '"', '\r', '\n', '\t');
                    if (IdValue.Length == 0)
                    {
                        continue;
                    }
                    string IdName = "@Id" + i.ToString();
                    IdNames.Add(IdName);
                    AddParameter(MySQLClass.Localcmd, IdName, IdValue);
                }

                if (IdNames.Count == 0)
                {
                    return "";
                }

                string Query = "Select its.* "
                    + System.Environment.NewLine + " FROM itemserials AS its "
                    + System.Environment.NewLine + " Where its.invoiceid IN (" + string.Join(",", IdNames) + ") "
                    + System.Environment.NewLine + " ORDER BY its.invoiceid DESC;";

                MySQLClass.Localcmd.CommandText = Query;
                MySqlDataReader Reader = MySQLClass.Localcmd.ExecuteReader();
                while (Reader.Read())
                {
                    RetQury = RetQury + Reader.GetValue<string>(0) + ",";
                    RetQury = RetQury + Reader.GetValue<string>(1) + ",";
                    RetQury = RetQury + Reader.GetValue<string>(2) + ",";
                    RetQury = RetQury + Reader.GetValue<string>(3) + ",";
                    RetQury = RetQury + Reader.GetValue<string>(4) + ",";
                    RetQury = RetQury + Reader.GetValue<string>(5) + ",";
                    RetQury = RetQury + Reader.GetValue<string>(6) + ",";
                }
                Reader.Close();
                
            }
            catch
            {
                return "";
            }
            return RetQury;
        }
    }
}

/*
 * Reads and writes price lists in the MySQL table pricelists, each with an id, name, description,
 * one-character type and a 'Y'/'N' active flag. Most methods use the shared
 * Database.MySQLClass.cmd1, and some accept another command or use cmd3. Writes build SQL text
 * with escaped strings and log it when Vars.SaveQueries is on. delete only sets isActive to 'N',
 * and the list queries return only 'Y' rows, while DeleteAll removes every row. Lookups match
 * either the numeric id or the name.
 */
using System;
using System.Collections.Generic;
using System.Web;
using MySql.Data.MySqlClient;
using GARDETIA;
using GARDETIA.Global;
using GARDETIA.Classes.Database;
using System.Data.Common;

namespace GARDETIA.Classes
{
    public class PriceLists
    {
        public long PriceListId { get; set; }
        public string PriceListString { get; set; }
        public string PriceListDesc { get; set; }
        public char PriceListType { get; set; }
        public char isActive { get; set; }

        /// <summary>
        /// New objects start with type '2' and active 'Y'; insert writes those values unless they
        /// are changed.
        /// </summary>
        public PriceLists()
        {
            this.PriceListType = '2';
            this.isActive = 'Y';
        }

        /// <summary>
        /// Wrapper for callers that do not need the message text.
        /// </summary>
        public bool checkValidationErrors()
        {
            string error = "";
            return checkValidationErrors(ref error);
        }

        /// <summary>
        /// Returns true when error text was collected; the only check now is that the name is not
        /// blank, and each problem adds one line ending in a newline.
        /// </summary>
        public bool checkValidationErrors(ref string error)
        {
            error = "";


            if (string.IsNullOrWhiteSpace(PriceListString))
            {
                error = error + "لا يمكن أن يكون الاسم فارغاً.\n";
            }

            if (error.Equals(""))
                return false;

            return true;
        }

        /// <summary>
        /// Sends the INSERT and SELECT LAST_INSERT_ID() as one batch, so ExecuteScalar returns the
        /// new key, which is stored in PriceListId.
        /// </summary>
        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.CommandText = @" INSERT INTO pricelists (PriceListString,PriceListDesc,PriceListType,isActive) VALUES ('" + MySqlHelper.EscapeString(this.PriceListString ?? "") + "', '" + MySqlHelper.EscapeString(this.PriceListDesc ?? "") + "', '" + this.PriceListType.ToString() + "', '" + this.isActive.ToString() + @"');";
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                this.PriceListId = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                
                // Logging happens only after the statement succeeded, so failed queries are not
                // logged.
                if (Vars.SaveQueries)
                { Functions.SaveLogQueries(MySQLClass.cmd1.CommandText); }
                return true;
            }
            catch (MySqlException) { }
            return false;
        }

        /// <summary>
        /// Writes every field back to the row whose key equals PriceListId; it returns true even
        /// when no row matches.
        /// </summary>
        public bool update()
        {
            try
            {
                MySQLClass.cmd1.CommandText = @" UPDATE pricelists SET  PriceListString = '" + MySqlHelper.EscapeString(this.PriceListString ?? "") + "',  PriceListDesc = '" + MySqlHelper.EscapeString(this.PriceListDesc ?? "") + "',  PriceListType = '" + this.PriceListType.ToString() + "',  isActive = '" + this.isActive.ToString() + @"'  WHERE PriceListId = '" + this.PriceListId.ToString() + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries)
                { Functions.SaveLogQueries(MySQLClass.cmd1.CommandText); }
                return true;
            }
            catch (MySqlException) { }
            return false;
        }

        /// <summary>
        /// Hard-deletes all rows and resets AUTO_INCREMENT, so the next insert may be given key 1
        /// again; any error is swallowed.
        /// </summary>
        public static void DeleteAll()
        {
            try
            {
                MySQLClass.cmd1.CommandText = @"DELETE FROM pricelists;ALTER TABLE pricelists AUTO_INCREMENT = 1;";
                MySQLClass.cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries)
                { Functions.SaveLogQueries(MySQLClass.cmd1.CommandText); }
            }
            catch { }
        }

        /// <summary>
        /// Soft delete: the row stays, and the object's isActive is set to 'N' only after the
        /// UPDATE succeeded.
        /// </summary>
        public bool delete()
        {
            try
            {
                MySQLClass.cmd1.CommandText = @" UPDATE pricelists SET  isActive = 'N'  WHERE PriceListId = '" + this.PriceListId.ToString() + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                this.isActive = 'N';
                if (Vars.SaveQueries)
                { Functions.SaveLogQueries(MySQLClass.cmd1.CommandText); }
                return true;
            }
            catch (MySqlException) { }
            return false;
        }

        /// <summary>
        /// Fills this object from the row with the given key; when nothing matches, the fields keep
        /// their values. Nothing is caught, so errors reach the caller and the reader is not
        /// closed.
        /// </summary>
        public void retreivePriceList(long ID)
        {
            MySQLClass.cmd1.CommandText = "SELECT * FROM pricelists WHERE PriceListId = ?ID LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ID", ID));
            MySqlDataReader rdr = MySQLClass.cmd1.ExecuteReader();
            if (rdr.Read())
            {
                this.PriceListId = ID;
                // The as-casts turn NULL columns (DBNull) into null strings instead of throwing.
                this.PriceListString = rdr["PriceListString"] as string;
                this.PriceListDesc = rdr["PriceListDesc"] as string;
                this.PriceListType = rdr.GetChar(rdr.GetOrdinal("PriceListType"));
                this.isActive = rdr.GetChar(rdr.GetOrdinal("isActive"));

            }
            rdr.Close();
        }

        /// <summary>
        /// Finds a price list by key or by exact name with the same parameter; it returns null when
        /// nothing matches or on any error, and the finally block always closes the reader.
        /// </summary>
        public static PriceLists retreivePriceList(string prcStr)
        {
            PriceLists pg = null;
            MySqlDataReader rdr = null;
            try
            {
                MySQLClass.cmd1.CommandText = "SELECT * FROM pricelists WHERE PriceListId = ?str OR PriceListString = ?str LIMIT 1;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?str", prcStr));
                rdr = MySQLClass.cmd1.ExecuteReader();
                if (rdr.Read())
                {
                    pg = new PriceLists();

                    // Reads the key by position 0, so this depends on PriceListId being the
                    // table's first column in SELECT *.
                    pg.PriceListId = rdr.GetInt64(0);
                    pg.PriceListString = rdr["PriceListString"] as string;
                    pg.PriceListDesc = rdr["PriceListDesc"] as string;
                    pg.PriceListType = rdr.GetChar(rdr.GetOrdinal("PriceListType"));
                    pg.isActive      = rdr.GetChar(rdr.GetOrdinal("isActive"));

                }
            }
            catch { }
            finally
            {
                if (rdr != null) rdr.Close();
            }
            return pg;
        }
        /// <summary>
        /// Async load of the active price lists: an empty table gives an empty list, while any
        /// failure gives null, so callers must check for both.
        /// </summary>
        public static async System.Threading.Tasks.Task<List<PriceLists>> ExportPriceLists(MySql.Data.MySqlClient.MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) { cmd1 = Database.MySQLClass.cmd1; }

            List<PriceLists> PriceLists = new List<PriceLists>();
            DbDataReader Reader = null;
            try
            {

                cmd1.CommandText = "SELECT * FROM  pricelists WHERE isActive = 'Y';";
                Reader = await cmd1.ExecuteReaderAsync();
                // Rows are read with the synchronous Read; only opening the reader is awaited.
                while (Reader.Read())
                {
                    PriceLists pg = new PriceLists();
                    pg.isActive = 'Y';
                    pg.PriceListId = Reader.GetInt64(Reader.GetOrdinal("PriceListId"));
                    pg.PriceListString = Reader["PriceListString"] as string;
                    pg.PriceListDesc = Reader["PriceListDesc"] as string;
                    pg.PriceListType = Reader.GetChar(Reader.GetOrdinal("PriceListType"));
                    PriceLists.Add(pg);
                }
                return PriceLists;
            }
            catch { }
            finally
            {
                if (Reader != null) Reader.Close();
            }
            return null;
        }

        /// <summary>
        /// Returns the active price lists; with all=true, index 0 is a placeholder with key -1, an
        /// empty name and flag 'N', for example as an "all" choice. Errors are not caught.
        /// </summary>
        public static List<PriceLists> AllPriceLists(bool all = false, MySql.Data.MySqlClient.MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) { cmd1 = Database.MySQLClass.cmd1; }

            List<PriceLists> PriceLists = new List<PriceLists>();
            if (all)
            {
                PriceLists pgt = new PriceLists();
                pgt.isActive = 'N';
                pgt.PriceListId = -1;
                pgt.PriceListString = "";
                PriceLists.Add(pgt);
            }

            cmd1.CommandText = "SELECT * FROM  pricelists WHERE isActive = 'Y';";
            MySqlDataReader rdr = cmd1.ExecuteReader();
            while (rdr.Read())
            {
                PriceLists pg = new PriceLists();
                pg.isActive = 'Y';
                pg.PriceListId = rdr.GetInt64(rdr.GetOrdinal("PriceListId"));
                pg.PriceListString = rdr["PriceListString"] as string;
                pg.PriceListDesc = rdr["PriceListDesc"] as string;
                pg.PriceListType = rdr.GetChar(rdr.GetOrdinal("PriceListType"));

                PriceLists.Add(pg);
            }
            rdr.Close();
            return PriceLists;
        }

        /// <summary>
        /// Gives the name, so list controls show price lists by name.
        /// </summary>
        public override string ToString()
        {
            return this.PriceListString;
        }

        /// <summary>
        /// Flattens every price list, including inactive ones, into one string: fields are joined
        /// by HelperVars.SEPD2 and each row ends with HelperVars.SEPR2. When no command is given it
        /// uses MySQLClass.cmd3 instead of cmd1.
        /// </summary>
        public static string GetPriceListsString(MySqlCommand cmd1)
        {
            string str = "";
            string query = " SELECT PriceListId,PriceListString,PriceListDesc,PriceListType,isActive  FROM pricelists; ";
            MySqlDataReader reader = null;
            if (cmd1 != null)
            { cmd1.CommandText = query; reader = cmd1.ExecuteReader(); }
            else
            { MySQLClass.cmd3.CommandText = query; reader = MySQLClass.cmd3.ExecuteReader(); }
            while (reader.Read())
            {
                str += reader.GetValue<string>(0) + Global.HelperVars.SEPD2 +
                       reader.GetValue<string>(1) + Global.HelperVars.SEPD2 +
                       reader.GetValue<string>(2) + Global.HelperVars.SEPD2 +
                       reader.GetValue<string>(3) + Global.HelperVars.SEPD2 +
                       reader.GetValue<string>(4) + Global.HelperVars.SEPR2;
            }
            // Removes only the last character of the text, which ends the trailing row separator;
            // an empty table gives a single space instead of an empty string.
            if (!str.Equals("")) { str = str.Substring(0, str.Length - 1); } else { str = " "; }
            reader.Close();
            return str;
        }

        /// <summary>
        /// True when a row has this value as its key or its name; the value is escaped and quoted,
        /// and it is compared with both columns.
        /// </summary>
        public static bool CheckExist(string PriceListId)
        {

            try
            {
                string escapedId = MySqlHelper.EscapeString(PriceListId ?? "");
                MySQLClass.cmd1.CommandText = "SELECT EXISTS(SELECT 1 FROM pricelists WHERE PriceListId = '" + escapedId + "' OR PriceListString = '" + escapedId + "')";
                MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
                // EXISTS always returns one row holding 0 or 1, so the result depends on that
                // value.
                if (reader.HasRows)
                {
                    reader.Read();
                    int ret = reader.GetInt32(0);
                    reader.Close();
                    if (ret == 1)
                        return true;
                    else
                        return false;
                }
            }
            catch (MySqlException) { }
            // Reached on MySqlException or when no row was returned, so a failed check reads as
            // "does not exist".
            return false;
        }

        /// <summary>
        /// Runs REPAIR TABLE on pricelists and ignores both the result and any error.
        /// </summary>
        public static void Repair()
        {
            try
            {
                MySQLClass.cmd1.CommandText = @"REPAIR TABLE pricelists;";
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch { }
        }
    }
}

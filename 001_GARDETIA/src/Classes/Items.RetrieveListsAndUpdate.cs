/*
 * Loads rows of the MySQL items table into Items objects, dictionaries and lists, and writes an
 * item's fields back, singly or in bulk. Most methods share the static command MySQLClass.cmd1 and
 * drive it the same way: clear its parameters, set CommandText, bind values, run it. So each call
 * replaces the previous call's command state, and readers are closed before the command is used
 * again. AddIdListParameters turns a comma-separated id string into numbered parameters for the IN
 * lists in retreiveInvItemDic and UpdateMulti. UpdateMulti and ListToBeUpdated build the same
 * OR-joined LIKE filter from a string split on HelperVars.SEP. ListToBeUpdated and
 * ListA_AlContains join 'b_al' rows to their parent rows, pairing a child's id with the parent's
 * ItemString.
 */
using GARDETIA.Classes.Database;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using GARDETIA.Global;

namespace GARDETIA.Classes
{
    public partial class Items : ICloneable
    {
        /// <summary>
        /// Returns the first row whose Barcode equals the argument, with every column copied, or
        /// null when no row matches. A NULL ItemCost is read as 0, and string columns read with "as
        /// string" become null when the database value is NULL.
        /// </summary>
        public static Items retreiveItemByBarcodeJust(String BarcodeStr)
        {
            Items mm = null;

            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.CommandText = "SELECT * FROM items WHERE Barcode = ?Barcode ;";
            // A null barcode is bound as an empty string, so it matches rows whose Barcode is
            // empty rather than none.
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Barcode", BarcodeStr ?? ""));
            MySqlDataReader rdr = MySQLClass.cmd1.ExecuteReader();
            try
            {
            // Only the first row is read; with no ORDER BY, which of several rows sharing a
            // barcode comes first is up to the server.
            if (rdr.Read())
            {
                mm = new Items();
                mm.ItemId = rdr["ItemId"] as string;
                mm.Barcode = rdr["Barcode"] as string;
                mm.ExpDays = rdr.GetInt32(rdr.GetOrdinal("ExpDays"));
                mm.ItemCost = (rdr.IsDBNull(rdr.GetOrdinal("ItemCost"))) ? 0 : rdr.GetDouble(rdr.GetOrdinal("ItemCost"));
                mm.ItemUnit = rdr.GetValue<String>(rdr.GetOrdinal("ItemUnit"));
                mm.ItemDefStore = rdr.GetInt32(rdr.GetOrdinal("ItemDefStore"));
                mm.ItemParent = rdr["ItemParent"] as string;
                mm.ItemMax = rdr.GetInt32(rdr.GetOrdinal("ItemMax"));
                mm.ItemMin1 = rdr.GetInt32(rdr.GetOrdinal("ItemMin1"));
                mm.ItemMin2 = rdr.GetInt32(rdr.GetOrdinal("ItemMin2"));
                mm.ItemNote = rdr["ItemNote"] as string;
                mm.ItemString = rdr["ItemString"] as string;
                mm.ItemType = rdr["ItemType"] as string;
                mm.ChRange = rdr.GetInt32(rdr.GetOrdinal("ChRange"));
                mm.prop1 = rdr["prop1"] as string;
                mm.prop2 = rdr["prop2"] as string;
                mm.prop3 = rdr["prop3"] as string;
                mm.prop4 = rdr["prop4"] as string;
                mm.prop5 = rdr["prop5"] as string;
                mm.prop6 = rdr["prop6"] as string;
                mm.prop7 = rdr["prop7"] as string;
                mm.prop8 = rdr["prop8"] as string;
                mm.prop9 = rdr["prop9"] as string;
                mm.isActive = rdr.GetChar(rdr.GetOrdinal("isActive"));
            }
            }
            finally
            {
                // Closing in finally frees the shared command's connection even when a column read
                // throws halfway through the row.
                rdr.Close();
            }
            return mm;
        }
        /// <summary>
        /// Runs on the caller's command and returns the listed items keyed by ItemId, with only six
        /// fields filled. For example ids "'A1', 'B2'" binds ?inid0 = A1 and ?inid1 = B2. An empty
        /// or null ids string gives IN (NULL), which matches no row, so an empty dictionary comes
        /// back.
        /// </summary>
        public static Dictionary<String, Items> retreiveInvItemDic(String ids, MySqlCommand cmd1)
        {

            Dictionary<string, Items> mm = new Dictionary<string, Items>();
            Items it = null;
            // The clear must come first because AddIdListParameters only appends parameters.
            cmd1.Parameters.Clear();
            String inList = AddIdListParameters(cmd1, ids, "inid");
            // Columns are read by position below, so the select list order must stay in step with
            // the reads at ordinals 0 to 5.
            cmd1.CommandText = "SELECT ItemId,ItemString,IFNULL(ItemCost,'0'),ItemType,IFNULL(prop1,''),ItemParent FROM items WHERE ItemId IN (" + inList + ");";
            MySqlDataReader rdr = cmd1.ExecuteReader();
            while (rdr.Read())
            {
                it = new Items();
                it.ItemId = rdr.GetValue<String>(0);
                it.ItemString = rdr.GetValue<String>(1);
                it.ItemCost = rdr.GetDouble(2);
                it.ItemType = rdr.GetValue<String>(3);
                it.prop1 = rdr.GetValue<String>(4);
                it.ItemParent = rdr.GetValue<String>(5);
                // Dictionary.Add throws if two returned rows carry the same ItemId.
                mm.Add(it.ItemId, it);
            }

            rdr.Close();
            return mm;
        }
        /// <summary>
        /// Splits ids on commas, trims spaces, then strips surrounding quote characters. It adds
        /// one parameter per non-empty part and returns their names joined by commas, ready to sit
        /// inside IN ( ). For example " 'X', ,Y" with prefix inid yields ?inid0 = X and ?inid1 = Y
        /// and returns "?inid0,?inid1". Using the same prefix twice on one command would produce
        /// duplicate names.
        /// </summary>
        private static String AddIdListParameters(MySqlCommand cmd, String ids, String prefix)
        {
            List<String> names = new List<String>();
            foreach (String part in (ids ?? "").Split(','))
            {
                String trimmed = part.Trim();
                if (trimmed.Length == 0)
                {
                    continue;
                }
                // Names are numbered by the count of kept parts, not the loop index, so skipped
                // blanks leave no gaps.
                String name = "?" + prefix + names.Count;
                // Trim with both quote characters removes any run of leading or trailing ' and "
                // marks, so 'A1' and "A1" both bind as A1.
                cmd.Parameters.Add(new MySqlParameter(name, trimmed.Trim('\'', '"')));
                names.Add(name);
            }
            // Returning NULL keeps the SQL valid when nothing was kept; IN (NULL) then matches no
            // row.
            return names.Count > 0 ? String.Join(",", names) : "NULL";
        }
        /// <summary>
        /// Joins items to a detail table on theitemid = itemid, filters by the given column, and
        /// returns one Items per joined row in detid order. Only ItemId, ItemString, Barcode,
        /// ItemType and ItemUnit are filled. Each item id not yet in the caller's dicitems is added
        /// to it. A positive logid switches to the log command and the log table, so Table "X"
        /// becomes TheLogDbName + ".Xlog" and rows are further filtered by logid.
        /// </summary>
        public static List<Items> retreiveListOfItems(Dictionary<string, Items> dicitems, String ID, String Table, String column, long logid = 0)
        {
            List<Items> mm = new List<Items>();
            Items it = null;
            MySqlCommand cmd1 = MySQLClass.cmd1;
            if (logid > 0)
            {
                cmd1 = MySQLClass.CmdLog;
                Table = GlobalVars.TheLogDbName + "." + Table + "log";
            }
            // items is qualified with theDBName so the join still finds it when Table points into
            // the log database. Table and column go into the SQL text as identifiers, while ID is
            // bound as ?ID.
            cmd1.CommandText = " SELECT *  FROM " + GlobalVars.theDBName + ".items JOIN " + Table + " on theitemid = itemid  WHERE " + column + " = ?ID " + (logid > 0 ? $" AND logid = '{logid}' " : "") + " ORDER BY detid;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?ID", ID));
            MySqlDataReader rdr = cmd1.ExecuteReader();
            while (rdr.Read())
            {
                it = new Items();
                it.ItemId = rdr["ItemId"] as string;
                it.ItemString = rdr["ItemString"] as string;
                it.Barcode = rdr["Barcode"] as string;
                it.ItemType = rdr["ItemType"] as string;
                it.ItemUnit = rdr["ItemUnit"] as string;
                // The dictionary keeps the first object seen for an id, but the list gets every
                // row's own object. An item that appears in several detail rows is listed several
                // times, and only one of those objects is in the dictionary.
                if (!dicitems.ContainsKey(it.ItemId))
                {
                    dicitems.Add(it.ItemId, it);
                }
                mm.Add(it);
            }
            rdr.Close();
            return mm;
        }
        /// <summary>
        /// Looks up a row by ItemId or by ItemString and returns its ItemType. It returns "" when
        /// no row matches or the type is NULL. When no command is passed, the shared cmd1 is used.
        /// </summary>
        public static String retreiveItemType(String ID, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
            {
                cmd1 = MySQLClass.cmd1;
            }
            String type = "";
            // LIMIT 1 with no ORDER BY means that if one value matches several rows by id or name,
            // the server picks which row's type is returned.
            cmd1.CommandText = "SELECT IFNULL(ItemType,'') FROM items WHERE ItemId = ?ID OR ItemString = ?ID LIMIT 1;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?ID", ID ?? ""));
            MySqlDataReader rdr = cmd1.ExecuteReader();
            if (rdr.Read())
            {
                type = rdr.GetValue<String>(0);
            }
            rdr.Close();
            return type;
        }

        /// <summary>
        /// Returns a two-slot array with Barcode in slot 0 and prop5 in slot 1. Both slots stay
        /// null when no row matches, and either is null when its column is NULL.
        /// </summary>
        public static String[] retreiveProb5AndBarcodes(String ItemID)
        {
            String[] probandbarc = new String[2];
            MySQLClass.cmd1.CommandText = "SELECT Barcode,prop5 FROM items WHERE ItemId = ?ID LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ID", ItemID));
            MySqlDataReader rdr = MySQLClass.cmd1.ExecuteReader();
            if (rdr.Read())
            {
                probandbarc[0] = rdr["Barcode"] as string;
                probandbarc[1] = rdr["prop5"] as string;
            }
            rdr.Close();
            return probandbarc;
        }
        /// <summary>
        /// Writes every field except ItemId to the row with this item's ItemId. It returns true
        /// once the statement runs, even if no row matched, and false on a MySqlException. Other
        /// exceptions propagate to the caller.
        /// </summary>
        public bool update()
        {
            try
            {
                MySQLClass.cmd1.CommandText = " UPDATE items SET  ItemString = ?ItemString, Barcode = ?Barcode, ItemType = ?ItemType, ItemUnit = ?ItemUnit," +
                                              " ItemCost  = ?ItemCost, ItemParent = ?ItemParent, ItemDefStore = ?ItemDefStore, ItemMax = ?ItemMax, " +
                                              "ItemMin1 = ?ItemMin1, ItemMin2 = ?ItemMin2, ExpDays = ?ExpDays, ItemNote = ?ItemNote, ChRange = ?ChRange," +
                                              " prop1 = ?prop1, prop2 = ?prop2, prop3 = ?prop3, prop4 = ?prop4, prop5 = ?prop5, prop6 = ?prop6, prop7 = ?prop7, " +
                                              " prop8 = ?prop8, prop9 = ?prop9, isActive = ?isActive WHERE ItemId = ?ItemId;";
                MySQLClass.cmd1.Parameters.Clear();
                // Parameters are bound by name, so their order here need not follow the
                // placeholder order in the SQL.
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Barcode", MySqlDbType.String)).Value = Barcode;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ExpDays", MySqlDbType.Int32)).Value = ExpDays;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemCost", MySqlDbType.Double)).Value = ItemCost;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemUnit", MySqlDbType.String)).Value = ItemUnit;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemDefStore", MySqlDbType.Int32)).Value = ItemDefStore;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemParent", MySqlDbType.String)).Value = ItemParent;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemId", MySqlDbType.String)).Value = ItemId;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemMax", MySqlDbType.Int32)).Value = ItemMax;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemMin1", MySqlDbType.Int32)).Value = ItemMin1;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemMin2", MySqlDbType.Int32)).Value = ItemMin2;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemNote", MySqlDbType.VarChar)).Value = ItemNote;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemString", MySqlDbType.String)).Value = ItemString;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemType", MySqlDbType.String)).Value = ItemType;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ChRange", MySqlDbType.Int32)).Value = ChRange;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?prop1", MySqlDbType.String)).Value = prop1;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?prop2", MySqlDbType.String)).Value = prop2;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?prop3", MySqlDbType.String)).Value = prop3;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?prop4", MySqlDbType.String)).Value = prop4;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?prop5", MySqlDbType.String)).Value = prop5;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?prop6", MySqlDbType.String)).Value = prop6;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?prop7", MySqlDbType.String)).Value = prop7;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?prop8", MySqlDbType.String)).Value = prop8;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?prop9", MySqlDbType.String)).Value = prop9;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?isActive", MySqlDbType.String)).Value = isActive;
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {

            }
            return false;

        }
        /// <summary>
        /// Bulk-updates rows whose barcode, or whose ItemString when byname is set, contains any
        /// SEP-separated piece of this item's value. The update is limited to ids in itemsids that
        /// have the same ItemType, and it copies this item's fields into all of them. Flags in
        /// listbool decide which optional columns are written: [0] Barcode, [1] to [5] prop1 to
        /// prop5, [6] ItemMax with both minimums. So the list needs at least seven entries. The
        /// other columns in the SET list are always overwritten.
        /// </summary>
        public bool UpdateMulti(List<bool> listbool, string itemsids = "", bool byname = false)
        {
            try
            {
                String whr = "";
                Char sep;
                String colname;
                String barnm = "";
                List<String> likeVals = new List<String>();
                if (byname)
                {
                    colname = "ItemString";
                    sep = HelperVars.SEP;
                    barnm = ItemString;
                }
                else
                {
                    sep = HelperVars.SEP;
                    colname = "barcode";
                    barnm = Barcode;
                }

                // For example, a value "111" SEP "222" gives "barcode like ?like0 OR barcode like
                // ?like1 OR " with patterns %111% and %222%. A value without SEP gives a single
                // ?like0 clause.
                if (barnm.Contains(sep))
                {
                    String[] arbars = barnm.Split(sep);

                    for (int i = 0; i < arbars.Length; i++)
                    {
                        whr += colname + " like ?like" + i + " OR ";
                        likeVals.Add("%" + arbars[i] + "%");
                    }
                }
                else
                {
                    whr += colname + "  like ?like0 OR ";
                    likeVals.Add("%" + barnm + "%");
                }
                // Cutting three characters removes the trailing "OR " (a space is left behind).
                // The parentheses keep the OR group separate from the AND conditions appended
                // later.
                whr = whr.Substring(0, whr.Length - 3);
                whr = "(" + whr + ")";
                // The clear happens after the LIKE patterns were buffered in likeVals, because the
                // id parameters added next must survive. The patterns are bound only after all
                // other parameters, below.
                MySQLClass.cmd1.Parameters.Clear();
                // An empty itemsids gives IN (NULL), so no row is updated, yet the method still
                // returns true.
                whr += " AND itemid in (" + AddIdListParameters(MySQLClass.cmd1, itemsids, "inid") + ") ";
                MySQLClass.cmd1.CommandText = " UPDATE items SET  ItemString = ?ItemString," + (listbool[0]?" Barcode = ?Barcode, ":"") + "" +
                                              " ItemUnit = ?ItemUnit, ItemCost  = ?ItemCost, ItemDefStore = ?ItemDefStore,"+(listbool[6]? " ItemMax = ?ItemMax, ItemMin1 = ?ItemMin1, ItemMin2 = ?ItemMin2, ":"")+
                                              " ExpDays = ?ExpDays, ItemNote = ?ItemNote, ChRange = ?ChRange," +(listbool[1] ? " prop1 = ?prop1," : "") +(listbool[2] ? " prop2 = ?prop2," : "") +(listbool[3] ? " prop3 = ?prop3," : "") + (listbool[4]? " prop4 = ?prop4,":"") + (listbool[5]?" prop5 = ?prop5,":"") +
                                              " prop6 = ?prop6, prop7 = ?prop7, prop8 = ?prop8, prop9 = ?prop9 WHERE " + whr + " AND ItemType = ?ItemType;";

                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Barcode", MySqlDbType.String)).Value = Barcode;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ExpDays", MySqlDbType.Int32)).Value = ExpDays;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemCost", MySqlDbType.Double)).Value = ItemCost;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemUnit", MySqlDbType.String)).Value = ItemUnit;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemDefStore", MySqlDbType.Int32)).Value = ItemDefStore;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemParent", MySqlDbType.String)).Value = ItemParent;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemId", MySqlDbType.String)).Value = ItemId;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemMax", MySqlDbType.Int32)).Value = ItemMax;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemMin1", MySqlDbType.Int32)).Value = ItemMin1;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemMin2", MySqlDbType.Int32)).Value = ItemMin2;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemNote", MySqlDbType.VarChar)).Value = ItemNote;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemString", MySqlDbType.String)).Value = ItemString;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemType", MySqlDbType.String)).Value = ItemType;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ChRange", MySqlDbType.Int32)).Value = ChRange;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?prop1", MySqlDbType.String)).Value = prop1;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?prop2", MySqlDbType.String)).Value = prop2;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?prop3", MySqlDbType.String)).Value = prop3;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?prop4", MySqlDbType.String)).Value = prop4;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?prop5", MySqlDbType.String)).Value = prop5;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?prop6", MySqlDbType.String)).Value = prop6;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?prop7", MySqlDbType.String)).Value = prop7;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?prop8", MySqlDbType.String)).Value = prop8;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?prop9", MySqlDbType.String)).Value = prop9;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?isActive", MySqlDbType.String)).Value = isActive;
                // These indices match the ?likeN names written into whr above.
                for (int i = 0; i < likeVals.Count; i++)
                {
                    MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?like" + i, likeVals[i]));
                }
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {

            }
            return false;

        }

        /// <summary>
        /// Returns two aligned lists: slot 0 holds display names and slot 1 holds item ids. When
        /// Alla_al is set, the result is every 'a_al' item except the one whose id equals Barcode,
        /// paired with its own ItemString. Otherwise it is each 'b_al' item whose barcode or name
        /// matches a SEP-separated piece, paired with its parent's ItemString. On a MySqlException,
        /// whatever rows were already read are returned.
        /// </summary>
        public static List<string>[] ListToBeUpdated(string Barcode, String ItemString, bool byname = false, bool Alla_al = false)
        {
            List<string> selectedids = new List<string>();
            List<string> selectedParents = new List<string>();
            MySqlDataReader rdr = null;
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                if (Alla_al)
                {
                    MySQLClass.cmd1.CommandText = " Select itemid,itemstring from items " +
                                                  "  WHERE ItemType = 'a_al' and itemid != ?ID;";
                    // In this mode the Barcode argument carries an item id to exclude, not a
                    // barcode.
                    MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ID", Barcode ?? ""));

                }
                else
                {
                    String whr = "";
                    Char sep;
                    String colname;
                    if (byname)
                    {
                        colname = "ItemString";
                        sep = HelperVars.SEP;
                        // With byname the name is matched instead, by overwriting the local
                        // Barcode argument with ItemString.
                        Barcode = ItemString;
                    }
                    else
                    {
                        sep = HelperVars.SEP;
                        colname = "barcode";
                    }

                    if (Barcode.Contains(sep))
                    {
                        String[] arbars = Barcode.Split(sep);

                        for (int i = 0; i < arbars.Length; i++)
                        {
                            whr += colname + " like ?like" + i + " OR ";
                            // Patterns are bound as they are built here because the clear already
                            // happened before this branch.
                            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?like" + i, "%" + arbars[i] + "%"));
                        }
                    }
                    else
                    {
                        whr += colname + "  like ?like0 OR ";
                        MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?like0", "%" + Barcode + "%"));
                    }
                    whr = whr.Substring(0, whr.Length - 3);
                    whr = "(" + whr + ")";
                    // The inner join drops any 'b_al' child whose ItemParent has no matching
                    // parent row.
                    MySQLClass.cmd1.CommandText = " Select child.itemid,parent.itemstring from items as parent join  " +
                                              "(Select ItemParent,itemid from items WHERE " + whr + " AND ItemType = 'b_al') as child " +
                                              "on child.itemparent = parent.itemid ;";
                }

                rdr = MySQLClass.cmd1.ExecuteReader();
                while (rdr.Read())
                {
                    selectedids.Add(rdr.GetValue<String>(0));
                    selectedParents.Add(rdr.GetValue<String>(1));
                }
            }
            catch (MySqlException)
            {

            }
            finally
            {
                if (rdr != null)
                {
                    rdr.Close();
                }
            }
            // Parents come first and ids second, the reverse of the column order read from each
            // row.
            return new List<string>[] { selectedParents, selectedids };
        }
        /// <summary>
        /// Returns [parent ItemString, child id] pairs for 'b_al' items whose ItemString matches
        /// itemstr as a LIKE pattern without added wildcards, or whose Barcode contains itemstr.
        /// Any exception ends the read, and the pairs gathered so far are returned.
        /// </summary>
        public static List<string[]> ListA_AlContains(string itemstr)
        {
            List<string[]> allids = new List<string[]>();
            MySqlDataReader rdr = null;
            try
            {
                String whr = "";

                whr += " ItemString like ?itemstr OR Barcode like ?itembar OR ";
                whr = whr.Substring(0, whr.Length - 3);
                whr = "(" + whr + ")";
                MySQLClass.cmd1.CommandText = " Select child.itemid,parent.itemstring from items as parent join  " +
                                              "(Select ItemParent,itemid from items WHERE " + whr + " AND ItemType = 'b_al') as child " +
                                              "on child.itemparent = parent.itemid;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?itemstr", itemstr ?? ""));
                // Only the barcode pattern is wrapped in %. A null itemstr gives "%%", which
                // matches every non-null barcode.
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?itembar", "%" + itemstr + "%"));

                rdr = MySQLClass.cmd1.ExecuteReader();
                while (rdr.Read())
                {
                    allids.Add(new string[] { rdr.GetValue<String>(1), rdr.GetValue<String>(0) });
                }
            }
            catch
            {

            }
            finally
            {
                if (rdr != null)
                {
                    rdr.Close();
                }
            }
            return allids;
        }
        /// <summary>
        /// Sets the three stock limits from strings, binding null as "". The WHERE uses LIKE with
        /// ItemId plus %, so it updates every item whose id starts with this one. For example, id
        /// A1 also updates A10 and A1x. MySQL errors are swallowed and nothing reports whether any
        /// row changed.
        /// </summary>
        public void updateitemMinMax(String max, String min1, String min2)
        {
            try
            {
                MySQLClass.cmd1.CommandText = " UPDATE items SET  ItemMax = ?max, ItemMin1 = ?min1, ItemMin2 = ?min2  WHERE ItemId Like ?ItemId;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?max", max ?? ""));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?min1", min1 ?? ""));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?min2", min2 ?? ""));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemId", ItemId + "%"));
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch (MySqlException)
            {

            }
        }
    }
}

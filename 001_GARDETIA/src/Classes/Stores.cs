/*
 * Reads and writes rows of the MySQL stores table, where each row holds an id, a name, five
 * account ids and an active flag, and maps them onto Stores objects. Nearly every method runs on
 * the shared MySQLClass.cmd1 command unless the caller passes its own. Each method therefore
 * resets the command text, binds parameters through SetParameters and closes its reader once it
 * has read, because the next query reuses the same command and connection. Several readers map
 * columns by position, so they depend on the table's column order matching the property order. The
 * delete method only sets a flag, while DeleteAll truncates the table.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;

namespace GARDETIA.Classes;

/// <summary>
/// One row of the stores table. Quant and Price are not columns: only AllStores fills them, and
/// only when it is given an item id.
/// </summary>
public class Stores
{
    /// <summary>
    /// A new store starts active, with empty account ids and zero quantity and price. StoreString
    /// stays null until it is set, and Insert writes it as an empty string.
    /// </summary>
    public Stores()
    {
        isActive='Y';   
        DefAccount = "";
        SDefAccount = "";
        RBDefAccount = "";
        RSDefAccount = "";
        FDefAccount = "";

        Quant = 0;
        Price = 0;

    }
    public long StoreId {get;set;}
    public string StoreString {get;set;}
    public string DefAccount {get;set;}
    public string SDefAccount {get;set;}
    public string RBDefAccount {get;set;}
    public string RSDefAccount {get;set;}
    public string FDefAccount {get;set;}
    public char isActive {get;set;}
    /// <summary>
    /// Kept out of System.Text.Json output because it is a per-item figure computed in AllStores,
    /// not stored data.
    /// </summary>
    [JsonIgnore]
    public double Quant { get; set; }

    [JsonIgnore]
    public double Price { get; set; }

    /// <summary>
    /// Binds named parameters on a command that may be shared and reused. Any earlier parameter
    /// with the same name is removed first, so a value left over from a previous query is replaced
    /// and no duplicate name is added.
    /// </summary>
    private static void SetParameters(MySqlCommand cmd, params (string Name, object Value)[] values)
    {
        foreach (var (name, value) in values)
        {
            if (cmd.Parameters.Contains(name))
                cmd.Parameters.RemoveAt(name);
            // A null value is sent as an empty string, so nullable account fields reach the
            // database as '' rather than NULL.
            cmd.Parameters.AddWithValue(name, value ?? "");
        }
    }

    /// <summary>
    /// Removes every row of the table. Any exception is swallowed, and the caller sees only false.
    /// </summary>
    public static bool DeleteAll()
    {
        try
        {
            MySQLClass.cmd1.CommandText = "TRUNCATE TABLE stores;";
            MySQLClass.cmd1.ExecuteNonQuery();
            return true;
        }catch{}
        return false;
    }
    /// <summary>
    /// There is no WHERE clause, so every store row gets the same DefAccount. This writes the same
    /// column as UpdateBuyAcc.
    /// </summary>
    public static bool UpdateDefAccount(string AccountId)
    {
        try
        {
            MySQLClass.cmd1.CommandText = " UPDATE stores SET defaccount = @stAccountId;";
            SetParameters(MySQLClass.cmd1, ("@stAccountId", AccountId));
            MySQLClass.cmd1.ExecuteNonQuery();
            return true;
        }catch(MySqlException){}
        return false;
    }
    /// <summary>
    /// Sets FDefAccount on every row of the table. A MySqlException makes the method return false.
    /// </summary>
    public static bool UpdateFDefAccount(string AccountId)
    {
        try
        {
            MySQLClass.cmd1.CommandText = " UPDATE stores SET FDefAccount = @stAccountId;";
            SetParameters(MySQLClass.cmd1, ("@stAccountId", AccountId));
            MySQLClass.cmd1.ExecuteNonQuery();
            return true;
        }catch(MySqlException){}
        return false;
    }
    /// <summary>
    /// Sets SDefAccount on every row of the table.
    /// </summary>
    public static bool UpdateSellAcc(string AccountId)
    {
        try
        {
            MySQLClass.cmd1.CommandText = " UPDATE stores SET SDefAccount = @stAccountId;";
            SetParameters(MySQLClass.cmd1, ("@stAccountId", AccountId));
            MySQLClass.cmd1.ExecuteNonQuery();
            return true;
        }catch(MySqlException){}
        return false;
    }
    /// <summary>
    /// Sets DefAccount on every row of the table, like UpdateDefAccount.
    /// </summary>
    public static bool UpdateBuyAcc(string AccountId)
    {
        try
        {
            MySQLClass.cmd1.CommandText = " UPDATE stores SET DefAccount = @stAccountId;";
            SetParameters(MySQLClass.cmd1, ("@stAccountId", AccountId));
            MySQLClass.cmd1.ExecuteNonQuery();
            return true;
        }catch(MySqlException){}
        return false;
    }
    /// <summary>
    /// Sets RSDefAccount on every row of the table.
    /// </summary>
    public static bool UpdateRSellAcc(string AccountId)
    {
        try
        {
            MySQLClass.cmd1.CommandText = " UPDATE stores SET RSDefAccount = @stAccountId;";
            SetParameters(MySQLClass.cmd1, ("@stAccountId", AccountId));
            MySQLClass.cmd1.ExecuteNonQuery();
            return true;
        }catch(MySqlException){}
        return false;
    }
    /// <summary>
    /// Sets RBDefAccount on every row of the table.
    /// </summary>
    public static bool UpdateRBuyAcc(string AccountId)
    {
        try
        {
            MySQLClass.cmd1.CommandText = " UPDATE stores SET RBDefAccount = @stAccountId;";
            SetParameters(MySQLClass.cmd1, ("@stAccountId", AccountId));
            MySQLClass.cmd1.ExecuteNonQuery();
            return true;
        }catch(MySqlException){}
        return false;
    }

    /// <summary>
    /// Loads one store by id. It returns null when no row matches or when any exception occurs.
    /// cmd1 defaults to the shared command, so callers inside their own command or transaction can
    /// pass theirs.
    /// </summary>
    public static Stores? retreiveStore(long ID,MySqlCommand cmd1 = null)
    {
        cmd1 ??= MySQLClass.cmd1;
        Stores? store = null;
        MySqlDataReader? reader = null;
        try
        {
            // ID is a long, so concatenating it can only produce digits and a sign in the SQL
            // text.
            cmd1.CommandText = "SELECT * FROM stores WHERE StoreId = "+ID+" LIMIT 1;";

            reader = cmd1.ExecuteReader();
            if(reader.Read())
            {
                store = new ();
                var index = 0;
                // The columns are read by position, 0 to 7, in the order StoreId, StoreString, the
                // five account ids, then isActive.
                store.StoreId = reader.GetInt64(index++);
                store.StoreString = reader.GetValue<string>(index++);
                store.DefAccount = reader.GetValue<string>(index++);
                store.SDefAccount = reader.GetValue<string>(index++);
                store.RBDefAccount = reader.GetValue<string>(index++);
                store.RSDefAccount = reader.GetValue<string>(index++);
                store.FDefAccount = reader.GetValue<string>(index++);
                store.isActive = reader.GetChar(index++);
                reader.Close();
            }
            else
            {
                reader.Close();
            }
        }
        catch (Exception ex)
        {
            // The reader is closed on failure too, so the shared command can run its next query.
            // The store is then still null, or partly filled if the error came mid-row.
            reader?.Close();
        }
        return store;
    }

    /// <summary>
    /// Finds the first store whose SDefAccount equals AccID, mapping the row the same way as
    /// retreiveStore. It returns null when nothing matches or on error.
    /// </summary>
    public static Stores? retreiveStoreBySDefAccid(string AccID,MySqlCommand cmd1 = null)
    {
        cmd1 ??= MySQLClass.cmd1;
        Stores? store = null;
        MySqlDataReader? reader = null;
        try
        {
            cmd1.CommandText = "SELECT * FROM stores WHERE SDefAccount = @stAccId LIMIT 1;";
            SetParameters(cmd1, ("@stAccId", AccID));

            reader = cmd1.ExecuteReader();
            if(reader.Read())
            {
                store = new ();
                var index = 0;
                store.StoreId = reader.GetInt64(index++);
                store.StoreString = reader.GetValue<string>(index++);
                store.DefAccount = reader.GetValue<string>(index++);
                store.SDefAccount = reader.GetValue<string>(index++);
                store.RBDefAccount = reader.GetValue<string>(index++);
                store.RSDefAccount = reader.GetValue<string>(index++);
                store.FDefAccount = reader.GetValue<string>(index++);
                store.isActive = reader.GetChar(index++);
                reader.Close();
            }
            else
            {
                reader.Close();
            }
        }
        catch (Exception ex)
        {
            reader?.Close();
        }
        return store;
    }

    /// <summary>
    /// Fills this instance in place rather than returning a new one. There is no try block, so a
    /// database error reaches the caller. When no row matches, the fields keep their previous
    /// values.
    /// </summary>
    public void retreiveStore1(string ID)
    {

        // The same text is compared with both the numeric id and the name. For example, "3"
        // matches StoreId 3 or a store named "3", and LIMIT 1 keeps whichever row comes first.
        MySQLClass.cmd1.CommandText = "SELECT * FROM stores WHERE StoreId = @stId or StoreString = @stId LIMIT 1;";
        SetParameters(MySQLClass.cmd1, ("@stId", ID));
        var reader = MySQLClass.cmd1.ExecuteReader();

        if(reader.Read())
        {
            var index = 0;
            StoreId = reader.GetInt64(index++);
            StoreString = reader.GetValue<string>(index++);
            DefAccount = reader.GetValue<string>(index++);
            SDefAccount = reader.GetValue<string>(index++);
            RBDefAccount = reader.GetValue<string>(index++);
            RSDefAccount = reader.GetValue<string>(index++);
            FDefAccount = reader.GetValue<string>(index++);
            isActive = reader.GetChar(index++);
            reader.Close();
        }
        else
        {
            reader.Close();
        }
    }
    /// <summary>
    /// Replaces this store's five account ids with AccountID in every row that still holds the
    /// matching old value. Other stores that share an old account id are switched as well.
    /// </summary>
    public bool UpdateAccountId(string AccountID)
    {
        try
        {
            // The five UPDATE statements run as one batch. Each column is matched against its own
            // old value, so stores whose columns held different accounts are only changed where
            // they match this store.
            MySQLClass.cmd1.CommandText = "UPDATE stores SET DefAccount = @stAccountId "+
            " WHERE DefAccount = @stOldDef; "+
            " UPDATE stores SET SDefAccount = @stAccountId "+
            " WHERE SDefAccount = @stOldSDef; "+
            " UPDATE stores SET RBDefAccount = @stAccountId "+
            " WHERE RBDefAccount = @stOldRBDef; "+
            " UPDATE stores SET RSDefAccount = @stAccountId " +
            " WHERE RSDefAccount = @stOldRSDef; "+
            " UPDATE stores SET FDefAccount = @stAccountId " +
            " WHERE FDefAccount = @stOldFDef; ";
            // The old values are bound from the current fields before those fields are overwritten
            // below. Reversing the order would match on the new id and change nothing.
            SetParameters(MySQLClass.cmd1, ("@stAccountId", AccountID), ("@stOldDef", DefAccount),
                ("@stOldSDef", SDefAccount), ("@stOldRBDef", RBDefAccount),
                ("@stOldRSDef", RSDefAccount), ("@stOldFDef", FDefAccount));
            MySQLClass.cmd1.ExecuteNonQuery();

            // The in-memory fields are only updated after ExecuteNonQuery succeeds, so on failure
            // the object still shows the old ids.
            DefAccount = AccountID;
            SDefAccount = AccountID;
            RBDefAccount = AccountID;
            RSDefAccount = AccountID;
            FDefAccount = AccountID;
            return true;
        }catch(MySqlException){}
        return false;
    }

    /// <summary>
    /// Returns the storeid of the first detail row of the given invoice in the named detail table.
    /// It returns 0 for a rejected table name, for no row, or on any error.
    /// </summary>
    public static int GetStoreIDFromInvoice(long invoiceID, string invoicedetTable)
    {
        int retStoreID = 0;
        // A table name cannot be passed as a parameter, so it is concatenated. Only letters,
        // digits, underscores and dots are allowed, for example "db.invoicedet", and anything else
        // returns 0 before any SQL runs.
        if (invoicedetTable == null || !Regex.IsMatch(invoicedetTable, "^[A-Za-z0-9_.]+$"))
            return retStoreID;
        MySqlDataReader? reader = null;
        try
        {
            
            MySQLClass.cmd1.CommandText = "SELECT storeid FROM " + invoicedetTable + " where theinvoiceid = " + invoiceID + " LIMIT 1;";
            reader = MySQLClass.cmd1.ExecuteReader();
            if(reader.Read())
            {
                var index = 0;
                // The store id is read as a 32-bit int here, though StoreId is a long elsewhere.
                retStoreID = reader.GetInt32(index++);
                reader.Close();
            }
            else
            {
                reader.Close();
            }
        }
        catch (Exception ex)
        {
            if (reader != null) reader.Close();
        }
        return retStoreID;
    }

    /// <summary>
    /// Finds the first store whose DefAccount equals accId. It uses only the shared command, and
    /// returns null when nothing matches or on error.
    /// </summary>
    public static Stores? GetStoreFromAccountId(string accId)
    {

        Stores? store = null;
        MySqlDataReader? reader = null;
        try
        {

            MySQLClass.cmd1.CommandText = "SELECT * FROM stores WHERE DefAccount = @stAccId LIMIT 1;";
            SetParameters(MySQLClass.cmd1, ("@stAccId", accId));

            reader = MySQLClass.cmd1.ExecuteReader();
            if (reader.Read())
            {
                store = new();
                var index = 0;
                store.StoreId = reader.GetInt64(index++);
                store.StoreString = reader.GetValue<string>(index++);
                store.DefAccount = reader.GetValue<string>(index++);
                store.SDefAccount = reader.GetValue<string>(index++);
                store.RBDefAccount = reader.GetValue<string>(index++);
                store.RSDefAccount = reader.GetValue<string>(index++);
                store.FDefAccount = reader.GetValue<string>(index++);
                store.isActive = reader.GetChar(index++);
                reader.Close();
            }
            else
            {
                reader.Close();
            }
        }
        catch (Exception ex)
        {
            if (reader != null) reader.Close();
        }
        return store;
    }

    /// <summary>
    /// Writes every column of this store back to its row, keyed by StoreId.
    /// </summary>
    public bool Update()
    {
        try
        {
            // The text starts with START TRANSACTION and has the UPDATE appended. Both statements
            // are sent as one batch, and COMMIT is then run as a separate command.
            MySQLClass.cmd1.CommandText = "START TRANSACTION;";
            
            MySQLClass.cmd1.CommandText += 
                "UPDATE stores SET  "+
                " StoreString = @stStoreString, "+
                " DefAccount = @stDefAccount, "+
                " SDefAccount = @stSDefAccount, "+
                " RBDefAccount = @stRBDefAccount, "+
                " RSDefAccount = @stRSDefAccount, "+
                " FDefAccount = @stFDefAccount, "+
                " isActive = @stIsActive"+
                " WHERE StoreId = "+StoreId +";";
            // isActive is bound as a one-character string, for example 'N', rather than as a char.
            SetParameters(MySQLClass.cmd1, ("@stStoreString", StoreString), ("@stDefAccount", DefAccount),
                ("@stSDefAccount", SDefAccount), ("@stRBDefAccount", RBDefAccount),
                ("@stRSDefAccount", RSDefAccount), ("@stFDefAccount", FDefAccount),
                ("@stIsActive", isActive.ToString()));
            MySQLClass.cmd1.ExecuteNonQuery();
            MySQLClass.cmd1.CommandText = "COMMIT;";
            MySQLClass.cmd1.ExecuteNonQuery();
            return true;
        }catch(MySqlException)
        {
            // On a MySqlException the open transaction is rolled back through RollbackQuietly so
            // the shared connection is not left inside it. The method then returns false.
            MySQLClass.RollbackQuietly(MySQLClass.cmd1);
        }
        return false;
    }
    public bool Insert()
    {
        try
        {
            MySQLClass.cmd1.CommandText = "START TRANSACTION;";
            // The VALUES list is positional: null lets the database assign the id, then the name
            // and the five accounts, and 'Y' fills isActive.
            MySQLClass.cmd1.CommandText += "INSERT INTO stores VALUES (null,"
            + "@stStoreString,"
            + "@stDefAccount,"
            + "@stSDefAccount,"
            + "@stRBDefAccount,"
            + "@stRSDefAccount,"
            + "@stFDefAccount"
            + ", 'Y');";
            SetParameters(MySQLClass.cmd1, ("@stStoreString", StoreString), ("@stDefAccount", DefAccount),
                ("@stSDefAccount", SDefAccount), ("@stRBDefAccount", RBDefAccount),
                ("@stRSDefAccount", RSDefAccount), ("@stFDefAccount", FDefAccount));
            // The parameters were bound before this SELECT is appended. That order does not
            // matter, because the text only runs at ExecuteScalar.
            MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
            // ExecuteScalar returns the first column of the first result set. START TRANSACTION
            // and the INSERT return none, so the value is the id from LAST_INSERT_ID.
            StoreId = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
            MySQLClass.cmd1.CommandText = "COMMIT;";
            MySQLClass.cmd1.ExecuteNonQuery();
            return true;
        }catch(MySqlException)
        {
            MySQLClass.RollbackQuietly(MySQLClass.cmd1);
        }
        return false;
    }

    /// <summary>
    /// Inserts the row with the caller's StoreId and isActive, with no transaction. Any exception
    /// returns false, including a duplicate id.
    /// </summary>
    public bool InsertWithId()
    {
        try
        {
            MySQLClass.cmd1.CommandText = "INSERT INTO stores VALUES ("
            + "@stStoreId,"
            + "@stStoreString,"
            + "@stDefAccount,"
            + "@stSDefAccount,"
            + "@stRBDefAccount,"
            + "@stRSDefAccount,"
            + "@stFDefAccount"
            + ", @stIsActive);";
            SetParameters(MySQLClass.cmd1, ("@stStoreId", StoreId), ("@stStoreString", StoreString),
                ("@stDefAccount", DefAccount), ("@stSDefAccount", SDefAccount),
                ("@stRBDefAccount", RBDefAccount), ("@stRSDefAccount", RSDefAccount),
                ("@stFDefAccount", FDefAccount), ("@stIsActive", isActive.ToString()));
            MySQLClass.cmd1.ExecuteNonQuery();
            return true;
        } catch {}
        return false;
    }

    /// <summary>
    /// Marks the store inactive instead of removing the row, so active-only listings stop showing
    /// it. The local flag changes only after the update succeeds.
    /// </summary>
    public bool delete()
    {
        try
        {
            MySQLClass.cmd1.CommandText = " UPDATE stores SET "
            +" isActive = 'N' "
            +" WHERE StoreId = '"+StoreId+"';";
            MySQLClass.cmd1.ExecuteNonQuery();
            isActive = 'N';
            return true;
        }catch(MySqlException){}

        return false;
    }

    /// <summary>
    /// Lists the active stores through an asynchronous execute. Rows are then read synchronously,
    /// and isActive is set to 'Y' because the query already filters on it.
    /// </summary>
    public static async Task<List<Stores>> AllStoresAsync(MySqlCommand cmd1 = null)
    {
        cmd1 ??= MySQLClass.cmd1;
        List<Stores> stores = new List<Stores>();
        cmd1.CommandText = "SELECT * FROM stores WHERE isActive = 'Y';";
        var reader = await cmd1.ExecuteReaderAsync();
        while (reader.Read())
        {
            var store = new Stores();
            store.isActive = 'Y';
            store.StoreId = reader.GetInt64(0);
            // Columns are read by name here. "as string" turns a NULL column into a null property
            // rather than throwing.
            store.StoreString = reader["StoreString"] as string;
            store.DefAccount = reader["DefAccount"] as string;
            store.SDefAccount = reader["SDefAccount"] as string;
            store.RBDefAccount = reader["RBDefAccount"] as string;
            store.RSDefAccount = reader["RSDefAccount"] as string;
            store.FDefAccount = reader["FDefAccount"] as string;
            stores.Add(store);

        }
        reader.Close();
        return stores;
    }

    /// <summary>
    /// Lists stores, optionally with a pseudo entry for all stores first, inactive rows included
    /// when isActive is false, and per-store stock of an item. The stock is either added to the
    /// names or stored in Quant and Price.
    /// </summary>
    public static List<Stores> AllStores(bool def= false, bool ChangeName = false, string ItemID = "", Dictionary<long, string>? listStoreInv = null, bool isActive = true,MySqlCommand? cmd1 = null)
    {
        cmd1 ??= MySQLClass.cmd1;
        List<Stores> stores = new();
        cmd1.CommandText = "SELECT * FROM stores " + (isActive ? " WHERE isActive = 'Y' " : "") + " ;";
        MySqlDataReader? reader = cmd1.ExecuteReader();
        // With def set, the first entry has StoreId -1 and a localized name. It stands for all
        // stores and has no row in the table.
        if (def)
        {
            var store = new Stores();
            store.isActive = 'Y';
            store.StoreId = -1;
            store.StoreString = Functions.getLangStr("AllStores");
            store.DefAccount = "";
            store.SDefAccount = "";
            store.RBDefAccount = "";
            store.RSDefAccount = "";
            store.FDefAccount = "";
            stores.Add(store);
        }       
        while (reader.Read())
        {
            var store = new Stores();
            store.isActive = reader.GetChar("isActive");
            store.StoreId = reader.GetInt64(0);
            store.StoreString = reader["StoreString"] as string;
            store.DefAccount = reader["DefAccount"] as string;
            store.SDefAccount = reader["SDefAccount"] as string;
            store.RBDefAccount = reader["RBDefAccount"] as string;
            store.RSDefAccount = reader["RSDefAccount"] as string;
            store.FDefAccount = reader["FDefAccount"] as string;
            stores.Add(store);

        }
        // The reader is closed before the item counts below, because those calls run further
        // queries on the same cmd1.
        reader.Close();

        // Quantities are computed only for a non-blank ItemID. The pseudo store with id -1, if
        // present, is queried too, using -1 as its id.
        if (!string.IsNullOrWhiteSpace(ItemID))
        {
            var ColorQuant = 0.00d;

            foreach (var store in stores)
            {

                // With a dictionary, a store whose key is missing or whose value is empty gets
                // quantity 0 and keeps Price at 0. Otherwise getFirstItemCount returns the
                // quantity at index 0 and the price at index 1.
                if (listStoreInv != null)
                    if (listStoreInv.ContainsKey(store.StoreId) && listStoreInv[store.StoreId] != "")
                    {
                        var res = Items.getFirstItemCount(listStoreInv[store.StoreId], ItemID, (int)store.StoreId, cmd1);
                        ColorQuant = res[0];
                        store.Price = res[1];
                    }
                    else ColorQuant = 0;
                else ColorQuant = Items.getItemCountWithout(0, ItemID, (int)store.StoreId, "", "<>", cmd1);

                // For example, a store named "Main" with quantity 12.5 becomes "Main  (12.5)". The
                // number is also kept in Quant either way.
                if (ChangeName)
                {
                    store.StoreString = store.StoreString + "  (" + ColorQuant + ")";
                }

                store.Quant = ColorQuant;
            }


        }


        return stores;
    }
    /// <summary>
    /// Returns only the names of the active stores, in the order the reader yields them.
    /// </summary>
    public static List<string> AllStoresString()
    {
        List<string> stores = new();
        MySQLClass.cmd1.CommandText = "SELECT StoreString FROM stores WHERE isActive = 'Y';";
        var reader = MySQLClass.cmd1.ExecuteReader();
        while (reader.Read())
        {
            stores.Add(reader["StoreString"] as string);
        }
        reader.Close();
        return stores;
    }

    /// <summary>
    /// Returns the DefAccount of the given store. ifnull turns NULL into '', and a missing store or
    /// any error also gives "".
    /// </summary>
    public static string StoresAccount(string storeid,MySqlCommand? cmd1 = null)
    {
        MySqlDataReader? reader = null;
        string ret = "";
        try {
            var query = " SELECT ifnull(DefAccount,'')  FROM stores AS str " +
               " where str.storeid = @stStoreId " +
               " ORDER BY storeid;";
            // If the caller passes no command, the shared one is used. Both branches run the same
            // query.
            if (cmd1 == null)
            {
                MySQLClass.cmd1.CommandText = query;
                SetParameters(MySQLClass.cmd1, ("@stStoreId", storeid));
                reader = MySQLClass.cmd1.ExecuteReader();
            }
            else
            {
                cmd1.CommandText = query;
                SetParameters(cmd1, ("@stStoreId", storeid));
                reader = cmd1.ExecuteReader();
            }
            if (reader.Read())
            {
                ret = reader.GetValue<string>(0);
            }
             
        }
        catch {}
        finally
        {
            if (reader != null) reader.Close();
        }
        return ret;
    }
    /// <summary>
    /// Same as StoresAccount but reads FDefAccount.
    /// </summary>
    public static string FStoresAccount(string storeid, MySqlCommand? cmd1 = null)
    {
        MySqlDataReader? reader = null;
        string ret = "";
        try
        {
            var query = " SELECT ifnull(FDefAccount,'')  FROM stores AS str " +
               " where str.storeid = @stStoreId " +
               " ORDER BY storeid;";
            if (cmd1 == null)
            {
                MySQLClass.cmd1.CommandText = query;
                SetParameters(MySQLClass.cmd1, ("@stStoreId", storeid));
                reader = MySQLClass.cmd1.ExecuteReader();
            }
            else
            {
                cmd1.CommandText = query;
                SetParameters(cmd1, ("@stStoreId", storeid));
                reader = cmd1.ExecuteReader();
            }
            if (reader.Read())
            {
                ret = reader.GetValue<string>(0);
            }

        }
        catch { }
        finally
        {
            if (reader != null) reader.Close();
        }
        return ret;
    }

    /// <summary>
    /// Looks up a store's id by its name and returns it as text. It returns "" when no store has
    /// that name or on any error, and takes the first row if several share the name.
    /// </summary>
    public static string retreiveStoreId(string storestring)
    {
        MySqlDataReader? reader = null;
        string ret = "";
        try
        {
            var query = " SELECT storeid   FROM stores " +
               " where storestring = @stStoreString ";
 
        
                MySQLClass.cmd1.CommandText = query;
                SetParameters(MySQLClass.cmd1, ("@stStoreString", storestring));
                reader = MySQLClass.cmd1.ExecuteReader();

            if (reader.Read())
            {
                ret = reader.GetValue<string>(0);
            }

        }
        catch { }
        finally
        {
            if (reader != null) reader.Close();
        }
        return ret;
    }

    /// <summary>
    /// Reads one of the five account columns, chosen by its prefix. For example, "" or null gives
    /// DefAccount, "S" gives SDefAccount and "F" gives FDefAccount.
    /// </summary>
    public static string StoresAccountByNAME(string name,string storeid, MySqlCommand? cmd1 = null)
    {
        MySqlDataReader? reader = null;
        string ret = "";
        // The prefix is pasted into the column name, so only letters, digits and underscores are
        // accepted. A null prefix skips this check and concatenates as empty, which selects
        // DefAccount.
        if (name != null && !Regex.IsMatch(name, "^[A-Za-z0-9_]*$"))
            return ret;
        try
        {
            var query = " SELECT ifnull("+name+"DefAccount,'')  FROM stores AS str " +
               " where str.storeid = @stStoreId " +
               " ORDER BY storeid;";
            if (cmd1 == null)
            {
                MySQLClass.cmd1.CommandText = query;
                SetParameters(MySQLClass.cmd1, ("@stStoreId", storeid));
                reader = MySQLClass.cmd1.ExecuteReader();
            }
            else
            {
                cmd1.CommandText = query;
                SetParameters(cmd1, ("@stStoreId", storeid));
                reader = cmd1.ExecuteReader();
            }
            if (reader.Read())
            {
                ret = reader.GetValue<string>(0);
            }

        }
        catch { }
        finally
        {
            if (reader != null) reader.Close();
        }
        return ret;
    }
    /// <summary>
    /// Builds a delimited text of store rows for the user. Fields are joined by HelperVars.SEPD2
    /// and each row ends with HelperVars.SEPR2. The result is a single space when no rows are read
    /// or an error occurs before any row is added.
    /// </summary>
    public static string AndroidStoresData(MySqlCommand cmd1, string userid)
    {

        bool rstart = false;

        // If the user's category has the value "F" for this privilege, the list is narrowed to the
        // user's default store from the users table.
        var PRV = Privileges.retreivePrivilege("Transfer-To-Other-Store", Functions.GetVal("thecategoryid", "users", "userid", userid));
        if (PRV.PrivilegeVal.Equals("F"))
        {
            rstart = true;
        }

        MySqlDataReader? reader = null;
        string ret = "";
        try
        {
            string defStore = rstart ? Functions.GetVal("defstore", "users", "userid", userid) : "";
            // Each row has nine fields: id, name, a constant space, DefAccount, isActive, then
            // SDefAccount, RBDefAccount, RSDefAccount and FDefAccount. Empty account ids are sent
            // as a space so no field is empty. Inactive stores are included.
            string query = " SELECT StoreId,StoreString,' ',if(DefAccount != '',DefAccount,' '),isActive,if(SDefAccount != '',SDefAccount,' '),if(RBDefAccount != '',RBDefAccount,' '),if(RSDefAccount != '',RSDefAccount,' '),if(FDefAccount != '',FDefAccount,' ')  FROM stores AS str " +
               (rstart == true ? " WHERE storeid = @stDefStore " : "") +
               " ORDER BY storeid;";
            if (cmd1 == null)
            {
                MySQLClass.cmd1.CommandText = query;
                // @stDefStore is bound even when the WHERE clause is absent. In that case it holds
                // "" and is not referenced.
                SetParameters(MySQLClass.cmd1, ("@stDefStore", defStore));
                reader = MySQLClass.cmd1.ExecuteReader();
            }
            else
            {
                cmd1.CommandText = query;
                SetParameters(cmd1, ("@stDefStore", defStore));
                reader = cmd1.ExecuteReader();
            }
            while (reader.Read())
            {
                ret = ret + reader.GetValue<string>(0) + HelperVars.SEPD2 + reader.GetValue<string>(1) + HelperVars.SEPD2 + reader.GetValue<string>(2) + HelperVars.SEPD2 + reader.GetValue<string>(3) + HelperVars.SEPD2 + reader.GetValue<string>(4) + HelperVars.SEPD2 + reader.GetValue<string>(5) + HelperVars.SEPD2 + reader.GetValue<string>(6) + HelperVars.SEPD2 + reader.GetValue<string>(7) + HelperVars.SEPD2 + reader.GetValue<string>(8) + HelperVars.SEPR2;
            }
            // Cutting the last character removes the end of the separator that follows the final
            // row. An empty result becomes a single space instead.
            if(!ret.Equals(""))
            ret = ret.Substring(0, ret.Length - 1);
            else
                ret = " ";
        }
        catch { }
        finally
        {
            if (reader != null) reader.Close();
        }
        return ret;

    }
    /// <summary>
    /// Asks MySQL to repair the table. Any error is ignored and nothing is reported back.
    /// </summary>
    public static void Repair()
    {
        try
        {
            MySQLClass.cmd1.CommandText = "REPAIR TABLE stores;";
            MySQLClass.cmd1.ExecuteNonQuery();
        }
        catch
        { }
    }

    /// <summary>
    /// Tests whether a store with this id exists. It returns false on a MySqlException as well as
    /// on no match.
    /// </summary>
    public static bool CheckExist(string StoreId)
    {
        try
        {
            MySQLClass.cmd1.CommandText = "SELECT EXISTS(SELECT 1 FROM stores WHERE storeId = @stStoreId)";
            SetParameters(MySQLClass.cmd1, ("@stStoreId", StoreId));
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            // EXISTS always yields one row holding 0 or 1. For example, an unknown id gives 0, so
            // the method returns false.
            if(reader.HasRows)
            {
                reader.Read();
                int retVal = reader.GetInt32(0);
                reader.Close();
                if (retVal == 1)
                    return true;
                else
                    return false;
            }
        }catch(MySqlException ){}
        return false;
    }



}

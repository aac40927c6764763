/*
 * Maps rows of the MySQL `users` table onto `Users` objects and back. Almost every member runs its
 * SQL through the shared command `MySQLClass.Localcmd`. Each call overwrites that command's text
 * and usually clears its parameters first. Any reader a method opens has to be closed before the
 * next call can use the same command. Instance methods write the object's own fields, using either
 * insert, update or a soft delete that sets `isActive` to 'N'. Static methods read users, check
 * login credentials, re-point stored account references in bulk, build text and JSON exports, and
 * issue table repair statements.
 */
using CydeLio.Classes.Database;
using CydeLio.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace CydeLio.Classes
{
    /// <summary>
    /// One row of the `users` table plus its persistence code. All the `Def*` columns,
    /// `MinPriceList`, `BankAcc` and `ItemsRoot` are held as strings, even though the constructor
    /// fills them with numeric text.
    /// </summary>
    public class Users
    {
        /// <summary>
        /// Database key of the row. `insert` fills it from `LAST_INSERT_ID()`, and `SPInsert`
        /// writes it explicitly. Every update and `delete` uses it as the WHERE key.
        /// </summary>
        public int UserId { get; set; }
        public string UserString { get; set; }
        /// <summary>
        /// Compared as stored text by `validate` and `ValidateLogin`'s default column. `GetUsers`
        /// copies it into JSON output.
        /// </summary>
        public string UserPassword { get; set; }
        /// <summary>
        /// Second password column, checked by `Validate1` instead of `UserPassword`.
        /// </summary>
        public string AUserPassword { get; set; }
        public DateTime LastDate { get; set; }
        public string LastPlace { get; set; }
        public string UserPriv { get; set; }
        public string UserTen { get; set; }
        /// <summary>
        /// The `Def*` fields below are per-user defaults held as id strings. `UpdateAccountId` and
        /// `staticUpdateDefaultAccount` rewrite them when an account id changes.
        /// </summary>
        public string DefStore { get; set; }
        public string DefProject { get; set; }
        public string DefCurrency { get; set; }
        public string DefResource { get; set; }
        public string DefMoneyBox { get; set; }
        public string DefCheckInBox { get; set; }
        public string DefCheckOutBox { get; set; }
        public string DefDiscountInBox { get; set; }
        public string DefDiscountOutBox { get; set; }
        public string DefBuyBox { get; set; }
        public string DefSellBox { get; set; }
        public string DefCapitalAcc { get; set; }
        public string DefMExchAcc { get; set; }
        /// <summary>
        /// Rewritten by the same account re-pointing methods as the `Def*` box fields, even though
        /// it is named as a price list.
        /// </summary>
        public string MinPriceList { get; set; }
        public string BankAcc { get; set; }
        /// <summary>
        /// A `long` in memory. `ExportUsers` and `AllUsers` read it with `GetInt32`, while
        /// `FillAccountValues` reads it with `GetInt64`.
        /// </summary>
        public long theCategoryId { get; set; }
        public string ItemsRoot { get; set; }
        /// <summary>
        /// Soft-delete flag. 'Y' rows are returned by the list methods. `delete` sets 'N` rather
        /// than removing the row.
        /// </summary>
        public char isActive { get; set; }
        /// <summary>
        /// Held only in memory through `SetRepPasswd`/`GetRepPasswd`. No query in this class reads
        /// or writes it.
        /// </summary>
        private string RepPasswd;
        /// <summary>
        /// Held only in memory through `SetCopyUserId`/`GetCopyUserId`. No query in this class uses
        /// it.
        /// </summary>
        private string CopyUserId;

        /// <summary>
        /// Gives a new object a complete set of non-null values, so `insert` can run without every
        /// property being set first. Ids default to "0", `MinPriceList` to "1", privilege and
        /// tenant to "Admin", and the last-use date to 2000-01-01.
        /// </summary>
        public Users()
        {
            // New users start active. The retrieval loops also set 'Y' explicitly because they
            // only load rows that are already active.
            isActive = 'Y';
            UserPassword = "";
            AUserPassword = "";
            LastDate = new DateTime(2000, 1, 1);
            // "-" matches the fallback that `retriveLastPlace` returns when no row is found.
            LastPlace = "-";
            UserPriv = "Admin";
            UserTen = "Admin";
            DefStore = "0";
            DefProject = "0";
            DefCurrency = "0";
            DefResource = "0";
            DefMoneyBox = "0";
            DefCheckInBox = "0";
            DefDiscountInBox = "0";
            DefCheckOutBox = "0";
            DefDiscountOutBox = "0";
            DefBuyBox = "0";
            DefSellBox = "0";
            DefCapitalAcc = "0";
            DefMExchAcc = "0";
            MinPriceList = "1";
            BankAcc = "0";
            ItemsRoot = "0";
        }

        /*METHODS*/
        #region Insert

        public bool insert()
        {
            try
            {
                // Inserts every column except `UserId`, so the database assigns the key. A second
                // statement is appended below so that one round trip both inserts the row and
                // returns the new key.
                MySQLClass.Localcmd.CommandText = " INSERT INTO users (UserString, UserPassword, AUserPassword, LastDate, LastPlace, UserPriv, UserTen,DefStore,DefProject,DefCurrency,DefResource,DefMoneyBox,DefCheckInBox,DefCheckOutBox,DefDiscountInBox,DefDiscountOutBox,DefBuyBox,DefSellBox,DefCapitalAcc,DefMExchAcc,MinPriceList,BankAcc,theCategoryID,ItemsRoot, isActive) VALUES (?UserString, ?UserPassword, ?AUserPassword, ?LastDate, ?LastPlace, ?UserPriv, ?UserTen,?DefStore,?DefProject,?DefCurrency,?DefResource,?DefMoneyBox,?DefCheckInBox,?DefCheckOutBox,?DefDiscountInBox,?DefDiscountOutBox,?DefBuyBox,?DefSellBox,?DefCapitalAcc,?DefMExchAcc,?MinPriceList,?BankAcc,?theCategoryID, ?ItemsRoot, ?isActive );"; ;
                // The shared command still carries parameters from whatever ran before, so they
                // are cleared before this statement's set is added.
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.Add("?UserString", MySqlDbType.VarChar).Value = UserString; MySQLClass.Localcmd.Parameters.Add("?UserPassword", MySqlDbType.VarChar).Value = UserPassword; MySQLClass.Localcmd.Parameters.Add("?AUserPassword", MySqlDbType.VarChar).Value = AUserPassword; MySQLClass.Localcmd.Parameters.Add("?LastDate", MySqlDbType.DateTime).Value = LastDate; MySQLClass.Localcmd.Parameters.Add("?LastPlace", MySqlDbType.VarChar).Value = LastPlace; MySQLClass.Localcmd.Parameters.Add("?UserPriv", MySqlDbType.VarChar).Value = UserPriv; MySQLClass.Localcmd.Parameters.Add("?UserTen", MySqlDbType.VarChar).Value = UserTen; MySQLClass.Localcmd.Parameters.Add("?DefStore", MySqlDbType.VarChar).Value = DefStore; MySQLClass.Localcmd.Parameters.Add("?DefProject", MySqlDbType.VarChar).Value = DefProject; MySQLClass.Localcmd.Parameters.Add("?DefCurrency", MySqlDbType.VarChar).Value = DefCurrency; MySQLClass.Localcmd.Parameters.Add("?DefResource", MySqlDbType.VarChar).Value = DefResource; MySQLClass.Localcmd.Parameters.Add("?DefMoneyBox", MySqlDbType.VarChar).Value = DefMoneyBox; MySQLClass.Localcmd.Parameters.Add("?DefCheckInBox", MySqlDbType.VarChar).Value = DefCheckInBox; MySQLClass.Localcmd.Parameters.Add("?DefCheckOutBox", MySqlDbType.VarChar).Value = DefCheckOutBox; MySQLClass.Localcmd.Parameters.Add("?DefDiscountInBox", MySqlDbType.VarChar).Value = DefDiscountInBox; MySQLClass.Localcmd.Parameters.Add("?DefDiscountOutBox", MySqlDbType.VarChar).Value = DefDiscountOutBox; MySQLClass.Localcmd.Parameters.Add("?DefBuyBox", MySqlDbType.VarChar).Value = DefBuyBox; MySQLClass.Localcmd.Parameters.Add("?DefSellBox", MySqlDbType.VarChar).Value = DefSellBox; MySQLClass.Localcmd.Parameters.Add("?DefCapitalAcc", MySqlDbType.VarChar).Value = DefCapitalAcc; MySQLClass.Localcmd.Parameters.Add("?DefMExchAcc", MySqlDbType.VarChar).Value = DefMExchAcc; MySQLClass.Localcmd.Parameters.Add("?MinPriceList", MySqlDbType.VarChar).Value = MinPriceList; MySQLClass.Localcmd.Parameters.Add("?BankAcc", MySqlDbType.VarChar).Value = BankAcc; MySQLClass.Localcmd.Parameters.Add("?theCategoryId", MySqlDbType.Int64).Value = theCategoryId; MySQLClass.Localcmd.Parameters.Add("?ItemsRoot", MySqlDbType.VarChar).Value = ItemsRoot; MySQLClass.Localcmd.Parameters.Add("?isActive", MySqlDbType.VarChar).Value = isActive;
                // `INSERT` returns no result set. `ExecuteScalar` therefore yields the value from
                // this appended `SELECT`, which is the auto-increment key just generated on this
                // connection.
                MySQLClass.Localcmd.CommandText += "SELECT LAST_INSERT_ID();";
                // Writes the generated key back into the object, so later `update` or `delete`
                // calls on the same instance hit the new row.
                UserId = Convert.ToInt32(MySQLClass.Localcmd.ExecuteScalar());
                return true;
            }
            catch (MySqlException) { }
            // Any `MySqlException`, such as a duplicate key or a lost connection, is swallowed and
            // reported only as `false`. `UserId` keeps its previous value in that case.
            return false;
        }

        /// <summary>
        /// Same insert as `insert`, but writes the caller's `UserId` as the key instead of letting
        /// the database choose one. It does not read back an id. A duplicate `UserId` raises a
        /// `MySqlException` and ends up as `false`.
        /// </summary>
        public bool SPInsert()
        {
            try
            {
                MySQLClass.Localcmd.CommandText = " INSERT INTO users (UserId,UserString, UserPassword, AUserPassword, LastDate, LastPlace, UserPriv, UserTen,DefStore,DefProject,DefCurrency,DefResource,DefMoneyBox,DefCheckInBox,DefCheckOutBox,DefDiscountInBox,DefDiscountOutBox,DefBuyBox,DefSellBox,DefCapitalAcc,DefMExchAcc,MinPriceList,BankAcc,theCategoryID,ItemsRoot, isActive) VALUES (?UserId,?UserString, ?UserPassword, ?AUserPassword, ?LastDate, ?LastPlace, ?UserPriv, ?UserTen,?DefStore,?DefProject,?DefCurrency,?DefResource,?DefMoneyBox,?DefCheckInBox,?DefCheckOutBox,?DefDiscountInBox,?DefDiscountOutBox,?DefBuyBox,?DefSellBox,?DefCapitalAcc,?DefMExchAcc,?MinPriceList,?BankAcc,?theCategoryID, ?ItemsRoot, ?isActive );"; ;
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.Add("?UserId", MySqlDbType.Int32).Value = UserId;MySQLClass.Localcmd.Parameters.Add("?UserString", MySqlDbType.VarChar).Value = UserString; MySQLClass.Localcmd.Parameters.Add("?UserPassword", MySqlDbType.VarChar).Value = UserPassword; MySQLClass.Localcmd.Parameters.Add("?AUserPassword", MySqlDbType.VarChar).Value = AUserPassword; MySQLClass.Localcmd.Parameters.Add("?LastDate", MySqlDbType.DateTime).Value = LastDate; MySQLClass.Localcmd.Parameters.Add("?LastPlace", MySqlDbType.VarChar).Value = LastPlace; MySQLClass.Localcmd.Parameters.Add("?UserPriv", MySqlDbType.VarChar).Value = UserPriv; MySQLClass.Localcmd.Parameters.Add("?UserTen", MySqlDbType.VarChar).Value = UserTen; MySQLClass.Localcmd.Parameters.Add("?DefStore", MySqlDbType.VarChar).Value = DefStore; MySQLClass.Localcmd.Parameters.Add("?DefProject", MySqlDbType.VarChar).Value = DefProject; MySQLClass.Localcmd.Parameters.Add("?DefCurrency", MySqlDbType.VarChar).Value = DefCurrency; MySQLClass.Localcmd.Parameters.Add("?DefResource", MySqlDbType.VarChar).Value = DefResource; MySQLClass.Localcmd.Parameters.Add("?DefMoneyBox", MySqlDbType.VarChar).Value = DefMoneyBox; MySQLClass.Localcmd.Parameters.Add("?DefCheckInBox", MySqlDbType.VarChar).Value = DefCheckInBox; MySQLClass.Localcmd.Parameters.Add("?DefCheckOutBox", MySqlDbType.VarChar).Value = DefCheckOutBox; MySQLClass.Localcmd.Parameters.Add("?DefDiscountInBox", MySqlDbType.VarChar).Value = DefDiscountInBox; MySQLClass.Localcmd.Parameters.Add("?DefDiscountOutBox", MySqlDbType.VarChar).Value = DefDiscountOutBox; MySQLClass.Localcmd.Parameters.Add("?DefBuyBox", MySqlDbType.VarChar).Value = DefBuyBox; MySQLClass.Localcmd.Parameters.Add("?DefSellBox", MySqlDbType.VarChar).Value = DefSellBox; MySQLClass.Localcmd.Parameters.Add("?DefCapitalAcc", MySqlDbType.VarChar).Value = DefCapitalAcc; MySQLClass.Localcmd.Parameters.Add("?DefMExchAcc", MySqlDbType.VarChar).Value = DefMExchAcc; MySQLClass.Localcmd.Parameters.Add("?MinPriceList", MySqlDbType.VarChar).Value = MinPriceList; MySQLClass.Localcmd.Parameters.Add("?BankAcc", MySqlDbType.VarChar).Value = BankAcc; MySQLClass.Localcmd.Parameters.Add("?theCategoryId", MySqlDbType.Int64).Value = theCategoryId; MySQLClass.Localcmd.Parameters.Add("?ItemsRoot", MySqlDbType.VarChar).Value = ItemsRoot; MySQLClass.Localcmd.Parameters.Add("?isActive", MySqlDbType.VarChar).Value = isActive;
                MySQLClass.Localcmd.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException) { }
            return false;
        }
        #endregion

        #region Update

        /// <summary>
        /// Updates only the identity, password, last-use, privilege, tenant and active columns for
        /// `UserId`. All default account fields, `MinPriceList`, `theCategoryId` and `ItemsRoot`
        /// keep their stored values.
        /// </summary>
        public bool SPUpdate()
        {
            try
            {
                MySQLClass.Localcmd.CommandText = " UPDATE users SET  UserString = ?UserString,  UserPassword = ?UserPassword, AUserPassword = ?AUserPassword, LastDate = ?LastDate, LastPlace = ?LastPlace, UserPriv = ?UserPriv, UserTen = ?UserTen, isActive = ?isActive  WHERE UserId = ?UserId;";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.Add("?UserId", MySqlDbType.VarChar).Value = UserId;MySQLClass.Localcmd.Parameters.Add("?UserString", MySqlDbType.VarChar).Value = UserString; MySQLClass.Localcmd.Parameters.Add("?UserPassword", MySqlDbType.VarChar).Value = UserPassword; MySQLClass.Localcmd.Parameters.Add("?AUserPassword", MySqlDbType.VarChar).Value = AUserPassword; MySQLClass.Localcmd.Parameters.Add("?LastDate", MySqlDbType.DateTime).Value = LastDate; MySQLClass.Localcmd.Parameters.Add("?LastPlace", MySqlDbType.VarChar).Value = LastPlace; MySQLClass.Localcmd.Parameters.Add("?UserPriv", MySqlDbType.VarChar).Value = UserPriv; MySQLClass.Localcmd.Parameters.Add("?UserTen", MySqlDbType.VarChar).Value = UserTen; MySQLClass.Localcmd.Parameters.Add("?isActive", MySqlDbType.VarChar).Value = isActive;
                MySQLClass.Localcmd.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException) { }
            return false;
        }

        /// <summary>
        /// Full-row update of every column except the key, matched on `UserId`. The optional
        /// command lets a caller run it on a command other than the shared `Localcmd`.
        /// </summary>
        public bool update(MySqlCommand cmdtemp = null)
        {
            // With no command passed in, this uses the same shared command as the rest of the
            // class. It therefore must not be called while a reader from that command is still
            // open.
            if (cmdtemp == null)
                cmdtemp = MySQLClass.Localcmd;
            try
            {
                // If no row has this `UserId`, the statement changes nothing but still returns
                // `true`, because the affected-row count is never checked.
                cmdtemp.CommandText = " UPDATE users SET  UserString = ?UserString,  UserPassword = ?UserPassword, AUserPassword = ?AUserPassword, LastDate = ?LastDate, LastPlace = ?LastPlace, UserPriv = ?UserPriv, UserTen = ?UserTen, DefStore = ?DefStore, DefProject = ?DefProject, DefCurrency = ?DefCurrency, DefResource = ?DefResource, DefMoneyBox = ?DefMoneyBox, DefCheckInBox = ?DefCheckInBox, DefCheckOutBox = ?DefCheckOutBox, DefDiscountInBox = ?DefDiscountInBox, DefDiscountOutBox = ?DefDiscountOutBox, DefBuyBox = ?DefBuyBox, DefSellBox = ?DefSellBox,  DefCapitalAcc = ?DefCapitalAcc, DefMExchAcc = ?DefMExchAcc,  MinPriceList = ?MinPriceList, theCategoryId = ?theCategoryId,  ItemsRoot = ?ItemsRoot,  BankAcc = ?BankAcc,  isActive = ?isActive  WHERE UserId = ?UserId;";
                cmdtemp.Parameters.Clear();
                cmdtemp.Parameters.Add("?UserId", MySqlDbType.VarChar).Value = UserId;cmdtemp.Parameters.Add("?UserString", MySqlDbType.VarChar).Value = UserString; cmdtemp.Parameters.Add("?UserPassword", MySqlDbType.VarChar).Value = UserPassword; cmdtemp.Parameters.Add("?AUserPassword", MySqlDbType.VarChar).Value = AUserPassword; cmdtemp.Parameters.Add("?LastDate", MySqlDbType.DateTime).Value = LastDate; cmdtemp.Parameters.Add("?LastPlace", MySqlDbType.VarChar).Value = LastPlace; cmdtemp.Parameters.Add("?UserPriv", MySqlDbType.VarChar).Value = UserPriv; cmdtemp.Parameters.Add("?UserTen", MySqlDbType.VarChar).Value = UserTen; cmdtemp.Parameters.Add("?DefStore", MySqlDbType.VarChar).Value = DefStore; cmdtemp.Parameters.Add("?DefProject", MySqlDbType.VarChar).Value = DefProject; cmdtemp.Parameters.Add("?DefCurrency", MySqlDbType.VarChar).Value = DefCurrency; cmdtemp.Parameters.Add("?DefResource", MySqlDbType.VarChar).Value = DefResource; cmdtemp.Parameters.Add("?DefMoneyBox", MySqlDbType.VarChar).Value = DefMoneyBox; cmdtemp.Parameters.Add("?DefCheckInBox", MySqlDbType.VarChar).Value = DefCheckInBox; cmdtemp.Parameters.Add("?DefCheckOutBox", MySqlDbType.VarChar).Value = DefCheckOutBox; cmdtemp.Parameters.Add("?DefDiscountInBox", MySqlDbType.VarChar).Value = DefDiscountInBox; cmdtemp.Parameters.Add("?DefDiscountOutBox", MySqlDbType.VarChar).Value = DefDiscountOutBox; cmdtemp.Parameters.Add("?DefBuyBox", MySqlDbType.VarChar).Value = DefBuyBox; cmdtemp.Parameters.Add("?DefSellBox", MySqlDbType.VarChar).Value = DefSellBox; cmdtemp.Parameters.Add("?DefCapitalAcc", MySqlDbType.VarChar).Value = DefCapitalAcc; cmdtemp.Parameters.Add("?DefMExchAcc", MySqlDbType.VarChar).Value = DefMExchAcc; cmdtemp.Parameters.Add("?MinPriceList", MySqlDbType.VarChar).Value = MinPriceList; cmdtemp.Parameters.Add("?BankAcc", MySqlDbType.VarChar).Value = BankAcc; cmdtemp.Parameters.Add("?theCategoryId", MySqlDbType.Int64).Value = theCategoryId; cmdtemp.Parameters.Add("?ItemsRoot", MySqlDbType.VarChar).Value = ItemsRoot; cmdtemp.Parameters.Add("?isActive", MySqlDbType.VarChar).Value = isActive;
                cmdtemp.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException) { }
            return false;
        }

        /// <summary>
        /// Replaces, across every user row, each default account or list value that currently
        /// equals this instance's value for that column. It then sets this instance's field to
        /// `AccountID`. Example: if this object has `DefMoneyBox` "12" and `AccountID` is "40",
        /// every row with `DefMoneyBox` '12' becomes '40', and `this.DefMoneyBox` becomes "40". The
        /// same step repeats for each following column.
        /// </summary>
        public bool UpdateAccountId(string AccountID)
        {
            try
            {
                // Both parameters are added once here. Each later step only reassigns `?OldID`'s
                // value and swaps the command text, while `?AccountID` stays bound throughout.
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("?AccountID", AccountID ?? "");
                // A null field is sent as the empty string, so that step matches rows whose column
                // is ''.
                MySQLClass.Localcmd.Parameters.AddWithValue("?OldID", DefMoneyBox ?? "");
                //-- Change DefMoneyBox
                MySQLClass.Localcmd.CommandText = "UPDATE users SET DefMoneyBox = ?AccountID WHERE DefMoneyBox = ?OldID ";
                MySQLClass.Localcmd.ExecuteNonQuery();
                // The in-memory field is changed only after its statement succeeds. If a later
                // statement throws, the earlier columns are already changed both in the database
                // and in this object, and the method returns `false`.
                DefMoneyBox = AccountID;
                //-- Change DefCheckInBox                 
                MySQLClass.Localcmd.Parameters["?OldID"].Value = DefCheckInBox ?? "";
                MySQLClass.Localcmd.CommandText = "UPDATE users SET DefCheckInBox = ?AccountID WHERE DefCheckInBox = ?OldID ";
                MySQLClass.Localcmd.ExecuteNonQuery();
                DefCheckInBox = AccountID;
                //-- Change DefCheckOutBox  
                MySQLClass.Localcmd.Parameters["?OldID"].Value = DefCheckOutBox ?? "";
                MySQLClass.Localcmd.CommandText = "UPDATE users SET DefCheckOutBox = ?AccountID WHERE DefCheckOutBox = ?OldID ";
                MySQLClass.Localcmd.ExecuteNonQuery();
                DefCheckOutBox = AccountID;
                //-- Change DefDiscountInBox  
                MySQLClass.Localcmd.Parameters["?OldID"].Value = DefDiscountInBox ?? "";
                MySQLClass.Localcmd.CommandText = "UPDATE users SET DefDiscountInBox = ?AccountID WHERE DefDiscountInBox = ?OldID ";
                MySQLClass.Localcmd.ExecuteNonQuery();
                DefDiscountInBox = AccountID;
                //-- Change DefDiscountOutBox  
                MySQLClass.Localcmd.Parameters["?OldID"].Value = DefDiscountOutBox ?? "";
                MySQLClass.Localcmd.CommandText = "UPDATE users SET DefDiscountOutBox = ?AccountID WHERE DefDiscountOutBox = ?OldID ";
                MySQLClass.Localcmd.ExecuteNonQuery();
                DefDiscountOutBox = AccountID;
                //-- Change DefBuyBox  
                MySQLClass.Localcmd.Parameters["?OldID"].Value = DefBuyBox ?? "";
                MySQLClass.Localcmd.CommandText = "UPDATE users SET DefBuyBox = ?AccountID WHERE DefBuyBox = ?OldID ";
                MySQLClass.Localcmd.ExecuteNonQuery();
                DefBuyBox = AccountID;
                //-- Change DefSellBox  
                MySQLClass.Localcmd.Parameters["?OldID"].Value = DefSellBox ?? "";
                MySQLClass.Localcmd.CommandText = "UPDATE users SET DefSellBox = ?AccountID WHERE DefSellBox = ?OldID ";
                MySQLClass.Localcmd.ExecuteNonQuery();
                DefSellBox = AccountID;
                //-- Change DefCapitalAcc  
                MySQLClass.Localcmd.Parameters["?OldID"].Value = DefCapitalAcc ?? "";
                MySQLClass.Localcmd.CommandText = "UPDATE users SET DefCapitalAcc = ?AccountID WHERE DefCapitalAcc = ?OldID ";
                MySQLClass.Localcmd.ExecuteNonQuery();
                DefCapitalAcc = AccountID;
                //-- Change DefMExchAcc  
                MySQLClass.Localcmd.Parameters["?OldID"].Value = DefMExchAcc ?? "";
                MySQLClass.Localcmd.CommandText = "UPDATE users SET DefMExchAcc = ?AccountID WHERE DefMExchAcc = ?OldID ";
                MySQLClass.Localcmd.ExecuteNonQuery();
                DefMExchAcc = AccountID;
                //-- Change MinPriceList  
                MySQLClass.Localcmd.Parameters["?OldID"].Value = MinPriceList ?? "";
                MySQLClass.Localcmd.CommandText = "UPDATE users SET MinPriceList = ?AccountID WHERE MinPriceList = ?OldID ";
                MySQLClass.Localcmd.ExecuteNonQuery();
                MinPriceList = AccountID;
                //-- Change BankAcc  
                MySQLClass.Localcmd.Parameters["?OldID"].Value = BankAcc ?? "";
                MySQLClass.Localcmd.CommandText = "UPDATE users SET BankAcc = ?AccountID WHERE BankAcc = ?OldID ";
                MySQLClass.Localcmd.ExecuteNonQuery();
                BankAcc = AccountID;
                // Each statement runs separately with no transaction in this method. Reaching here
                // means all ten updates ran without a `MySqlException`.
                return true;
            }
            catch (MySqlException) { }
            return false;
        }
        /// <summary>
        /// Writes this object's eleven default account values into every row of `users`, since the
        /// statement has no WHERE clause. Other columns are untouched.
        /// </summary>
        public bool updateAll()
        {
            try
            {
                MySQLClass.Localcmd.CommandText = "UPDATE users SET DefMoneyBox = ?DefMoneyBox, DefCheckInBox = ?DefCheckInBox, DefCheckOutBox = ?DefCheckOutBox, DefDiscountInBox = ?DefDiscountInBox, DefDiscountOutBox = ?DefDiscountOutBox, DefBuyBox = ?DefBuyBox, DefSellBox = ?DefSellBox, DefCapitalAcc = ?DefCapitalAcc, DefMExchAcc = ?DefMExchAcc, MinPriceList = ?MinPriceList,BankAcc = ?BankAcc ";
                MySQLClass.Localcmd.Parameters.Clear();
                // Null fields are written as '' rather than SQL NULL.
                MySQLClass.Localcmd.Parameters.AddWithValue("?DefMoneyBox", DefMoneyBox ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("?DefCheckInBox", DefCheckInBox ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("?DefCheckOutBox", DefCheckOutBox ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("?DefDiscountInBox", DefDiscountInBox ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("?DefDiscountOutBox", DefDiscountOutBox ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("?DefBuyBox", DefBuyBox ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("?DefSellBox", DefSellBox ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("?DefCapitalAcc", DefCapitalAcc ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("?DefMExchAcc", DefMExchAcc ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("?MinPriceList", MinPriceList ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("?BankAcc", BankAcc ?? "");
                MySQLClass.Localcmd.ExecuteNonQuery();

                return true;
            }
            catch (MySqlException) { }
            return false;
        }
        #endregion

        #region Delete

        /// <summary>
        /// Soft delete. Marks the row inactive instead of removing it, so list methods that filter
        /// on `isActive = 'Y'` stop returning it. `DeleteAll` is the method that removes rows.
        /// </summary>
        public bool delete()
        {
            try
            {
                // The flag is set as a literal in the SQL. The `?isActive` parameter added below
                // has no placeholder in this statement.
                MySQLClass.Localcmd.CommandText = " UPDATE users SET  isActive = 'N'  WHERE UserId = ?UserId;";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.Add("?UserId", MySqlDbType.Int32).Value = UserId;
                MySQLClass.Localcmd.Parameters.Add("?isActive", MySqlDbType.VarChar).Value = isActive;
                MySQLClass.Localcmd.ExecuteNonQuery();
                // Mirrors the database change in memory only after the statement succeeded.
                isActive = 'N';
                return true;
            }
            catch (MySqlException) { }
            return false;
        }

        #endregion

        #region Retrive
        /// <summary>
        /// Asynchronously loads every active user. When `all` is true, it first adds a placeholder
        /// entry with `UserId` 0 and a fixed label so a picker can offer a whole-list choice. Any
        /// exception makes it return `null` rather than a partial list.
        /// </summary>
        public static async Task<List<Users>> ExportUsers(bool all = false, MySqlCommand cmd1 = null)
        {
            // Uses the shared command unless the caller supplies another one.
            if (cmd1 == null)
                cmd1 = MySQLClass.Localcmd;
            List<Users> users = new List<Users>();

            DbDataReader Reader = null;
            try
            {
                // Parameters left on the command from earlier calls are not cleared here. This
                // query has no placeholders, so they are not bound.
                cmd1.CommandText = "SELECT * FROM users WHERE isActive = 'Y';";
                // Only opening the reader is awaited. The row loop below calls the synchronous
                // `Read`.
                Reader = await cmd1.ExecuteReaderAsync();
                // The placeholder is added after the query succeeds, so it always comes first in
                // the list, ahead of the database rows.
                if (all)
                {
                    Users s = new Users() { UserId = 0, UserString = "الكل" };
                    users.Add(s);
                }
                while (Reader.Read())
                {
                    // Each row starts from constructor defaults. A column read that yields null
                    // (through `as string`) overwrites the default with null.
                    Users x = new Users() { isActive = 'Y' };

                    x.UserId = Reader.GetInt32(Reader.GetOrdinal("UserId"));
                    x.UserString = Reader["UserString"] as string;
                    x.UserPassword = Reader["UserPassword"] as string;
                    x.AUserPassword = Reader["AUserPassword"] as string;
                    // A `LastDate` value that cannot be converted, for example a zero date, is
                    // skipped silently. The field then keeps the constructor's 2000-01-01.
                    try
                    {
                        x.LastDate = Reader.GetDateTime(Reader.GetOrdinal("LastDate"));
                    }
                    catch { }

                    // Read as a 32-bit integer and widened into the `long` property. A stored
                    // value outside the `int` range would throw, and the catch below would turn
                    // that into a `null` result.
                    x.theCategoryId = Reader.GetInt32(Reader.GetOrdinal("theCategoryId"));
                    x.LastPlace = Reader["LastPlace"] as string;
                    x.UserPriv = Reader["UserPriv"] as string;
                    x.UserTen = Reader["UserTen"] as string;
                    x.DefStore = Reader["DefStore"] as string;
                    x.DefProject = Reader["DefProject"] as string;
                    x.DefCurrency = Reader["DefCurrency"] as string;
                    x.DefResource = Reader["DefResource"] as string;
                    x.DefMoneyBox = Reader["DefMoneyBox"] as string;
                    x.DefCheckInBox = Reader["DefCheckInBox"] as string;
                    x.DefCheckOutBox = Reader["DefCheckOutBox"] as string;
                    x.DefDiscountInBox = Reader["DefDiscountInBox"] as string;
                    x.DefDiscountOutBox = Reader["DefDiscountOutBox"] as string;
                    x.DefBuyBox = Reader["DefBuyBox"] as string;
                    x.DefSellBox = Reader["DefSellBox"] as string;
                    x.DefCapitalAcc = Reader["DefCapitalAcc"] as string;
                    x.DefMExchAcc = Reader["DefMExchAcc"] as string;
                    x.MinPriceList = Reader["MinPriceList"] as string;
                    x.BankAcc = Reader["BankAcc"] as string;
                    x.ItemsRoot = Reader["ItemsRoot"] as string;
                    users.Add(x);
                }
                // Returning from inside `try` still runs the `finally` below, so the reader is
                // closed on success too.
                return users;
            }
            catch { }
            finally
            {
                // `Reader` stays null if the query itself failed, hence the check before closing.
                if (Reader != null)
                    Reader.Close();
            }
            // Reached only when an exception was caught.
            return null;
        }
        /// <summary>
        /// Synchronous counterpart of `ExportUsers` with the same filter, placeholder and mapping.
        /// On an exception it returns whatever rows were collected so far, not `null`. For example,
        /// a failure on the third row returns the first two, plus the placeholder when `all` is
        /// true.
        /// </summary>
        public static List<Users> AllUsers(bool all = false, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = MySQLClass.Localcmd;
            List<Users> users = new List<Users>();

            MySqlDataReader Reader = null;
            try
            {
                cmd1.CommandText = "SELECT * FROM users WHERE isActive = 'Y';";
                Reader = cmd1.ExecuteReader();
                if (all)
                {
                    Users s = new Users() { UserId = 0, UserString = "الكل" };
                    users.Add(s);
                }
                while (Reader.Read())
                {
                    Users x = new Users() { isActive = 'Y' };

                    x.UserId = Reader.GetInt32("UserId");
                    x.UserString = Reader["UserString"] as string;
                    x.UserPassword = Reader["UserPassword"] as string;
                    x.AUserPassword = Reader["AUserPassword"] as string;
                    try
                    {
                        x.LastDate = Reader.GetDateTime("LastDate");
                    }
                    catch { }

                    // The connector's name-based `GetInt32` overload is used here, where
                    // `ExportUsers` resolves the ordinal first.
                    x.theCategoryId = Reader.GetInt32("theCategoryId"); ;
                    x.LastPlace = Reader["LastPlace"] as string;
                    x.UserPriv = Reader["UserPriv"] as string;
                    x.UserTen = Reader["UserTen"] as string;
                    x.DefStore = Reader["DefStore"] as string;
                    x.DefProject = Reader["DefProject"] as string;
                    x.DefCurrency = Reader["DefCurrency"] as string;
                    x.DefResource = Reader["DefResource"] as string;
                    x.DefMoneyBox = Reader["DefMoneyBox"] as string;
                    x.DefCheckInBox = Reader["DefCheckInBox"] as string;
                    x.DefCheckOutBox = Reader["DefCheckOutBox"] as string;
                    x.DefDiscountInBox = Reader["DefDiscountInBox"] as string;
                    x.DefDiscountOutBox = Reader["DefDiscountOutBox"] as string;
                    x.DefBuyBox = Reader["DefBuyBox"] as string;
                    x.DefSellBox = Reader["DefSellBox"] as string;
                    x.DefCapitalAcc = Reader["DefCapitalAcc"] as string;
                    x.DefMExchAcc = Reader["DefMExchAcc"] as string;
                    x.MinPriceList = Reader["MinPriceList"] as string;
                    x.BankAcc = Reader["BankAcc"] as string;
                    x.ItemsRoot = Reader["ItemsRoot"] as string;
                    users.Add(x);
                }
            }
            catch { }
            finally
            {
                if (Reader != null)
                    Reader.Close();
            }
            // Never null. An empty list means no active users, or a failure before the first row.
            return users;
        }

        /// <summary>
        /// Loads a single row into this instance, matched either by numeric `UserId` or by
        /// `UserString` through the same parameter. Returns `false` when nothing matches or the row
        /// cannot be mapped.
        /// </summary>
        public bool retreiveUser(string ID_USER, MySqlCommand cmdtemp = null)
        {
            if (cmdtemp == null)
                cmdtemp = MySQLClass.Localcmd;

            // `LIMIT 1` means that if one row matches on id and another on name, whichever the
            // server returns first is used.
            cmdtemp.CommandText = "Select * FROM users WHERE UserId = ?ID_USER OR UserString = ?ID_USER LIMIT 1;";
            cmdtemp.Parameters.Clear();
            // A null argument is sent as '', which matches only a row whose `UserString` is empty.
            cmdtemp.Parameters.AddWithValue("?ID_USER", ID_USER ?? "");

            // The reader is opened outside the `try`, so a failing query propagates to the caller
            // instead of returning `false`. The `finally` covers only the reading part.
            MySqlDataReader Reader = cmdtemp.ExecuteReader();
            try
            {
                if (Reader.Read())
                {
                    // Mapping exceptions, such as a missing column, are caught below. Fields set
                    // before the failure remain changed on this object.
                    FillAccountValues(this, Reader);
                    return true;
                }
            }
            catch (Exception) { }
            finally { Reader.Close(); }
            // Reached when no row matched or mapping failed.
            return false;
        }

        /// <summary>
        /// Returns the `UserString` of the user whose id or name equals `ID_USER`, or "" when there
        /// is no match. As in `retreiveUser`, a query error escapes because `ExecuteReader` sits
        /// outside the `try`.
        /// </summary>
        public static string retriveUserString(string ID_USER)
        {

            MySQLClass.Localcmd.CommandText = "Select UserString FROM users WHERE UserId = ?ID_USER OR UserString = ?ID_USER LIMIT 1;";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("?ID_USER", ID_USER ?? "");

            MySqlDataReader Reader = MySQLClass.Localcmd.ExecuteReader();
            String result = "";
            try
            {
                if (Reader.Read())
                {
                    // Column 0 is the only selected column.
                    result = Reader.GetValue<string>(0);
                }
            }
            catch (Exception) { }
            finally { Reader.Close(); }
            // Stays "" when no row was read or the value could not be read.
            return result;
        }

        /// <summary>
        /// Looks up only by `UserId`, unlike `retriveUserString`, and returns that user's
        /// `DefDiscountInBox` or "" when none is found.
        /// </summary>
        public static string retriveDefDiscountInBox(string ID_USER)
        {

            MySQLClass.Localcmd.CommandText = "Select DefDiscountInBox FROM users WHERE UserId = ?ID_USER  LIMIT 1;";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("?ID_USER", ID_USER ?? "");

            MySqlDataReader Reader = MySQLClass.Localcmd.ExecuteReader();
            String result = "";
            try
            {
                if (Reader.Read())
                {
                    result = Reader.GetValue<string>(0);
                }
            }
            catch (Exception) { }
            finally { Reader.Close(); }
            return result;
        }

        /*DefMoneyBox*/

        public static string retriveDefMoneyBox(string ID_USER)
        {

            // Same pattern as `retriveDefDiscountInBox`, for `DefMoneyBox`. Returns "" for an
            // unknown id.
            MySQLClass.Localcmd.CommandText = "Select DefMoneyBox FROM users WHERE UserId = ?ID_USER  LIMIT 1;";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("?ID_USER", ID_USER ?? "");

            MySqlDataReader Reader = MySQLClass.Localcmd.ExecuteReader();
            String result = "";
            try
            {
                if (Reader.Read())
                {
                    result = Reader.GetValue<string>(0);
                }
            }
            catch (Exception) { }
            finally { Reader.Close(); }
            return result;
        }


        /// <summary>
        /// True when at least one user, active or not, has the given value as `DefMoneyBox`. It
        /// returns `false` both when there is no match and when the query fails.
        /// </summary>
        public static bool IsDefMoneyBox(string DefMoneyBox)
        {
            MySqlDataReader Reader = null;
            MySQLClass.Localcmd.CommandText = "Select DefMoneyBox FROM users WHERE DefMoneyBox = ?DefMoneyBox  LIMIT 1;";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("?DefMoneyBox", DefMoneyBox ?? "");
            try
            {
                Reader = MySQLClass.Localcmd.ExecuteReader();
                // `Read` returning true means at least one row matched. The `finally` closes the
                // reader before the value is returned.
                return Reader.Read();
            }
            catch (Exception) { }
            finally { if (Reader != null) Reader.Close(); }
            return false;
        }


        #endregion
        /// <summary>
        /// Returns the stored last place for a user id. It returns "-", the same value the
        /// constructor uses, when there is no row or any error occurs. Unlike the `retrive*`
        /// methods above, this one opens its reader inside the `try`.
        /// </summary>
        public static string retriveLastPlace(string ID_USER)
        {
            MySqlDataReader Reader = null;
            MySQLClass.Localcmd.CommandText = "Select lastplace FROM users WHERE UserId = ?ID_USER  LIMIT 1;";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("?ID_USER", ID_USER ?? "");
            try
            {
                Reader = MySQLClass.Localcmd.ExecuteReader();
                if (Reader.Read())
                {
                    return Reader.GetValue<string>(0);
                }
            }
            catch { }
            finally { if (Reader != null) Reader.Close(); }
            // Reached on no match or failure.
            return "-";
        }

        /// <summary>
        /// Reverse of `retriveUserString`: looks up by exact `UserString` only and returns the id
        /// as a string, or "" when there is no match.
        /// </summary>
        public static string retriveUserId(string USERString)
        {

            // The id is returned in its string form, so callers comparing it with `UserId` need to
            // parse it.
            MySQLClass.Localcmd.CommandText = "Select UserId FROM users WHERE UserString = ?USERString LIMIT 1;";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("?USERString", USERString ?? "");

            MySqlDataReader Reader = MySQLClass.Localcmd.ExecuteReader();
            String result = "";
            try
            {
                if (Reader.Read())
                {
                    result = Reader.GetValue<string>(0);
                }
            }
            catch (Exception) { }
            finally { Reader.Close(); }
            return result;
        }
        /// <summary>
        /// Counts rows whose user column equals `Uid` and whose password column equals `UPass`, and
        /// returns true if any row matched. Inactive users are not filtered out. The call is
        /// bracketed by two `Functions.LogLogin` entries.
        /// </summary>
        public static bool ValidateLogin(string Uid, string UPass, string UserMod, string PassMod = "userpassword")//UserMod = "string" or "id"
        {
            Functions.LogLogin("Start ", "LoginForm ValidateLogin User " + Uid);
            string Counter1 = "";
            try
            {
                // The column names are assembled from the arguments. `UserMod` "string" gives
                // `userstring`, and "id" gives `userid`. `PassMod` names the password column
                // directly, with `userpassword` as the default.
                MySQLClass.Localcmd.CommandText = "SELECT count(*) FROM users WHERE user" + UserMod.Trim() + " = ?Uid AND " + PassMod + " = ?UPass;";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("?Uid", Uid ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("?UPass", UPass ?? "");
                // `count(*)` comes back as a number and is converted to text here, then parsed
                // again below.
                Counter1 = Convert.ToString(MySQLClass.Localcmd.ExecuteScalar());
            }
            catch (MySqlException) { }
            int Con1 = 0;
            // If the query failed, `Counter1` is still "". `TryParse` then leaves `Con1` at 0 and
            // the method returns false.
            int.TryParse(Counter1, out Con1);
            Functions.LogLogin("End ", "LoginForm ValidateLogin User " + Uid);
            // A count of 2 or more, for duplicate name and password pairs, also counts as a valid
            // login.
            return Con1 > 0;
        }


        #region FillAccountValues
        /// <summary>
        /// Copies every column of the current reader row into `usr`. The reader must already be
        /// positioned on a row. It is used by `retreiveUser`, and a missing column throws to that
        /// caller's catch.
        /// </summary>
        private static void FillAccountValues(Users usr, MySqlDataReader Reader)
        {
            usr.UserId = Reader.GetInt32("UserId");

            // Read as a 64-bit value, matching the property's `long` type.
            usr.theCategoryId = Reader.GetInt64("theCategoryId"); ;        usr.UserString = Reader["UserString"] as string;
            usr.UserPassword = Reader["UserPassword"] as string;
            usr.AUserPassword = Reader["AUserPassword"] as string;
            // The value is read as `MySqlDateTime` rather than `DateTime`, so zero or invalid
            // dates in the table can be detected instead of throwing.
            MySql.Data.Types.MySqlDateTime dt = Reader.GetMySqlDateTime(Reader.GetOrdinal("LastDate"));
            // Example: a stored '0000-00-00 00:00:00' is not a valid `DateTime`, so `LastDate`
            // becomes `DateTime.MinValue`. A normal date converts directly.
            DateTime ActiveDate = dt.IsValidDateTime ? dt.GetDateTime() : DateTime.MinValue;
            usr.LastDate = ActiveDate;
            usr.LastPlace = Reader["LastPlace"] as string;
            usr.UserPriv = Reader["UserPriv"] as string;
            usr.UserTen = Reader["UserTen"] as string;
            usr.DefStore = Reader["DefStore"] as string;
            usr.DefProject = Reader["DefProject"] as string;
            usr.DefCurrency = Reader["DefCurrency"] as string;
            usr.DefResource = Reader["DefResource"] as string;
            usr.DefMoneyBox = Reader["DefMoneyBox"] as string;
            usr.DefCheckInBox = Reader["DefCheckInBox"] as string;
            usr.DefCheckOutBox = Reader["DefCheckOutBox"] as string;
            usr.DefDiscountInBox = Reader["DefDiscountInBox"] as string;
            usr.DefDiscountOutBox = Reader["DefDiscountOutBox"] as string;
            usr.DefBuyBox = Reader["DefBuyBox"] as string;
            usr.DefSellBox = Reader["DefSellBox"] as string;
            usr.DefCapitalAcc = Reader["DefCapitalAcc"] as string;
            usr.DefMExchAcc = Reader["DefMExchAcc"] as string;
            usr.MinPriceList = Reader["MinPriceList"] as string;
            usr.BankAcc = Reader["BankAcc"] as string;
            usr.ItemsRoot = Reader["ItemsRoot"] as string;
            // `isActive` is copied from the row here. The list methods instead assume 'Y' because
            // they filter on it.
            usr.isActive = Reader.GetChar(Reader.GetOrdinal("isActive"));
        }
        #endregion

        #region CheckExist
        /// <summary>
        /// Asks the server whether any row, active or not, has the given `UserId`. `EXISTS` yields
        /// 1 or 0, which is mapped to true or false.
        /// </summary>
        public static Boolean CheckExistUser(string UserId)
        {
            try
            {
                // `EXISTS` always returns exactly one row, so `HasRows` is true whenever the query
                // runs.
                MySQLClass.Localcmd.CommandText = "SELECT EXISTS(SELECT 1 FROM users WHERE UserId = ?UserId)";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("?UserId", UserId ?? "");
                MySqlDataReader Reader = MySQLClass.Localcmd.ExecuteReader();
                // The reader is closed inside this branch only.
                if (Reader.HasRows)
                {
                    Reader.Read();
                    int result = Reader.GetInt32(0);
                    Reader.Close();
                    if (result == 1) return true;
                    else return false;
                }
            }
            catch (MySqlException) { }
            // Reached when a `MySqlException` was caught.
            return false;
        }
        /// <summary>
        /// Reports whether any user row references `AccountID` in one of eight account columns.
        /// These are the money, check-in, check-out, discount-in, discount-out, buy and sell boxes
        /// and `BankAcc`. `DefCapitalAcc`, `DefMExchAcc` and `MinPriceList` are not checked here.
        /// </summary>
        public bool CheckExist(String AccountID)//Just To Know If It Is Really a Safe To delete An Account 
        {
            try
            {
                // `||` is MySQL's logical OR in the default SQL mode, so the inner query matches a
                // row if any listed column equals the id.
                MySQLClass.Localcmd.CommandText = "SELECT EXISTS(SELECT 1 FROM users WHERE DefMoneyBox = ?AccountID || DefCheckInBox = ?AccountID || DefCheckOutBox = ?AccountID || DefDiscountInBox = ?AccountID || DefDiscountOutBox = ?AccountID || DefBuyBox = ?AccountID || DefSellBox = ?AccountID || BankAcc = ?AccountID ) AS 'RESULT'";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("?AccountID", AccountID ?? "");
                MySqlDataReader Reader = MySQLClass.Localcmd.ExecuteReader();
                if (Reader.HasRows)
                {
                    Reader.Read();
                    int result = Reader.GetInt32(0);
                    Reader.Close();
                    if (result == 1) return true;
                    else return false;
                }
            }
            catch (MySqlException) { }
            return false;
        }
        #endregion
        #region Others

        /// <summary>
        /// Stores a value only on this instance. No database method in this class reads it.
        /// </summary>
        public void SetRepPasswd(String RepPasswd)
        {
            this.RepPasswd = RepPasswd;
        }

        /// <summary>
        /// Returns whatever was last passed to `SetRepPasswd`, or null if it was never set.
        /// </summary>
        public String GetRepPasswd()
        {
            return this.RepPasswd;
        }

        /// <summary>
        /// Stores a value only on this instance. No database method in this class reads it.
        /// </summary>
        public void SetCopyUserId(string CopyUserId)
        {
            this.CopyUserId = CopyUserId;
        }

        /// <summary>
        /// Returns whatever was last passed to `SetCopyUserId`, or null if it was never set.
        /// </summary>
        public String GetCopyUserId()
        {
            return this.CopyUserId;
        }

        /// <summary>
        /// Checks this instance's `UserString` and `UserPassword` against the table. It needs a
        /// matching row and then an exact string comparison in C#. Inactive rows are not excluded.
        /// </summary>
        public bool validate()
        {
            MySqlDataReader Reader = null;
            try
            {
                /*------------------------------------------------*/
                MySQLClass.Localcmd.CommandText =
                    "SELECT UserString,UserPassword FROM users WHERE UserString = ?User AND UserPassword = ?Pass" + " LIMIT 1;"
                    ;
                MySQLClass.Localcmd.Parameters.Clear();
                // Both values are bound as parameters, so the query sees them exactly as stored on
                // the object.
                MySQLClass.Localcmd.Parameters.Add("?User", MySqlDbType.VarChar).Value = UserString;
                MySQLClass.Localcmd.Parameters.Add("?Pass", MySqlDbType.VarChar).Value = UserPassword;
                Reader = MySQLClass.Localcmd.ExecuteReader();
                if (Reader.Read())
                {
                    // Both columns are read before the reader is closed, since nothing can be read
                    // from it after `Close`.
                    string User = Reader.GetValue<string>(0), Password = Reader.GetValue<string>(1);
                    Reader.Close();
                    // `string.Equals` is ordinal and case-sensitive. A row that the database
                    // matched under a case-insensitive collation, for example "Admin" against
                    // "admin", is rejected here.
                    if (User.Equals(UserString) && Password.Equals(UserPassword))
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch (MySqlException) { }
            Reader.Close();
            return false;
        }
        /// <summary>
        /// Static variant of `validate` that checks the given name against `AUserPassword` instead
        /// of `UserPassword`. It uses the same SQL match followed by an exact, case-sensitive C#
        /// comparison.
        /// </summary>
        public static bool Validate1(string user, string psswd)
        {
            MySqlDataReader Reader = null;
            try
            {
                // Uses the second password column, the same one that `insert` and `update` write
                // from `AUserPassword`.
                MySQLClass.Localcmd.CommandText =
                    "SELECT UserString,AUserPassword FROM users WHERE UserString = ?User AND AUserPassword = ?Pass" + " LIMIT 1;"
                    ;
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.Add("?User", MySqlDbType.VarChar).Value = user;
                MySQLClass.Localcmd.Parameters.Add("?Pass", MySqlDbType.VarChar).Value = psswd;
                Reader = MySQLClass.Localcmd.ExecuteReader();
                if (Reader.Read())
                {
                    string User = Reader.GetValue<string>(0), Password = Reader.GetValue<string>(1);
                    Reader.Close();
                    if (User.Equals(user) && Password.Equals(psswd))
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch (MySqlException) { }
            Reader.Close();
            return false;
        }

        /// <summary>
        /// Lists active users as id and name pairs, for example for a login picker. Unlike most
        /// readers here it has no catch, so a query failure reaches the caller after the `finally`
        /// closes the reader.
        /// </summary>
        public static List<KeyValuePair<Int32, string>> GetUsersForLogin()
        {
            List<KeyValuePair<Int32, string>> Users = new List<KeyValuePair<Int32, string>>();
            // `ifnull` turns a NULL `UserString` into '', so every pair has a non-null name.
            MySQLClass.Localcmd.CommandText = "Select userid,ifnull(userstring,'') from users where isactive ='Y' ;";
            MySqlDataReader Reader = null;
            try
            {
                Reader = MySQLClass.Localcmd.ExecuteReader();
                int id = 0;
                String val = "";
                while (Reader.Read())
                {
                    id = 0; val = "";
                    id = Reader.GetInt32(0);
                    // Each pair is built from one row and added in server order. The query has no
                    // ORDER BY.
                    val = Reader.GetValue<string>(1);
                    Users.Add(new KeyValuePair<Int32, string>(id, val));
                }
            }
            finally { if (Reader != null) Reader.Close(); }
            return Users;
        }

        /// <summary>
        /// Returns one column of every user row as strings, including inactive users. `str` is the
        /// column name, with `UserString` as the default.
        /// </summary>
        public static List<string> AllUserString(string str = "UserString")
        {
            List<string> lista = new List<string>();
            // The column name is placed directly into the SQL, so `str` must be a valid column or
            // expression of `users`. Otherwise `ExecuteReader` throws to the caller.
            MySQLClass.Localcmd.CommandText =
                    "Select " + str + " FROM  users";
            MySqlDataReader Reader = MySQLClass.Localcmd.ExecuteReader();
            while (Reader.Read())
            {
                lista.Add(Reader.GetValue<string>(0));
            }
            Reader.Close();
            return lista;
        }

        /// <summary>
        /// Maps each default store id to one user id. Because rows come ordered by `userid` and
        /// only the first key is kept, each store maps to its lowest user id. Example: rows (store
        /// 3, user 5), (3, 2) and (4, 7) give {3: 2, 4: 7}.
        /// </summary>
        public static Dictionary<long, int> AllStoresUsersDictionary()
        {
            MySqlDataReader Reader = null;
            Dictionary<long, int> Users = new Dictionary<long, int>();
            MySQLClass.Localcmd.CommandText =
                    "Select defstore,userid FROM users ORDER BY userid;";
            try
            {
                Reader = MySQLClass.Localcmd.ExecuteReader();
                while (Reader.Read())
                {
                    // Duplicate store ids are skipped instead of letting `Dictionary.Add` throw.
                    // `defstore` must be numeric text for `GetInt64` to read it.
                    if (!Users.ContainsKey(Reader.GetInt64(0)))
                        Users.Add(Reader.GetInt64(0), Reader.GetInt32(1));
                }
            }
            finally { if (Reader != null) Reader.Close(); }
            return Users;
        }

        #endregion
        #region Repair
        /// <summary>
        /// Looks for a table in schema `DbName` whose comment contains "crash". It repairs nothing
        /// itself. It returns true when such a table exists, false when none does, and true when
        /// the check throws.
        /// </summary>
        public static bool RepairCrashedTablesByDBName(string DbName)
        {
            MySqlDataReader Reader = null;
            try
            {
                // Runs on `MySQLClass.cmd2` rather than `Localcmd`.
                MySQLClass.cmd2.CommandText = "SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE table_schema = ?DbName AND TABLE_COMMENT LIKE '%crash%' limit 1;";
                MySQLClass.cmd2.Parameters.Clear();
                MySQLClass.cmd2.Parameters.AddWithValue("?DbName", DbName ?? "");
                Reader = MySQLClass.cmd2.ExecuteReader();
                // A single row is enough because of `limit 1`.
                if (Reader.Read())
                {
                    return true;
                }
                else return false;
            }
            catch { }
            finally { if (Reader != null) Reader.Close(); }
            // Reached only after an exception was caught, so a failed check reads as true.
            return true;
        }

        /// <summary>
        /// Builds one `REPAIR TABLE` statement per table in schema `LogStr` and runs them all in a
        /// single call on the given command. Any error is swallowed.
        /// </summary>
        public static void RepairTables(string LogStr, MySqlCommand cmd)
        {
            try
            {
                string result = "";
                // The server builds the statement text. For tables `a` and `b` the rows are
                // 'REPAIR TABLE a;' and 'REPAIR TABLE b;', and the loop below joins them into
                // "REPAIR TABLE a;REPAIR TABLE b;".
                cmd.CommandText =
                    " SELECT CONCAT('REPAIR TABLE ', table_name, ';')  FROM INFORMATION_SCHEMA.TABLES WHERE table_schema = ?LogStr;";
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("?LogStr", LogStr ?? "");
                MySqlDataReader Reader = cmd.ExecuteReader();
                while (Reader.Read())
                {
                    result += Reader.GetValue<string>(0);
                }
                // The reader must be closed before the same command runs the next statement on its
                // connection.
                Reader.Close();

                // If the schema has no tables, `result` is "" and executing it throws, which the
                // catch absorbs.
                cmd.CommandText = result;
                cmd.ExecuteNonQuery();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Serializes every user row, active or not, into one delimited string. Each row lists 26
        /// columns in the order of the SELECT, separated by `HelperVars.SEPD2`, and each row ends
        /// with `HelperVars.SEPR2`. Any error is swallowed, leaving whatever text was built so far.
        /// </summary>
        public static string AndroidUsersData(MySqlCommand cmd1)
        {
            MySqlDataReader Reader = null;
            string items = "";
            try
            {
                // The `if` calls replace empty passwords and an empty last place with a single
                // space, so those fields are never empty in the output. NULL values are not
                // replaced by these expressions.
                String Cmd = " SELECT userid,UserString, if(UserPassword != '',UserPassword,' '),if(AUserPassword != '', AUserPassword,' '), LastDate, if(LastPlace != '', LastPlace,' '), UserPriv, UserTen,DefStore,DefProject,DefCurrency,DefResource,DefMoneyBox,DefCheckInBox,DefCheckOutBox,DefDiscountInBox,DefDiscountOutBox,DefBuyBox,DefSellBox,DefCapitalAcc,DefMExchAcc,MinPriceList,BankAcc,theCategoryID,ItemsRoot, isActive  FROM users AS user  ORDER BY UserId;";
                // Uses the shared command when the caller passes none.
                if (cmd1 == null)
                {
                    MySQLClass.Localcmd.CommandText = Cmd;
                    Reader = MySQLClass.Localcmd.ExecuteReader();
                }
                else
                {
                    cmd1.CommandText = Cmd;
                    Reader = cmd1.ExecuteReader();
                }
                // The 26 columns are read by position, 0 to 25, so the SELECT list and this
                // concatenation must stay in the same order.
                while (Reader.Read())
                {


                    // Each row is appended to `items` by string concatenation, so the whole result
                    // is built in memory.
                    items +=
                        Reader.GetValue<string>(0) + HelperVars.SEPD2 +

                        Reader.GetValue<string>(1) + HelperVars.SEPD2 +

                        Reader.GetValue<string>(2) + HelperVars.SEPD2 +

                        Reader.GetValue<string>(3) + HelperVars.SEPD2 +

                        Reader.GetValue<string>(4) + HelperVars.SEPD2 +

                        Reader.GetValue<string>(5) + HelperVars.SEPD2 +

                        Reader.GetValue<string>(6) + HelperVars.SEPD2 +

                        Reader.GetValue<string>(7) + HelperVars.SEPD2 +

                        Reader.GetValue<string>(8) + HelperVars.SEPD2 +

                        Reader.GetValue<string>(9) + HelperVars.SEPD2 +

                        Reader.GetValue<string>(10) + HelperVars.SEPD2 +

                        Reader.GetValue<string>(11) + HelperVars.SEPD2 +

                        Reader.GetValue<string>(12) + HelperVars.SEPD2 +

                        Reader.GetValue<string>(13) + HelperVars.SEPD2 +

                        Reader.GetValue<string>(14) + HelperVars.SEPD2 +

                        Reader.GetValue<string>(15) + HelperVars.SEPD2 +

                        Reader.GetValue<string>(16) + HelperVars.SEPD2 +

                        Reader.GetValue<string>(17) + HelperVars.SEPD2 +

                        Reader.GetValue<string>(18) + HelperVars.SEPD2 +

                        Reader.GetValue<string>(19) + HelperVars.SEPD2 +

                        Reader.GetValue<string>(20) + HelperVars.SEPD2 +

                        Reader.GetValue<string>(21) + HelperVars.SEPD2 +

                        Reader.GetValue<string>(22) + HelperVars.SEPD2 +

                        Reader.GetValue<string>(23) + HelperVars.SEPD2 +

                        Reader.GetValue<string>(24) + HelperVars.SEPD2 +

                        Reader.GetValue<string>(25) +

                        HelperVars.SEPR2;
                }
                // Drops the last character of the built text. When no rows were read, the result
                // is a single space instead of "".
                if (!items.Equals("")) items = items.Substring(0, items.Length - 1); else items = " ";
            }
            catch
            {
            }
            finally { if (Reader != null) Reader.Close(); }
            return items;


        }
        #endregion

        /// <summary>
        /// Hard delete of every row in `users`, active or not, unlike the soft `delete`. Returns
        /// false only on a `MySqlException`.
        /// </summary>
        public static bool DeleteAll()
        {
            try
            {
                MySQLClass.Localcmd.CommandText =
                    "DELETE FROM users;"
                    ;
                MySQLClass.Localcmd.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException) { }
            return false;
        }

        //this one take two strings again static
        public static bool staticUpdateDefaultAccount(string newAccountID, string oldAccountID)
        {
            try
            {
                // Static form of the account re-pointing. Every user column equal to
                // `oldAccountID` becomes `newAccountID`, and the same is done for
                // `stores.defaccount`. Both ids come from the caller, and no instance is involved.
                MySQLClass.Localcmd.Parameters.Clear();
                // Both parameters are bound once and stay on the command for all eleven
                // statements. Only the command text changes between steps.
                MySQLClass.Localcmd.Parameters.AddWithValue("?newAccountID", newAccountID ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("?oldAccountID", oldAccountID ?? "");
                //-- Change DefMoneyBox
                MySQLClass.Localcmd.CommandText = "UPDATE users SET DefMoneyBox = ?newAccountID WHERE DefMoneyBox = ?oldAccountID ";
                MySQLClass.Localcmd.ExecuteNonQuery();
                //-- Change DefCheckInBox                 
                MySQLClass.Localcmd.CommandText = "UPDATE users SET DefCheckInBox = ?newAccountID WHERE DefCheckInBox = ?oldAccountID ";
                MySQLClass.Localcmd.ExecuteNonQuery();
                //-- Change DefCheckOutBox  
                MySQLClass.Localcmd.CommandText = "UPDATE users SET DefCheckOutBox = ?newAccountID WHERE DefCheckOutBox = ?oldAccountID ";
                MySQLClass.Localcmd.ExecuteNonQuery();
                //-- Change DefDiscountInBox  
                MySQLClass.Localcmd.CommandText = "UPDATE users SET DefDiscountInBox = ?newAccountID WHERE DefDiscountInBox = ?oldAccountID ";
                MySQLClass.Localcmd.ExecuteNonQuery();
                //-- Change DefDiscountOutBox  
                MySQLClass.Localcmd.CommandText = "UPDATE users SET DefDiscountOutBox = ?newAccountID WHERE DefDiscountOutBox = ?oldAccountID ";
                MySQLClass.Localcmd.ExecuteNonQuery();
                //-- Change DefBuyBox  
                MySQLClass.Localcmd.CommandText = "UPDATE users SET DefBuyBox = ?newAccountID WHERE DefBuyBox = ?oldAccountID ";
                MySQLClass.Localcmd.ExecuteNonQuery();
                //-- Change DefSellBox  
                MySQLClass.Localcmd.CommandText = "UPDATE users SET DefSellBox = ?newAccountID WHERE DefSellBox = ?oldAccountID ";
                MySQLClass.Localcmd.ExecuteNonQuery();
                //-- Change DefCapitalAcc  
                MySQLClass.Localcmd.CommandText = "UPDATE users SET DefCapitalAcc = ?newAccountID WHERE DefCapitalAcc = ?oldAccountID ";
                MySQLClass.Localcmd.ExecuteNonQuery();
                //-- Change DefMExchAcc  
                MySQLClass.Localcmd.CommandText = "UPDATE users SET DefMExchAcc = ?newAccountID WHERE DefMExchAcc = ?oldAccountID ";
                MySQLClass.Localcmd.ExecuteNonQuery();
                //-- Change MinPriceList  
                MySQLClass.Localcmd.CommandText = "UPDATE users SET MinPriceList = ?newAccountID WHERE MinPriceList = ?oldAccountID ";
                MySQLClass.Localcmd.ExecuteNonQuery();
                //-- Change BankAcc  
                MySQLClass.Localcmd.CommandText = "UPDATE users SET BankAcc = ?newAccountID WHERE BankAcc = ?oldAccountID ";
                MySQLClass.Localcmd.ExecuteNonQuery();
                //-- Change Stores
                MySQLClass.Localcmd.CommandText = "UPDATE stores SET defaccount = ?newAccountID WHERE defaccount = ?oldAccountID ";
                MySQLClass.Localcmd.ExecuteNonQuery();

                return true;
            }
            catch (MySqlException) { }
            return false;
        }

        /// <summary>
        /// Builds a JSON object string for each user whose `lastplace` differs from `key` repeated
        /// three times, keyed by the user id text. Every output row reports `LastPlace` as that
        /// tripled key. Example: key "A" skips rows whose lastplace is "AAA" and writes "AAA" as
        /// `LastPlace` in all the rest.
        /// </summary>
        public static Dictionary<string, string> GetUsers(string key, MySqlCommand cmd = null)
        {
            if (cmd == null)
                cmd = MySQLClass.Localcmd;
            var dic = new Dictionary<string, string>();
            // `SELECT *` is read by position below, from 0 to 25. The JSON field names assume the
            // table's column order matches that sequence.
            cmd.CommandText = "SELECT * from users WHERE lastplace != ?LastPlace Order BY userid;";
            cmd.Parameters.Clear();
            // The tripled key is built once here and rebuilt the same way in the JSON text.
            cmd.Parameters.AddWithValue("?LastPlace", key + key + key);
            MySqlDataReader Reader = null;
            string lastrow = "";
            try
            {
                Reader = cmd.ExecuteReader();
                while (Reader.Read())
                {
                    // Only the user string and the two password fields go through `Money.JsonEsc`.
                    // `UserId` is written without quotes, and every other value is inserted in
                    // quotes as read.
                    lastrow = "{" +
                        "\"UserId\":" + Reader.GetValue<string>(0) + "," +
                        "\"UserString\":\"" + Money.JsonEsc(Reader.GetValue<string>(1)) + "\"," +
                        "\"UserPassword\":\"" + Money.JsonEsc(Reader.GetValue<string>(2)) + "\"," +
                        "\"AUserPassword\":\"" + Money.JsonEsc(Reader.GetValue<string>(3)) + "\"," +
                        "\"LastDate\":\"" + Reader.GetDateTime(4).ToString("yyyy-MM-dd HH:mm:ss") + "\"," +
                        "\"LastPlace\":\"" + key + key + key + "\"," +
                        "\"UserPriv\":\"" + Reader.GetValue<string>(6) + "\"," +
                        "\"UserTen\":\"" + Reader.GetValue<string>(7) + "\"," +
                        "\"DefStore\":\"" + Reader.GetValue<string>(8) + "\"," +
                        "\"DefProject\":\"" + Reader.GetValue<string>(9) + "\"," +
                        "\"DefCurrency\":\"" + Reader.GetValue<string>(10) + "\"," +
                        "\"DefResource\":\"" + Reader.GetValue<string>(11) + "\"," +
                        "\"DefMoneyBox\":\"" + Reader.GetValue<string>(12) + "\"," +
                        "\"DefCheckInBox\":\"" + Reader.GetValue<string>(13) + "\"," +
                        "\"DefCheckOutBox\":\"" + Reader.GetValue<string>(14) + "\"," +
                        "\"DefDiscountInBox\":\"" + Reader.GetValue<string>(15) + "\"," +
                        "\"DefDiscountOutBox\":\"" + Reader.GetValue<string>(16) + "\"," +
                        "\"DefBuyBox\":\"" + Reader.GetValue<string>(17) + "\"," +
                        "\"DefSellBox\":\"" + Reader.GetValue<string>(18) + "\"," +
                        "\"DefCapitalAcc\":\"" + Reader.GetValue<string>(19) + "\"," +
                        "\"DefMExchAcc\":\"" + Reader.GetValue<string>(20) + "\"," +
                        "\"MinPriceList\":\"" + Reader.GetValue<string>(21) + "\"," +
                        "\"BankAcc\":\"" + Reader.GetValue<string>(22) + "\"," +
                        "\"theCategoryID\":\"" + Reader.GetValue<string>(23) + "\"," +
                        "\"ItemsRoot\":\"" + Reader.GetValue<string>(24) + "\"," +
                        "\"isActive\":\"" + Reader.GetValue<string>(25) + "\"}";

                    // `Dictionary.Add` throws on a repeated id. That exception ends the loop
                    // through the catch, so the rows collected up to then are returned.
                    dic.Add(Reader.GetValue<string>(0), lastrow);
                }

            }
            catch (Exception) { } finally { if (Reader != null)Reader.Close(); }
            // Empty when no row qualifies or the query failed.
            return dic;
        }
        /// <summary>
        /// Issues `REPAIR TABLE users` on the shared command and ignores any result or error. No
        /// status is reported to the caller.
        /// </summary>
        public static void Repair()
        {
            try
            {
                MySQLClass.Localcmd.CommandText = "REPAIR TABLE users;";
                MySQLClass.Localcmd.ExecuteNonQuery();
            }
            catch { }
        }

    }
}

/*
 * Maps one row of the MySQL users table to and from an object and runs the table's queries:
 * inserts, updates, soft and hard deletes, lookups, login checks, exports and table repair.
 * Instance methods send the object's properties as parameters. Static methods read rows into new
 * objects, lists, dictionaries or delimited and JSON text. Most methods reuse the shared command
 * MySQLClass.cmd1 and reset its CommandText and Parameters on each call. A MySql.Data connection
 * allows only one open reader at a time, so calls on that command must not overlap, and each
 * reader has to be closed before the next query runs. Most failures are caught and reported as
 * false, an empty value or a partial result rather than thrown.
 */
using System;
using MySql.Data.MySqlClient;
using MySql.Data.Types;
using GARDETIA.Classes.Database;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using GARDETIA.Style;
using System.Windows.Forms;
using GARDETIA.Global;

namespace GARDETIA.Classes
{
    /// <summary>
    /// Each instance holds one users row. The public properties line up one-to-one with the table
    /// columns written by insert and update and read back by FillAccountValues, ExportUsers and
    /// AllUsers.
    /// </summary>
    public class Users
    {

        /// <summary>
        /// Held in memory only, through SetRepPasswd and GetRepPasswd. No query in this class reads
        /// or writes it.
        /// </summary>
        private string RepPasswd;
        /// <summary>
        /// Held in memory only, through SetCopyUserId and GetCopyUserId. No query in this class
        /// reads or writes it.
        /// </summary>
        private string CopyUserId;

        /// <summary>
        /// Key of the row. insert sets it from LAST_INSERT_ID after a successful insert, SPInsert
        /// sends it explicitly, and update, SPUpdate and delete use it in their WHERE clause.
        /// </summary>
        public int UserId { get; set; }

        /// <summary>
        /// Login name. validate, Validate1 and retriveUserId match it exactly, and retreiveUser
        /// tests it against the same value it tests UserId against.
        /// </summary>
        public string UserString { get; set; }

        /// <summary>
        /// validate compares this value against the UserPassword column, both in SQL and again in
        /// C#.
        /// </summary>
        public string UserPassword { get; set; }
        /// <summary>
        /// Second password column. Validate1 checks it in place of UserPassword.
        /// </summary>
        public string AUserPassword { get; set; }
        /// <summary>
        /// The constructor sets 2000-01-01. FillAccountValues replaces a zero or invalid database
        /// date with DateTime.MinValue.
        /// </summary>
        public DateTime LastDate { get; set; }

        /// <summary>
        /// Defaults to "-", which is also what retriveLastPlace returns when no row is found.
        /// </summary>
        public string LastPlace { get; set; }

        /// <summary>
        /// UserPriv and UserTen both default to "Admin" for a freshly constructed user.
        /// </summary>
        public string UserPriv { get; set; }
        public string UserTen { get; set; }

        /// <summary>
        /// The Def* properties hold ids as strings, with "0" as the constructor default.
        /// UpdateAccountId and staticUpdateDefaultAccount rewrite most of them when an account id
        /// changes.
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
        /// Defaults to "1" rather than "0". UpdateAccountId and staticUpdateDefaultAccount treat it
        /// like the account columns and replace it when it equals the old id.
        /// </summary>
        public string MinPriceList { get; set; }
        public string BankAcc { get; set; }
        /// <summary>
        /// The constructor does not set it, so it starts at 0. insert and update send it as an
        /// unsigned 64-bit parameter.
        /// </summary>
        public long theCategoryId { get; set; }
        public string ItemsRoot { get; set; }
        /// <summary>
        /// 'Y' marks an active row and 'N' a soft-deleted one. delete sets 'N', and the list and
        /// login-list queries return only 'Y' rows.
        /// </summary>
        public char isActive { get; set; }

        #region Constructor
        /// <summary>
        /// These defaults are what insert writes unless the caller overrides them. The read methods
        /// replace them with the row's values, and a NULL string column becomes null rather than
        /// keeping the default.
        /// </summary>
        public Users()
        {
            isActive = 'Y';
            UserPassword = "";
            AUserPassword = "";
            // A fixed placeholder date, used so LastDate is never DateTime's default value on a
            // new object.
            LastDate = new DateTime(2000, 1, 1);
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
            // Every other id default is "0", but the price list starts at "1".
            MinPriceList = "1";
            BankAcc = "0";
            ItemsRoot = "0";

        }
        #endregion

        #region Functions
        /// <summary>
        /// Inserts a new row without UserId so the database assigns it, then stores the generated
        /// id in UserId. Returns true on success and false on a MySqlException; other exception
        /// types propagate to the caller.
        /// </summary>
        public Boolean insert()
        {
            try
            {
                // Both the INSERT and, later, a SELECT go into one command text, so the generated
                // id is read in the same round trip on the same connection.
                MySQLClass.cmd1.CommandText = " INSERT INTO users (UserString, UserPassword, AUserPassword, LastDate, LastPlace, UserPriv, UserTen,DefStore,DefProject,DefCurrency,DefResource,DefMoneyBox,DefCheckInBox,DefCheckOutBox,DefDiscountInBox,DefDiscountOutBox,DefBuyBox,DefSellBox,DefCapitalAcc,DefMExchAcc,MinPriceList,BankAcc,theCategoryID,ItemsRoot, isActive) VALUES (?UserString, ?UserPassword, ?AUserPassword, ?LastDate, ?LastPlace, ?UserPriv, ?UserTen,?DefStore,?DefProject,?DefCurrency,?DefResource,?DefMoneyBox,?DefCheckInBox,?DefCheckOutBox,?DefDiscountInBox,?DefDiscountOutBox,?DefBuyBox,?DefSellBox,?DefCapitalAcc,?DefMExchAcc,?MinPriceList,?BankAcc,?theCategoryID, ?ItemsRoot, ?isActive );";

                // cmd1 is shared, so the parameters left by the previous call must be removed
                // before these are added.
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add("?UserString", MySqlDbType.VarChar).Value = UserString;
                MySQLClass.cmd1.Parameters.Add("?UserPassword", MySqlDbType.VarChar).Value = UserPassword;
                MySQLClass.cmd1.Parameters.Add("?AUserPassword", MySqlDbType.VarChar).Value = AUserPassword;
                MySQLClass.cmd1.Parameters.Add("?LastDate", MySqlDbType.DateTime).Value = LastDate;
                MySQLClass.cmd1.Parameters.Add("?LastPlace", MySqlDbType.VarChar).Value = LastPlace;
                MySQLClass.cmd1.Parameters.Add("?UserPriv", MySqlDbType.VarChar).Value = UserPriv;
                MySQLClass.cmd1.Parameters.Add("?UserTen", MySqlDbType.VarChar).Value = UserTen;
                MySQLClass.cmd1.Parameters.Add("?DefStore", MySqlDbType.VarChar).Value = DefStore;
                MySQLClass.cmd1.Parameters.Add("?DefProject", MySqlDbType.VarChar).Value = DefProject;
                MySQLClass.cmd1.Parameters.Add("?DefCurrency", MySqlDbType.VarChar).Value = DefCurrency;
                MySQLClass.cmd1.Parameters.Add("?DefResource", MySqlDbType.VarChar).Value = DefResource;
                MySQLClass.cmd1.Parameters.Add("?DefMoneyBox", MySqlDbType.VarChar).Value = DefMoneyBox;
                MySQLClass.cmd1.Parameters.Add("?DefCheckInBox", MySqlDbType.VarChar).Value = DefCheckInBox;
                MySQLClass.cmd1.Parameters.Add("?DefCheckOutBox", MySqlDbType.VarChar).Value = DefCheckOutBox;
                MySQLClass.cmd1.Parameters.Add("?DefDiscountInBox", MySqlDbType.VarChar).Value = DefDiscountInBox;
                MySQLClass.cmd1.Parameters.Add("?DefDiscountOutBox", MySqlDbType.VarChar).Value = DefDiscountOutBox;
                MySQLClass.cmd1.Parameters.Add("?DefBuyBox", MySqlDbType.VarChar).Value = DefBuyBox;
                MySQLClass.cmd1.Parameters.Add("?DefSellBox", MySqlDbType.VarChar).Value = DefSellBox;
                MySQLClass.cmd1.Parameters.Add("?DefCapitalAcc", MySqlDbType.VarChar).Value = DefCapitalAcc;
                MySQLClass.cmd1.Parameters.Add("?DefMExchAcc", MySqlDbType.VarChar).Value = DefMExchAcc;
                MySQLClass.cmd1.Parameters.Add("?MinPriceList", MySqlDbType.VarChar).Value = MinPriceList;
                MySQLClass.cmd1.Parameters.Add("?BankAcc", MySqlDbType.VarChar).Value = BankAcc;
                // The parameter is named with "Id" while the SQL text uses "ID". The statement
                // only works if the provider matches parameter names regardless of case.
                MySQLClass.cmd1.Parameters.Add("?theCategoryId", MySqlDbType.UInt64).Value = theCategoryId;
                MySQLClass.cmd1.Parameters.Add("?ItemsRoot", MySqlDbType.VarChar).Value = ItemsRoot;
                // The char is sent as a VarChar parameter, so 'Y' is stored as the one-character
                // string "Y".
                MySQLClass.cmd1.Parameters.Add("?isActive", MySqlDbType.VarChar).Value = isActive;

                // The SELECT is appended after the parameters are added, so it runs as a second
                // statement in the same batch. The INSERT returns no result set, so ExecuteScalar
                // reads the SELECT's single value.
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                // LAST_INSERT_ID comes back as an unsigned 64-bit number. An id above
                // Int32.MaxValue makes Convert.ToInt32 throw an OverflowException, which the
                // MySqlException catch below does not handle.
                UserId = Convert.ToInt32(MySQLClass.cmd1.ExecuteScalar());

                return true;

            }
            catch (MySqlException)
            {

            }
            // Reached only after a MySqlException. UserId keeps its previous value in that case.
            return false;
        }

        /// <summary>
        /// Same insert as insert, but UserId is supplied by the caller. It fits copying rows
        /// between databases where the ids must stay the same.
        /// </summary>
        public Boolean SPInsert()
        {
            try
            {
                MySQLClass.cmd1.CommandText = " INSERT INTO users (UserId,UserString, UserPassword, AUserPassword, LastDate, LastPlace, UserPriv, UserTen,DefStore,DefProject,DefCurrency,DefResource,DefMoneyBox,DefCheckInBox,DefCheckOutBox,DefDiscountInBox,DefDiscountOutBox,DefBuyBox,DefSellBox,DefCapitalAcc,DefMExchAcc,MinPriceList,BankAcc,theCategoryID,ItemsRoot, isActive) VALUES (?UserId,?UserString, ?UserPassword, ?AUserPassword, ?LastDate, ?LastPlace, ?UserPriv, ?UserTen,?DefStore,?DefProject,?DefCurrency,?DefResource,?DefMoneyBox,?DefCheckInBox,?DefCheckOutBox,?DefDiscountInBox,?DefDiscountOutBox,?DefBuyBox,?DefSellBox,?DefCapitalAcc,?DefMExchAcc,?MinPriceList,?BankAcc,?theCategoryID, ?ItemsRoot, ?isActive );";

                MySQLClass.cmd1.Parameters.Clear();
                // A UserId that already exists in the table raises a MySqlException, so the method
                // returns false and no row is changed.
                MySQLClass.cmd1.Parameters.Add("?UserId", MySqlDbType.Int32).Value = UserId;
                MySQLClass.cmd1.Parameters.Add("?UserString", MySqlDbType.VarChar).Value = UserString;
                MySQLClass.cmd1.Parameters.Add("?UserPassword", MySqlDbType.VarChar).Value = UserPassword;
                MySQLClass.cmd1.Parameters.Add("?AUserPassword", MySqlDbType.VarChar).Value = AUserPassword;
                MySQLClass.cmd1.Parameters.Add("?LastDate", MySqlDbType.DateTime).Value = LastDate;
                MySQLClass.cmd1.Parameters.Add("?LastPlace", MySqlDbType.VarChar).Value = LastPlace;
                MySQLClass.cmd1.Parameters.Add("?UserPriv", MySqlDbType.VarChar).Value = UserPriv;
                MySQLClass.cmd1.Parameters.Add("?UserTen", MySqlDbType.VarChar).Value = UserTen;
                MySQLClass.cmd1.Parameters.Add("?DefStore", MySqlDbType.VarChar).Value = DefStore;
                MySQLClass.cmd1.Parameters.Add("?DefProject", MySqlDbType.VarChar).Value = DefProject;
                MySQLClass.cmd1.Parameters.Add("?DefCurrency", MySqlDbType.VarChar).Value = DefCurrency;
                MySQLClass.cmd1.Parameters.Add("?DefResource", MySqlDbType.VarChar).Value = DefResource;
                MySQLClass.cmd1.Parameters.Add("?DefMoneyBox", MySqlDbType.VarChar).Value = DefMoneyBox;
                MySQLClass.cmd1.Parameters.Add("?DefCheckInBox", MySqlDbType.VarChar).Value = DefCheckInBox;
                MySQLClass.cmd1.Parameters.Add("?DefCheckOutBox", MySqlDbType.VarChar).Value = DefCheckOutBox;
                MySQLClass.cmd1.Parameters.Add("?DefDiscountInBox", MySqlDbType.VarChar).Value = DefDiscountInBox;
                MySQLClass.cmd1.Parameters.Add("?DefDiscountOutBox", MySqlDbType.VarChar).Value = DefDiscountOutBox;
                MySQLClass.cmd1.Parameters.Add("?DefBuyBox", MySqlDbType.VarChar).Value = DefBuyBox;
                MySQLClass.cmd1.Parameters.Add("?DefSellBox", MySqlDbType.VarChar).Value = DefSellBox;
                MySQLClass.cmd1.Parameters.Add("?DefCapitalAcc", MySqlDbType.VarChar).Value = DefCapitalAcc;
                MySQLClass.cmd1.Parameters.Add("?DefMExchAcc", MySqlDbType.VarChar).Value = DefMExchAcc;
                MySQLClass.cmd1.Parameters.Add("?MinPriceList", MySqlDbType.VarChar).Value = MinPriceList;
                MySQLClass.cmd1.Parameters.Add("?BankAcc", MySqlDbType.VarChar).Value = BankAcc;
                MySQLClass.cmd1.Parameters.Add("?theCategoryId", MySqlDbType.UInt64).Value = theCategoryId;
                MySQLClass.cmd1.Parameters.Add("?ItemsRoot", MySqlDbType.VarChar).Value = ItemsRoot;
                MySQLClass.cmd1.Parameters.Add("?isActive", MySqlDbType.VarChar).Value = isActive;

                // No id is read back, because UserId was supplied by the caller.
                MySQLClass.cmd1.ExecuteNonQuery();

                return true;

            }
            catch (MySqlException)
            {

            }
            return false;
        }

        /// <summary>
        /// Updates only the login, password, date, place, privilege, tenant and active columns of
        /// the row with this UserId. The Def* columns, MinPriceList, BankAcc, theCategoryId and
        /// ItemsRoot stay as they are in the database.
        /// </summary>
        public Boolean SPUpdate()
        {

            try
            {
                MySQLClass.cmd1.CommandText = " UPDATE users SET " +
                " UserString = ?UserString, " +
                " UserPassword = ?UserPassword, " +
                " AUserPassword = ?AUserPassword, " +
                " LastDate = ?LastDate, " +
                " LastPlace = ?LastPlace, " +
                " UserPriv = ?UserPriv, " +
                " UserTen = ?UserTen, " +

                " isActive = ?isActive " +
                " WHERE UserId = ?UserId;";

                MySQLClass.cmd1.Parameters.Clear();

                // UserId is sent as VarChar here and compared against the UserId column.
                MySQLClass.cmd1.Parameters.Add("?UserId", MySqlDbType.VarChar).Value = UserId;
                MySQLClass.cmd1.Parameters.Add("?UserString", MySqlDbType.VarChar).Value = UserString;
                MySQLClass.cmd1.Parameters.Add("?UserPassword", MySqlDbType.VarChar).Value = UserPassword;
                MySQLClass.cmd1.Parameters.Add("?AUserPassword", MySqlDbType.VarChar).Value = AUserPassword;
                MySQLClass.cmd1.Parameters.Add("?LastDate", MySqlDbType.DateTime).Value = LastDate;
                MySQLClass.cmd1.Parameters.Add("?LastPlace", MySqlDbType.VarChar).Value = LastPlace;
                MySQLClass.cmd1.Parameters.Add("?UserPriv", MySqlDbType.VarChar).Value = UserPriv;
                MySQLClass.cmd1.Parameters.Add("?UserTen", MySqlDbType.VarChar).Value = UserTen;
                MySQLClass.cmd1.Parameters.Add("?isActive", MySqlDbType.VarChar).Value = isActive;

                // The affected-row count is not checked, so a UserId that matches no row still
                // returns true.
                MySQLClass.cmd1.ExecuteNonQuery();

                return true;
            }
            catch (MySqlException)
            {

            }
            return false;
        }

        /// <summary>
        /// Writes every column of this object to the row with this UserId. An optional command lets
        /// the caller run the update on another connection or transaction. Passing null uses the
        /// shared cmd1.
        /// </summary>
        public Boolean update(MySqlCommand cmdtemp = null)
        {
            // A null argument falls back to the shared command, and its text and parameters are
            // then overwritten.
            if (cmdtemp == null)
            {
                cmdtemp = MySQLClass.cmd1;
            }

            try
            {
                cmdtemp.CommandText = " UPDATE users SET " +
                " UserString = ?UserString, " +
                " UserPassword = ?UserPassword, " +
                " AUserPassword = ?AUserPassword, " +
                " LastDate = ?LastDate, " +
                " LastPlace = ?LastPlace, " +
                " UserPriv = ?UserPriv, " +
                " UserTen = ?UserTen, " +
                " DefStore = ?DefStore, " +
                " DefProject = ?DefProject, " +
                " DefCurrency = ?DefCurrency, " +
                " DefResource = ?DefResource, " +
                " DefMoneyBox = ?DefMoneyBox, " +
                " DefCheckInBox = ?DefCheckInBox, " +
                " DefCheckOutBox = ?DefCheckOutBox, " +
                " DefDiscountInBox = ?DefDiscountInBox, " +
                " DefDiscountOutBox = ?DefDiscountOutBox, " +
                " DefBuyBox = ?DefBuyBox, " +
                " DefSellBox = ?DefSellBox, " +
                " DefCapitalAcc = ?DefCapitalAcc, " +
                " DefMExchAcc = ?DefMExchAcc, " +
                " MinPriceList = ?MinPriceList, " +
                " theCategoryId = ?theCategoryId, " +
                " ItemsRoot = ?ItemsRoot, " +
                " BankAcc = ?BankAcc, " +
                " isActive = ?isActive " +
                " WHERE UserId = ?UserId;";

                // Clears whatever parameters the supplied command already carries, so callers must
                // not rely on them after this call.
                cmdtemp.Parameters.Clear();

                cmdtemp.Parameters.Add("?UserId", MySqlDbType.VarChar).Value = UserId;
                cmdtemp.Parameters.Add("?UserString", MySqlDbType.VarChar).Value = UserString;
                cmdtemp.Parameters.Add("?UserPassword", MySqlDbType.VarChar).Value = UserPassword;
                cmdtemp.Parameters.Add("?AUserPassword", MySqlDbType.VarChar).Value = AUserPassword;
                cmdtemp.Parameters.Add("?LastDate", MySqlDbType.DateTime).Value = LastDate;
                cmdtemp.Parameters.Add("?LastPlace", MySqlDbType.VarChar).Value = LastPlace;
                cmdtemp.Parameters.Add("?UserPriv", MySqlDbType.VarChar).Value = UserPriv;
                cmdtemp.Parameters.Add("?UserTen", MySqlDbType.VarChar).Value = UserTen;
                cmdtemp.Parameters.Add("?DefStore", MySqlDbType.VarChar).Value = DefStore;
                cmdtemp.Parameters.Add("?DefProject", MySqlDbType.VarChar).Value = DefProject;
                cmdtemp.Parameters.Add("?DefCurrency", MySqlDbType.VarChar).Value = DefCurrency;
                cmdtemp.Parameters.Add("?DefResource", MySqlDbType.VarChar).Value = DefResource;
                cmdtemp.Parameters.Add("?DefMoneyBox", MySqlDbType.VarChar).Value = DefMoneyBox;
                cmdtemp.Parameters.Add("?DefCheckInBox", MySqlDbType.VarChar).Value = DefCheckInBox;
                cmdtemp.Parameters.Add("?DefCheckOutBox", MySqlDbType.VarChar).Value = DefCheckOutBox;
                cmdtemp.Parameters.Add("?DefDiscountInBox", MySqlDbType.VarChar).Value = DefDiscountInBox;
                cmdtemp.Parameters.Add("?DefDiscountOutBox", MySqlDbType.VarChar).Value = DefDiscountOutBox;
                cmdtemp.Parameters.Add("?DefBuyBox", MySqlDbType.VarChar).Value = DefBuyBox;
                cmdtemp.Parameters.Add("?DefSellBox", MySqlDbType.VarChar).Value = DefSellBox;
                cmdtemp.Parameters.Add("?DefCapitalAcc", MySqlDbType.VarChar).Value = DefCapitalAcc;
                cmdtemp.Parameters.Add("?DefMExchAcc", MySqlDbType.VarChar).Value = DefMExchAcc;
                cmdtemp.Parameters.Add("?MinPriceList", MySqlDbType.VarChar).Value = MinPriceList;
                cmdtemp.Parameters.Add("?BankAcc", MySqlDbType.VarChar).Value = BankAcc;
                cmdtemp.Parameters.Add("?theCategoryId", MySqlDbType.UInt64).Value = theCategoryId;
                cmdtemp.Parameters.Add("?ItemsRoot", MySqlDbType.VarChar).Value = ItemsRoot;
                cmdtemp.Parameters.Add("?isActive", MySqlDbType.VarChar).Value = isActive;

                // As in SPUpdate, zero matched rows still return true. Only a MySqlException
                // yields false.
                cmdtemp.ExecuteNonQuery();

                return true;
            }
            catch (MySqlException)
            {

            }
            return false;
        }

        /// <summary>
        /// Replaces this object's current default ids with AccountID on every users row that holds
        /// the same old value, column by column, and updates this object's fields to match.
        /// Example: if DefBuyBox is "40" and AccountID is "55", every row with DefBuyBox "40"
        /// becomes "55", and so does this DefBuyBox.
        /// </summary>
        public Boolean UpdateAccountId(string AccountID)
        {
            try
            {
                // ?AccountID stays the same for all eleven statements. ?OldAccountID is declared
                // without a value and filled before each statement.
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add("?AccountID", MySqlDbType.VarChar).Value = AccountID;
                MySQLClass.cmd1.Parameters.Add("?OldAccountID", MySqlDbType.VarChar);

                // The WHERE tests only the column value, not UserId, so other users sharing the
                // old id are changed too.
                MySQLClass.cmd1.CommandText = "UPDATE users SET DefMoneyBox = ?AccountID WHERE DefMoneyBox = ?OldAccountID ";
                // The old value is read from the field before the field is overwritten two lines
                // below. Swapping that order would make the WHERE look for the new id.
                MySQLClass.cmd1.Parameters["?OldAccountID"].Value = DefMoneyBox;
                MySQLClass.cmd1.ExecuteNonQuery();
                // The in-memory field follows the database only after the statement has succeeded.
                DefMoneyBox = AccountID;

                // The same three steps repeat for each column: set the SQL, bind the old value
                // from this object, then overwrite the field.
                MySQLClass.cmd1.CommandText = "UPDATE users SET DefCheckInBox = ?AccountID WHERE DefCheckInBox = ?OldAccountID ";
                MySQLClass.cmd1.Parameters["?OldAccountID"].Value = DefCheckInBox;
                MySQLClass.cmd1.ExecuteNonQuery();
                DefCheckInBox = AccountID;

                MySQLClass.cmd1.CommandText = "UPDATE users SET DefCheckOutBox = ?AccountID WHERE DefCheckOutBox = ?OldAccountID ";
                MySQLClass.cmd1.Parameters["?OldAccountID"].Value = DefCheckOutBox;
                MySQLClass.cmd1.ExecuteNonQuery();
                DefCheckOutBox = AccountID;

                MySQLClass.cmd1.CommandText = "UPDATE users SET DefDiscountInBox = ?AccountID WHERE DefDiscountInBox = ?OldAccountID ";
                MySQLClass.cmd1.Parameters["?OldAccountID"].Value = DefDiscountInBox;
                MySQLClass.cmd1.ExecuteNonQuery();
                DefDiscountInBox = AccountID;

                MySQLClass.cmd1.CommandText = "UPDATE users SET DefDiscountOutBox = ?AccountID WHERE DefDiscountOutBox = ?OldAccountID ";
                MySQLClass.cmd1.Parameters["?OldAccountID"].Value = DefDiscountOutBox;
                MySQLClass.cmd1.ExecuteNonQuery();
                DefDiscountOutBox = AccountID;

                MySQLClass.cmd1.CommandText = "UPDATE users SET DefBuyBox = ?AccountID WHERE DefBuyBox = ?OldAccountID ";
                MySQLClass.cmd1.Parameters["?OldAccountID"].Value = DefBuyBox;
                MySQLClass.cmd1.ExecuteNonQuery();
                DefBuyBox = AccountID;

                MySQLClass.cmd1.CommandText = "UPDATE users SET DefSellBox = ?AccountID WHERE DefSellBox = ?OldAccountID ";
                MySQLClass.cmd1.Parameters["?OldAccountID"].Value = DefSellBox;
                MySQLClass.cmd1.ExecuteNonQuery();
                DefSellBox = AccountID;

                MySQLClass.cmd1.CommandText = "UPDATE users SET DefCapitalAcc = ?AccountID WHERE DefCapitalAcc = ?OldAccountID ";
                MySQLClass.cmd1.Parameters["?OldAccountID"].Value = DefCapitalAcc;
                MySQLClass.cmd1.ExecuteNonQuery();
                DefCapitalAcc = AccountID;

                MySQLClass.cmd1.CommandText = "UPDATE users SET DefMExchAcc = ?AccountID WHERE DefMExchAcc = ?OldAccountID ";
                MySQLClass.cmd1.Parameters["?OldAccountID"].Value = DefMExchAcc;
                MySQLClass.cmd1.ExecuteNonQuery();
                DefMExchAcc = AccountID;

                // MinPriceList goes through the same old-to-new replacement as the account
                // columns.
                MySQLClass.cmd1.CommandText = "UPDATE users SET MinPriceList = ?AccountID WHERE MinPriceList = ?OldAccountID ";
                MySQLClass.cmd1.Parameters["?OldAccountID"].Value = MinPriceList;
                MySQLClass.cmd1.ExecuteNonQuery();
                MinPriceList = AccountID;

                MySQLClass.cmd1.CommandText = "UPDATE users SET BankAcc = ?AccountID WHERE BankAcc = ?OldAccountID ";
                MySQLClass.cmd1.Parameters["?OldAccountID"].Value = BankAcc;
                MySQLClass.cmd1.ExecuteNonQuery();
                BankAcc = AccountID;

                // No transaction is used in this method, so the statements take effect one by one.
                return true;

            }
            catch (MySqlException)
            {

            }
            // A MySqlException part way through leaves the earlier columns already changed, both
            // in the table and in this object, while the later ones keep their old values.
            return false;
        }

        /// <summary>
        /// Copies this object's eleven default-account and price-list values onto every users row.
        /// The statement has no WHERE clause, so all users end up with the same defaults.
        /// </summary>
        public Boolean updateAll()
        {
            try
            {
                // DefStore, DefProject, DefCurrency, DefResource and theCategoryId are not part of
                // this statement and keep their per-user values.
                MySQLClass.cmd1.CommandText = "UPDATE users SET DefMoneyBox = ?DefMoneyBox, DefCheckInBox = ?DefCheckInBox, DefCheckOutBox = ?DefCheckOutBox, DefDiscountInBox = ?DefDiscountInBox, DefDiscountOutBox = ?DefDiscountOutBox, DefBuyBox = ?DefBuyBox, DefSellBox = ?DefSellBox, DefCapitalAcc = ?DefCapitalAcc, DefMExchAcc = ?DefMExchAcc, MinPriceList = ?MinPriceList,BankAcc = ?BankAcc ";

                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add("?DefMoneyBox", MySqlDbType.VarChar).Value = DefMoneyBox;
                MySQLClass.cmd1.Parameters.Add("?DefCheckInBox", MySqlDbType.VarChar).Value = DefCheckInBox;
                MySQLClass.cmd1.Parameters.Add("?DefCheckOutBox", MySqlDbType.VarChar).Value = DefCheckOutBox;
                MySQLClass.cmd1.Parameters.Add("?DefDiscountInBox", MySqlDbType.VarChar).Value = DefDiscountInBox;
                MySQLClass.cmd1.Parameters.Add("?DefDiscountOutBox", MySqlDbType.VarChar).Value = DefDiscountOutBox;
                MySQLClass.cmd1.Parameters.Add("?DefBuyBox", MySqlDbType.VarChar).Value = DefBuyBox;
                MySQLClass.cmd1.Parameters.Add("?DefSellBox", MySqlDbType.VarChar).Value = DefSellBox;
                MySQLClass.cmd1.Parameters.Add("?DefCapitalAcc", MySqlDbType.VarChar).Value = DefCapitalAcc;
                MySQLClass.cmd1.Parameters.Add("?DefMExchAcc", MySqlDbType.VarChar).Value = DefMExchAcc;
                MySQLClass.cmd1.Parameters.Add("?MinPriceList", MySqlDbType.VarChar).Value = MinPriceList;
                MySQLClass.cmd1.Parameters.Add("?BankAcc", MySqlDbType.VarChar).Value = BankAcc;

                MySQLClass.cmd1.ExecuteNonQuery();

                return true;

            }
            catch (MySqlException)
            {

            }
            return false;
        }

        /// <summary>
        /// Soft delete: marks the row with this UserId as inactive instead of removing it. The list
        /// queries filter on isActive, so the user drops out of them while the row stays.
        /// </summary>
        public Boolean delete()
        {
            try
            {
                // The 'N' is written as a literal in the SQL.
                MySQLClass.cmd1.CommandText = " UPDATE users SET " +
                " isActive = 'N' " +
                " WHERE UserId = ?UserId;";

                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add("?UserId", MySqlDbType.Int32).Value = UserId;
                MySQLClass.cmd1.Parameters.Add("?isActive", MySqlDbType.VarChar).Value = isActive;

                MySQLClass.cmd1.ExecuteNonQuery();
                // The object is marked inactive only after the statement succeeds, so on failure
                // it still reads 'Y'.
                isActive = 'N';
                return true;

            }
            catch (MySqlException)
            {

            }
            return false;
        }

        /// <summary>
        /// Asynchronously loads every active user into a list. If all is true, a placeholder entry
        /// with UserId 0 and a fixed label comes first, for use as an "every user" choice. Returns
        /// null if anything fails.
        /// </summary>
        public static async Task<List<Users>> ExportUsers(bool all = false,MySqlCommand cmd1 = null)
        {
            // Without a command argument, the shared cmd1 is used. Its current parameters are not
            // cleared, but the query text has none.
            if (cmd1 == null)
            {
                cmd1 = MySQLClass.cmd1;
            }
            List<Users> users = new List<Users>();
            DbDataReader Reader = null;

            try
            {
                // Inactive rows are excluded, so soft-deleted users never appear here.
                cmd1.CommandText = "SELECT * FROM users WHERE isActive = 'Y';";
              

                Reader = await cmd1.ExecuteReaderAsync();
                // The placeholder is added only after the query has executed, so a failing query
                // leaves no list at all.
                if (all)
                {
                    Users e = new Users();
                    e.UserId = 0;
                    e.UserString = "الكل";
                    users.Add(e);
                }
                // Rows are read one after another with the synchronous Read on the reader that was
                // opened asynchronously.
                while (Reader.Read())
                {
                    Users e = new Users();
                    // Matches the WHERE filter above, so every loaded row is set to active without
                    // reading the column.
                    e.isActive = 'Y';
                    e.UserId = Reader.GetInt32(Reader.GetOrdinal("UserId"))!;
                    // A NULL column yields null here, and the null coalescing still gives null.
                    // The constructor default is therefore replaced by null, not kept.
                    e.UserString = Reader["UserString"] as string ?? default(string)!;
                    e.UserPassword = Reader["UserPassword"] as string ?? default(string)!;
                    e.AUserPassword = Reader["AUserPassword"] as string ?? default(string)!;

                    // A LastDate that cannot be read as a DateTime is ignored. The object then
                    // keeps the constructor default of 2000-01-01.
                    try
                    {
                        e.LastDate = Reader.GetDateTime(Reader.GetOrdinal("LastDate"))!;
                    }
                    catch { }

                    // theCategoryId is read as a 32-bit value here and widened to long, whereas
                    // FillAccountValues reads it as 64-bit.
                    e.theCategoryId = Reader.GetInt32(Reader.GetOrdinal("theCategoryId"))!;
                    e.LastPlace = Reader["LastPlace"] as string ?? default(string)!;
                    e.UserPriv = Reader["UserPriv"] as string ?? default(string)!;
                    e.UserTen = Reader["UserTen"] as string ?? default(string)!;
                    e.DefStore = Reader["DefStore"] as string ?? default(string)!;
                    e.DefProject = Reader["DefProject"] as string ?? default(string)!;
                    e.DefCurrency = Reader["DefCurrency"] as string ?? default(string)!;
                    e.DefResource = Reader["DefResource"] as string ?? default(string)!;
                    e.DefMoneyBox = Reader["DefMoneyBox"] as string ?? default(string)!;
                    e.DefCheckInBox = Reader["DefCheckInBox"] as string ?? default(string)!;
                    e.DefCheckOutBox = Reader["DefCheckOutBox"] as string ?? default(string)!;
                    e.DefDiscountInBox = Reader["DefDiscountInBox"] as string ?? default(string)!;
                    e.DefDiscountOutBox = Reader["DefDiscountOutBox"] as string ?? default(string)!;
                    e.DefBuyBox = Reader["DefBuyBox"] as string ?? default(string)!;
                    e.DefSellBox = Reader["DefSellBox"] as string ?? default(string)!;
                    e.DefCapitalAcc = Reader["DefCapitalAcc"] as string ?? default(string)!;
                    e.DefMExchAcc = Reader["DefMExchAcc"] as string ?? default(string)!;
                    e.MinPriceList = Reader["MinPriceList"] as string ?? default(string)!;
                    e.BankAcc = Reader["BankAcc"] as string ?? default(string)!;
                    e.ItemsRoot = Reader["ItemsRoot"] as string ?? default(string)!;
                    users.Add(e);
                }
                // The list is returned from inside the try; the finally block still closes the
                // reader before control leaves.
                return users;
            }
            catch { }
            finally
            {
                // Reader is null when ExecuteReaderAsync failed, so the check prevents a second
                // exception in the finally block.
                if (Reader != null)
                {
                    Reader.Close();
                }
            }

            // Reached only after an exception. The caller gets null rather than the rows read
            // before the failure.
            return null!;
        }

        /// <summary>
        /// Synchronous counterpart of ExportUsers, with the same filter, placeholder and column
        /// mapping. The only difference is on failure: it returns the rows gathered so far instead
        /// of null.
        /// </summary>
        public static List<Users> AllUsers(bool all = false , MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
            {
                cmd1 = MySQLClass.cmd1;
            }
            List<Users> users = new List<Users>();
            MySqlDataReader Reader = null;

            try
            {
                cmd1.CommandText = "SELECT * FROM users WHERE isActive = 'Y';";
                // ExecuteReader throwing here is caught below, and the method returns an empty
                // list.
                Reader = cmd1.ExecuteReader();
                if (all)
                {
                    Users e = new Users();
                    e.UserId = 0;
                    e.UserString = "الكل";
                    users.Add(e);
                }
                while (Reader.Read())
                {
                    Users e = new Users();
                    e.isActive = 'Y';

                    e.UserId = Reader.GetInt32(Reader.GetOrdinal("UserId"))!;

                    e.UserString = Reader["UserString"] as string ?? default(string)!;
                    e.UserPassword = Reader["UserPassword"] as string ?? default(string)!;
                    e.AUserPassword = Reader["AUserPassword"] as string ?? default(string)!;

                    try
                    {
                        e.LastDate = Reader.GetDateTime(Reader.GetOrdinal("LastDate"))!;
                    }
                    catch { }

                    e.theCategoryId = Reader.GetInt32(Reader.GetOrdinal("theCategoryId"))!;
                    e.LastPlace = Reader["LastPlace"] as string ?? default(string)!;
                    e.UserPriv = Reader["UserPriv"] as string ?? default(string)!;
                    e.UserTen = Reader["UserTen"] as string ?? default(string)!;
                    e.DefStore = Reader["DefStore"] as string ?? default(string)!;
                    e.DefProject = Reader["DefProject"] as string ?? default(string)!;
                    e.DefCurrency = Reader["DefCurrency"] as string ?? default(string)!;
                    e.DefResource = Reader["DefResource"] as string ?? default(string)!;
                    e.DefMoneyBox = Reader["DefMoneyBox"] as string ?? default(string)!;
                    e.DefCheckInBox = Reader["DefCheckInBox"] as string ?? default(string)!;
                    e.DefCheckOutBox = Reader["DefCheckOutBox"] as string ?? default(string)!;
                    e.DefDiscountInBox = Reader["DefDiscountInBox"] as string ?? default(string)!;
                    e.DefDiscountOutBox = Reader["DefDiscountOutBox"] as string ?? default(string)!;
                    e.DefBuyBox = Reader["DefBuyBox"] as string ?? default(string)!;
                    e.DefSellBox = Reader["DefSellBox"] as string ?? default(string)!;
                    e.DefCapitalAcc = Reader["DefCapitalAcc"] as string ?? default(string)!;
                    e.DefMExchAcc = Reader["DefMExchAcc"] as string ?? default(string)!;
                    e.MinPriceList = Reader["MinPriceList"] as string ?? default(string)!;
                    e.BankAcc = Reader["BankAcc"] as string ?? default(string)!;
                    e.ItemsRoot = Reader["ItemsRoot"] as string ?? default(string)!;
                    users.Add(e);
                }
                // Normal path. The finally block closes the reader before the list reaches the
                // caller.
                return users;
            }
            catch { }
            finally
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
            }

            // After a failure this is the partial list. It may hold only the placeholder, or be
            // empty.
            return users;
        }

        /// <summary>
        /// Loads one user by id or by login name into this object and returns true if a row was
        /// found. The optional command works as in update.
        /// </summary>
        public Boolean retreiveUser(string ID_USER, MySqlCommand cmdtemp = null)
        {
            if (cmdtemp == null)
            {
                cmdtemp = MySQLClass.cmd1;
            }

            // One VarChar parameter is compared with both columns. "7" matches UserId 7 and also a
            // user whose login is "7". With LIMIT 1 and no ORDER BY, the server decides which of
            // those rows is used.
            cmdtemp.CommandText = "Select * FROM users WHERE UserId = ?ID_USER OR UserString = ?ID_USER LIMIT 1;";
            cmdtemp.Parameters.Clear();
            cmdtemp.Parameters.Add("?ID_USER", MySqlDbType.VarChar).Value = ID_USER;

            // The query runs outside the try, so a failing query throws to the caller instead of
            // returning false.
            MySqlDataReader Reader = cmdtemp.ExecuteReader();

            try
            {
                if (Reader.Read())
                {
                    // FillAccountValues writes straight into this object. If it throws part way,
                    // the catch returns false and the object keeps whatever fields were already
                    // set.
                    FillAccountValues(this, Reader);
                    return true;
                }
                else
                {
                    // No match leaves the object unchanged.
                    return false;
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                // Runs on every path, including the early returns, so the shared connection is
                // free for the next query.
                Reader.Close();
            }
            return false;
        }

        /// <summary>
        /// Returns the login name for an id or login, with the same either-column match as
        /// retreiveUser. Returns an empty string when there is no match or reading fails. A failing
        /// query itself throws.
        /// </summary>
        public static string retriveUserString(string ID_USER)
        {

            MySQLClass.cmd1.CommandText = "Select UserString FROM users WHERE UserId = ?ID_USER OR UserString = ?ID_USER LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add("?ID_USER", MySqlDbType.VarChar).Value = ID_USER;

            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            string temp = "";

            try
            {
                if (Reader.Read())
                {
                    // Only reached when a row exists. Otherwise temp stays as the empty string.
                    temp = Reader.GetValue<string>(0);
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                Reader.Close();
            }
            // The empty string tells the caller that no user was found.
            return temp;
        }

        /// <summary>
        /// Looks up DefDiscountInBox by UserId only. Unlike retriveUserString, a login name does
        /// not match. Returns an empty string when the id is unknown.
        /// </summary>
        public static string retriveDefDiscountInBox(string ID_USER)
        {
            MySQLClass.cmd1.CommandText = "Select DefDiscountInBox FROM users WHERE UserId = ?ID_USER  LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add("?ID_USER", MySqlDbType.VarChar).Value = ID_USER;

            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            string temp = "";

            try
            {
                if (Reader.Read())
                {
                    temp = Reader.GetValue<string>(0);
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                Reader.Close();
            }
            return temp;
        }

        /// <summary>
        /// Same pattern as retriveDefDiscountInBox, but returns the user's DefMoneyBox.
        /// </summary>
        public static string retriveDefMoneyBox(string ID_USER)
        {
            MySQLClass.cmd1.CommandText = "Select DefMoneyBox FROM users WHERE UserId = ?ID_USER  LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add("?ID_USER", MySqlDbType.VarChar).Value = ID_USER;

            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            string temp = "";

            try
            {
                if (Reader.Read())
                {
                    temp = Reader.GetValue<string>(0);
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                Reader.Close();
            }
            return temp;
        }

        /// <summary>
        /// Returns true if at least one user has this id as DefMoneyBox. The other default columns
        /// are not checked here; CheckExist covers those.
        /// </summary>
        public static Boolean IsDefMoneyBox(string DefMoneyBox)
        {
            MySqlDataReader Reader = null;
            MySQLClass.cmd1.CommandText = "Select DefMoneyBox FROM users WHERE DefMoneyBox = ?DefMoneyBox  LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add("?DefMoneyBox", MySqlDbType.VarChar).Value = DefMoneyBox;

            try
            {
                 Reader = MySQLClass.cmd1.ExecuteReader();
                // Read returns whether a row exists. The finally block closes the reader after
                // that value has been computed and before it is returned.
                return (Reader.Read());

            }
            catch (Exception)
            {

            }
            finally
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
               
            }
            return false;
        }

        /// <summary>
        /// Returns the LastPlace of the given UserId, or "-" when the id is unknown, the value
        /// cannot be read, or the query fails.
        /// </summary>
        public static string retriveLastPlace(string ID_USER)
        {
           MySqlDataReader Reader = null;
            MySQLClass.cmd1.CommandText = "Select lastplace FROM users WHERE UserId = ?ID_USER  LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add("?ID_USER", MySqlDbType.VarChar).Value = ID_USER;

            try
            {
                Reader = MySQLClass.cmd1.ExecuteReader();


                if (Reader.Read())
                {
                    return Reader.GetValue<string>(0);
                }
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
            // "-" matches the constructor default for LastPlace.
            return "-";
        }

        /// <summary>
        /// Reverse of retriveUserString: returns the id for an exact login, as text, or an empty
        /// string if none is found. A failing query throws.
        /// </summary>
        public static string retriveUserId(string USERString)
        {
            MySQLClass.cmd1.CommandText = "Select UserId FROM users WHERE UserString = ?USERString LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add("?USERString", MySqlDbType.VarChar).Value = USERString;

            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            string temp = "";

            try
            {
                if (Reader.Read())
                {
                    // The numeric id comes back as a string, so callers convert it themselves.
                    temp = Reader.GetValue<string>(0);
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                Reader.Close();
            }
            return temp;
        }

        /// <summary>
        /// Counts users whose login column and password column match the given values and returns
        /// true if the count is above zero. UserMod completes the login column's name and PassMod
        /// names the password column. Example: UserMod " String " trims to "String" and gives the
        /// condition userString = 'clerk' AND userpassword = '...'.
        /// </summary>
        public static bool ValidateLogin(string Uid, string UPass, string UserMod, string PassMod = "userpassword")
        {
            // The start and end of each attempt are logged around the query.
            Functions.LogLogin("Start ", "LoginForm ValidateLogin User " + Uid);
            // The values are escaped because they are placed inside quotes in the SQL text rather
            // than bound as parameters. UserMod and PassMod go in as they are, so callers must
            // pass only column-name text.
            Uid = MySqlHelper.EscapeString(Uid);
            UPass = MySqlHelper.EscapeString(UPass);
            // GetVal2 receives the column, table and condition. Its result is the count as text.
            var exist = Functions.GetVal2("count(*)", "users", "user" + UserMod.Trim() + " = '" + Uid + "' AND " + PassMod + " = '" + UPass + "'", null);
            int ex = 0;
            // TryParse leaves ex at 0 on an empty or non-numeric result, so any lookup problem
            // reads as a failed login.
            int.TryParse(exist ,out ex);
            Functions.LogLogin("End ", "LoginForm ValidateLogin User " + Uid);
            // More than one matching row also counts as success.
            return ex > 0 ;
        }

        /// <summary>
        /// Copies every column of the reader's current row into usr. Callers must have called Read
        /// successfully first. Columns are looked up by name, so column order in the table does not
        /// matter here.
        /// </summary>
        static private void FillAccountValues(Users usr, MySqlDataReader Reader)
        {
            usr.UserId = Reader.GetInt32(Reader.GetOrdinal("UserId"));
            // Read as 64-bit to match the long property, unlike the Int32 reads in ExportUsers and
            // AllUsers.
            usr.theCategoryId = Reader.GetInt64(Reader.GetOrdinal("theCategoryId"));

            usr.UserString = Reader["UserString"] as string ?? default(string);
            usr.UserPassword = Reader["UserPassword"] as string ?? default(string);
            usr.AUserPassword = Reader["AUserPassword"] as string ?? default(string);

            int index = Reader.GetOrdinal("LastDate");
            // Read as MySqlDateTime so that a zero or invalid stored date can be detected instead
            // of throwing on conversion.
            MySqlDateTime mySqlDate = Reader.GetMySqlDateTime(index);
            if (mySqlDate.IsValidDateTime)
            {
                usr.LastDate = mySqlDate.GetDateTime();
            }
            else
            {
                // An unusable date becomes DateTime.MinValue, which differs from the 2000-01-01
                // constructor default.
                usr.LastDate = DateTime.MinValue;
            }
            usr.LastPlace = Reader["LastPlace"] as string ?? default(string);
            usr.UserPriv = Reader["UserPriv"] as string ?? default(string);
            usr.UserTen = Reader["UserTen"] as string ?? default(string);

            usr.DefStore = Reader["DefStore"] as string ?? default(string);
            usr.DefProject = Reader["DefProject"] as string ?? default(string);
            usr.DefCurrency = Reader["DefCurrency"] as string ?? default(string);
            usr.DefResource = Reader["DefResource"] as string ?? default(string);
            usr.DefMoneyBox = Reader["DefMoneyBox"] as string ?? default(string);
            usr.DefCheckInBox = Reader["DefCheckInBox"] as string ?? default(string);
            usr.DefCheckOutBox = Reader["DefCheckOutBox"] as string ?? default(string);
            usr.DefDiscountInBox = Reader["DefDiscountInBox"] as string ?? default(string);
            usr.DefDiscountOutBox = Reader["DefDiscountOutBox"] as string ?? default(string);
            usr.DefBuyBox = Reader["DefBuyBox"] as string ?? default(string);
            usr.DefSellBox = Reader["DefSellBox"] as string ?? default(string);
            usr.DefCapitalAcc = Reader["DefCapitalAcc"] as string ?? default(string);
            usr.DefMExchAcc = Reader["DefMExchAcc"] as string ?? default(string);
            usr.MinPriceList = Reader["MinPriceList"] as string ?? default(string);
            usr.BankAcc = Reader["BankAcc"] as string ?? default(string);
            usr.ItemsRoot = Reader["ItemsRoot"] as string ?? default(string);
            // isActive is only read here. The list methods set it to 'Y' themselves.
            usr.isActive = Reader.GetChar(Reader.GetOrdinal("isActive"));
        }

        /// <summary>
        /// Returns true if a row with this UserId exists, using SQL EXISTS, which yields exactly 0
        /// or 1.
        /// </summary>
        public static Boolean CheckExistUser(string UserId)
        {
            try
            {
                MySQLClass.cmd1.CommandText = "SELECT EXISTS(SELECT 1 FROM users WHERE UserId = ?UserId)";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add("?UserId", MySqlDbType.VarChar).Value = UserId;


                MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();

                // EXISTS always produces one row, so HasRows is true whenever the query ran.
                if (Reader.HasRows)
                {
                    Reader.Read();
                    int count = Reader.GetInt32(0);
                    Reader.Close();
                    // 1 means found. 0, or an exception, gives false.
                    if (count == 1)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

            }
            catch (MySqlException)
            {

            }
            return false;
        }

        /// <summary>
        /// Returns true if any user has AccountID in one of eight account columns: money, check-in,
        /// check-out, both discount columns, buy, sell and bank. DefCapitalAcc, DefMExchAcc and
        /// MinPriceList are not tested. The method reads no fields of this object.
        /// </summary>
        public Boolean CheckExist(string AccountID)
        {
            try
            {
                // || is MySQL's logical OR under the default SQL mode, so one match in any listed
                // column makes EXISTS return 1.
                MySQLClass.cmd1.CommandText = "SELECT EXISTS(SELECT 1 FROM users WHERE DefMoneyBox = ?AccountID || DefCheckInBox = ?AccountID || DefCheckOutBox = ?AccountID || DefDiscountInBox = ?AccountID || DefDiscountOutBox = ?AccountID || DefBuyBox = ?AccountID || DefSellBox = ?AccountID || BankAcc = ?AccountID ) AS 'RESULT'";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add("?AccountID", MySqlDbType.VarChar).Value = AccountID;


                MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();

                if (Reader.HasRows)
                {
                    Reader.Read();
                    // EXISTS returns 0 or 1, so count equal to 1 means some user refers to the
                    // account.
                    int count = Reader.GetInt32(0);
                    Reader.Close();
                    if (count == 1)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

            }
            catch (MySqlException)
            {

            }
            return false;
        }
        /// <summary>
        /// Stores the value in memory only. No query in this class uses it.
        /// </summary>
        public void SetRepPasswd(string RepPasswd)
        {
            this.RepPasswd = RepPasswd;
        }

        /// <summary>
        /// Returns whatever SetRepPasswd last stored, or null if it was never called.
        /// </summary>
        public string GetRepPasswd()
        {
            return RepPasswd;
        }

        /// <summary>
        /// Stores the value in memory only. No query in this class uses it.
        /// </summary>
        public void SetCopyUserId(string CopyUserId)
        {
            this.CopyUserId = CopyUserId;
        }

        /// <summary>
        /// Returns whatever SetCopyUserId last stored, or null if it was never called.
        /// </summary>
        public string GetCopyUserId()
        {
            return CopyUserId;
        }
        /// <summary>
        /// Checks this object's UserString and UserPassword against the table. The match has to
        /// hold in SQL and again in an exact C# comparison.
        /// </summary>
        public Boolean validate()
        {
            MySqlDataReader Reader = null;
            try
            {
                // SQL does the first match, and the collation of the columns decides whether case
                // counts at this stage.
                MySQLClass.cmd1.CommandText = "SELECT UserString,UserPassword FROM users WHERE UserString = ?User AND UserPassword = ?Pass LIMIT 1;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add("?User", MySqlDbType.VarChar).Value = UserString;
                MySQLClass.cmd1.Parameters.Add("?Pass", MySqlDbType.VarChar).Value = UserPassword;


                Reader = MySQLClass.cmd1.ExecuteReader();
                if (Reader.Read())
                {
                    string cu = Reader.GetValue<string>(0);
                    string cp = Reader.GetValue<string>(1);
                    Reader.Close();
                    // string.Equals is ordinal and case-sensitive. If the SQL matched "Admin" for
                    // input "admin" under a case-insensitive collation, this second check rejects
                    // it.
                    if (cu.Equals(UserString) && cp.Equals(UserPassword))
                    {
                        return true;
                    }
                    return false;
                }

            }
            catch (MySqlException)
            {

            }
            Reader.Close();
            return false;
        }

        /// <summary>
        /// Static version of validate that checks AUserPassword instead of UserPassword, using the
        /// same two-step match on the given values.
        /// </summary>
        public static Boolean Validate1(string user, string psswd)
        {
            MySqlDataReader Reader = null;
            try
            {
                MySQLClass.cmd1.CommandText = "SELECT UserString,AUserPassword FROM users WHERE UserString = ?User AND AUserPassword = ?Pass LIMIT 1;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add("?User", MySqlDbType.VarChar).Value = user;
                MySQLClass.cmd1.Parameters.Add("?Pass", MySqlDbType.VarChar).Value = psswd;

                Reader = MySQLClass.cmd1.ExecuteReader();
                if (Reader.Read())
                {
                    string cu = Reader.GetValue<string>(0);
                    string cp = Reader.GetValue<string>(1);
                    Reader.Close();
                    // Same exact, case-sensitive recheck as in validate, so the SQL match alone is
                    // not enough.
                    if (cu.Equals(user) && cp.Equals(psswd))
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch (MySqlException)
            {

            }
            Reader.Close();
            return false;
        }

        /// <summary>
        /// Returns (UserId, login) pairs for active users. Query errors are not caught and reach
        /// the caller, but the reader is still closed in the finally block.
        /// </summary>
        public static List<KeyValuePair<int,string>> GetUsersForLogin()
        {
            List<KeyValuePair<int,string>> Users = new List<KeyValuePair<int,string>>();
            // IFNULL turns a NULL login into an empty string, so every pair has a non-null name.
            MySQLClass.cmd1.CommandText = "Select userid,ifnull(userstring,'') from users where isactive ='Y' ;";
            MySqlDataReader Reader = null;
            try
            {
                Reader = MySQLClass.cmd1.ExecuteReader();
                int theuserId = 0 ;
                string theuserString = "";
                while (Reader.Read())
                {
                    // Both locals are reset for each row before the new values are read.
                    theuserId = 0;
                    theuserString = "";
                    theuserId = Reader.GetInt32(0);
                    theuserString  = Reader.GetValue<string>(1);
                    
                    // One pair is added per active row, in the order the server returns them. No
                    // ORDER BY is given.
                    Users.Add(new KeyValuePair<int,string>(theuserId, theuserString));
                }
            }
            finally
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
            }
            return Users;
        }
        /// <summary>
        /// Returns one column from every row, including inactive users. str goes straight into the
        /// SQL as the column name, with UserString as the default.
        /// </summary>
        public static List<string> AllUserString(string str = "UserString")
        {
            List<string> results = new List<string>();
            // There is no isActive filter, unlike AllUsers and GetUsersForLogin.
            MySQLClass.cmd1.CommandText = "Select " + str + " FROM  users";
            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();

            while (Reader.Read())
            {
                // Each value is read as a string, so str should name a column that can be read
                // that way.
                results.Add(Reader.GetValue<string>(0));
            }
            Reader.Close();
            return results;
        }

        /// <summary>
        /// Maps each default store id to the lowest UserId that has it as DefStore. Errors
        /// propagate, and the reader is still closed in the finally block.
        /// </summary>
        public static Dictionary<Int64, int> AllStoresUsersDictionary()
        {
            Dictionary<Int64, int> results = new Dictionary<Int64, int>();
            MySqlDataReader Reader  = null;
            // The ORDER BY userid together with the ContainsKey check below is what selects the
            // lowest id. Example: users 3 and 7 both with defstore 12 give the entry 12 → 3.
            MySQLClass.cmd1.CommandText = "Select defstore,userid FROM users ORDER BY userid;";

            try
            {
                Reader = MySQLClass.cmd1.ExecuteReader();

                while (Reader.Read())
                {
                    // The first row seen for a store wins, and later rows with the same store are
                    // skipped, so Add never hits a duplicate key.
                    if (!results.ContainsKey(Reader.GetInt64(0)))
                    {
                        results.Add(Reader.GetInt64(0), Reader.GetInt32(1));
                    }
                }
            }
            finally
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
            }
            return results;
        }

        /// <summary>
        /// Returns true if any table in schema DbName has a TABLE_COMMENT containing "crash". It
        /// also returns true when the check itself fails. It uses cmd2, not cmd1.
        /// </summary>
        public static Boolean RepairCrashedTablesByDBName(string DbName)
        {
            MySqlDataReader Reader = null;
            try
            {
                // The LIMIT 1 stops the search at the first match, because only existence matters.
                MySQLClass.cmd2.CommandText = "SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE table_schema = ?DbName AND TABLE_COMMENT LIKE '%crash%' limit 1;";
                MySQLClass.cmd2.Parameters.Clear();
                MySQLClass.cmd2.Parameters.Add("?DbName", MySqlDbType.VarChar).Value = DbName;
                Reader = MySQLClass.cmd2.ExecuteReader();
                // The finally block closes the reader after Read has given its result.
                return Reader.Read();
            }
            catch { }
            finally { 
            if(Reader != null)
                {
                    Reader.Close();
                }
            }
            // Reached only after an exception, and reported as true, the same result as finding a
            // crashed table.
            return true;
        }

        /// <summary>
        /// Runs REPAIR TABLE on every table of schema LogStr in a single batch. Any error,
        /// including one from an individual REPAIR, is swallowed.
        /// </summary>
        public static void RepairTables(string LogStr,MySqlCommand cmd)
        {
            try
            {
                string queary = "";
                // MySQL builds the statements itself. Each row is a complete "REPAIR TABLE name;"
                // string.
                cmd.CommandText = " SELECT CONCAT('REPAIR TABLE ', table_name, ';')  FROM INFORMATION_SCHEMA.TABLES WHERE table_schema = ?LogStr;";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("?LogStr", MySqlDbType.VarChar).Value = LogStr;

                var Reader = cmd.ExecuteReader();

                // The statements are joined back to back with no separator beyond each statement's
                // own semicolon.
                while (Reader.Read())
                {
                    queary += Reader.GetValue<string>(0);
                }
                Reader.Close();

                // The whole batch is sent as one command, so one failure ends the rest without any
                // report.
                cmd.CommandText = queary;
                cmd.ExecuteNonQuery();
            }
            catch { }
        }

        /// <summary>
        /// Async version of RepairTables. It runs each REPAIR separately, reports progress on the
        /// dialog, and writes failing statements to the console instead of stopping.
        /// </summary>
        public static async Task RepairTablesAsync(ProgressBarC PrgDialog, string LogStr, MySqlCommand cmd)
        {
            try
            {
                cmd.CommandText = " SELECT CONCAT('REPAIR TABLE ', table_name, ';')  FROM INFORMATION_SCHEMA.TABLES WHERE table_schema = ?LogStr;";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("?LogStr", MySqlDbType.VarChar).Value = LogStr;

                var Reader = await cmd.ExecuteReaderAsync();

                var list = new List<string>();

                // All statements are collected first and the reader is closed, because the same
                // command and connection are then reused to run each REPAIR.
                while (await Reader.ReadAsync())
                {
                    list.Add(Reader.GetValue<string>(0));
                }
                Reader.Close();

                // i counts successful repairs only and feeds the progress percentage.
                int i = 0;
                foreach (string query in list)
                {
                    // Blank entries are skipped and do not count as progress.
                    if (!string.IsNullOrWhiteSpace(query))
                    {
                        try
                        {
                            cmd.CommandText = query;
                            await cmd.ExecuteNonQueryAsync();
                            // The percentage is computed as (i+1)/Count×100. Example: with 4
                            // tables, the third success shows 75. A failure does not advance i, so
                            // the bar can end below 100.
                            PrgDialog.progressBar1.Value = (int)(((i + 1) * 1.0 / (list.Count * 1.0)) * 100);
                            PrgDialog.lbl_Title.Text = $"جار الاصلاح {PrgDialog.progressBar1.Value}%";
                            // i advances only after a success and after the bar and label have
                            // been updated.
                            i++;
                        }
                        catch(Exception e)
                        {
                            // A failed table is logged with its statement and message, and the
                            // loop moves on to the next one.
                            Console.WriteLine(query);
                            Console.WriteLine(e.Message);
                        }
                    }
                }


            }
            catch { }
        }

        /// <summary>
        /// Serialises every user row, active or not, ordered by UserId, into one string. Fields are
        /// separated by HelperVars.SEPD2 and rows end with HelperVars.SEPR2. Returns " " when there
        /// are no rows.
        /// </summary>
        public static string AndroidUsersData(MySqlCommand cmd1)
        {
            MySqlDataReader Reader = null;

            String temp = "";
            try
            {
                // The IFs turn empty passwords and LastPlace into a single space, so no field in
                // the output is empty. The 26 columns match reader ordinals 0 to 25 used below.
                string queryString = " SELECT userid,UserString, " +
                    "if(UserPassword != '',UserPassword,' '),if(AUserPassword != '', AUserPassword,' '), LastDate, if(LastPlace != '', LastPlace,' '), " +
                    "UserPriv, UserTen,DefStore,DefProject,DefCurrency,DefResource,DefMoneyBox,DefCheckInBox,DefCheckOutBox," +
                    "DefDiscountInBox,DefDiscountOutBox,DefBuyBox,DefSellBox,DefCapitalAcc,DefMExchAcc,MinPriceList,BankAcc,theCategoryID,ItemsRoot, isActive " +
                    " FROM users AS user " +
                    " ORDER BY UserId;";

                // A null command means the shared cmd1 is used. The query has no parameters, so
                // leftover ones are not cleared.
                if (cmd1 == null)
                {
                    MySQLClass.cmd1.CommandText = queryString;
                    Reader = MySQLClass.cmd1.ExecuteReader();
                }
                else
                {
                    cmd1.CommandText = queryString;
                    Reader = cmd1.ExecuteReader();
                }

                while (Reader.Read())
                {
                    // Each row is appended field by field in column order. Every field except the
                    // last is followed by SEPD2, and the row ends with SEPR2.
                    temp += Reader.GetValue<string>(0) + HelperVars.SEPD2 +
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
                        Reader.GetValue<string>(25) + HelperVars.SEPR2;

                }
                // An empty result is given as a single space instead of an empty string.
                if (!temp.Equals(""))
                {
                    // Drops the final character of the text, which is the end of the last row's
                    // SEPR2.
                    temp = temp.Substring(0, temp.Length - 1);
                }
                else
                {
                    temp = " ";

                }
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

            // After an exception, the rows built so far are returned, and the final character has
            // not been removed.
            return temp;
        }

        /// <summary>
        /// Hard delete: removes every row of the users table. delete, by contrast, only marks one
        /// user inactive.
        /// </summary>
        public static Boolean DeleteAll()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM users;";

                MySQLClass.cmd1.ExecuteNonQuery();

                return true;

            }
            catch (MySqlException)
            {

            }
            return false;
        }

        /// <summary>
        /// Static version of UpdateAccountId. It rewrites oldAccountID to newAccountID in every
        /// users default column and in stores.defaccount, with no need for a loaded user object.
        /// </summary>
        public static Boolean staticUpdateDefaultAccount(string newAccountID, string oldAccountID)
        {
            try
            {
                // Both parameters are bound once and reused by all twelve statements, because only
                // CommandText changes between them.
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add("?newAccountID", MySqlDbType.VarChar).Value = newAccountID;
                MySQLClass.cmd1.Parameters.Add("?oldAccountID", MySqlDbType.VarChar).Value = oldAccountID;

                MySQLClass.cmd1.CommandText = "UPDATE users SET DefMoneyBox = ?newAccountID WHERE DefMoneyBox = ?oldAccountID ";
                MySQLClass.cmd1.ExecuteNonQuery();

                MySQLClass.cmd1.CommandText = "UPDATE users SET DefCheckInBox = ?newAccountID WHERE DefCheckInBox = ?oldAccountID ";
                MySQLClass.cmd1.ExecuteNonQuery();

                MySQLClass.cmd1.CommandText = "UPDATE users SET DefCheckOutBox = ?newAccountID WHERE DefCheckOutBox = ?oldAccountID ";
                MySQLClass.cmd1.ExecuteNonQuery();

                MySQLClass.cmd1.CommandText = "UPDATE users SET DefDiscountInBox = ?newAccountID WHERE DefDiscountInBox = ?oldAccountID ";
                MySQLClass.cmd1.ExecuteNonQuery();

                MySQLClass.cmd1.CommandText = "UPDATE users SET DefDiscountOutBox = ?newAccountID WHERE DefDiscountOutBox = ?oldAccountID ";
                MySQLClass.cmd1.ExecuteNonQuery();

                MySQLClass.cmd1.CommandText = "UPDATE users SET DefBuyBox = ?newAccountID WHERE DefBuyBox = ?oldAccountID ";
                MySQLClass.cmd1.ExecuteNonQuery();

                MySQLClass.cmd1.CommandText = "UPDATE users SET DefSellBox = ?newAccountID WHERE DefSellBox = ?oldAccountID ";
                MySQLClass.cmd1.ExecuteNonQuery();

                MySQLClass.cmd1.CommandText = "UPDATE users SET DefCapitalAcc = ?newAccountID WHERE DefCapitalAcc = ?oldAccountID ";
                MySQLClass.cmd1.ExecuteNonQuery();

                MySQLClass.cmd1.CommandText = "UPDATE users SET DefMExchAcc = ?newAccountID WHERE DefMExchAcc = ?oldAccountID ";
                MySQLClass.cmd1.ExecuteNonQuery();

                MySQLClass.cmd1.CommandText = "UPDATE users SET MinPriceList = ?newAccountID WHERE MinPriceList = ?oldAccountID ";
                MySQLClass.cmd1.ExecuteNonQuery();

                MySQLClass.cmd1.CommandText = "UPDATE users SET BankAcc = ?newAccountID WHERE BankAcc = ?oldAccountID ";
                MySQLClass.cmd1.ExecuteNonQuery();

                // The stores table is updated last, after all the users columns.
                MySQLClass.cmd1.CommandText = "UPDATE stores SET defaccount = ?newAccountID WHERE defaccount = ?oldAccountID ";
                MySQLClass.cmd1.ExecuteNonQuery();

                // Statements run without a transaction, so a MySqlException part way leaves the
                // earlier replacements in place and returns false.
                return true;

            }
            catch (MySqlException)
            {

            }
            return false;
        }

        /// <summary>
        /// Builds one JSON object per user, keyed by UserId as text. Rows whose LastPlace equals
        /// key written three times are skipped, and that tripled key is written into the JSON as
        /// LastPlace. Example: key "A" excludes rows with LastPlace "AAA" and outputs
        /// "LastPlace":"AAA".
        /// </summary>
        public static Dictionary<string, string> GetUsers(string key, MySqlCommand cmd = null)
        {
            if (cmd == null)
            {
                cmd = MySQLClass.cmd1;
            }
            Dictionary<string, string> results = new Dictionary<string, string>();
            // SELECT * is read by ordinal below, so the table's column order must match positions
            // 0 to 25.
            cmd.CommandText = "SELECT * from users WHERE lastplace != ?LastPlace Order BY userid;";
            cmd.Parameters.Clear();
            // The filter value is the key repeated three times, the same text the JSON later
            // writes for LastPlace.
            cmd.Parameters.Add("?LastPlace", MySqlDbType.VarChar).Value = key + key + key;
            MySqlDataReader Reader = null;
            string temp = "";

            try
            {
                Reader = cmd.ExecuteReader();

                while (Reader.Read())
                {
                    // Only the login and the two passwords go through Money.JsonEsc. UserId is
                    // written without quotes, and LastDate is formatted as yyyy-MM-dd HH:mm:ss.
                    temp = "{\"UserId\":" + Reader.GetValue<string>(0) +
                        ",\"UserString\":\"" + Money.JsonEsc(Reader.GetValue<string>(1)) +
                        "\",\"UserPassword\":\"" + Money.JsonEsc(Reader.GetValue<string>(2)) +
                        "\",\"AUserPassword\":\"" + Money.JsonEsc(Reader.GetValue<string>(3)) +
                        "\",\"LastDate\":\"" + Reader.GetDateTime(4).ToString("yyyy-MM-dd HH:mm:ss") +
                        "\",\"LastPlace\":\"" + key + key + key +
                        "\",\"UserPriv\":\"" + Reader.GetValue<string>(6) +
                        "\",\"UserTen\":\"" + Reader.GetValue<string>(7) +
                        "\",\"DefStore\":\"" + Reader.GetValue<string>(8) +
                        "\",\"DefProject\":\"" + Reader.GetValue<string>(9) +
                        "\",\"DefCurrency\":\"" + Reader.GetValue<string>(10) +
                        "\",\"DefResource\":\"" + Reader.GetValue<string>(11) +
                        "\",\"DefMoneyBox\":\"" + Reader.GetValue<string>(12) +
                        "\",\"DefCheckInBox\":\"" + Reader.GetValue<string>(13) +
                        "\",\"DefCheckOutBox\":\"" + Reader.GetValue<string>(14) +
                        "\",\"DefDiscountInBox\":\"" + Reader.GetValue<string>(15) +
                        "\",\"DefDiscountOutBox\":\"" + Reader.GetValue<string>(16) +
                        "\",\"DefBuyBox\":\"" + Reader.GetValue<string>(17) +
                        "\",\"DefSellBox\":\"" + Reader.GetValue<string>(18) +
                        "\",\"DefCapitalAcc\":\"" + Reader.GetValue<string>(19) +
                        "\",\"DefMExchAcc\":\"" + Reader.GetValue<string>(20) +
                        "\",\"MinPriceList\":\"" + Reader.GetValue<string>(21) +
                        "\",\"BankAcc\":\"" + Reader.GetValue<string>(22) +
                        "\",\"theCategoryID\":\"" + Reader.GetValue<string>(23) +
                        "\",\"ItemsRoot\":\"" + Reader.GetValue<string>(24) +
                        "\",\"isActive\":\"" + Reader.GetValue<string>(25) + "\"}";
                    // Dictionary.Add throws on a duplicate key. The catch below then ends the loop
                    // and keeps the entries built so far.
                    results.Add(Reader.GetValue<string>(0), temp);

                }
            }
            catch (Exception)
            {

            }
            finally
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
            }

            // On failure this holds the users processed before the error.
            return results;
        }

        /// <summary>
        /// Runs REPAIR TABLE on the users table through cmd1. Errors are ignored and nothing is
        /// reported.
        /// </summary>
        public static void Repair()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "REPAIR TABLE users;";

                MySQLClass.cmd1.ExecuteNonQuery();

            }
            catch
            {

            }
        }
        #endregion 

    }//class
}//namespace

/*
 * Stores production records in a MySQL `production` table and links each one to a buy invoice, a
 * sell invoice and a cost money entry. The status letter in `IsActive` decides, through `SendD`,
 * which invoice and money tables those linked records live in, and it also decides how `Delete`
 * removes them. Every query goes through the shared static command `MySQLClass.cmd1`, except
 * `Update`, which takes a command as an argument. That is why parameters are cleared before each
 * use and readers are closed before the next query runs. Reads build objects through
 * `FillProductionValues`, and only `GetProductionByProductionId` also loads the linked invoices
 * and money.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;

using MySql.Data.MySqlClient;

using GARDETIA.Global;
using GARDETIA.Classes.Database;
using static GARDETIA.Global.Enums;

namespace GARDETIA.Classes;
public class Production
{
    #region Main

    /// <summary>
    /// Stays 0 from the constructor until `Insert` fills it from `LAST_INSERT_ID()` or a read fills
    /// it from the table.
    /// </summary>
    public long ProductionId { get; set; }
    public string ProductionString { get; set; }
    public long InvoiceBuyId { get; set; }
    public long InvoiceSellId { get; set; }
    public long CostMoneyId { get; set; }
    public DateTime ProductionDate { get; set; }
    public string Note { get; set; }
    /// <summary>
    /// Status letter. 'P' and 'N' choose the production tables in `SendD` and the matching branch
    /// in `Delete`. Every other value, including the default 'Y', uses the regular tables.
    /// </summary>
    public char IsActive { get; set; }
    /// <summary>
    /// Linked objects. `Insert` copies their ids into the Id properties when they are non-null.
    /// `Update` and `GetProductionByProductionId` reload them from the tables named below.
    /// </summary>
    public Invoices InvoiceBuy;
    public Invoices InvoiceSell;
    public Money CostMoney;

    /// <summary>
    /// Table names filled only by `SendD`. `Update` and `GetProductionByProductionId` pass them to
    /// the invoice and money loaders, so they must match `IsActive` before those calls.
    /// </summary>
    public string InvoiceBuyTable { get; set; }
    public string InvoicesBuyDetTable { get; set; }
    public string InvoiceSellTable { get; set; }
    public string InvoicesSellDetTable { get; set; }
    public string MoneyBuyTable { get; set; }
    public string MoneyBuyDetTable { get; set; }
    public string MoneySellTable { get; set; }
    public string MoneySellDetTable { get; set; }

    /// <summary>
    /// The table names come from the `isactive` argument at construction time. Changing `IsActive`
    /// later does not re-pick them unless `SendD` is called again.
    /// </summary>
    public Production(char isactive = 'Y')
    {
        this.ProductionId = 0;
        this.IsActive = isactive;
        this.ProductionDate = DateTime.Now;
        this.InvoiceBuy = new Invoices();
        this.InvoiceSell = new Invoices();
        this.CostMoney = new Money();
        SendD();
    }
    /// <summary>
    /// Picks the table set from `IsActive`. With 'P' the sell side stays in the regular tables and
    /// only the buy side and cost money go to the production tables. With 'N' both sides use the
    /// production tables, and with any other letter both use the regular ones.
    /// </summary>
    public void SendD()
    {
        if (this.IsActive == 'P')// Recipe
        {
            this.InvoiceSellTable = "Invoices";
            this.InvoicesSellDetTable = "InvoicesDet";
            this.InvoiceBuyTable = "InvoicesProduction";
            this.InvoicesBuyDetTable = "InvoicesDetProduction";

            this.MoneySellTable = "Money";
            this.MoneySellDetTable = "MoneyDet";
            this.MoneyBuyTable = "MoneyProduction";
            this.MoneyBuyDetTable = "MoneyDetProduction";
        }
        else if (this.IsActive == 'N') // production order
        {
            // A chained assignment gives the buy and sell properties the same table name.
            this.InvoiceSellTable = this.InvoiceBuyTable = "InvoicesProduction";
            this.InvoicesSellDetTable = this.InvoicesBuyDetTable = "InvoicesDetProduction";

            this.MoneySellTable = this.MoneyBuyTable = "MoneyProduction";
            this.MoneySellDetTable = this.MoneyBuyDetTable = "MoneyDetProduction";
        }
        else
        {
            this.InvoiceSellTable = this.InvoiceBuyTable = "Invoices";
            this.InvoicesSellDetTable = this.InvoicesBuyDetTable = "InvoicesDet";

            this.MoneySellTable = this.MoneyBuyTable = "Money";
            this.MoneySellDetTable = this.MoneyBuyDetTable = "MoneyDet";
        }
    }
    #endregion

    #region SQL Functions
    /// <summary>
    /// The column order here is the order that `FillProductionValues` reads by position and that
    /// `Insert` writes positionally. Keep all three aligned when adding columns.
    /// </summary>
    public static string CreateProductionMYSQLQuery()
    {
        // Queries.
        string Query = "CREATE TABLE IF NOT EXISTS Production" +
                        "(" +
                        "ProductionId BIGINT AUTO_INCREMENT," +
                        "ProductionString VARCHAR(300)," +
                        "InvoiceBuyId BIGINT," +
                        "InvoiceSellId BIGINT," +
                        "CostMoneyId BIGINT," +
                        "ProductionDate DATETIME," +
                        "Note TEXT," +
                        "IsActive CHAR(1)" +
                        ",PRIMARY KEY(ProductionId)" +
                        ") ENGINE=MyISAM DEFAULT CHARSET=utf8;";

        // Return.
        return Query;
    }
    /// <summary>
    /// Returns false on a `MySqlException`. On success `ProductionId` holds the new auto-increment
    /// key.
    /// </summary>
    public bool Insert()
    {
        try
        {
            // A null linked object leaves the matching Id property unchanged, so a value set
            // earlier is still written.
            if (InvoiceBuy != null)
            {
                InvoiceBuyId = InvoiceBuy.InvoiceId;
            }
            if (InvoiceSell != null)
            {
                InvoiceSellId = InvoiceSell.InvoiceId;
            }
            if (CostMoney != null)
            {
                CostMoneyId = CostMoney.MoneyId;
            }
            // The transaction start, the insert and the id select go in one command text so that
            // `LAST_INSERT_ID()` reads the key produced by this insert on the same connection.
            MySQLClass.cmd1.CommandText = "START TRANSACTION;";
            // Set Query With Autoincrement.
            MySQLClass.cmd1.CommandText += "INSERT INTO production VALUES " +
                         "(null,@ProductionString," +
                                    InvoiceBuyId.ToString() + "," +
                                    InvoiceSellId.ToString() + "," +
                                    CostMoneyId.ToString() + "," +
                                    "'" + ProductionDate.ToString(HelperVars.DateTimeFormat) + "'," +
                                    "@Note," +
                                    "'" + IsActive.ToString() + "'" +
                                    " );";
            // `cmd1` is shared, so parameters left from an earlier query are removed before this
            // query's own are added. Null text is stored as an empty string.
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@ProductionString", ProductionString ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@Note", Note ?? "");
            // Set Query With Autoincrement.
            MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";

            // `START TRANSACTION` and `INSERT` return no result set, so `ExecuteScalar` yields the
            // value from the trailing `SELECT`, for example 42 for the 42nd row.
            ProductionId = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
            MySQLClass.cmd1.CommandText = "COMMIT;";
            MySQLClass.cmd1.ExecuteNonQuery();

            // Return.
            return true;
        }
        catch (MySqlException) { }
        // Return.
        return false;
    }
    /// <summary>
    /// Writes the row with the key already in `ProductionId` instead of letting auto-increment
    /// choose one. The linked objects are not consulted here, so the Id properties must already be
    /// set.
    /// </summary>
    public bool InsertWithID()
    {
        try
        {
            // Set Query With Autoincrement.
            MySQLClass.cmd1.CommandText = "INSERT INTO production (ProductionId,ProductionString,InvoiceBuyId,InvoiceSellId,CostMoneyId,ProductionDate,Note,IsActive) VALUES " +
                         "('" + ProductionId.ToString() + "'," +
                          "@ProductionString," +
                                   InvoiceBuyId.ToString() + "," +
                                   InvoiceSellId.ToString() + "," +
                                   CostMoneyId.ToString() + "," +
                                    "'" + ProductionDate.ToString(HelperVars.DateTimeFormat) + "'," +
                                    "@Note," +
                                    "'" + IsActive.ToString() + "'" +
                                   ");";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@ProductionString", ProductionString ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@Note", Note ?? "");
            MySQLClass.cmd1.ExecuteNonQuery();

            // Return.
            return true;
        }
        catch (MySqlException) { }
        // Return.
        return false;
    }
    /// <summary>
    /// Uses the caller's command instead of `cmd1`. The date is written with `DateOnlyFormat`,
    /// while `Insert` writes it with `DateTimeFormat`.
    /// </summary>
    public bool Update(MySqlCommand cmd1)
    {
        try
        {
            cmd1.CommandText = "UPDATE production SET " +
                                "ProductionString = @ProductionString," +
                                "ProductionDate = '" + ProductionDate.ToString(HelperVars.DateOnlyFormat) + "'," +
                                "Note = @Note," +
                                "InvoiceBuyId= '" + InvoiceBuyId.ToString() + "', " +
                                "InvoiceSellId= '" + InvoiceSellId.ToString() + "', " +
                                "CostMoneyId= '" + CostMoneyId.ToString() + "', " +
                                "IsActive= '" + IsActive.ToString() + "'" +
                                "WHERE ProductionId = " + ProductionId.ToString() + ";";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@ProductionString", ProductionString ?? "");
            cmd1.Parameters.AddWithValue("@Note", Note ?? "");
            // Execute
            cmd1.ExecuteNonQuery();
            // Parameters are cleared before the same command is handed to the loaders. The cost
            // money is reloaded from the buy-side money tables chosen by `SendD`.
            cmd1.Parameters.Clear();
            this.InvoiceBuy = Invoices.retreiveInvoice(InvoiceBuyId, cmd1, InvoiceBuyTable, InvoicesBuyDetTable);
            this.InvoiceSell = Invoices.retreiveInvoice(InvoiceSellId, cmd1, InvoiceSellTable, InvoicesSellDetTable);
            this.CostMoney = Money.retreiveMoney(CostMoneyId, cmd1, MoneyBuyTable, MoneyBuyDetTable);
            // Return.
            return true;
        }
        catch (MySqlException) { }
        // Return.
        return false;
    }
    /// <summary>
    /// Each status has its own removal path, because `SendD` places the linked records in different
    /// tables for each status.
    /// </summary>
    public bool Delete()
    {
        try
        {
            if (IsActive == 'N')
            {
                // Money headers are deleted through a subquery on `moneydetproduction`, so they
                // must go before the detail rows that the subquery reads. The production row
                // itself is removed last.
                MySQLClass.cmd1.CommandText =

               // Delete invoices
               "DELETE FROM invoicesproduction WHERE invoiceid = '" + InvoiceSellId.ToString() + "';" +
               "DELETE FROM invoicesproduction WHERE invoiceid = '" + InvoiceBuyId.ToString() + "';" +

               // Delete Money
               "DELETE FROM moneyproduction WHERE moneyid IN (SELECT moneyid FROM moneydetproduction WHERE theinvoiceid = '" + InvoiceSellId.ToString() + "'); " +
               "DELETE FROM moneyproduction WHERE moneyid IN (SELECT moneyid FROM moneydetproduction WHERE theinvoiceid = '" + InvoiceBuyId.ToString() + "'); " +
               "DELETE FROM moneydetproduction WHERE theinvoiceid = '" + InvoiceSellId.ToString() + "'; " +
               "DELETE FROM moneydetproduction WHERE theinvoiceid = '" + InvoiceBuyId.ToString() + "'; " +

               // Delete Invoice Det
               "DELETE FROM invoicesdetproduction WHERE theinvoiceid = '" + InvoiceBuyId.ToString() + "';" +
               "DELETE FROM invoicesdetproduction WHERE theinvoiceid = '" + InvoiceSellId.ToString() + "';" +
               // Delete Money 
               "DELETE FROM MoneyProduction WHERE moneyid = '" + CostMoneyId.ToString() + "';" +
               "DELETE FROM MoneyDetProduction WHERE moneyid = '" + CostMoneyId.ToString() + "';" +
               // Master
               "DELETE FROM production WHERE ProductionId = '" + ProductionId.ToString() + "';";

                MySQLClass.cmd1.ExecuteNonQuery();
            }
            else if (IsActive == 'P')
            {
                // Only the buy invoice and cost money live in production tables for 'P', so the
                // batch deletes just those and the master row.
                MySQLClass.cmd1.CommandText =

               // Delete production invoice
               "DELETE FROM invoicesproduction WHERE invoiceid = '" + InvoiceBuyId.ToString() + "';" +

               // Delete Money
               "DELETE FROM moneyproduction WHERE moneyid IN (SELECT moneyid FROM moneydetproduction WHERE theinvoiceid = '" + InvoiceBuyId.ToString() + "'); " +
               "DELETE FROM moneydetproduction WHERE theinvoiceid = '" + InvoiceBuyId.ToString() + "'; " +

               // Delete Invoice Det
               "DELETE FROM invoicesdetproduction WHERE theinvoiceid = '" + InvoiceBuyId.ToString() + "';" +
               // Delete Money 
               "DELETE FROM MoneyProduction WHERE moneyid = '" + CostMoneyId.ToString() + "';" +
               "DELETE FROM MoneyDetProduction WHERE moneyid = '" + CostMoneyId.ToString() + "';" +
               // Master
               "DELETE FROM production WHERE ProductionId = '" + ProductionId.ToString() + "';";

                MySQLClass.cmd1.ExecuteNonQuery();

                // The sell invoice is in the regular tables for 'P', so it is not deleted by SQL.
                // Its detail list is emptied and the invoice is saved again in edit mode.
                if (InvoiceSell != null)
                {
                    InvoiceSell.InvoiceDetailList.Clear();
                    InvoiceSell.InsertInvoice(FormType._EDIT, "", null, 0, 0, "0", "0", 1, 1, 0, 1, null, false, true);
                }
            }
            else
            {
                // For regular productions, both invoices are saved again in edit mode with empty
                // detail lists, rather than deleted.
                if (InvoiceBuy != null)
                {
                    InvoiceBuy.InvoiceDetailList.Clear();
                    InvoiceBuy.InsertInvoice(FormType._EDIT, "", null, 0, 0, "0", "0", 1, 1, 0, 1, null, false, true);
                }
                if (InvoiceSell != null)
                {
                    InvoiceSell.InvoiceDetailList.Clear();
                    InvoiceSell.InsertInvoice(FormType._EDIT, "", null, 0, 0, "0", "0", 1, 1, 0, 1, null, false, true);
                }
                if (CostMoney != null)
                {
                    // The cost money is removed through `Money` using the regular table names, and
                    // only after that is the master row deleted.
                    CostMoney.PermenantDeleteMoney("money", "moneydet", "checksdet");
                }
                MySQLClass.cmd1.CommandText =
                // Master
               "DELETE FROM production WHERE ProductionId = '" + ProductionId.ToString() + "';";

                MySQLClass.cmd1.ExecuteNonQuery();

            }
            // Return.
            return true;
        }
        catch (MySqlException) { }
        // Return.
        return false;
    }
    /// <summary>
    /// The parameters shadow the properties of the same names, so only the ids passed in are used.
    /// A zero id skips that group of deletes. The production row itself is never touched here.
    /// </summary>
    public bool DeleteDetails(long InvoiceSellId = 0, long InvoiceBuyId = 0, long CostMoneyId = 0)
    {
        try
        {
            // The text is reset first because the sell block assigns and the later blocks append.
            // If all three ids are zero, the command runs with empty text.
            MySQLClass.cmd1.CommandText = "";
            if (InvoiceSellId != 0)
                MySQLClass.cmd1.CommandText =
                // Sell
               "DELETE FROM invoicesproduction WHERE invoiceid = '" + InvoiceSellId.ToString() + "';" +
               "DELETE FROM invoicesdetproduction WHERE theinvoiceid = '" + InvoiceSellId.ToString() + "';" +
               "DELETE FROM moneyproduction WHERE moneyid IN (SELECT moneyid FROM moneydetproduction WHERE theinvoiceid = '" + InvoiceSellId.ToString() + "');" +
               "DELETE FROM moneydetproduction WHERE theinvoiceid = '" + InvoiceSellId.ToString() + "'; ";

            // This uses `+=`, so the buy deletes follow any sell deletes in the same batch.
            if (InvoiceBuyId != 0)
                MySQLClass.cmd1.CommandText +=
               "DELETE FROM invoicesproduction WHERE invoiceid = '" + InvoiceBuyId.ToString() + "';" +
               "DELETE FROM invoicesdetproduction WHERE theinvoiceid = '" + InvoiceBuyId.ToString() + "';" +
               "DELETE FROM moneyproduction WHERE moneyid IN (SELECT moneyid FROM moneydetproduction WHERE theinvoiceid = '" + InvoiceBuyId.ToString() + "');" +
               "DELETE FROM moneydetproduction WHERE theinvoiceid = '" + InvoiceBuyId.ToString() + "'; ";

            if (CostMoneyId != 0)
                MySQLClass.cmd1.CommandText +=
               "DELETE FROM MoneyProduction WHERE moneyid = '" + CostMoneyId.ToString() + "';" +
               "DELETE FROM MoneyDetProduction WHERE moneyid = '" + CostMoneyId.ToString() + "';";


            MySQLClass.cmd1.ExecuteNonQuery();
            // Return.
            return true;
        }
        catch (MySqlException) { }
        // Return.
        return false;
    }
    /// <summary>
    /// Removes every production row but no linked invoices or money. Any exception is swallowed.
    /// </summary>
    public static void DeleteAll()
    {
        try
        {
            MySQLClass.cmd1.CommandText =
               "DELETE FROM production;";
            MySQLClass.cmd1.ExecuteNonQuery();
        }
        catch
        {
        }
    }
    /// <summary>
    /// Returns null when no row has the id. The `isactive` argument, not the stored letter, picks
    /// the tables that the linked objects are loaded from.
    /// </summary>
    public static Production GetProductionByProductionId(long productionId, char isactive = 'Y')
    {
        Production Production = null;
        // Set Query.
        MySQLClass.cmd1.CommandText = "SELECT * FROM  production WHERE productionId = " + productionId.ToString() + " " +
                                                                                     "LIMIT 1;";
        // Send Query.
        MySqlDataReader UnitsReader = MySQLClass.cmd1.ExecuteReader();
        try
        {
            if (UnitsReader.Read())
            {
                Production = FillProductionValues(UnitsReader, isactive);
            }
        }
        catch (Exception) { }
        finally
        {
            // The reader is closed before the linked records are loaded, because those loads issue
            // new queries on the same `cmd1` connection.
            UnitsReader.Close();
            // Set Invoices
            if (Production != null)
            {
                Production.InvoiceBuy = Invoices.retreiveInvoice(Production.InvoiceBuyId, MySQLClass.cmd1, Production.InvoiceBuyTable, Production.InvoicesBuyDetTable);
                Production.InvoiceSell = Invoices.retreiveInvoice(Production.InvoiceSellId, MySQLClass.cmd1, Production.InvoiceSellTable, Production.InvoicesSellDetTable);
                Production.CostMoney = Money.retreiveMoney(Production.CostMoneyId, MySQLClass.cmd1, Production.MoneyBuyTable, Production.MoneyBuyDetTable);
            }
        }
        // return
        return Production;
    }
    /// <summary>
    /// Filters on the stored letter and passes the same letter to the constructor, so each object's
    /// table names match its status. The linked objects are not loaded and stay as the empty
    /// instances made by the constructor.
    /// </summary>
    public static async Task<List<Production>> GetAllProduction(char isActive = 'Y')
    {
        List<Production> productionList = new List<Production>();
        // Set Query
        MySQLClass.cmd1.CommandText = $"SELECT * FROM  production Where IsActive = '{isActive}';";
        // Send Query.
        DbDataReader productionReader = await MySQLClass.cmd1.ExecuteReaderAsync();
        try
        {
            // An exception while reading leaves the rows read so far in the returned list.
            while (productionReader.Read())
            {

                Production production = null;
                production = FillProductionValues(productionReader, isActive);
                productionList.Add(production);
            }
        }
        catch (Exception) { }
        finally
        { productionReader?.Close(); }
        // return
        return productionList;
    }
    /// <summary>
    /// Reads columns by position in the order of the CREATE TABLE statement. `c++` returns the
    /// current index and then advances it, so the reads run from 0 to 7.
    /// </summary>
    static Production FillProductionValues(DbDataReader Reader, char isactive = 'Y')
    {
        // The constructor sets the table names from `isactive`. The later assignment of `IsActive`
        // from the row does not change them.
        Production Production = new Production(isactive);
        int c = 0;
        Production.ProductionId = Reader.GetInt64(c++);
        Production.ProductionString = Reader.GetValue<string>(c++);
        Production.InvoiceBuyId = Reader.GetInt64(c++);
        Production.InvoiceSellId = Reader.GetInt64(c++);
        Production.CostMoneyId = Reader.GetInt64(c++);
        Production.ProductionDate = Reader.GetDateTime(c++);
        Production.Note = Reader.GetValue<string>(c++);
        Production.IsActive = Reader.GetChar(c++);
        // return
        return Production;
    }
    /// <summary>
    /// Returns display rows with column headers taken from `Functions.getLangStr` and dates shown
    /// as day-month-year. Both date bounds are inclusive, for example 01-03 to 31-03 covers all of
    /// March. Rows are ordered by id, highest first.
    /// </summary>
    public static DataTable GetAllProduction(string SearchStr, DateTime startDate, DateTime endDate, char send)
    {
        // Set Data Table
        DataTable Productions = new DataTable();
        // Set Query
        MySQLClass.cmd1.CommandText = $"SELECT ProductionId AS '{Functions.getLangStr("ProductionId")}', ProductionString AS '{Functions.getLangStr("Statement")}', Date_FORMAT(ProductionDate, '%d-%m-%Y') AS '{Functions.getLangStr("Date")}' " +
                                                                    " FROM production  Where Date(ProductionDate) >= Date('" + startDate.ToString(HelperVars.DateOnlyFormat) + "') " +
                                                                    "  AND Date(ProductionDate) <= Date('" + endDate.ToString(HelperVars.DateOnlyFormat) + "') " +
                                                                    "AND IsActive = '" + send.ToString() + "' " +
                                                                    (string.IsNullOrWhiteSpace(SearchStr) ? " " : " AND ProductionString LIKE CONCAT('%', @SearchStr, '%') ") ;

        MySQLClass.cmd1.CommandText += " Order By ProductionId DESC;";
        MySQLClass.cmd1.Parameters.Clear();
        // The search parameter is always added, even when a blank search omits the LIKE clause. An
        // unused parameter is simply ignored.
        MySQLClass.cmd1.Parameters.AddWithValue("@SearchStr", SearchStr ?? "");

        try
        {
            MySqlDataAdapter productionadapter = new MySqlDataAdapter(MySQLClass.cmd1);
            productionadapter.Fill(Productions);
        }
        catch (Exception e)
        {
            // On failure the message goes to the console and the table is returned as it stands,
            // possibly empty.
            Console.Write(e.Message);
        }
        // Return
        return Productions;
    }
    /// <summary>
    /// Sums buy-line quantities for one item in production invoices whose production has status
    /// 'N', restricted to one store when `storeId` is above 0. With no matching lines, `SUM` gives
    /// NULL, `GetDouble` throws, and the catch leaves the result at 0.
    /// </summary>
    public static double UnfinishedProductionQuant(string itemId, long storeId = 0)
    {
        double quant = 0;
        string storeCon = "";
        // A `storeId` of 0 or below adds no store filter, so every store is counted.
        if (storeId > 0)
            storeCon = " AND StoreId = '" + storeId.ToString() + "' ";
        MySqlDataReader UnitsReader = null;
        // Set Query.
        MySQLClass.cmd1.CommandText = "SELECT SUM(Quantity)  " +
                                      "FROM invoicesdetproduction as idet " +
                                      "JOIN invoicesproduction as inv on inv.invoiceid = idet.theinvoiceid " +
                                      "JOIN production AS p ON p.InvoiceBuyId = inv.InvoiceId " +
                                      " WHERE theItemId = @itemId " + storeCon +
                                      " and inv.InvoiceType = 'Buy' " +
                                      "AND p.IsActive = 'N';";
        MySQLClass.cmd1.Parameters.Clear();
        MySQLClass.cmd1.Parameters.AddWithValue("@itemId", itemId ?? "");
        try
        {
            // Send Query.
            UnitsReader = MySQLClass.cmd1.ExecuteReader();
            if (UnitsReader.Read())
            {
                quant = UnitsReader.GetDouble(0);
            }
            UnitsReader.Close();
        }
        catch (Exception) { if (UnitsReader != null) UnitsReader.Close(); }
        // return
        return quant;
    }
    /// <summary>
    /// Unlike `UnfinishedProductionQuant`, this does not join `production`, so buy lines of every
    /// production invoice count regardless of status. `ABS` makes signs irrelevant, for example
    /// lines of -3 and 2 give 5.
    /// </summary>
    public static double UnfinishedProductionQuantIn(string itemId, long storeId = 0)
    {
        double quant = 0;
        string storeCon = "";
        if (storeId > 0)
            storeCon = "AND StoreId = " + storeId.ToString();
        MySqlDataReader UnitsReader = null;
        // Set Query.
        MySQLClass.cmd1.CommandText = "SELECT SUM(ABS(Quantity))  " +
                                      "FROM invoicesdetproduction as idet " +
                                      "JOIN invoicesproduction as inv on inv.invoiceid = idet.theinvoiceid " +
                                      " WHERE theItemId= @itemId " + storeCon +
                                      " and inv.InvoiceType = 'Buy';";
        MySQLClass.cmd1.Parameters.Clear();
        MySQLClass.cmd1.Parameters.AddWithValue("@itemId", itemId ?? "");
        try
        {
            // Send Query.
            UnitsReader = MySQLClass.cmd1.ExecuteReader();
            if (UnitsReader.Read())
            {
                quant = UnitsReader.GetDouble(0);
            }
            UnitsReader.Close();
        }
        catch (Exception) { if (UnitsReader != null) UnitsReader.Close(); }
        // return
        return quant;
    }

    /// <summary>
    /// Builds one text block of all production rows, newest id first. Fields are separated by
    /// `SEPD2` and each record ends with `SEPR2`. The date uses a fixed year-month-day time format
    /// so it does not depend on the display format.
    /// </summary>
    public static string ExportProduction()
    {
        string Productions = "";
        MySQLClass.cmd1.CommandText = "SELECT ProductionId,ProductionString,InvoiceBuyId,InvoiceSellId,CostMoneyId,DATE_FORMAT(ProductionDate, '%Y-%m-%d %H:%i:%s'),Note,isactive " + Environment.NewLine +
                                      " FROM production" + Environment.NewLine +
                                      " ORDER BY ProductionId DESC;";
        MySqlDataReader UnitsReader = MySQLClass.cmd1.ExecuteReader();
        while (UnitsReader.Read())
        {
            // Every column, including ids and the date, is read as a string and written in the
            // SELECT order.
            Productions += UnitsReader.GetValue<string>(0) + HelperVars.SEPD2 +
                        UnitsReader.GetValue<string>(1) + HelperVars.SEPD2 +
                        UnitsReader.GetValue<string>(2) + HelperVars.SEPD2 +
                        UnitsReader.GetValue<string>(3) + HelperVars.SEPD2 +
                        UnitsReader.GetValue<string>(4) + HelperVars.SEPD2 +
                        UnitsReader.GetValue<string>(5) + HelperVars.SEPD2 +
                        UnitsReader.GetValue<string>(6) + HelperVars.SEPD2 +
                        UnitsReader.GetValue<string>(7) + HelperVars.SEPR2;

        }
        // Drops the last character of the text, where the final record's `SEPR2` was appended. An
        // empty table returns an empty string.
        if (!Productions.Equals(""))
            Productions = Productions.Substring(0, Productions.Length - 1);
        UnitsReader.Close();
        return Productions;
    }
    #endregion
}

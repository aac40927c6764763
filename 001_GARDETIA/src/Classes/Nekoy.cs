/*
 * Keeps Nekoy records and NekoyMoney rows. A Nekoy record is an entry with a date, account ids,
 * several percentages, an invoice total, a tax value and a one-letter active flag. A NekoyMoney
 * row links a Nekoy id (NId) to another id (MId). Both classes go through the shared command
 * MySQLClass.cmd1, write or look up rows by key and read result columns by position, so the column
 * order in each StrQuery table definition must match the reads. Nekoy also builds two report
 * tables that join rows to account names, compute tax and the nekoy amount per row, and filter by
 * a date range and optional ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Data;
using System.Globalization;
using GARDETIA.Classes.Database;
using GARDETIA.Global;

namespace GARDETIA.Classes
{
   /// <summary>
   /// One row of the Nekoy table; AccId and CompanyId are the values the reports match against
   /// accounts.accountid.
   /// </summary>
   public class Nekoy
    {
        public long Id { set; get; }
        public string NString { set; get; }
        public DateTime NDate { set; get; }
        public string AccId { set; get; }
        public string MaktabId { set; get; }
        public string MandobId { set; get; }
        public string CompanyId { set; get; }
        public double MaktabPer { set; get; }
        public double MandobPer { set; get; }
        public double CompanyPer { set; get; }
        public double NekoyPer { set; get; }
        public double OtherPer { set; get; }
        public double InvTotal { set; get; }
        public string TaxValue { set; get; }
        
        /// <summary>
        /// Stored in a one-character column; the constructor starts it at 'N'.
        /// </summary>
        public char IsActive { set; get; }
        
        /// <summary>
        /// Defaults are Id 0, empty strings, the current time for NDate, zero percentages and
        /// total, and TaxValue "17%". AllNekoy can put an object built this way at the head of its
        /// list.
        /// </summary>
        public Nekoy()
        {
            Id = 0 ;
            NString = "";
            NDate = DateTime.Now;
            AccId = CompanyId = MaktabId = MandobId = "";
            MaktabPer = CompanyPer = MandobPer = 0;
            NekoyPer = OtherPer = 0;
            TaxValue = "17%";
            InvTotal = 0;
            IsActive = 'N';
        }

        public bool INSERT()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                // Strings go through parameters, but the date and numbers are inlined; numbers are
                // written in the invariant format.
                MySQLClass.cmd1.CommandText =
                     @" INSERT INTO Nekoy (NString,NDate,AccId,MaktabId,MandobId,CompanyId,MaktabPer,MandobPer,CompanyPer,NekoyPer,OtherPer,InvTotal,TaxValue,IsActive) VALUES "
                    +$@"(@NString,'{NDate.ToString(HelperVars.DateTimeFormat)}',"
                    +$@"@AccId,@MaktabId,@MandobId,@CompanyId,'"
                    +$@"{MaktabPer.ToString(CultureInfo.InvariantCulture)}','{MandobPer.ToString(CultureInfo.InvariantCulture)}','{CompanyPer.ToString(CultureInfo.InvariantCulture)}','{NekoyPer.ToString(CultureInfo.InvariantCulture)}','{OtherPer.ToString(CultureInfo.InvariantCulture)}','"
                    +$@"{InvTotal.ToString(CultureInfo.InvariantCulture)}',@TaxValue,'{IsActive}');";
                // ExecuteScalar returns the result of this appended SELECT, the key generated for
                // the INSERT, which becomes Id.
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                MySQLClass.cmd1.Parameters.AddWithValue("@NString", NString ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@AccId", AccId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@MaktabId", MaktabId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@MandobId", MandobId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@CompanyId", CompanyId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@TaxValue", TaxValue ?? "");
                Id =Convert.ToInt64( MySQLClass.cmd1.ExecuteScalar());
                return true;

            }
            catch
            {

            }
            // Reached after any exception, not only a MySqlException, so false can also come from
            // a failed conversion of the returned key.
            return false;
        }

        public bool Update()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                // Rewrites every column of the row whose Id matches this object's Id, with the
                // same date and number formats as INSERT, so values read back by RetrieveNekoy
                // match what was written.
                MySQLClass.cmd1.CommandText = " UPDATE Nekoy SET " +
                   @" NString = @NString, " +
                   @" NDate = '"+NDate.ToString(HelperVars.DateTimeFormat) +"', " +
                   @" AccId = @AccId, " +
                   @" MaktabId = @MaktabId, " +
                   @" MandobId = @MandobId, " +
                   @" CompanyId = @CompanyId, " +
                   @" MaktabPer = '" + MaktabPer.ToString(CultureInfo.InvariantCulture) + "', " +
                   @" MandobPer = '" + MandobPer.ToString(CultureInfo.InvariantCulture) + "', " +
                   @" CompanyPer = '" + CompanyPer.ToString(CultureInfo.InvariantCulture) + "', " +
                   @" NekoyPer = '" + NekoyPer.ToString(CultureInfo.InvariantCulture) + "', " +
                   @" OtherPer = '" + OtherPer.ToString(CultureInfo.InvariantCulture) + "', " +
                   @" InvTotal = '" + InvTotal.ToString(CultureInfo.InvariantCulture) + "', " +
                   @" TaxValue = @TaxValue, " +
                   @" IsActive = '" + IsActive.ToString() + "' " +
                    " WHERE Id = '" + Id.ToString() + "';";
                MySQLClass.cmd1.Parameters.AddWithValue("@NString", NString ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@AccId", AccId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@MaktabId", MaktabId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@MandobId", MandobId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@CompanyId", CompanyId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@TaxValue", TaxValue ?? "");

                MySQLClass.cmd1.ExecuteNonQuery();
                return true;

            }
            catch (MySqlException ex)
            {

            }
            return false;
        }

        /// <summary>
        /// Deletes by the given id text; true means the statement ran without a MySqlException,
        /// even if no row matched.
        /// </summary>
        public static bool Delete(string id)
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = "DELETE FROM Nekoy WHERE Id = @Id;";
                MySQLClass.cmd1.Parameters.AddWithValue("@Id", id);
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException ex)
            {

            }
            return false;
        }
        /// <summary>
        /// Sets only the flag of one row; any exception is swallowed, so the caller gets no sign of
        /// failure.
        /// </summary>
        public static void UpdateIsActive(string ID,string IsActive)
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = $@"Update Nekoy SET IsActive = @IsActive WHERE Id = @Id;";
                MySQLClass.cmd1.Parameters.AddWithValue("@IsActive", IsActive ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@Id", ID);
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch { }
        }
        /// <summary>
        /// Loads one Nekoy by Id, or returns null when no row matches or reading fails. A caller
        /// may pass its own command; otherwise the shared cmd1 is used and its parameters and text
        /// are replaced.
        /// </summary>
        public static Nekoy RetrieveNekoy(string Id, MySqlCommand cmd1 = null)
        {
            Nekoy Nekoy = null;

            if (cmd1 == null)
                cmd1 = MySQLClass.cmd1;

            MySqlDataReader dr = null;
            cmd1.Parameters.Clear();
            cmd1.CommandText = "SELECT * FROM Nekoy WHERE Id = @Id;";
            cmd1.Parameters.AddWithValue("@Id", Id);
            try
            {
                dr = cmd1.ExecuteReader();
                if (dr.Read())
                {
                    Nekoy = new Nekoy();
                    // x walks the columns in table order, so each read takes the next column; a
                    // column added in the middle of the table would shift every later read.
                    int x = 0;
                    Nekoy.Id = dr.GetInt64(x++);
                    Nekoy.NString = dr.GetValue<string>(x++);
                    Nekoy.NDate = dr.GetDateTime(x++);
                    Nekoy.AccId = dr.GetValue<string>(x++);
                    Nekoy.MaktabId = dr.GetValue<string>(x++);
                    Nekoy.MandobId = dr.GetValue<string>(x++);
                    Nekoy.CompanyId = dr.GetValue<string>(x++);
                    // These columns are VARCHAR in the schema; the stored text is read with the
                    // invariant culture, the format INSERT and Update write.
                    Nekoy.MaktabPer = Convert.ToDouble(dr.GetValue(x++), CultureInfo.InvariantCulture);
                    Nekoy.MandobPer = Convert.ToDouble(dr.GetValue(x++), CultureInfo.InvariantCulture);
                    Nekoy.CompanyPer = Convert.ToDouble(dr.GetValue(x++), CultureInfo.InvariantCulture);
                    Nekoy.NekoyPer = Convert.ToDouble(dr.GetValue(x++), CultureInfo.InvariantCulture);
                    Nekoy.OtherPer = Convert.ToDouble(dr.GetValue(x++), CultureInfo.InvariantCulture);
                    Nekoy.InvTotal = Convert.ToDouble(dr.GetValue(x++), CultureInfo.InvariantCulture);
                    Nekoy.TaxValue = dr.GetValue<string>(x++);
                    // GetChar reads the single character stored in IsActive.
                    Nekoy.IsActive = dr.GetChar(x++);

                }
            }
            catch (Exception ex)
            {

            }
            finally
            {
                // dr stays null if ExecuteReader throws, hence the null-conditional close.
                dr?.Close();
            }
            return Nekoy;
        }
        /// <summary>
        /// Returns every Nekoy row ordered by Id. With all set to true and at least one row
        /// present, a default Nekoy (Id 0, empty fields, IsActive 'N') comes first, so the list
        /// holds one entry more than the table. An empty table gives an empty list either way.
        /// </summary>
        public static List<Nekoy> AllNekoy(string date,bool all = false,string withid = "")
        {
            List<Nekoy> Nekoylst = new List<Nekoy>();

            MySQLClass.cmd1.CommandText = "SELECT tr.*" +
                    $" FROM Nekoy AS tr" +
                    $" ORDER BY Id; ";
            // Runs before the try, so an error executing the query reaches the caller with no
            // reader to close.
            MySqlDataReader dr = MySQLClass.cmd1.ExecuteReader();
            try
            {
            if (all && dr.HasRows)
            {
                Nekoy Nekoy2 = new Nekoy();
                
                Nekoylst.Add(Nekoy2);
            }
            while (dr.Read())
            {
                Nekoy Nekoy = new Nekoy();
                int x = 0;
                Nekoy.Id = dr.GetInt64(x++);
                Nekoy.NString = dr.GetValue<string>(x++);
                Nekoy.NDate = dr.GetDateTime(x++);
                Nekoy.AccId = dr.GetValue<string>(x++);
                Nekoy.MaktabId = dr.GetValue<string>(x++);
                Nekoy.MandobId = dr.GetValue<string>(x++);
                Nekoy.CompanyId = dr.GetValue<string>(x++);
                Nekoy.MaktabPer = Convert.ToDouble(dr.GetValue(x++), CultureInfo.InvariantCulture);
                Nekoy.MandobPer = Convert.ToDouble(dr.GetValue(x++), CultureInfo.InvariantCulture);
                Nekoy.CompanyPer = Convert.ToDouble(dr.GetValue(x++), CultureInfo.InvariantCulture);
                Nekoy.NekoyPer = Convert.ToDouble(dr.GetValue(x++), CultureInfo.InvariantCulture);
                Nekoy.OtherPer = Convert.ToDouble(dr.GetValue(x++), CultureInfo.InvariantCulture);
                Nekoy.InvTotal = Convert.ToDouble(dr.GetValue(x++), CultureInfo.InvariantCulture);
                Nekoy.TaxValue = dr.GetValue<string>(x++);
                Nekoy.IsActive = dr.GetChar(x++);
                Nekoylst.Add(Nekoy);
            }
            }
            finally
            {
                // The reader is closed even when a field read throws; that exception still reaches
                // the caller.
                dr.Close();
            }
            return Nekoylst;
        }
        /// <summary>
        /// Builds a report of Nekoy rows dated between from and to, both days included, with
        /// customer and company names taken from accounts. Each row shows the total, the tax
        /// InvTotal * TaxValue / 100 and the nekoy amount NekoyPer * InvTotal * (1 + TaxValue /
        /// 100). For InvTotal 200, TaxValue 17 and NekoyPer 0.1 these give 34 and 0.1 * 200 * 1.17
        /// = 23.4. Rows without a matching account on either side are dropped by the inner joins.
        /// </summary>
        public static DataTable TaxTable(string from, string to,string compid,string Accid,string IsActive)
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.CommandText = $@" SELECT
                    Id AS '#',
                    NString AS 'البيان',
                    acc.accountstring AS 'الزبون',
                    acc1.accountstring AS 'الشركة',
                    InvTotal AS 'القيمة',
                    InvTotal * TaxValue / 100 AS 'الضريبة',
                    NekoyPer * InvTotal * (1 + TaxValue / 100) AS 'nekoy',
                    DATE_FORMAT(ndate, '%Y-%m-%d') AS  'التاريخ'

                    FROM nekoy JOIN accounts AS acc ON acc.accountid = AccId
                    JOIN accounts AS acc1 ON acc1.accountid = CompanyId
                    WHERE Date(ndate) BETWEEN DATE(@from) AND DATE(@to) 
                    {(!string.IsNullOrWhiteSpace(Accid) ? " AND Accid = @Accid " : " ") 
                    }{(!string.IsNullOrWhiteSpace(compid) ? " AND CompanyId = @compid " : " ")}
                    {(!string.IsNullOrWhiteSpace(compid) ? " AND CompanyId = @compid " : " ")}
                    {(!string.IsNullOrWhiteSpace(compid) ? " AND CompanyId = @compid " : " ")}
                    {(!string.IsNullOrWhiteSpace(IsActive) ? " AND nekoy.IsActive = @IsActive " : " ")}

                    ORDER BY ID DESC
                ; ";
            // All five parameters are bound every time; a blank Accid, compid or IsActive leaves
            // its clause out of the SQL, so that value goes unused and the filter is off.
            MySQLClass.cmd1.Parameters.AddWithValue("@from", from ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@to", to ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@Accid", Accid ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@compid", compid ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@IsActive", IsActive ?? "");
            // The adapter runs cmd1 and fills a DataSet; the single SELECT yields one table,
            // returned with the Arabic aliases as column headers.
            MySqlDataAdapter comm = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet ds = new DataSet();
            comm.Fill(ds);
            return ds.Tables[0];
        }
        /// <summary>
        /// Same report as TaxTable, limited to Nekoy rows that have no money row pointing at them
        /// through fileid with moneytype MoneyIn or null. The LEFT JOIN keeps every Nekoy row, and
        /// ISNULL(m.fileid) then keeps only those where no such money row was found. For example,
        /// Nekoy 5 with a money row of fileid 5 and type MoneyIn is left out, while one whose only
        /// money row has another type stays.
        /// </summary>
        public static DataTable MoneyTaxTable(string from, string to,string compid,string Accid,string IsActive)
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.CommandText = $@" SELECT
                    Id AS '#',
                    NString AS 'البيان',
                    acc.accountstring AS 'الزبون',
                    acc1.accountstring AS 'الشركة',
                    InvTotal AS 'القيمة',
                    InvTotal * TaxValue / 100 AS 'الضريبة',
                    NekoyPer * InvTotal * (1 + TaxValue / 100) AS 'nekoy',
                    DATE_FORMAT(ndate, '%Y-%m-%d') AS  'التاريخ'

                    FROM nekoy JOIN accounts AS acc ON acc.accountid = AccId
                    JOIN accounts AS acc1 ON acc1.accountid = CompanyId
                    LEFT JOIN money AS m ON m.fileid = nekoy.id AND IFNULL(m.moneytype,'MoneyIn') = 'MoneyIn'

                    WHERE Date(ndate) BETWEEN DATE(@from) AND DATE(@to) 
                    {(!string.IsNullOrWhiteSpace(Accid) ? " AND Accid = @Accid " : " ") 
                    }{(!string.IsNullOrWhiteSpace(compid) ? " AND CompanyId = @compid " : " ")}
                    {(!string.IsNullOrWhiteSpace(compid) ? " AND CompanyId = @compid " : " ")}
                    {(!string.IsNullOrWhiteSpace(compid) ? " AND CompanyId = @compid " : " ")}
                    {(!string.IsNullOrWhiteSpace(IsActive) ? " AND nekoy.IsActive = @IsActive " : " ")}
                    AND ISNULL(m.fileid)

                    ORDER BY ID DESC
                ; ";
            MySQLClass.cmd1.Parameters.AddWithValue("@from", from ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@to", to ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@Accid", Accid ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@compid", compid ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@IsActive", IsActive ?? "");
            // As in TaxTable, the first and only table of the filled DataSet is returned.
            MySqlDataAdapter comm = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet ds = new DataSet();
            comm.Fill(ds);
            return ds.Tables[0];
        }

        /// <summary>
        /// Creates the Nekoy table if it is missing. The column order here is the order
        /// RetrieveNekoy and AllNekoy read by position; InvTotal is the only DOUBLE among the
        /// amounts, and IsActive holds one character.
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS Nekoy ("+
      "Id BIGINT AUTO_INCREMENT," +
      "NString VARCHAR(200)," +
      "NDate DATETIME," +
      "AccId VARCHAR(100)," +
      "MaktabId VARCHAR(100)," +
      "MandobId VARCHAR(100)," +
      "CompanyId VARCHAR(100)," +
      "MaktabPer VARCHAR(100)," +
      "MandobPer VARCHAR(100)," +
      "CompanyPer VARCHAR(100)," +
      "NekoyPer VARCHAR(100)," +
      "OtherPer VARCHAR(100)," +
      "InvTotal DOUBLE," +
      "TaxValue VARCHAR(100)," +
      "IsActive VARCHAR(1)," +

      "PRIMARY KEY(Id)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";

        
    }
    /// <summary>
    /// Links a Nekoy id, NId, with another id, MId, one pair per row of the NekoyMoney table; Id is
    /// the row's own key.
    /// </summary>
    public class NekoyMoney
    {
        public long Id { set; get; }
        public long NId { set; get; }
        public long MId { set; get; }
        
        /// <summary>
        /// Id is left at 0 until Insert or a read sets it.
        /// </summary>
        public NekoyMoney()
        {
            NId = 0;
            MId = 0;
        }

        /// <summary>
        /// Adds the pair and stores the new key in Id; a MySqlException is swallowed, Id stays
        /// unchanged, and there is no return value to show it.
        /// </summary>
        public void Insert()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "INSERT INTO NekoyMoney(NID,MID) " +
                    "VALUES ('" + NId.ToString() + "','" + MId.ToString() +"');";
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                Id = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
            }
            catch (MySqlException ex)
            {

            }

        }

        /// <summary>
        /// Rewrites both ids of the row whose key is Id; true means the statement ran.
        /// </summary>
        public bool Update()
        {
            try
            {
                MySQLClass.cmd1.CommandText = " UPDATE NekoyMoney SET " +
                    " NId = '" + NId.ToString() + "', " +
                    " MId = '"   +   MId.ToString() + "' " +
                    " WHERE Id = '" + Id.ToString() + "';";

                MySQLClass.cmd1.ExecuteNonQuery();
                return true;

            }
            catch (MySqlException ex)
            {

            }
            return false;
        }

        /// <summary>
        /// TRUNCATE empties the whole table, removing every link for every Nekoy, not only this
        /// object's.
        /// </summary>
        public static void DeleteAll()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "TRUNCATE TABLE NekoyMoney;";
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch { }
        }
        /// <summary>
        /// Deletes the row whose key is the given text, which need not be this object's Id; after
        /// success this object's Id is set to 0.
        /// </summary>
        public void DeleteById(string Id)
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = "DELETE FROM NekoyMoney WHERE ID = @Id;";
                MySQLClass.cmd1.Parameters.AddWithValue("@Id", Id);
                MySQLClass.cmd1.ExecuteNonQuery();
                Id = "0";
                // this.Id is needed because the parameter named Id hides the property.
                this.Id = 0;
            }
            catch { }
        }

        /// <summary>
        /// Returns the first link found for NId, or null when none exists; with several rows for
        /// one NId and no ORDER BY, the server decides which comes first.
        /// </summary>
        public static NekoyMoney retreiveNekoyMoney(string NId)
        {
            NekoyMoney NekoyMoney = null;

            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.CommandText = "SELECT * FROM NekoyMoney WHERE NId = @NId;";
            MySQLClass.cmd1.Parameters.AddWithValue("@NId", NId);
            MySqlDataReader dr = MySQLClass.cmd1.ExecuteReader();
            if (dr.Read())
            {
                NekoyMoney = new NekoyMoney();
                NekoyMoney.Id = dr.GetInt64(0);
                NekoyMoney.NId = dr.GetInt64(1);
                NekoyMoney.MId = dr.GetInt64(2);

            }
            dr.Close();
            return NekoyMoney;
        }
        /// <summary>
        /// Returns all links for NId, or an empty list when there are none; columns are read by
        /// position as Id, NId, MId.
        /// </summary>
        public static List<NekoyMoney> AllNekoyMoney(string NId)
        {
            
            List<NekoyMoney> NekoyMoneylst = new List<NekoyMoney>();

            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.CommandText = " SELECT * FROM NekoyMoney WHERE NId = @NId;";
            MySQLClass.cmd1.Parameters.AddWithValue("@NId", NId);
            MySqlDataReader dr = MySQLClass.cmd1.ExecuteReader();
            while (dr.Read())
            {
                NekoyMoney NekoyMoney = new NekoyMoney();
                NekoyMoney.Id = dr.GetInt64(0);
                NekoyMoney.NId = dr.GetInt64(1);
                NekoyMoney.MId = dr.GetInt64(2);
             
                NekoyMoneylst.Add(NekoyMoney);
            }
            dr.Close();
            return NekoyMoneylst;
        }

        /// <summary>
        /// Table definition matching the positional reads above: Id, NId, MId.
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS NekoyMoney (" +
      "Id BIGINT AUTO_INCREMENT," +
      "NId BIGINT," +
      "MId BIGINT," +
      "PRIMARY KEY(Id)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";
    }
}

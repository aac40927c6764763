/*
 * Models one insurance record that links a client account, an income account and two money
 * entries, and stores it in generalinsurances. Insert takes the money ids from the attached Money
 * objects, writes the row inside a transaction and reads back the new key. Update writes all
 * fields through a command the caller supplies and then reloads both Money objects by id.
 * GetGeneralInsuranceByInsuranceId reads a row by position and then loads its Money objects.
 * GetAllGeneralInsurances returns a display table filtered by a chosen date column and optional
 * type and account conditions. Dates are sent as literals in HelperVars.DateOnlyFormat, and
 * amounts as invariant-culture text so the decimal separator is always a dot.
 */
using System;
using System.Data;
using System.Globalization;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;

namespace GARDETIA.Classes
{
    public class GeneralInsurance
    {
        /// <summary>
        /// Stays 0 until Insert sets it from the generated key or a read fills it. Update and
        /// Delete select their row by this value.
        /// </summary>
        public long InsuranceId { get; set; }
        public string InsuranceString { get; set; }
        public string ClientAccountId { get; set; }
        public string IncomeAccountId { get; set; }
        public long MoneyInId { get; set; }
        public long MoneyInsuranceId { get; set; }
        public DateTime InsuranceDate { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string InsuranceType { get; set; }
        public double InsuranceAmount { get; set; }
        public double InstallmentValue { get; set; }
        public string Note { get; set; }
        /// <summary>
        /// Stored as a single character, and the constructor sets 'Y'.
        /// </summary>
        public char IsActive { get; set; }

        /// <summary>
        /// Insert copies this object's MoneyId into MoneyInId. Update and the read method replace
        /// this object with one freshly loaded by id.
        /// </summary>
        public Money MoneyIn { get; set; }

        public Money MoneyInsurance { get; set; }



        /// <summary>
        /// All three dates start at the current time, and both Money objects are new, so an Insert
        /// with no further setup stores whatever MoneyId a new Money carries.
        /// </summary>
        public GeneralInsurance()
        {
            MoneyInsuranceId = 0;
            IsActive = 'Y';
            InsuranceDate = DateTime.Now;
            StartDate = DateTime.Now;
            EndDate = DateTime.Now;
            MoneyIn = new Money();
            MoneyInsurance = new Money();

        }

        #region DataBase

        public bool Insert()
        {
            try
            {
                // The attached Money objects take precedence over the id properties. A non-null
                // MoneyIn overwrites MoneyInId, and only a null one leaves the property as it was
                // set.
                if (MoneyIn != null)
                    MoneyInId = MoneyIn.MoneyId;
                if (MoneyInsurance != null)
                    MoneyInsuranceId = MoneyInsurance.MoneyId;

                // The transaction start, the insert and the id query are joined into one command
                // text, so they run in order on one connection and LAST_INSERT_ID reports this
                // insert's key.
                MySQLClass.cmd1.CommandText = "START TRANSACTION;";

                // The null lets the table generate InsuranceId. The other values follow column
                // order, so a change to the table's columns must be mirrored here and in
                // FillGeneralInsuranceValues.
                MySQLClass.cmd1.CommandText += "INSERT INTO generalinsurances VALUES (null,@InsuranceString,@ClientAccountId,@IncomeAccountId," + MoneyInId.ToString() + "," + MoneyInsuranceId.ToString() + ",'" + InsuranceDate.ToString(HelperVars.DateOnlyFormat) + "','" + StartDate.ToString(HelperVars.DateOnlyFormat) + "','" + EndDate.ToString(HelperVars.DateOnlyFormat) + "',@InsuranceType," + InsuranceAmount.ToString(CultureInfo.InvariantCulture) + "," + InstallmentValue.ToString(CultureInfo.InvariantCulture) + ",@Note,'" + IsActive.ToString() + "' );";
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@InsuranceString", InsuranceString ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@ClientAccountId", ClientAccountId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@IncomeAccountId", IncomeAccountId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@InsuranceType", InsuranceType ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@Note", Note ?? "");
                // START TRANSACTION and INSERT return no rows, so the scalar read here is the
                // LAST_INSERT_ID value.
                InsuranceId = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = "COMMIT;";
                MySQLClass.cmd1.ExecuteNonQuery();

                return true;
            }
            catch (MySqlException)
            {
                // On a database error the command is passed to MySQLClass.RollbackQuietly and
                // false is returned. Other exception types propagate.
                MySQLClass.RollbackQuietly(MySQLClass.cmd1);
            }
            return false;
        }

        /// <summary>
        /// Runs on the command the caller passes rather than the shared one. Unlike Insert, it
        /// writes MoneyInId and MoneyInsuranceId as they stand. It then replaces MoneyIn and
        /// MoneyInsurance by loading those ids through the same command. A MySqlException from the
        /// update or from the reloads gives false.
        /// </summary>
        public bool Update(MySqlCommand cmd1)
        {
            try
            {
                // The dates and numbers go in as literals, so the shared date format and the
                // invariant culture's number text decide what gets stored.
                cmd1.CommandText = "UPDATE generalinsurances SET InsuranceString = @InsuranceString,ClientAccountId = @ClientAccountId,IncomeAccountId = @IncomeAccountId,InsuranceDate = '" + InsuranceDate.ToString(HelperVars.DateOnlyFormat) + "',StartDate = '" + StartDate.ToString(HelperVars.DateOnlyFormat) + "',EndDate = '" + EndDate.ToString(HelperVars.DateOnlyFormat) + "',InsuranceType = @InsuranceType,InsuranceAmount = '" + InsuranceAmount.ToString(CultureInfo.InvariantCulture) + "',InstallmentValue = '" + InstallmentValue.ToString(CultureInfo.InvariantCulture) + "',Note = @Note,MoneyInId= '" + MoneyInId.ToString() + "', MoneyInsuranceId= '" + MoneyInsuranceId.ToString() + "', IsActive= '" + IsActive.ToString() + "'" + "WHERE InsuranceId = " + InsuranceId.ToString() + ";";
                cmd1.Parameters.Clear();
                cmd1.Parameters.AddWithValue("@InsuranceString", InsuranceString ?? "");
                cmd1.Parameters.AddWithValue("@ClientAccountId", ClientAccountId ?? "");
                cmd1.Parameters.AddWithValue("@IncomeAccountId", IncomeAccountId ?? "");
                cmd1.Parameters.AddWithValue("@InsuranceType", InsuranceType ?? "");
                cmd1.Parameters.AddWithValue("@Note", Note ?? "");

                cmd1.ExecuteNonQuery();
                cmd1.Parameters.Clear();
                // Reloading after the write keeps the attached Money objects in step with the ids
                // just stored.
                MoneyIn = Money.retreiveMoney(MoneyInId, cmd1);
                MoneyInsurance = Money.retreiveMoney(MoneyInsuranceId, cmd1);
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }

        /// <summary>
        /// Deletes only the generalinsurances row with this InsuranceId. The Money objects and the
        /// id properties of this instance are left as they are.
        /// </summary>
        public bool Delete()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM generalinsurances WHERE InsuranceId = '" + InsuranceId.ToString() + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }

        /// <summary>
        /// Returns null when no row has this id or when filling the values throws, since any
        /// exception there is swallowed. The Money objects are loaded in finally, after the reader
        /// is closed, because they reuse the same shared command.
        /// </summary>
        public static GeneralInsurance GetGeneralInsuranceByInsuranceId(long insuranceId)
        {
            GeneralInsurance con = null;
            MySQLClass.cmd1.CommandText = "SELECT * FROM generalinsurances WHERE InsuranceId = " + insuranceId.ToString() + " LIMIT 1;";
            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            try
            {
                if (Reader.Read())
                    con = FillGeneralInsuranceValues(Reader);
            }
            catch (Exception) { }
            finally
            {
                Reader.Close();
                if (con != null)
                {
                    con.MoneyIn = Money.retreiveMoney(con.MoneyInId, MySQLClass.cmd1);
                    con.MoneyInsurance = Money.retreiveMoney(con.MoneyInsuranceId, MySQLClass.cmd1);
                }
            }
            return con;
        }

        /// <summary>
        /// Reads columns 0 to 13 by position, which must match both the table's column order and
        /// the value list in Insert. The reader must already be positioned on a row.
        /// </summary>
        private static GeneralInsurance FillGeneralInsuranceValues(MySqlDataReader Reader)
        {
            GeneralInsurance con = new GeneralInsurance();
            int i = 0;
            con.InsuranceId = Reader.GetInt64(i++);
            con.InsuranceString = Reader.GetValue<string>(i++);
            con.ClientAccountId = Reader.GetValue<string>(i++);
            con.IncomeAccountId = Reader.GetValue<string>(i++);
            con.MoneyInId = Reader.GetInt64(i++);
            con.MoneyInsuranceId = Reader.GetInt64(i++);

            con.InsuranceDate = Reader.GetDateTime(i++);
            con.StartDate = Reader.GetDateTime(i++);
            con.EndDate = Reader.GetDateTime(i++);
            con.InsuranceType = Reader.GetValue<string>(i++);
            con.InsuranceAmount = Reader.GetDouble(i++);
            con.InstallmentValue = Reader.GetDouble(i++);
            con.Note = Reader.GetValue<string>(i++);
            con.IsActive = Reader.GetChar(i++);
            return con;
        }

        /// <summary>
        /// DateType is placed in the query as a column name, so it must be one of the table's date
        /// columns such as InsuranceDate, StartDate or EndDate. The range includes both end days.
        /// Each optional filter is added only when its argument is non-blank, yet all three
        /// parameters are always bound, because unused parameters are simply ignored. Any failure
        /// yields null instead of an exception.
        /// </summary>
        public static DataTable GetAllGeneralInsurances(DateTime startDate, DateTime endDate, string DateType, string InsuranceType = null, string AccountId = null, string AccountId1 = null)
        {
            string type = "";
            if (!string.IsNullOrWhiteSpace(InsuranceType))
                type = "AND InsuranceType = @InsuranceType";

            string accountCondition = "";
            if (!string.IsNullOrWhiteSpace(AccountId))
                accountCondition = "AND ClientAccountId = @AccountId ";

            string accountCondition2 = "";
            if (!string.IsNullOrWhiteSpace(AccountId1))
                accountCondition2 = "AND IncomeAccountId = @AccountId1 ";

            DataSet ds = null;
            try
            {
                // Both joins to accounts are LEFT JOINs, so a record whose client or income
                // account is missing still appears, with no name in that column. The dates come
                // back as day-month-year text.
                MySQLClass.cmd1.CommandText = "SELECT InsuranceId AS 'رقم التأمين', InsuranceString AS 'البيان', acc.AccountString AS 'الزبون', acc1.AccountString AS 'المورد', DATE_FORMAT(InsuranceDate, '%d-%m-%Y') AS 'التاريخ', DATE_FORMAT(StartDate, '%d-%m-%Y') AS 'بداية التأمين', DATE_FORMAT(EndDate, '%d-%m-%Y') AS 'نهاية التأمين', InsuranceType AS 'نوع التأمين', InsuranceAmount AS 'قيمة التأمين', InstallmentValue AS 'قيمة القسط' FROM generalinsurances LEFT JOIN accounts AS acc  ON ClientAccountId = acc.AccountId LEFT JOIN accounts AS acc1 ON IncomeAccountId = acc1.AccountId WHERE " + DateType + " >= '" + startDate.ToString(HelperVars.DateOnlyFormat) + " ' And " + DateType + " <= '" + endDate.ToString(HelperVars.DateOnlyFormat) + "' " + type + accountCondition + accountCondition2;
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@InsuranceType", InsuranceType ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@AccountId", AccountId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@AccountId1", AccountId1 ?? "");
                MySqlDataAdapter adapter = new MySqlDataAdapter(MySQLClass.cmd1);
                ds = new DataSet();
                adapter.Fill(ds);
                MySQLClass.cmd1.Parameters.Clear();
            }
            catch (Exception) { }
            // Null covers both a failed query and a fill that produced no table.
            if (ds == null || ds.Tables.Count == 0) return null;
            return ds.Tables[0];

        }

        #endregion
    }
}

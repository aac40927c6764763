/*
 * Stores maintenance records for resources in the MySQL table maintenance, and builds the report
 * and search tables that list them. Every method runs its SQL through the one shared static
 * command MySQLClass.cmd1. Each method sets that command's parameters and CommandText just before
 * it executes, so nothing carries over between calls except values a method leaves unreset.
 * Instance methods read or write the fields of one record, and insert stores the new key in
 * MaintenanceId for a later update. The static and report methods fill or return DataTables. They
 * count only rows whose State matches a given literal, and take optional resource or project
 * filters.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARDETIA.Classes
{
    public class Maintenance
    {
        public int MaintenanceId { get; set; }

        public string Cause { get; set; }

        public string Problem { get; set; }

        public string Solution { get; set; }

        public string Notes { get; set; }

        /// <summary>
        /// Holds one of the three literals in the trailing comment; the reports below select rows
        /// by comparing it to the middle one.
        /// </summary>
        public string State { get; set; }  // مفتوح - مغلق - تجميد

        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        public string ETCost { get; set; }

        public string ETTime { get; set; }

        public int ResourceId { get; set; }

        /// <summary>
        /// Text fields start empty and the two estimates start at "0", so insert never sends null
        /// for them; StartDate and EndDate are not set and stay DateTime.MinValue until assigned.
        /// </summary>
        public Maintenance()//constructor to set default values
        {
            this.Cause = "";
            this.Problem = "";
            this.Solution = "";
            this.Notes = "";
            this.State = "";
            this.ETCost = "0";
            this.ETTime = "0";
            this.ResourceId = 0;
        }

        /// <summary>
        /// Adds this record as a new row and, on success, puts the generated key into
        /// MaintenanceId; returns false when MySQL throws a MySqlException, and any other exception
        /// propagates to the caller.
        /// </summary>
        public bool insert()
        {
            try
            {
                // Clearing first matters because cmd1 is shared and may still hold parameters from
                // a previous call.
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@Cause", this.Cause ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@Problem", this.Problem ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@Solution", this.Solution ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@Notes", this.Notes ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@State", this.State ?? "");
                // Only the date part is sent, as for example 2024/03/07, so any time of day in
                // StartDate or EndDate is dropped.
                MySQLClass.cmd1.Parameters.AddWithValue("@StartDate", this.StartDate.ToString("yyyy/MM/dd"));
                MySQLClass.cmd1.Parameters.AddWithValue("@EndDate", this.EndDate.ToString("yyyy/MM/dd"));
                MySQLClass.cmd1.Parameters.AddWithValue("@ETCost", this.ETCost ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@ETTime", this.ETTime ?? "");

                MySQLClass.cmd1.CommandText = " INSERT INTO maintenance (Cause,Problem,Solution,Notes,State,StartDate,EndDate,ETCost,ETTime,ResourceId) " +
                    " VALUES (@Cause, @Problem, @Solution, @Notes, @State, " +
                    " @StartDate, @EndDate, " +
                    " @ETCost, @ETTime, '" + this.ResourceId.ToString() + "');";
                // Both statements go in one batch, so ExecuteScalar returns the first column of
                // the SELECT, the key just generated on this connection.
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";

                this.MaintenanceId = Convert.ToInt32(MySQLClass.cmd1.ExecuteScalar());

                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException od)
            { ;}

            return false;
        }

        /// <summary>
        /// Writes every field back to the row whose key equals MaintenanceId, so that key must
        /// already be set, by insert or retreiveMaintenance; if no row matches, nothing changes and
        /// the method still returns true.
        /// </summary>
        public bool update()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@Cause", this.Cause ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@Problem", this.Problem ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@Solution", this.Solution ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@Notes", this.Notes ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@State", this.State ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@StartDate", this.StartDate.ToString("yyyy/MM/dd"));
                MySQLClass.cmd1.Parameters.AddWithValue("@EndDate", this.EndDate.ToString("yyyy/MM/dd"));
                MySQLClass.cmd1.Parameters.AddWithValue("@ETCost", this.ETCost ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@ETTime", this.ETTime ?? "");

                MySQLClass.cmd1.CommandText = " UPDATE maintenance SET "
                    + " Cause = @Cause, "
                    + " Problem = @Problem,"
                    + " Solution = @Solution,"
                    + " Notes = @Notes,"
                    + " State = @State,"
                    + " StartDate = @StartDate, "
                    + " EndDate = @EndDate, "
                    + " ETCost = @ETCost, "
                    + " ETTime = @ETTime,"
                    + " ResourceId = '" + this.ResourceId.ToString() + "' "
                    + " WHERE MaintenanceId = '" + this.MaintenanceId.ToString() + "';";

                MySQLClass.cmd1.ExecuteNonQuery();

                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException od)
            { ;}

            return false;

        }

        /// <summary>
        /// Deletes a maintenance row and its employee rows, then resets the link on its invoices to
        /// '0', the value AllMaintenanceReport treats as not linked to any maintenance. The three
        /// statements run one after another without a transaction, so a MySqlException on a later
        /// statement leaves the earlier ones applied and the method returns false.
        /// </summary>
        public static bool Permenantdelete(string MaintId)
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@MaintId", MaintId);

                MySQLClass.cmd1.CommandText = "DELETE FROM maintenance WHERE MaintenanceId = @MaintId;";
                MySQLClass.cmd1.ExecuteNonQuery();

                MySQLClass.cmd1.CommandText = "DELETE FROM maintenanceemployees WHERE MaintenanceId = @MaintId;";
                MySQLClass.cmd1.ExecuteNonQuery();

                MySQLClass.cmd1.CommandText = "Update invoices set MaintenanceId = '0' WHERE MaintenanceId = @MaintId;";
                MySQLClass.cmd1.ExecuteNonQuery();


                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException od)
            { ;}

            return false;
        }

        /// <summary>
        /// Loads the row with key ID into this object; if no row matches, every field keeps its
        /// previous value.
        /// </summary>
        public void retreiveMaintenance(int ID)//retreiving Maintenance by its MaintenanceId
        {
            MySQLClass.cmd1.CommandText = "SELECT * FROM maintenance WHERE MaintenanceId = '" + ID.ToString() + "' LIMIT 1;";
            MySql.Data.MySqlClient.MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();

            if (Reader.Read())
            {
                this.MaintenanceId = ID;
                // The as cast gives null for a database NULL, so text fields loaded here can be
                // null, unlike those from the constructor.
                this.Cause = Reader["Cause"] as string;
                this.Problem = Reader["Problem"] as string;
                this.Solution = Reader["Solution"] as string;
                this.Notes = Reader["Notes"] as string;
                this.State = Reader["State"] as string;
                this.StartDate = Reader.GetDateTime(Reader.GetOrdinal("StartDate"));
                this.EndDate = Reader.GetDateTime(Reader.GetOrdinal("EndDate"));
                this.ETCost = Reader.GetValue<string>(Reader.GetOrdinal("ETCost"));
                this.ETTime = Reader.GetValue<string>(Reader.GetOrdinal("ETTime"));
                this.ResourceId = Reader.GetInt32(Reader.GetOrdinal("ResourceId"));
            }
            // The reader must be closed before cmd1 is used again, because every method in this
            // class shares that command.
            Reader.Close();
        }

        /// <summary>
        /// Returns only the State column of the row with key ID, "" when no row matches, or null
        /// when that column is NULL.
        /// </summary>
        public static string retreiveMaintenanceType(string ID)//retreiving Maintenance State by its MaintenanceId
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@ID", ID);
            MySQLClass.cmd1.CommandText = "SELECT State FROM maintenance WHERE MaintenanceId = @ID LIMIT 1;";
            MySql.Data.MySqlClient.MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            string State = "";
            if (Reader.Read())
            {
                State = Reader["State"] as string;
            }
            Reader.Close();
            return State;
        }

        /// <summary>
        /// Reads every maintenance row into a new object each, in the order the server returns
        /// them, using the same column mapping as retreiveMaintenance.
        /// </summary>
        public static List<Maintenance> AllMaintenances()
        {
            List<Maintenance> MaintenanceRegisters = new List<Maintenance>();

            MySQLClass.cmd1.CommandText = "SELECT * FROM  maintenance;";
            MySql.Data.MySqlClient.MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();

            while (Reader.Read())
            {
                Maintenance MaintenanceRegister = new Maintenance();
                MaintenanceRegister.MaintenanceId = Reader.GetInt32(Reader.GetOrdinal("MaintenanceId"));
                MaintenanceRegister.Cause = Reader["Cause"] as string;
                MaintenanceRegister.Problem = Reader["Problem"] as string;
                MaintenanceRegister.Solution = Reader["Solution"] as string;
                MaintenanceRegister.Notes = Reader["Notes"] as string;
                MaintenanceRegister.State = Reader["State"] as string;
                MaintenanceRegister.StartDate = Reader.GetDateTime(Reader.GetOrdinal("StartDate"));
                MaintenanceRegister.EndDate = Reader.GetDateTime(Reader.GetOrdinal("EndDate"));
                MaintenanceRegister.ETCost = Reader.GetValue<string>(Reader.GetOrdinal("ETCost"));
                MaintenanceRegister.ETTime = Reader.GetValue<string>(Reader.GetOrdinal("ETTime"));
                MaintenanceRegister.ResourceId = Reader.GetInt32(Reader.GetOrdinal("ResourceId"));

                MaintenanceRegisters.Add(MaintenanceRegister);
            }
            Reader.Close();
            return MaintenanceRegisters;
        }

        /// <summary>
        /// Fills dt with one row per maintenance whose State equals the middle literal and whose
        /// StartDate lies in the range. It returns the sums of its two money columns. Each
        /// maintenance row gives its estimated cost (ETCost) and the total of its linked invoices
        /// of type Machine or Sell, or of no invoice at all. When with is false, Machine invoices
        /// not linked to any maintenance are added too, one row each. dt must already have six
        /// columns.
        /// </summary>
        public double[] AllMaintenanceReport(DataTable dt,string ResourceId,string ProjectId, string Datefrom, string DateTo,bool with,bool totTime)
        {
            double[] tot = new double[2];

            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@Datefrom", Datefrom);
            MySQLClass.cmd1.Parameters.AddWithValue("@DateTo", DateTo);
            MySQLClass.cmd1.Parameters.AddWithValue("@ResourceId", ResourceId);
            MySQLClass.cmd1.Parameters.AddWithValue("@ProjectId", ProjectId);

            string SELECT = " SELECT ";
            // totTime chooses the first column: the estimated time when true, otherwise the
            // resource name; the union rows added below always give the resource name there.
            if (totTime)
                SELECT += " M.ETTime ";
            else
                SELECT += " R.ResourceString ";
            SELECT += ",M.Problem,M.StartDate,IFNULL(m.ETCost,0),IFNULL(SUM(i.totValue),0) ";

            string FROM1 = "FROM maintenance AS M " +
                    "LEFT JOIN invoices AS i ON m.MaintenanceId=i.MaintenanceId " +
                    "LEFT JOIN resources AS R ON M.ResourceId=R.ResourceId ";
            // IFNULL lets a maintenance with no invoice through the LEFT JOIN, where i.InvoiceType
            // is NULL; otherwise the invoice type must be Machine or Sell.
            string WHERE1 = "WHERE M.State='مغلق' " +
                    "AND (IFNULL(i.InvoiceType,'Machine') = 'Machine' OR IFNULL(i.InvoiceType,'Sell') = 'Sell') " +
                    "AND M.StartDate BETWEEN @Datefrom AND @DateTo ";

            // A resource id other than "0" or "" takes priority; only when none is given does a
            // project id narrow the rows, and with neither every resource counts.
            if (!ResourceId.Equals("0") && !ResourceId.Equals(""))
                WHERE1 += " AND M.ResourceId = @ResourceId ";
            else if (!ProjectId.Equals("0") && !ProjectId.Equals(""))
                WHERE1 += " AND R.ResourceProject = @ProjectId ";


            MySQLClass.cmd1.CommandText = SELECT + FROM1 + WHERE1+" GROUP BY m.MaintenanceId ";

            if (!with)
            { 
                string FROM2 = " FROM invoices AS I1 JOIN resources AS R1 ON I1.ResourceId = R1.ResourceId ";
                string WHERE2 = " WHERE I1.MaintenanceId = 0 AND i1.InvoiceType = 'Machine' " +
                    "AND I1.InvoiceDate BETWEEN @Datefrom AND @DateTo ";
                if (!ResourceId.Equals("0") && !ResourceId.Equals(""))
                    WHERE2 += " AND R1.ResourceId = @ResourceId ";
                else if (!ProjectId.Equals("0") && !ProjectId.Equals(""))
                    WHERE2 += " AND R1.ResourceProject = @ProjectId ";

                // These rows have an empty problem and a cost of '0', so they add only to the
                // invoice total; the union takes its column names from the first SELECT, so its
                // date column is still called StartDate.
                string UNION = " UNION ALL SELECT R1.ResourceString,'',I1.InvoiceDate,'0',IFNULL(SUM(I1.totValue),0)  ";
                MySQLClass.cmd1.CommandText += UNION + FROM2 + WHERE2 + " GROUP BY I1.invoiceid ";


                // Wrapping the union in a derived table lets a single ORDER BY StartDate sort the
                // rows from both halves together.
                MySQLClass.cmd1.CommandText = "SELECT * " +
                    "FROM ( " + MySQLClass.cmd1.CommandText + " ) AS a " +
                    "ORDER BY StartDate ASC ;";
            }
            else
               MySQLClass.cmd1.CommandText += " ORDER BY m.StartDate ASC; ";
            MySql.Data.MySqlClient.MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            while (Reader.Read())
            {
            
                // Reads by position: 0 is the time or the resource name, 1 is the problem (kept in
                // a variable named Cause), 2 the date, 3 the estimated cost and 4 the invoice
                // total.
                string ResourceName = Reader.GetValue<string>(0);

                string Cause = Reader.GetValue<string>(1);

                string date = Reader.GetDateTime(2).ToString(HelperVars.DateOnlyFormat);

                double TotalCost = Reader.GetDouble(3);

                double Total = Reader.GetDouble(4);

                // tot[0] adds up estimated costs and tot[1] invoice totals; for example, rows with
                // cost 100 and invoices 50, then cost 0 and invoices 20, give {100, 70}.
                tot[0] += TotalCost; tot[1] += Total;

                // The last cell shows the cost and invoice total combined: for cost 100 and
                // invoices 50 it reads "150.0  +".
                dt.Rows.Add(new object[]
                    {ResourceName,Cause,date,TotalCost.ToString("0.0"),Total.ToString("0.0"), TotalFormat(TotalCost+Total)});
            }
            Reader.Close();
            return tot;
        }

        /// <summary>
        /// Adds up, per employee, the TCost of active employee rows on maintenances whose State
        /// equals the middle literal and whose StartDate lies between the two dates. DATE()
        /// compares by day and both ends are included. It adds one row per employee to dt and
        /// returns the grand total. The date shown comes from that employee's group, and with
        /// several maintenances which of their dates appears is up to the server.
        /// </summary>
        public double AllMaintenanceAllEmplReport(DataTable dt, string Datefrom, string DateTo)
        {
            double TotalCost = 0;

            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@Datefrom", Datefrom);
            MySQLClass.cmd1.Parameters.AddWithValue("@DateTo", DateTo);

            MySQLClass.cmd1.CommandText =  " SELECT me.EmpID,e.EmployeeString,SUM(me.TCost),m.StartDate " +
                                            " FROM maintenance AS m JOIN maintenanceemployees AS me ON m.MaintenanceId = me.MaintenanceId " +
                                            "  JOIN employees AS e ON e.EmployeeId = me.EmpID " +
                                            " WHERE m.State = 'مغلق' AND m.StartDate BETWEEN DATE(@Datefrom) AND DATE(@DateTo) " +
                                            " AND me.isActive = 'Y' " +
                                            " GROUP BY me.EmpID ORDER BY m.StartDate";

            MySql.Data.MySqlClient.MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            while (Reader.Read())
            {
         
                string EmpId = Reader.GetValue<string>(0);

                string EmpName = Reader.GetValue<string>(1);

                double tCost = Reader.GetDouble(2);

                string date = Reader.GetDateTime(3).ToString(HelperVars.DateOnlyFormat);

                TotalCost += tCost;

                dt.Rows.Add(new object[]
                    { EmpId,EmpName,date, tCost.ToString("0.0")});
            }
            Reader.Close();
            return TotalCost;
        }

        /// <summary>
        /// Lists each active work row of one employee on maintenances with the middle State and a
        /// StartDate in range, sorted by the row's own date, and returns the sum of their costs.
        /// </summary>
        public double AllMaintenanceOneEmplReport(DataTable dt,string EmpId, string Datefrom, string DateTo)
        {
            double TotalCost = 0;

            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@EmpId", EmpId);
            MySQLClass.cmd1.Parameters.AddWithValue("@Datefrom", Datefrom);
            MySQLClass.cmd1.Parameters.AddWithValue("@DateTo", DateTo);

            MySQLClass.cmd1.CommandText = " SELECT R.ResourceString,me.TCost,ME.Mdate,me.StartHour,me.EndHour " +
                                            " FROM maintenance AS m JOIN maintenanceemployees AS me ON m.MaintenanceId = me.MaintenanceId " +
                                            " JOIN resources AS R ON R.ResourceId = m.ResourceId " +
                                            " WHERE m.State = 'مغلق' AND me.EmpID = @EmpId " +
                                            " AND m.StartDate BETWEEN DATE(@Datefrom) AND DATE(@DateTo) AND me.isActive = 'Y' ORDER BY ME.Mdate";

            MySql.Data.MySqlClient.MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            while (Reader.Read())
            {
             
               string ResourceName = Reader.GetValue<string>(0);
                                                                        
                double tCost = Reader.GetDouble(1);

                string Mdate = Reader.GetDateTime(2).ToString(HelperVars.DateOnlyFormat);

                // Keeps the five characters at indexes 2 through 6 of the start and end hour text;
                // a value shorter than seven characters makes Substring throw
                // ArgumentOutOfRangeException.
                string StartDate = Reader.GetValue<string>(3).Substring(2, 5);

                string EndDate = Reader.GetValue<string>(4).Substring(2, 5);

                TotalCost += tCost;

                dt.Rows.Add(new object[]
                    { ResourceName,Mdate,StartDate, EndDate, tCost.ToString("0.0")});
            }
            Reader.Close();
            return TotalCost;
        }

        /// <summary>
        /// Writes the absolute value with one decimal and a sign after it: 12.34 gives "12.3  +",
        /// -5 gives "5.0  -", and exactly 0 gives "0.0" followed by three spaces.
        /// </summary>
        private string TotalFormat(double val)
        {
           
            if (val > 0)
                return val.ToString("0.0") + "  +";
            else if (val < 0)
                return Math.Abs(val).ToString("0.0") + "  -";
            else
            {
                return "0.0" + "   ";
            }
        }

        /// <summary>
        /// Returns id, resource name and start date, as text in year-month-day form, for every
        /// maintenance with the given State, oldest first. The column aliases are the Arabic
        /// headers the table shows. A maintenance whose ResourceId has no resources row is left out
        /// by the join.
        /// </summary>
        public DataTable AllMaintenance(string OpenOrClosed)
        {
            string SELECT = " SELECT MaintenanceId AS 'رقم الحركة',ResourceString AS 'اسم الماكنة',DATE_FORMAT(StartDate,'%Y-%m-%d') AS 'التاريخ'";

            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@State", OpenOrClosed);

            MySQLClass.cmd1.CommandText = SELECT + " FROM  maintenance,resources WHERE maintenance.ResourceId=resources.ResourceId " +
                " and maintenance.State=@State  ORDER BY StartDate ASC;";
            DataTable table = new DataTable();

            MySql.Data.MySqlClient.MySqlDataAdapter da = new MySql.Data.MySqlClient.MySqlDataAdapter(MySQLClass.cmd1);
            da.Fill(table);
            return table;
        }

        /// <summary>
        /// Works like AllMaintenance but also keeps only rows whose start day is between FromDate
        /// and ToDate, both included. It narrows by resource when ResourceId is neither "0" nor "",
        /// otherwise by project under the same rule. Each optional filter ends in AND, so the
        /// required date condition always follows it.
        /// </summary>
        public DataTable AllMaintenanceA(string OpenOrClosed, string ResourceId,string ProjectId, string FromDate, string ToDate)
        {
            string SELECT = " SELECT MaintenanceId AS 'رقم الحركة',ResourceString AS 'اسم الماكنة',DATE_FORMAT(StartDate,'%Y-%m-%d') AS 'التاريخ'";

            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@State", OpenOrClosed);
            MySQLClass.cmd1.Parameters.AddWithValue("@ResourceId", ResourceId);
            MySQLClass.cmd1.Parameters.AddWithValue("@ProjectId", ProjectId);
            MySQLClass.cmd1.Parameters.AddWithValue("@FromDate", FromDate);
            MySQLClass.cmd1.Parameters.AddWithValue("@ToDate", ToDate);

            string Command1 = SELECT + " FROM maintenance JOIN resources ON maintenance.ResourceId=resources.ResourceId WHERE ";
            if (!ResourceId.Equals("0") && !ResourceId.Equals(""))
                Command1 += " maintenance.ResourceId = @ResourceId AND ";
            else if (!ProjectId.Equals("0") && !ProjectId.Equals(""))
                Command1 += " Resources.ResourceProject = @ProjectId AND ";

            MySQLClass.cmd1.CommandText = Command1+" Date(maintenance.StartDate) Between @FromDate AND @ToDate " +
                " AND maintenance.State=@State  ORDER BY maintenance.StartDate ASC;";
            DataTable table = new DataTable();

            MySql.Data.MySqlClient.MySqlDataAdapter da = new MySql.Data.MySqlClient.MySqlDataAdapter(MySQLClass.cmd1);
            da.Fill(table);
            return table;
        }

        /// <summary>
        /// Searches the rows with the given State by words. The text is split on single spaces, and
        /// a row matches when any one of cause, problem, solution, notes or resource name contains
        /// every word. For "pump oil" each column needs both %pump% and %oil%. An empty or
        /// all-space search returns every row with that State.
        /// </summary>
        public static DataTable AllMaintenanceSearcher(string SearchString, string OpenOrClosed)
        {
            string wc = "";
            string where2 = "";
            string where3 = "";
            string where4 = "";
            string where5 = "";
            string TN = "maintenance.Cause";
            string CN = "maintenance.Problem";
            string AN = "maintenance.Solution";
            string DN = "maintenance.Notes";
            string CL = "ResourceString";

            string[] parts = SearchString.Split(' ');

            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@State", OpenOrClosed);

            for (int i = 0; i < parts.Length; i++)
            {
                // Empty pieces come from repeated spaces and are skipped, but the index i still
                // counts them, so "a  b" gives @part0 and @part2.
                if (!parts[i].Equals(""))
                {
                    string param = "@part" + i.ToString();
                    // Each word goes through FunctionsClass.StringChange and is wrapped in % so
                    // LIKE matches it anywhere in the column; one parameter is shared by all five
                    // column conditions.
                    MySQLClass.cmd1.Parameters.AddWithValue(param, "%" + FunctionsClass.StringChange(parts[i]) + "%");

                    wc += " " + TN + " like " + param + " and ";
                    where2 += " " + CN + " like " + param + " and ";
                    where3 += " " + AN + " like " + param + " and ";
                    where4 += " " + DN + " like " + param + " and ";
                    where5 += " " + CL + " like " + param + " and ";
                }
            }
            if (!wc.Equals(""))
            {
                // Each condition string ends in "and " plus nothing else, so cutting the last four
                // characters removes that final "and " and leaves a valid chain such as "
                // maintenance.Cause like @part0 and  maintenance.Cause like @part1 ".
                wc = wc.Substring(0, wc.Length - 4);
                where2 = where2.Substring(0, where2.Length - 4);
                where3 = where3.Substring(0, where3.Length - 4);
                where4 = where4.Substring(0, where4.Length - 4);
                where5 = where5.Substring(0, where5.Length - 4);

                MySQLClass.cmd1.CommandText = " SELECT MaintenanceId AS 'رقم الحركة',ResourceString AS 'اسم الماكنة'," +
                    "DATE_FORMAT(StartDate,'%Y-%m-%d') AS 'التاريخ' " +
                    " FROM  maintenance JOIN resources ON maintenance.ResourceId=resources.ResourceId " +
                    " WHERE maintenance.State=@State AND ( " + wc + " OR " + where2 + " OR " + where3 + " OR " + where4 + " OR " + where5 + ") ORDER BY StartDate ASC;";
            }
            else
            {
                MySQLClass.cmd1.CommandText = " SELECT MaintenanceId AS 'رقم الحركة',ResourceString AS 'اسم الماكنة',DATE_FORMAT(StartDate,'%Y-%m-%d') AS 'التاريخ' " +
                    " FROM  maintenance JOIN resources ON maintenance.ResourceId=resources.ResourceId " +
                    " WHERE maintenance.State=@State  ORDER BY StartDate ASC;";
            }
            DataTable table = new DataTable();
            MySql.Data.MySqlClient.MySqlDataAdapter da = new MySql.Data.MySqlClient.MySqlDataAdapter(MySQLClass.cmd1);
            da.Fill(table);
            return table;
        }
    }
}

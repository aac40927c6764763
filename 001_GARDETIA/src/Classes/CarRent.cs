/*
 * Maps one row of the carrent table to properties and runs every query through the shared command
 * object MySQLClass.cmd1. The instance methods insert, update, delete and RetrieveCarRent work on
 * one row, using ID as the key. The static methods return DataTables or strings for grids and
 * reports, with display column aliases. Most queries treat ReturnDate and CarInBy as the start and
 * end of a rental and compare only their dates against a from–to range. Because cmd1 is shared,
 * each call replaces the command text of the one before it, and a call must finish reading before
 * the next one starts.
 */
using System;
using System.Linq;
using GARDETIA.Global;
using GARDETIA.Classes.Database;
using MySql.Data.MySqlClient;
using System.Data;
using System.Windows.Forms;
namespace GARDETIA.Classes
{
    /// <summary>
    /// Holds one rental row. ID is filled by insert or RetrieveCarRent and must be set before
    /// update or delete are called.
    /// </summary>
    class CarRent
    {
        public long ID { get; set; }
        /// <summary>
        /// The queries turn this into days as noofhours/24 and into a total as
        /// noofhours*(DailyCharges/24). For example, 36 hours at 120 per day gives 1.5 days and a
        /// total of 180.
        /// </summary>
        public double noofHours { get; set; } 
        public DateTime ReturnDate { get; set; }
        public double DailyCharges { get; set; }
        public DateTime CarOutBy { get; set; } // by default == now
        public DateTime CarInBy { get; set; }
        /// <summary>
        /// CountEndTime counts only rows with CType 1. GetRooms labels 0 and 1 with their own
        /// status texts and any other value with a third text.
        /// </summary>
        public int CType { get; set; } // 0:D,1:R,
        public string AddInfo { get; set; }
        public long MoneyId { get; set; }
        public string AccId { get; set; }
        public int ResId { get; set; }
        /// <summary>
        /// 'N' is the default. The list queries accept 'X' as a filter that matches both 'Y' and
        /// 'N'.
        /// </summary>
        public char RentStatus { get; set; }
        public int OutMeter { get; set; }
        /// <summary>
        /// Zero means no reading yet, because update leaves the stored inmeter column alone while
        /// this is 0.
        /// </summary>
        public int InMeter { get; set; }
        /// <summary>
        /// Neither insert nor update writes this property. Only RetrieveCarRent sets it, from
        /// column 14, and GetReport_B_Data joins payment details on the matching column.
        /// </summary>
        public int paymentID { get; set; }
        /// <summary>
        /// All three dates start at HelperVars.NowDate, so a new rent begins with a zero-length
        /// span. AccId stays null and ResId stays 0 until the caller sets them.
        /// </summary>
        public CarRent()
        {
            noofHours = 0;
            DailyCharges = 0;
            CarOutBy = CarInBy = ReturnDate = HelperVars.NowDate;
            AddInfo = "";
            CType = 0;
            MoneyId = 0;
            RentStatus = 'N';
            OutMeter = 0;
            InMeter = 0;
            paymentID = 0;
        }
        
        /// <summary>
        /// Adds SELECT LAST_INSERT_ID() to the same command text, so ExecuteScalar returns the key
        /// of the new row and it is stored in ID. On MySqlException it returns false and ID keeps
        /// its old value. paymentID is not part of the insert.
        /// </summary>
        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@addInfo", AddInfo ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@accId", AccId ?? "");
                // The two fractional numbers use the invariant culture, so 1.5 is written as "1.5"
                // and not as "1,5" under a culture that uses a comma. The dates use
                // HelperVars.DateTimeFormat. A null AccId or AddInfo is written as an empty
                // string.
                MySQLClass.cmd1.CommandText = @" INSERT INTO carrent (noofhours,ReturnDate,DailyCharges,CarOutBy,CarInBy,CType,AddInfo,MoneyId,AccId,ResId,outmeter,inmeter,rentstatus) VALUES ('" + noofHours.ToString(System.Globalization.CultureInfo.InvariantCulture) + "', '" + ReturnDate.ToString(HelperVars.DateTimeFormat) + "', '" + DailyCharges.ToString(System.Globalization.CultureInfo.InvariantCulture) + "', '" + CarOutBy.ToString(HelperVars.DateTimeFormat) + "', '" + CarInBy.ToString(HelperVars.DateTimeFormat) + "', '" + CType + "', @addInfo, '" + MoneyId + "', @accId, '" + ResId + "', '"+OutMeter+"', '"+InMeter+"', '"+RentStatus+"');";
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";

                ID = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                return true;
                
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {


            }
            return false;
        }

        /// <summary>
        /// Counts rows whose CarInBy falls on the server's current date, with status 'N' and CType
        /// '1', and returns the count as text. COUNT always yields one row, so the empty default is
        /// only kept if Read fails. Only the command text is set here; parameters from the previous
        /// call stay attached to cmd1.
        /// </summary>
        public static string CountEndTime() {
            string csEndTime = "";
            MySQLClass.cmd1.CommandText = "SELECT COUNT(id) FROM carrent WHERE ( DATE(carinby) = DATE(NOW()) AND rentstatus = 'N' AND ctype='1') ;";

            MySqlDataReader cdr = MySQLClass.cmd1.ExecuteReader(); 
            if (cdr.Read())
            {
                csEndTime = cdr.GetValue<string>(0);   
            }
            cdr.Close();
            return csEndTime;
        }

        /// <summary>
        /// Overwrites every column of the row whose ID matches and returns true whenever no
        /// MySqlException occurs, even if no row matched. The result of ExecuteNonQuery is not
        /// checked.
        /// </summary>
        public bool update()
        {
            try
            {
                // Only the text fields go through parameters. The other values are written into
                // the SQL text; the two fractional numbers use the invariant culture.
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@addInfo", AddInfo ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@accId", AccId ?? "");
                // When InMeter is 0 the inmeter column is left out of the SET list, so a stored
                // reading cannot be reset to 0 this way. ResId always comes last, so the list ends
                // without a trailing comma whichever branch is taken.
                MySQLClass.cmd1.CommandText = @" UPDATE carrent SET 
 noofhours = '" + noofHours.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"', 
 ReturnDate = '" + ReturnDate.ToString(HelperVars.DateTimeFormat) + @"', 
 DailyCharges = '" + DailyCharges.ToString(System.Globalization.CultureInfo.InvariantCulture) + @"', 
 CarOutBy = '" + CarOutBy.ToString(HelperVars.DateTimeFormat) + @"', 
 CarInBy = '" + CarInBy.ToString(HelperVars.DateTimeFormat) + @"', 
 CType = '" + CType + @"', 
 AddInfo = @addInfo, 
 MoneyId = '" + MoneyId + @"', 
 AccId = @accId, 
 rentstatus = '" + RentStatus + @"', 
 outmeter = '" + OutMeter + @"', "
                            + (InMeter != 0 ? (" inmeter = '" + InMeter + "' ,") : " ") +
                   @" ResId = '" + ResId + @"'  WHERE ID = '" + ID + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {


            }
            return false;


        }


        /// <summary>
        /// Removes the row by ID and returns false only on MySqlException. Parameters left on cmd1
        /// from an earlier call are not cleared.
        /// </summary>
        public bool delete()
        {
            try
            {

                MySQLClass.cmd1.CommandText = "DELETE FROM carrent WHERE ID = '" + ID + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;

            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {


            }
            return false;
        }

      
        /// <summary>
        /// Reads columns by position, so it relies on the carrent column order: 12 is inmeter, 13
        /// rentstatus and 14 paymentid. If no row matches, the properties keep their current
        /// values. An exception while reading is swallowed, so fields assigned before the failing
        /// column take the new values and later ones keep the old. The reader is closed after the
        /// catch, so it is closed on both paths.
        /// </summary>
        public void RetrieveCarRent(string IDString)
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@id", IDString);
            MySQLClass.cmd1.CommandText = "SELECT * FROM carrent WHERE ID = @id;";
            MySqlDataReader MySQLReader = MySQLClass.cmd1.ExecuteReader();
            try
            {
                if (MySQLReader.Read())
                {
                    ID = MySQLReader.GetInt64(0);
                    noofHours = MySQLReader.GetDouble(1);
                    ReturnDate = MySQLReader.GetDateTime(2);
                    DailyCharges = MySQLReader.GetDouble(3);
                    CarOutBy = MySQLReader.GetDateTime(4);
                    CarInBy = MySQLReader.GetDateTime(5);
                    CType = MySQLReader.GetInt32(6);
                    AddInfo = MySQLReader.GetValue<string>(7);
                    MoneyId = MySQLReader.GetInt64(8);
                    AccId = MySQLReader.GetValue<string>(9);
                    
                    ResId = MySQLReader.GetInt32(10);
                    OutMeter = MySQLReader.GetInt32(11);
                    RentStatus = MySQLReader.GetChar(13);
                    // inmeter and paymentid are read as text and parsed. Text that is not an
                    // integer leaves 0, because int.TryParse sets its output to 0 when it fails.
                    int in_meter = 0;
                    int.TryParse(MySQLReader.GetValue<string>(12), out in_meter);
                    InMeter = in_meter;
                    in_meter = 0;
                    int.TryParse(MySQLReader.GetValue<string>(14), out in_meter);
                    paymentID = in_meter;
                }
            }
            catch (Exception)
            {

               
            }


            MySQLReader.Close();
        }
        
        public static DataTable GetConflict(string from, string to, string ResType)
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@from", from);
            MySQLClass.cmd1.Parameters.AddWithValue("@to", to);
            MySQLClass.cmd1.Parameters.AddWithValue("@resType", ResType);
            MySQLClass.cmd1.CommandText = "SELECT ID,R.resourcestring AS 'الاسم',ac.accountstring AS 'اسم المستأجر',Round(cr.noofhours/24,2) AS 'عدد الأيام', DailyCharges AS 'الأجرة اليومية',Round(cr.noofhours*((cr.DailyCharges/24)),2) AS 'المجموع' ,DATE_FORMAT(CarOutBy,'%Y-%m-%d') AS 'تاريخ التسليم'  FROM carrent AS CR JOIN resources AS R ON CR.ResId = R.resourceid " +
        " JOIN accounts AS ac ON ac.accountid =CR.AccId " +
        " WHERE (DATE(@to) BETWEEN DATE(ReturnDate)  AND DATE(carinby) " +
        " OR DATE(@from) BETWEEN DATE(ReturnDate) AND DATE(carinby) " +
        " OR (DATE(@to) <= DATE(carinby) AND DATE(@from) >= DATE(ReturnDate)) " +
        " OR (DATE(@to) >= DATE(carinby) AND DATE(@from) <= DATE(ReturnDate))) " +
        " AND R.resourcetype = @resType AND CR.rentstatus ='N' ; ";
            MySqlDataAdapter Adapter = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet ds = new DataSet();
            Adapter.Fill(ds);
            return ds.Tables[0];
        }

        /// <summary>
        /// idx 0 or 1 adds a CType filter, and any other idx adds no filter. A RentStatus of 'X'
        /// matches 'Y' and 'N', while any other character must match exactly. When from equals to,
        /// the range is ignored and only rows whose CarInBy is today are returned. A blank AccId
        /// drops the account filter. Only resources of type 'Room' are listed.
        /// </summary>
        public static DataTable GetRooms(string AccId, string from, string to, int idx, char Rentstatus)
        {
            string cType = "";
            if (idx == 0)
                cType = "AND CType = '" + idx + "'";
            else if (idx == 1)
                cType = "AND CType = '" + idx + "'";
            // The status character goes straight into the SQL text, not through a parameter.
            string RentStr = Rentstatus == 'X' ? " in ('Y','N') " : (" = '" + Rentstatus + "' ");
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@from", from);
            MySQLClass.cmd1.Parameters.AddWithValue("@to", to);
            MySQLClass.cmd1.Parameters.AddWithValue("@accId", AccId);
            // The status column checks rentstatus 'Y' first. Only rows that are not 'Y' are
            // labelled by ctype 0, then 1, with a fallback text for anything else.
            MySQLClass.cmd1.CommandText = "SELECT ID,R.resourcestring AS 'الاسم',ac.accountstring AS 'اسم المستأجر',Round(cr.noofhours/24,2) AS 'عدد الأيام',"+Environment.NewLine
                + " DailyCharges AS 'الأجرة اليومية',Round(cr.noofhours*((cr.DailyCharges/24)),2) AS 'المجموع' ,DATE_FORMAT(CarInBy,'%Y-%m-%d') AS 'تاريخ التسليم' "+Environment.NewLine
            + " ,IF(rentstatus = 'Y', 'مرجعة',IF(ctype = 0,'حجز',IF(ctype = 1,'تأجير','متوفر'))) AS 'الحالة' "+Environment.NewLine
            + " FROM carrent AS CR JOIN resources AS R ON CR.ResId = R.resourceid "+Environment.NewLine
            + " JOIN accounts AS ac ON ac.accountid =CR.AccId "+Environment.NewLine
            + (from != to ? " WHERE (DATE(@to) BETWEEN DATE(ReturnDate)  AND DATE(carinby) " + Environment.NewLine
            + " OR DATE(@from) BETWEEN DATE(ReturnDate) AND DATE(carinby) "+Environment.NewLine
            + " OR (DATE(@to) <= DATE(carinby) AND DATE(@from) >= DATE(ReturnDate)) "+Environment.NewLine
            + " OR (DATE(@to) >= DATE(carinby) AND DATE(@from) <= DATE(ReturnDate))) " + Environment.NewLine : "where date(carinby) = date(now()) ") + Environment.NewLine
            + cType + @" AND R.resourcetype = 'Room' AND CR.rentstatus " + RentStr + " " + Environment.NewLine
            + (string.IsNullOrWhiteSpace(AccId) ? "" : " AND ac.accountid = @accId ") 
            + ";" + Environment.NewLine;
            MySqlDataAdapter Adapter = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet ds = new DataSet();

            Adapter.Fill(ds);
            return ds.Tables[0];
        }

        /// <summary>
        /// Uses the same filters as GetRooms but for resources of type 'Car' and without the status
        /// column. The CType filter is appended right after the WHERE clause, so it joins it with
        /// AND.
        /// </summary>
        public static DataTable GetAll(string AccId, string from, string to, int idx, char RentStatus)
        {
            string w = "";
            if (idx == 0)
                w = "AND CType = '" + idx + "'";
            else if (idx == 1)
                w = "AND CType = '" + idx + "'";
            string RentStr = RentStatus == 'X' ? " in ('Y','N') " : (" = '" + RentStatus + "' ");
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@from", from);
            MySQLClass.cmd1.Parameters.AddWithValue("@to", to);
            MySQLClass.cmd1.Parameters.AddWithValue("@accId", AccId);
            MySQLClass.cmd1.CommandText = "SELECT ID,R.resourcestring AS 'اسم السيارة',ac.accountstring AS 'اسم المستأجر',Round(cr.noofhours/24,2) AS 'عدد الأيام', DailyCharges AS 'الأجرة اليومية',Round(cr.noofhours*((cr.DailyCharges/24)),2) AS 'المجموع' ,DATE_FORMAT(CarInBy,'%Y-%m-%d') AS 'تاريخ التسليم'  FROM carrent AS CR JOIN resources AS R ON CR.ResId = R.resourceid  JOIN accounts AS ac ON ac.accountid =CR.AccId " +
        (from != to ? " WHERE (DATE(@to) BETWEEN DATE(ReturnDate)  AND DATE(carinby)  OR DATE(@from) BETWEEN DATE(ReturnDate) AND DATE(carinby)  OR (DATE(@to) <= DATE(carinby) AND DATE(@from) >= DATE(ReturnDate))  OR (DATE(@to) >= DATE(carinby) AND DATE(@from) <= DATE(ReturnDate))) " : "Where Date(carinby) = Date(Now()) ") + w +
        " AND R.resourcetype = 'Car' AND CR.rentstatus " + RentStr + "  " +
        (string.IsNullOrWhiteSpace(AccId) ? "" : " AND ac.accountid = @accId ")
        ;

            MySqlDataAdapter Adapter = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet ds = new DataSet();

            Adapter.Fill(ds);
            return ds.Tables[0];
        }

        /// <summary>
        /// Unlike GetAll, this method always applies the overlap range and has no same-day case. It
        /// names its columns C1 to C12 for a report layout. It adds the account's tel1 and identity
        /// and resource fields f3 and f1, and splits ReturnDate and CarInBy into a month-day-year
        /// date and a 24-hour time.
        /// </summary>
        public static DataTable GetReport_A_Data(string AccId, string from, string to, int idx, char RentStatus)
        {
            string cType = "";
            if (idx == 0)
                cType = "AND CType = '" + idx + "'";
            else if (idx == 1)
                cType = "AND CType = '" + idx + "'";
            string RentStr = RentStatus == 'X' ? " in ('Y','N') " : (" = '" + RentStatus + "' ");
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@from", from);
            MySQLClass.cmd1.Parameters.AddWithValue("@to", to);
            MySQLClass.cmd1.Parameters.AddWithValue("@accId", AccId);
            MySQLClass.cmd1.CommandText = "select ac.accountstring as 'C1',ac.tel1 as 'C2',ac.identity as 'C3',CR.ID as 'C4',R.resourcestring as 'C5',R.resourcef3 as 'C6',R.resourcef1 as 'C7' , DATE_FORMAT(CR.ReturnDate,'%m-%d-%Y') as 'C8',DATE_FORMAT(CR.ReturnDate,'%H:%i') as 'C9', DATE_FORMAT(CR.carinby,'%m-%d-%Y') as 'C10',DATE_FORMAT(CR.carinby,'%H:%i') as 'C11', Round(cr.noofhours/24,2) AS 'C12'  FROM carrent AS CR JOIN resources AS R ON CR.ResId = R.resourceid  JOIN accounts AS ac ON ac.accountid =CR.AccId " +
            " WHERE (DATE(@to) BETWEEN DATE(ReturnDate)  AND DATE(carinby)  OR DATE(@from) BETWEEN DATE(ReturnDate) AND DATE(carinby)  OR (DATE(@to) <= DATE(carinby) AND DATE(@from) >= DATE(ReturnDate))  OR (DATE(@to) >= DATE(carinby) AND DATE(@from) <= DATE(ReturnDate))) " + cType +
            " AND R.resourcetype = 'Car' AND CR.rentstatus  " + RentStr + "   " +
            (string.IsNullOrWhiteSpace(AccId) ? "" : " AND ac.accountid = @accId ")
            ;

            MySqlDataAdapter Adapter = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet ds = new DataSet();

            Adapter.Fill(ds);
            return ds.Tables[0];
        }

        /// <summary>
        /// Adds the daily charge, the total and, in C11, moneyneg from moneydet rows with detid '1'
        /// that match this rental's paymentid and account. C11 is 0 when no such row exists. If
        /// several detail rows match, the rental appears once for each. C12 is always a single
        /// space.
        /// </summary>
        public static DataTable GetReport_B_Data(string AccId, string from, string to, int idx, char RentStatus)
        {
            string cType = "";
            if (idx == 0)
                cType = "AND CType = '" + idx + "'";
            else if (idx == 1)
                cType = "AND CType = '" + idx + "'";
            string RentStr = RentStatus == 'X' ? " in ('Y','N') " : (" = '" + RentStatus + "' ");
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@from", from);
            MySQLClass.cmd1.Parameters.AddWithValue("@to", to);
            MySQLClass.cmd1.Parameters.AddWithValue("@accId", AccId);
            MySQLClass.cmd1.CommandText = @"select ac.accountstring as 'C1',ac.tel1 as 'C2',ac.identity as 'C3',R.resourcestring as 'C4',R.resourcef1 as 'C5' , DATE_FORMAT(CR.ReturnDate,'%m-%d-%Y') as 'C6', 
DATE_FORMAT(CR.carinby,'%m-%d-%Y') as 'C7', Round(cr.noofhours/24,2) AS 'C8',CR.dailyCharges as 'C9',Round(cr.noofhours*((cr.DailyCharges/24)),2) as 'C10', 
(ifnull(Mdet.moneyneg,0)) as 'C11' , ' ' as 'C12'  FROM carrent AS CR JOIN resources AS R ON CR.ResId = R.resourceid  JOIN accounts AS ac ON ac.accountid =CR.AccId  LEFT JOIN (select * from moneydet where detid ='1') as Mdet on 
Mdet.moneyid = CR.paymentid AND CR.accid = Mdet.theaccountid WHERE (DATE(@to) BETWEEN DATE(ReturnDate)  AND DATE(carinby)  OR DATE(@from) BETWEEN DATE(ReturnDate) AND DATE(carinby)  OR (DATE(@to) <= DATE(carinby) AND DATE(@from) >= DATE(ReturnDate))  OR (DATE(@to) >= DATE(carinby) AND DATE(@from) <= DATE(ReturnDate))) " + cType +
            " AND R.resourcetype = 'Car' AND CR.rentstatus  " + RentStr + "   " +
            (string.IsNullOrWhiteSpace(AccId) ? "" : " AND ac.accountid = @accId ")
            ;

            MySqlDataAdapter Adapter = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet ds = new DataSet();

            Adapter.Fill(ds);
            return ds.Tables[0];
        }

        /// <summary>
        /// Lists active resources of whichever type is passed, with their id, f1 and name.
        /// </summary>
        public static DataTable GetAllCars(string ResType)
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@resType", ResType);
            MySQLClass.cmd1.CommandText = "SELECT resourceid AS 'id', resourcef1 AS 'رقم السيارة', resourcestring AS 'اسم السيارة'  FROM resources WHERE isactive = 'Y' AND resourcetype= @resType ";

            MySqlDataAdapter Adapter = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet ds = new DataSet();

            Adapter.Fill(ds);
            return ds.Tables[0];
        }

        /// <summary>
        /// Matches resources whose name or id starts with the search text, with no type or active
        /// filter. Any % or _ in the text act as LIKE wildcards.
        /// </summary>
        public static DataTable SearchCar(string searchStr)
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@search", searchStr);
            MySQLClass.cmd1.CommandText = "SELECT resourceid,resourcestring  FROM resources WHERE resourcestring like CONCAT(@search, '%') OR resourceid like CONCAT(@search, '%')  ;";

            MySqlDataAdapter Adapter = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet ds = new DataSet();

            Adapter.Fill(ds);
            return ds.Tables[0];
        }

        /// <summary>
        /// Returns every column of the resource with the given id. The table is empty when there is
        /// no match.
        /// </summary>
        public static DataTable GetResInfo(string ID)
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@id", ID);
            MySQLClass.cmd1.CommandText = "SELECT *  FROM resources WHERE resourceid = @id  ;";

            MySqlDataAdapter Adapter = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet ds = new DataSet();

            Adapter.Fill(ds);
            return ds.Tables[0];
        }

        /// <summary>
        /// Returns raw rental and resource columns, with no display aliases, for rows with status
        /// 'Y' or 'N' of the given type. A row matches when its start or end date lies in the
        /// range, or when the range's from or to date lies inside its span. Rows are ordered by
        /// rental id.
        /// </summary>
        public static DataTable GetCarsIn(string ResType, string from, string to)
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@resType", ResType);
            MySQLClass.cmd1.Parameters.AddWithValue("@from", from);
            MySQLClass.cmd1.Parameters.AddWithValue("@to", to);
            MySQLClass.cmd1.CommandText = @"SELECT RENTS.id,RENTS.ctype,RENTS.resid,RENTS.rentstatus, RENTS.returndate, RENTS.carinby ,RSC.resourceid,RSC.resourcestring,RSC.resourcef1 FROM carrent AS RENTS 
 JOIN resources AS RSC ON RENTS.resid = RSC.resourceid WHERE (RENTS.rentstatus ='Y' OR RENTS.rentstatus ='N') 
 AND RSC.resourcetype = @resType 
 AND ( ( DATE(RENTS.returndate) between DATE(@from) AND DATE(@to) ) OR 
 (DATE(RENTS.carinby) between DATE(@from) AND DATE(@to) ) 
 OR (DATE(@from) between DATE(RENTS.returndate) AND DATE(RENTS.carinby) ) 
 OR (DATE(@to) between DATE(RENTS.returndate) AND DATE(RENTS.carinby) ) )ORDER BY id ASC ;";

            MySqlDataAdapter Adapter = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet ds = new DataSet();
            Adapter.Fill(ds);
            return ds.Tables[0];
        }

        /// <summary>
        /// Lists rentals whose resource has resourcef3 other than '0' and whose ReturnDate alone
        /// falls between from and to. This is not an overlap test, so a rental that started before
        /// from is excluded. resourcef3 1 and 2 get status texts and other values get an empty
        /// string. A blank ResId lists all resources.
        /// </summary>
        public static DataTable GetAll1(string ResId,string SearchString, string from, string to)
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@resId", ResId);
            MySQLClass.cmd1.Parameters.AddWithValue("@from", from);
            MySQLClass.cmd1.Parameters.AddWithValue("@to", to);
            MySQLClass.cmd1.CommandText = @"SELECT rs.resourceid AS '#',rs.resourcef1 AS 'رقم السيارة',rs.resourcestring AS 'اسم السيارة' 
 ,IF(rs.resourcef3 = 1,'مأجرة',IF(rs.resourcef3 = 2, 'محجوزة' ,'')) AS 'الحالة' 
 ,DATE_FORMAT(rc.returndate,'%p %h:%i %d-%m-%Y') AS 'ت. استلام الزبون' 
 ,DATE_FORMAT(rc.carinby,'%p %h:%i %d-%m-%Y') AS 'تاريخ التسليم' 
 FROM carrent AS rc JOIN resources AS rs ON rc.resid = rs.resourceid 
 WHERE resourcef3 != '0' " + (string.IsNullOrWhiteSpace(ResId) ? "" : " AND rs.resourceid = @resId ") + @" AND 
 DATE(returndate) between DATE(@from) AND DATE(@to)";

            MySqlDataAdapter Adapter = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet ds = new DataSet();
            Adapter.Fill(ds);
            return ds.Tables[0];
        }

        /// <summary>
        /// Returns the same seven columns that the list queries show, for one rental id, joined by
        /// '|' in column order: id, resource name, account name, days, daily charge, total and
        /// return date. It returns an empty string when no row matches. The reader is closed before
        /// returning, so cmd1 can run the next command.
        /// </summary>
        public static string GetAllById(string Id)
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@id", Id);
            MySQLClass.cmd1.CommandText = @"SELECT ID,R.resourcestring AS 'اسم السيارة',ac.accountstring AS 'اسم المستأجر',Round(cr.noofhours/24,2) AS 'عدد الأيام', DailyCharges AS 'الأجرة اليومية',Round(cr.noofhours*((DailyCharges/24)),2) AS 'المجموع' ,DATE_FORMAT(CarinBy,'%Y-%m-%d') AS 'تاريخ التسليم'  FROM carrent AS CR JOIN resources AS R ON CR.ResId = R.resourceid  JOIN accounts AS ac ON ac.accountid =CR.AccId  where Id = @id";
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            string csReturn = "";
            if (reader.Read()) {
                csReturn = reader.GetValue<string>(0) + "|" 
                    + reader.GetValue<string>(1) + "|" 
                    + reader.GetValue<string>(2) + "|" 
                    + reader.GetValue<string>(3) + "|" 
                    + reader.GetValue<string>(4) + "|" 
                    + reader.GetValue<string>(5) + "|" 
                    + reader.GetValue<string>(6);
            }
            reader.Close();
            return csReturn;
        }

    } }

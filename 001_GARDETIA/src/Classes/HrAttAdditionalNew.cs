/*
 * Stores per-employee values against rows of HrAddDisc in the HrAttAdditionalNew table and reads
 * them back in three shapes: a list per employee, a dictionary keyed by HrAddDisc id, and lists
 * grouped by employee or by employee and month. Every method reuses the shared command
 * MySQLClass.cmd1, clearing its parameters and replacing its CommandText first, and each reader is
 * closed in finally before cmd1 can be used again. The isActive flag also acts as a type: when it
 * contains "D", deletes and lookups are narrowed to the year and month of a given date. A
 * MySqlException shows up only as a false return or an empty collection.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARDETIA.Classes
{
    [Serializable]
    public class HrAttAdditionalNew
    {
        /// <summary>
        /// Column order here must match the positional VALUES lists in insert and Replace, which
        /// name no columns.
        /// </summary>
        public static string StrQuery = @"CREATE TABLE IF NOT EXISTS HrAttAdditionalNew (Id BIGINT AUTO_INCREMENT,EmpId VARCHAR(30),HRDate DATE,ADId BIGINT,Val DOUBLE,isActive VARCHAR(2),PRIMARY KEY(Id)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";
       

        public long Id { get; set; }
        public String EmpId { get; set; }
        public DateTime HRDate { get; set; }
        public long ADId { get; set; }
        public Double Val { get; set; }
        public string isActive { get; set; }
        
        /// <summary>
        /// A new object is an unsaved row: Id 0 lets AUTO_INCREMENT assign a key on insert under
        /// MySQL's default SQL mode, and HRDate starts at the current moment.
        /// </summary>
        public HrAttAdditionalNew()
        {
            Id = ADId = 0;
            EmpId = "";
            HRDate = DateTime.Now;
            Val = 0;
            isActive = "E";
        }

        /// <summary>
        /// Id is sent with the other values, so with Id 0 MySQL generates the key and the batched
        /// SELECT LAST_INSERT_ID() returns it through ExecuteScalar into this.Id. A nonzero Id
        /// already in the table raises a duplicate-key MySqlException and the method returns false.
        /// </summary>
        public Boolean insert()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = "INSERT INTO HrAttAdditionalNew VALUES (@Id,@EmpId,@HRDate,@ADId,@Val,@isActive);";
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                MySQLClass.cmd1.Parameters.AddWithValue("@Id", Id);
                MySQLClass.cmd1.Parameters.AddWithValue("@EmpId", EmpId);
                MySQLClass.cmd1.Parameters.AddWithValue("@HRDate", HRDate.ToString(HelperVars.DateOnlyFormat));
                MySQLClass.cmd1.Parameters.AddWithValue("@ADId", ADId);
                MySQLClass.cmd1.Parameters.AddWithValue("@Val", Val);
                MySQLClass.cmd1.Parameters.AddWithValue("@isActive", isActive);
                this.Id = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }

        /// <summary>
        /// REPLACE INTO removes any row with the same Id and then inserts, so it both creates and
        /// overwrites; it does not read a generated key back, so an object saved with Id 0 keeps Id
        /// 0.
        /// </summary>
        public bool Replace()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = "Replace INTO HrAttAdditionalNew VALUES (@Id,@EmpId,@HRDate,@ADId,@Val,@isActive);";
                MySQLClass.cmd1.Parameters.AddWithValue("@Id", Id);
                MySQLClass.cmd1.Parameters.AddWithValue("@EmpId", EmpId);
                MySQLClass.cmd1.Parameters.AddWithValue("@HRDate", HRDate.ToString(HelperVars.DateOnlyFormat));
                MySQLClass.cmd1.Parameters.AddWithValue("@ADId", ADId);
                MySQLClass.cmd1.Parameters.AddWithValue("@Val", Val);
                MySQLClass.cmd1.Parameters.AddWithValue("@isActive", isActive);
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }
        /// <summary>
        /// Rewrites every column of the row with this Id; the affected-row count is not checked, so
        /// true is returned even when no row matches.
        /// </summary>
        public Boolean update()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = " UPDATE HrAttAdditionalNew " +
                    " SET EmpId = @EmpId, ADId = @ADId, " +
                    " HRDate = @HRDate, " +
                    " Val = @Val, " +
                    " isActive = @isActive " +
                    " WHERE Id = @Id ; ";
                MySQLClass.cmd1.Parameters.AddWithValue("@EmpId", EmpId);
                MySQLClass.cmd1.Parameters.AddWithValue("@ADId", ADId);
                MySQLClass.cmd1.Parameters.AddWithValue("@HRDate", HRDate.ToString(HelperVars.DateOnlyFormat));
                MySQLClass.cmd1.Parameters.AddWithValue("@Val", Val);
                MySQLClass.cmd1.Parameters.AddWithValue("@isActive", isActive);
                MySQLClass.cmd1.Parameters.AddWithValue("@Id", Id);
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }
        public Boolean delete()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = "Delete from HrAttAdditionalNew " +
                    "WHERE Id = @Id;";
                MySQLClass.cmd1.Parameters.AddWithValue("@Id", Id);
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }

        /// <summary>
        /// Deletes every row whose isActive equals the flag, with optional filters added as extra
        /// AND clauses. Example: isActive "D", a date in March and EmpId "7" remove that employee's
        /// "D" rows for March of that year across all ADId values; when ADId and EmpId are blank
        /// and the flag has no "D", every row with that flag is removed.
        /// </summary>
        public static Boolean DeleteHrAttExists(DateTime date, string isActive, String ADId = "", String EmpId = "")
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                String likeString = "";
                if(isActive.Contains("D"))
                {
                    likeString = $" AND YEAR(HRDate) = '{date.Year}' AND MONTH(HRDate) = '{date.Month}' ";
                }
                if (!String.IsNullOrWhiteSpace(ADId))
                {
                    likeString+= " AND ADId = @ADId ";
                    MySQLClass.cmd1.Parameters.AddWithValue("@ADId", ADId);
                }
                if (!String.IsNullOrWhiteSpace(EmpId))
                {
                    likeString += " AND EmpId = @EmpId ";
                    MySQLClass.cmd1.Parameters.AddWithValue("@EmpId", EmpId);
                }

                // The parameters were added while likeString was built; the order does not matter
                // because they are bound by name, and cmd1 was cleared at the top.
                MySQLClass.cmd1.CommandText = "Delete from HrAttAdditionalNew " +
                    $"WHERE isActive = @isActive {likeString};";
                MySQLClass.cmd1.Parameters.AddWithValue("@isActive", isActive);
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }

        /// <summary>
        /// The RIGHT JOIN yields every HrAddDisc row, ordered by atype then id, with this
        /// employee's values attached, and one row per stored value if an item has several. Items
        /// with no value come back as IFNULL placeholders: Id 0, EmpId set to the requested id,
        /// HRDate now, ADId 0, Val 0, isActive "". Because ADId reads 0 there, only the position in
        /// the order links a placeholder to its item.
        /// </summary>
        public static List< HrAttAdditionalNew> AllHrAddList(String EmployeeId)
        {
            List<HrAttAdditionalNew> all = new List<HrAttAdditionalNew>();
            MySqlDataReader dr = null;
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = " SELECT IFNULL(hraddnew.Id,0),IFNULL(hraddnew.EmpId,@EmployeeId),IFNULL(hraddnew.HRDate,Now()),IFNULL(hraddnew.ADId,0),IFNULL(hraddnew.Val,0),IFNULL(hraddnew.isactive,'') " +
                    $" FROM HrAttAdditionalNew AS hraddnew " +
                    " RIGHT JOIN HrAddDisc AS hradd ON hraddnew.ADId = hradd.Id AND hraddnew.EmpId = @EmployeeId " +
                    $" Order by hradd.atype,hradd.id;";
                MySQLClass.cmd1.Parameters.AddWithValue("@EmployeeId", EmployeeId);
                dr = MySQLClass.cmd1.ExecuteReader();
                while (dr.Read())
                {
                    HrAttAdditionalNew data = new HrAttAdditionalNew();
                    data.Id = dr.GetInt64(0);
                    data.EmpId = dr.GetValue<string>(1);
                    data.HRDate = dr.GetDateTime(2);
                    data.ADId = dr.GetInt64(3);
                    data.Val = dr.GetDouble(4);
                    data.isActive = dr.GetValue<string>(5);

                    all.Add(data);
                }

               
            }
            catch (MySqlException)
            {
            }
            finally
            {
                if (dr != null) dr.Close();
            }
            return all;
        }
        /// <summary>
        /// The flag and month filters sit in the ON clause, so HrAddDisc items without a matching
        /// value still appear as placeholders instead of being dropped. The key is hradd.Id from
        /// column 6, which is set even when ADId reads 0.
        /// </summary>
        public static Dictionary< long, HrAttAdditionalNew> AllHrAddDic(String EmployeeId, DateTime date, string type)
        {
            MySqlDataReader dr = null;
            Dictionary<long, HrAttAdditionalNew> all = new Dictionary<long, HrAttAdditionalNew>();
            String likeString = "";
            if (type.Contains("D"))
            {
                likeString = $" AND YEAR(HRDate) = '{date.Year}' AND MONTH(HRDate) = '{date.Month}' ";
            }
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = " SELECT IFNULL(hraddnew.Id,0),IFNULL(hraddnew.EmpId,@EmployeeId),IFNULL(hraddnew.HRDate,Now()),IFNULL(hraddnew.ADId,0),IFNULL(hraddnew.Val,0),IFNULL(hraddnew.isactive,''),hradd.Id " +
                    $" FROM HrAttAdditionalNew AS hraddnew " +
                    $" RIGHT JOIN HrAddDisc AS hradd ON hraddnew.ADId = hradd.Id " +
                    $" AND hraddnew.EmpId = @EmployeeId AND isactive = @type {likeString} " +
                    $" ORDER BY hradd.atype,hradd.id;";
                MySQLClass.cmd1.Parameters.AddWithValue("@EmployeeId", EmployeeId);
                MySQLClass.cmd1.Parameters.AddWithValue("@type", type);
                dr = MySQLClass.cmd1.ExecuteReader();
                while (dr.Read())
                {
                    HrAttAdditionalNew data = new HrAttAdditionalNew();
                    data.Id = dr.GetInt64(0);
                    data.EmpId = dr.GetValue<string>(1);
                    data.HRDate = dr.GetDateTime(2);
                    data.ADId = dr.GetInt64(3);
                    data.Val = dr.GetDouble(4);
                    data.isActive = dr.GetValue<string>(5);

                    // Two rows with the same hradd.Id make Add throw ArgumentException, which the
                    // MySqlException handler does not catch, so it reaches the caller.
                    all.Add(dr.GetInt64(6),data);
                }
            }
            catch (MySqlException)
            {
            }
            finally
            {
                if (dr != null) dr.Close();
            }
            return all;
        }

        /// <summary>
        /// The inner JOIN keeps only values whose ADId exists in HrAddDisc; each entry holds ANAME,
        /// the stored Val, APer and AVal, all as strings.
        /// </summary>
        public static Dictionary<string ,  List<String[]> > AllHrAddDic(string type)
        {
            MySqlDataReader dr = null;
            Dictionary<string , List<String[]> > all = new Dictionary<string , List<String[]>>();
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = $" SELECT hraddnew.EmpId,DATE_FORMAT(hraddnew.HRDate, '%m-%Y'),hradd.ANAME,hraddnew.Val,hradd.APer,hradd.AVal " +
                    $" FROM HrAttAdditionalNew AS hraddnew " +
                    $" JOIN HrAddDisc AS hradd ON hraddnew.ADId = hradd.Id " +
                    " AND isactive = @type " +
                    $" ORDER BY hradd.atype,hradd.id;";
                MySQLClass.cmd1.Parameters.AddWithValue("@type", type);
                dr = MySQLClass.cmd1.ExecuteReader();

                string key = "";
                while (dr.Read())
                {
                    key = dr.GetValue<string>(0);
                    if(type.Contains("D"))
                    {
                        // Example: EmpId "7" with an HRDate in March gives key "7|03-YYYY" from
                        // the '%m-%Y' column, one list per month; without "D" all of that
                        // employee's rows share key "7".
                        key += "|" + dr.GetValue<string>(1);
                    }
                    if(!all.ContainsKey(key))
                    {
                        all.Add(key, new List<string[]>());
                    }

                    all[key].Add(new string[] { dr.GetValue<string>(2), dr.GetValue<string>(3) , dr.GetValue<string>(4) , dr.GetValue<string>(5) });
                }

                    
                
            }
            catch (MySqlException)
            {
            }
            finally
            {
                if (dr != null) dr.Close();
            }
            return all;
        }
    }
}

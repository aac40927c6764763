using MySql.Data.MySqlClient;
using GARDETIA.Classes.Database;
using static GARDETIA.Classes.Database.MySQLClass;
using System.Collections.Generic;
using GARDETIA.Global;
using System.Linq;
using System.Data;
using System;
using System.Reflection;

namespace GARDETIA.Classes
{
    /// <summary>
    /// Each instance is one row of the userslog table. Every database method runs on the shared
    /// command object CmdLog from MySQLClass, so each one clears its parameters and replaces
    /// CommandText before running. A command left half built by an earlier call therefore never
    /// carries over.
    /// </summary>
    public   class UsersLog: ICloneable
    {
        #region properties

       public long Id { get; set; }
       public int UserId { get; set; }
       public DateTime TDate { get; set; }
       public String Action { get; set; }
       public String OPName { get; set; }
       public String Title { get; set; }
       public long refid { get; set; }
       public String LType { get; set; }
       public String LData { get; set; }
       public String LNote { get; set; }
        /// <summary>
        /// Mac is a field, not a property, so the GetProperties lookups in retreiveData and
        /// GetClassMemberData never see it. For example, GetClassMemberData on a UsersLog asked for
        /// "Mac" writes an empty value. It takes Vars.MacAddress when the object is built, and
        /// retreiveUsersLog overwrites it.
        /// </summary>
        public string Mac = Vars.MacAddress;



        #endregion

        /// <summary>
        /// The defaults give every column a non-null value, so insert can run on a fresh object
        /// right away: user 1, the current time, refid 0 and empty strings.
        /// </summary>
        public  UsersLog()
        {
            UserId = 1;
            TDate = DateTime.Now;
            Action = "";
            OPName = "";
            Title = "";
            refid = 0;
            LType = "";
            LData = "";
            LNote = "";
        }
        /// <summary>
        /// Every member is a value type or a string, so reassigning a property on the copy leaves
        /// the original unchanged.
        /// </summary>
        public object Clone()
        {
          return  MemberwiseClone();
         
        }
        
        #region database operation

        /// <summary>
        /// Returns false without touching the database when the connection type is "online". On any
        /// exception it returns false and leaves Id as it was.
        /// </summary>
        public bool insert()
        {           
            try
            {
                if (GlobalVars.theConnType == "online")
                {
                    return false;
                }
                CmdLog.Parameters.Clear();
                // UserId, refid and the date go into the SQL text directly, with TDate formatted
                // by HelperVars.DateTimeFormat. The free-text fields are bound as parameters.
                CmdLog.CommandText = " INSERT INTO userslog (userid,Mac,tdate,action,opname,title,refid,ltype,ldata,lnote) VALUES ('" + UserId.ToString() + "', @mac, '"+TDate.ToString(HelperVars.DateTimeFormat)+"', @action, @opname, @title, '"+refid.ToString()+"', @ltype, @ldata, @lnote);";
                CmdLog.CommandText += "SELECT LAST_INSERT_ID();";
                CmdLog.Parameters.AddWithValue("@mac", Mac);
                CmdLog.Parameters.AddWithValue("@action", Action);
                CmdLog.Parameters.AddWithValue("@opname", OPName);
                CmdLog.Parameters.AddWithValue("@title", Title);
                CmdLog.Parameters.AddWithValue("@ltype", LType);
                CmdLog.Parameters.AddWithValue("@ldata", LData);
                CmdLog.Parameters.AddWithValue("@lnote", LNote);
                // The INSERT returns no result set, so ExecuteScalar reads the first value of the
                // following SELECT LAST_INSERT_ID(). That is the key the database generated for
                // this row.
                Id = Convert.ToInt64(CmdLog.ExecuteScalar());
                return true;
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// Rewrites every column of the row whose Id equals this.Id, so Id must first be set by
        /// insert or retreiveUsersLog. It returns true even when no row matches, because the
        /// affected-row count isn't checked. Only MySqlException is caught; any other exception
        /// reaches the caller.
        /// </summary>
        public bool update()
        {
          
            try
            {
                if (GlobalVars.theConnType == "online")
                {
                    return false;
                }
                CmdLog.Parameters.Clear();
                CmdLog.CommandText = " UPDATE userslog SET "+
                " UserId = '" + UserId.ToString() + "', "+
                " Mac = @mac, "+
                " TDate = '" + TDate.ToString(HelperVars.DateTimeFormat) + "', "+
                " Action = @action, "+
                " OPName = @opname, "+
                " Title = @title, "+
                " refid = '" + refid.ToString() + "', "+
                " LType = @ltype, "+
                " LData = @ldata, "+
                " LNote = @lnote " + " WHERE Id = '" + Id.ToString() + "';";
                CmdLog.Parameters.AddWithValue("@mac", Mac);
                CmdLog.Parameters.AddWithValue("@action", Action);
                CmdLog.Parameters.AddWithValue("@opname", OPName);
                CmdLog.Parameters.AddWithValue("@title", Title);
                CmdLog.Parameters.AddWithValue("@ltype", LType);
                CmdLog.Parameters.AddWithValue("@ldata", LData);
                CmdLog.Parameters.AddWithValue("@lnote", LNote);
                CmdLog.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException) { }
            return false;
        }

        /// <summary>
        /// Writes the pair (Id, UserId) into logmonitor with positional VALUES, so it depends on
        /// that table's column order. Call it after insert has filled Id. It has no "online" check
        /// and no catch.
        /// </summary>
        public void InsertMonitorDetails()
        {
            CmdLog.CommandText = "";
            CmdLog.CommandText += " Insert Into logmonitor Values ('" + this.Id + "','" + this.UserId + "'); ";
            if (!string.IsNullOrWhiteSpace(CmdLog.CommandText))
                CmdLog.ExecuteNonQuery();
       
        }

        /// <summary>
        /// Columns are read by position, in this order: id, userid, mac, tdate, action, opname,
        /// title, refid, ltype, ldata, lnote. If no row matches, the object keeps its current
        /// values. Only title, refid and ldata are guarded against NULL.
        /// </summary>
        public void retreiveUsersLog(string Id)
        {
            CmdLog.Parameters.Clear();
            CmdLog.CommandText = "SELECT * FROM userslog WHERE Id = @id LIMIT 1;";
            CmdLog.Parameters.AddWithValue("@id", Id);
            MySqlDataReader Reader = MySQLClass.CmdLog.ExecuteReader(); ;
            if (Reader.Read())
            {
                this.Id = Reader.GetInt64(0);
                this.UserId = Reader.GetInt32(1);
                this.Mac = Reader.GetString(2);
                this.TDate = Reader.GetDateTime(3);
                this.Action = Reader.GetValue<string>(4);
                this.OPName = Reader.GetValue<string>(5);
                this.Title = Reader.IsDBNull(6) ? "" : Reader.GetValue<string>(6);
                this.refid = Reader.IsDBNull(7) ? 0 : Reader.GetInt64(7);
                this.LType = Reader.GetValue<string>(8);
                this.LData = Reader.IsDBNull(9) ? "" : Reader.GetValue<string>(9);
                this.LNote = Reader.GetValue<string>(10);
            }
            Reader.Close();
        }

       
        #endregion

       #region static functions

       /// <summary>
       /// Returns true as soon as any opname contains data anywhere in it. It returns false when
       /// nothing matches or any error occurs. A % or _ inside data acts as a LIKE wildcard.
       /// </summary>
       public static bool AndroidCheckRedunduncy(string data)
       {
           MySqlDataReader Reader = null;
           CmdLog.Parameters.Clear();
           CmdLog.CommandText = "SELECT id FROM userslog WHERE  opname LIKE CONCAT('%', @data, '%') ;";
           CmdLog.Parameters.AddWithValue("@data", data);
           try
           {
               Reader = MySQLClass.CmdLog.ExecuteReader();
               if (Reader.Read())
               {
                   return true;
               }
           }
           catch (Exception) { }
           finally
           {
               if (Reader != null)
                   Reader.Close();
           }
           return false;
       }

       /// <summary>
       /// Returns one user's entries in time order. BETWEEN includes both ends. DATE_FORMAT splits
       /// tdate into a separate date column and time column under display headers, while ltype and
       /// ldata keep their column names.
       /// </summary>
       public static DataTable UsersLogAll(string UserId, string from, string to)
       {
           CmdLog.Parameters.Clear();
           CmdLog.CommandText = "SELECT Id AS 'الرقم',title AS 'الحركة',DATE_FORMAT(tdate,'%Y-%m-%d') AS 'التاريخ',DATE_FORMAT(tdate,'%T') AS 'الوقت',ltype,ldata " +
           " FROM userslog " +
           " WHERE tDATE BETWEEN @from AND @to  AND UserId = @userid ORDER BY tdate;";
           CmdLog.Parameters.AddWithValue("@from", from);
           CmdLog.Parameters.AddWithValue("@to", to);
           CmdLog.Parameters.AddWithValue("@userid", UserId);
           DataTable dt1 = new DataTable();
           MySqlDataAdapter da = new MySqlDataAdapter(MySQLClass.CmdLog);
           da.Fill(dt1);
           return dt1;
       }

       /// <summary>
       /// Reads text in the layout GetClassMemberData writes. HelperVars.SEPR2 splits it into
       /// records: the first fills the Orders object, and each later non-empty record becomes one
       /// OrdersDet. Inside a record, SEPD2 separates "name|value" items. Names match properties
       /// case-insensitively, and IsNumericType converts each value. For example, if Orders has a
       /// Decimal property Total, the item "total|12.5" sets it to 12.5m. Every name must match a
       /// property, and a value is cut at its first '|'.
       /// </summary>
       public static object retreiveData(string str)   //ORDERS object only
       {
           Orders m = new Orders();
           string[] fields = str.Split(HelperVars.SEPR2);
           string[] format = fields[0].Split(HelperVars.SEPD2);
           string[] item ;
           List<PropertyInfo> finfo, finfo2;
           finfo = m.GetType().GetProperties().ToList();
           for (int i = 0; i < format.Length; i++)
           {
               item = format[i].Split('|');
               // A record ends with SEPD2, which leaves a trailing empty piece; this skips it.
               if (item[0].Trim() == "")
               {
                   continue;
               }
               PropertyInfo prop2 = finfo.FirstOrDefault(it => it.Name.ToLower() == item[0].ToLower());
               prop2.SetValue(m, (IsNumericType(prop2.PropertyType,item[1])), null);
           }
           for (int i = 1; i < fields.Length; i++)
           {
               if (fields[i] == "") continue;
               m.OrderDetailList.Add(new OrdersDet());
               // Every detail has the same type, so reading the properties of the first one serves
               // all of them.
               finfo2 = m.OrderDetailList[0].GetType().GetProperties().ToList();
               string[] dtls = fields[i].Trim().Split(HelperVars.SEPD2);
               for (int j = 0; j < dtls.Length; j++)
               {
                   item = dtls[j].Split('|');
                   if (item[0].Trim() == "")
                   {
                       continue;
                   }
                   PropertyInfo prop2 = finfo2.FirstOrDefault(it => it.Name.ToLower() == item[0].ToLower());
                   // Values go to the detail just appended, that is, the last in the list.
                   prop2.SetValue(m.OrderDetailList[m.OrderDetailList.Count - 1], (IsNumericType(prop2.PropertyType, item[1])), null);
               }
           }
           return m;
       }

       /// <summary>
       /// Turns the text into the property's type. A value that fails to parse becomes 0 or
       /// DateTime.MinValue with no error. Decimal and Single get values of their own type.
       /// Any type not listed gets the raw string back.
       /// </summary>
       public static Object IsNumericType(Type tt, string o)
       {
           switch (tt.Name)
           {
               case "Int16":
                   short a;
                   short.TryParse(o, out a);
                  return  a;
               case "Int32":
                   int b;
                   int.TryParse(o, out b);
                  return b; 
               case "Int64":
                   long c;
                   long.TryParse(o, out c);
                  return  c;
               case "Float":
               case "Double":
                   double d;
                   double.TryParse(o, out d);
                  return  d;              
               case "Decimal":
                   decimal dm;
                   decimal.TryParse(o, out dm);
                  return  dm;
               // Parsing uses the current culture, so a date's text form must match the format the
               // machine expects.
               case "DateTime":
                   DateTime e;
                   DateTime.TryParse(o, out e);
                  return  e;
               case "Single":
                   float f;
                   float.TryParse(o, out f);
                  return  f;
           }
          // A nullable property reports its Name as "Nullable`1", so it gets no case above and
          // receives the raw string.
          return o;         
       }

       /// <summary>
       /// Builds one record in the layout retreiveData reads. For fieldnames ["Id","Title"] on an
       /// object with Id 7 and Title "x", the result is "Id|7" + SEPD2 + "Title|x" + SEPD2 + SEPR2.
       /// A name with no matching property gets an empty value, and a null value also becomes empty
       /// through concatenation. A value containing '|' or either separator won't read back as
       /// written.
       /// </summary>
       public string GetClassMemberData<T>(T MyClass, List<string> fieldnames) where T : class
       {
           string str = "";
           List<PropertyInfo> finfo;
           finfo = MyClass.GetType().GetProperties().ToList();
           for (int i = 0; i < fieldnames.Count; i++)
           {
               PropertyInfo prop2 = finfo.FirstOrDefault(it => it.Name.ToLower() == fieldnames[i].ToLower());
               Object val;
               if (prop2 != null)
               {
                   val = prop2.GetValue(MyClass, null);
               }
               else
               {
                   val = "";
               }
               str += fieldnames[i] + "|" + val + HelperVars.SEPD2 ;
           }
           str = str + HelperVars.SEPR2;
           return str;
       }

       /// <summary>
       /// Returns the columns of the table named ClassName from INFORMATION_SCHEMA. It uses cmd1
       /// rather than CmdLog. It doesn't filter by schema, so a table name found in several
       /// databases returns each column once per database.
       /// </summary>
       public List<String> ListColName(String ClassName)
        {
            List<String> colName = new List<String>();
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.CommandText = " SELECT COLUMN_NAME " +
            " FROM INFORMATION_SCHEMA.COLUMNS " +
            " WHERE TABLE_NAME = @tablename;";
            MySQLClass.cmd1.Parameters.AddWithValue("@tablename", ClassName);
            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            while (Reader.Read())
            {
                colName.Add(Reader.GetValue<string>(0));
            }
            Reader.Close();
            return colName;
        }

        /// <summary>
        /// Finds entries whose title ends with a space followed by id, and returns one line per
        /// entry in the form "id ** tdate". For id "15", a title ending " 15" matches but one
        /// ending " 115" doesn't. It returns an empty string when nothing matches or any error
        /// occurs.
        /// </summary>
        public static string ListEdit(string id)
        {
            CmdLog.Parameters.Clear();
            CmdLog.CommandText = " SELECT id,tdate FROM userslog WHERE title LIKE CONCAT('% ', @id);";
            CmdLog.Parameters.AddWithValue("@id", id);
            MySqlDataReader Reader = null;
            string editIds = "";
            try
            {
                Reader = CmdLog.ExecuteReader();
                while (Reader.Read())
                {
                    editIds += Reader.GetValue<string>(0) + " ** " + Reader.GetValue<string>(1) + Environment.NewLine;
                }
            }
            catch{}
            finally
            {
                if (Reader != null)
                    Reader.Close();
            }
            return editIds;
        }
                  
        #endregion

          
    }

    
}

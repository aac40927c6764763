/*
 * Records and queries the status history of orders in the OrderStatusLog table. Each entry holds a
 * status, an order, a timestamp, a user and free text. Most methods accept an optional command and
 * fall back to the shared MySQLClass.cmd1, so callers can run them on a separate command. MaxId
 * and GetMaxId return the highest log id. NotificationLog takes such an id as a watermark and
 * returns orders that have log entries newer than it and currently sit in a given status.
 */
using MySql.Data.MySqlClient;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARDETIA.Classes
{
  [Serializable]
  public class OrderStatusLog
  {
    public long Id { get; set; }
    public long StatusId { get; set; }
    public long OrderId { get; set; }
    public DateTime mydate { get; set; }
    public int userid { get; set; }
    public string mydata { get; set; }

    public static string StrQuery = " CREATE TABLE IF NOT EXISTS OrderStatusLog " +
                                    " (Id BIGINT AUTO_INCREMENT,StatusId BIGINT,OrderId BIGINT,mydate DATETIME,userid INT,mydata TEXT,PRIMARY KEY(Id)) " +
                                    " ENGINE=MyISAM DEFAULT CHARSET=utf8;";

    /// <summary>
    /// mydate defaults to the current time, so a fresh object inserted without changes is stamped
    /// with its creation moment.
    /// </summary>
    public OrderStatusLog()
    {
      this.StatusId = this.OrderId = this.Id = 0L;
      this.mydate = DateTime.Now;
      this.userid = 0;
      this.mydata = "";
    }

    private static string Escape(string value) => MySqlHelper.EscapeString(value ?? "");

    private static string AddListParameters(MySqlCommand cmd, string list)
    {
      cmd.Parameters.Clear();
      List<string> names = new List<string>();
      foreach (string item in (list ?? "").Split(','))
      {
        string value = item.Trim();
        if (value == "")
          continue;
        string name = "@p" + names.Count;
        cmd.Parameters.AddWithValue(name, value);
        names.Add(name);
      }
      return string.Join(",", names);
    }

    /// <summary>
    /// Uses cmd1 when given, otherwise the shared command. The date is written in
    /// HelperVars.DateTimeFormat, and mydata is trimmed and escaped.
    /// </summary>
    public bool insert(MySqlCommand cmd1 = null)
    {
      if (cmd1 is null)
        cmd1 = MySQLClass.cmd1;
      try
      {
        cmd1.CommandText = " INSERT INTO orderstatuslog (StatusId,OrderId,mydate,userid,mydata) " +
                           " VALUES ('" + this.StatusId.ToString() + "', '" + this.OrderId.ToString() + "', '" +
                           this.mydate.ToString(HelperVars.DateTimeFormat) + "', '" + this.userid.ToString() + "', '" +
                           Escape(this.mydata.Trim()) + "');";
        // The appended SELECT returns the new auto-increment key, which is stored in Id.
        cmd1.CommandText = cmd1.CommandText + "SELECT LAST_INSERT_ID();";
        this.Id = Convert.ToInt64(cmd1.ExecuteScalar());
        return true;
      }
      catch (MySqlException ex)
      {
        return false;
      }
    }

    /// <summary>
    /// Rewrites every column of the row with this Id. Unlike insert, mydata is written without
    /// trimming.
    /// </summary>
    public bool update()
    {
      try
      {
        MySQLClass.cmd1.CommandText = " UPDATE orderstatuslog SET " +
                                      " StatusId = '" + this.StatusId.ToString() + "', " +
                                      " OrderId = '" + this.OrderId.ToString() + "', " +
                                      " mydate = '" + this.mydate.ToString(HelperVars.DateTimeFormat) + "', " +
                                      " userid = '" + this.userid.ToString() + "', " +
                                      " mydata = '" + Escape(this.mydata) + "' " +
                                      " WHERE Id = '" + this.Id.ToString() + "';";

        MySQLClass.cmd1.ExecuteNonQuery();
        return true;
      }
      catch (MySqlException ex)
      {
        return false;
      }
    }

    /// <summary>
    /// Deletes only the row matching Id. A matching row is not required for the method to return
    /// true.
    /// </summary>
    public bool delete()
    {
      try
      {
        MySQLClass.cmd1.CommandText = " delete from orderstatuslog " +
                                      "  WHERE Id = '" + this.Id.ToString() + "';";

        MySQLClass.cmd1.ExecuteNonQuery();
        return true;
      }
      catch (MySqlException ex)
      {
        return false;
      }
    }

    /// <summary>
    /// Returns the highest log id. On an empty table MAX gives NULL, GetInt64 throws, the exception
    /// is caught and 0 is returned.
    /// </summary>
    public static long MaxId(MySqlCommand cmdtemp = null)
    {
      if (cmdtemp is null)
        cmdtemp = MySQLClass.cmd1;

      cmdtemp.CommandText = "SELECT max(id) FROM orderstatuslog;";
      MySqlDataReader mySqlDataReader = cmdtemp.ExecuteReader();
      try
      {
        if (mySqlDataReader.Read())
          return mySqlDataReader.GetInt64(0);
      }
      catch (Exception ex)
      {
      }
      finally
      {
        mySqlDataReader?.Close();
      }

      return 0;
    }

    /// <summary>
    /// Returns the highest log id among the orders in the comma list orderids, as a string. The
    /// list is bound as parameters through AddListParameters. An empty or blank list returns ""
    /// without running a query.
    /// </summary>
    public static string GetMaxId(string orderids, MySqlCommand cmdtemp = null)
    {
      if (cmdtemp is null)
        cmdtemp = MySQLClass.cmd1;

      string inList = AddListParameters(cmdtemp, orderids);
      if (inList == "")
        return "";
      cmdtemp.CommandText = "SELECT max(id) FROM orderstatuslog where orderid in (" + inList + ");";
      MySqlDataReader mySqlDataReader = cmdtemp.ExecuteReader();
      try
      {
        if (mySqlDataReader.Read())
          return mySqlDataReader.GetValue<string>(0);
      }
      catch (Exception ex)
      {
      }
      finally
      {
        mySqlDataReader?.Close();
        // The finally block clears the IN parameters, so the shared command carries none into its
        // next use.
        cmdtemp.Parameters.Clear();
      }

      return "";
    }

    /// <summary>
    /// The argument is compared with orderId, not StatusId. Ordering by id descending with limit 1
    /// makes this the newest log entry for that order, or null when the order has none.
    /// </summary>
    public static OrderStatusLog RetrieveOrderStatusLog(string StatusId, MySqlCommand cmd1 = null)
    {
      if (cmd1 is null)
        cmd1 = MySQLClass.cmd1;

      cmd1.CommandText = "SELECT * FROM orderstatuslog WHERE orderId = '" + Escape(StatusId) + "' order by id desc limit 1;";
      MySqlDataReader mySqlDataReader = cmd1.ExecuteReader();
      OrderStatusLog orderStatusLog = null;
      try
      {
        if (mySqlDataReader.Read())
          orderStatusLog = new OrderStatusLog()
          {
            Id = mySqlDataReader.GetInt64(0),
            StatusId = mySqlDataReader.GetInt64(1),
            OrderId = mySqlDataReader.GetInt64(2),
            mydate = mySqlDataReader.GetDateTime(3),
            userid = mySqlDataReader.GetInt32(4),
            mydata = mySqlDataReader.GetValue<string>(5)
          };
      }
      catch (Exception ex)
      {
      }
      finally
      {
        mySqlDataReader?.Close();
      }

      return orderStatusLog;
    }

    /// <summary>
    /// Builds the history of one order, newest first, with localized headers. The joins are inner
    /// joins, so entries whose user or status row is missing are left out. After the display
    /// columns, userid, StatusId and a second copy of mydata headed 'testdata' are returned. Any
    /// error yields an empty or partly filled table instead of an exception.
    /// </summary>
    public static DataTable LogDataTable(string OrderId)
    {
      DataTable dataTable = new DataTable();
      try
      {
        MySQLClass.cmd1.CommandText = " SELECT u.UserString AS '" + Functions.getLangStr("UserName") +
                                      "',os.StatusStr AS '" + Functions.getLangStr("Status") + "', " +
                                      $" DATE_FORMAT(oslog.mydate,'%Y-%m-%d %H:%i') AS '{Functions.getLangStr("Time")}',oslog.mydata AS '" +
                                      Functions.getLangStr("Data") + "' ,u.userid,oslog.StatusId,oslog.mydata as 'testdata' " +
                                      Environment.NewLine +
                                      " FROM orderstatuslog AS oslog JOIN users AS u" + Environment.NewLine +
                                      " ON oslog.userid = u.userid JOIN orderstatus AS os ON os.Id = oslog.StatusId " +
                                      Environment.NewLine +
                                      " WHERE orderId = '" + Escape(OrderId) + "' " + Environment.NewLine +
                                      " ORDER BY oslog.id DESC  " + Environment.NewLine;

        // The adapter runs the query on cmd1 and handles its own reader, so no Close is needed
        // here.
        MySqlDataAdapter mySqlDataAdapter = new MySqlDataAdapter(MySQLClass.cmd1);
        mySqlDataAdapter.Fill(dataTable);
      }
      catch
      {
      }
      return dataTable;
    }

    /// <summary>
    /// Each comma token in PrjId is lowercased and trimmed. "*" matches every account, a token
    /// starting with "u" becomes a theuserid LIKE test, and any other token is a defprj match with
    /// "p" removed. For example, "p3,u7" gives defprj = '3' and theuserid LIKE '%,7,%'. The result
    /// pairs an order id with a label built from the order type and id.
    /// </summary>
    public static List<Tuple<string, string>> NotificationLog(string MaxID, string StatusId, string PrjId = "",
      MySqlCommand cmdtemp = null)
    {
      if (cmdtemp is null)
        cmdtemp = MySQLClass.cmd1;
      
      string str1 = "";
      string str2 = "";
      if (PrjId != "")
      {
        string[] strArray = PrjId.Split(',');
        string str3 = "";
        foreach (string s in strArray)
        {
          str3 = s.ToLower().Trim();
          if (str3.Equals("*"))
            str1 += " '1' = '1' OR ";
          else if (str3.StartsWith("u"))
            str2 = str2 + " theuserid LIKE '%," + Escape(str3.Replace("u", "")) + ",%' OR ";
          else
            str1 = str1 + " defprj = '" + Escape(str3.Replace("p", "")) + "' OR ";
        }

        // The final "OR " is cut so each chain ends on a condition. The one space left behind does
        // not affect the SQL.
        if (str2 != "")
          str2 = str2.Substring(0, str2.Length - 3);
        if (str1 != "")
          str1 = str1.Substring(0, str1.Length - 3);
      }

      // Orders are matched on their current orderstatus and on having a log entry with id above
      // MaxID. There is no DISTINCT, so an order with several newer entries appears once for each
      // of them. A "*" token adds '1' = '1', which makes the account subquery accept every
      // account.
      cmdtemp.CommandText =
        $" SELECT o.orderid,CONCAT('طلبية',' ',IF(ordertype = 'Sell','بيع','شراء'),' ','رقم',' ',o.orderid) AS R" +
        $" FROM orders AS o JOIN orderstatuslog AS olog ON o.OrderId = olog.OrderId AND olog.id > '{Escape(MaxID)}' " +
        $" WHERE orderstatus = '{Escape(StatusId)}' " + (str1 == ""
          ? ""
          : " AND theaccountid IN (SELECT accountid FROM accounts WHERE " + str1 + " ) ") +
        (str2 == "" ? "" : " AND (" + str2 + ")") + " ;";
      List<Tuple<string, string>> tupleList = new List<Tuple<string, string>>();
      MySqlDataReader mySqlDataReader = cmdtemp.ExecuteReader();
      try
      {
        // A read error stops the loop and keeps the tuples gathered so far.
        while (mySqlDataReader.Read())
          tupleList.Add(
            new Tuple<string, string>(mySqlDataReader.GetValue<string>(0), mySqlDataReader.GetValue<string>(1)));
      }
      catch (Exception ex)
      {
      }
      finally
      {
        mySqlDataReader?.Close();
      }

      
      return tupleList;
    }
  }
}

/*
 * Stores which order statuses each user may act on, and with which operation type, in the
 * OrderStatusPrivilege table. The table has no auto-increment key, so insert assigns ID from
 * nextof, which computes max(id)+1. Allorderstatus lists every status with the user's privileges
 * packed into one string. AllorderstatusPriv returns the current user's permitted status ids as a
 * comma list. All methods share MySQLClass.cmd1 unless a command is passed in.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;

namespace GARDETIA.Classes
{
  public class OrderStatusPrivilege
  {
    public long ID { get; set; }

    public int userid { get; set; }

    public long StatusId { get; set; }

    public string OpType { get; set; }

    public string strdump { get; set; }

    /// <summary>
    /// Id has no AUTO_INCREMENT, so every insert must supply the key itself.
    /// </summary>
    public static string StrQuery = " CREATE TABLE IF NOT EXISTS OrderStatusPrivilege " +
                                    " (Id BIGINT,userid INT,StatusId BIGINT,OpType BIGINT,PRIMARY KEY(Id)) " +
                                    " ENGINE=MyISAM DEFAULT CHARSET=utf8;";

    public OrderStatusPrivilege()
    {
      this.userid = 0;
      this.StatusId = 0L;
      this.OpType = this.strdump = "";
    }

    private static string Escape(string value) => MySqlHelper.EscapeString(value ?? "");

    public bool insert()
    {
      try
      {
        // The key is computed just before the INSERT on the same shared command.
        this.ID = OrderStatusPrivilege.nextof();
        MySQLClass.cmd1.CommandText = " INSERT INTO OrderStatusPrivilege (ID,userid,StatusId,OpType) " +
                                      " VALUES ('" + this.ID.ToString() + "','" + this.userid.ToString() + "','" +
                                      this.StatusId.ToString() + "','" + Escape(this.OpType) + "');";
        MySQLClass.cmd1.ExecuteNonQuery();
        return true;
      }
      catch (MySqlException ex)
      {
        return false;
      }
    }

    public bool update()
    {
      try
      {
        MySQLClass.cmd1.CommandText = " UPDATE OrderStatusPrivilege SET " +
                                      " userid = '" + this.userid.ToString() + "', " +
                                      " StatusId = '" + this.StatusId.ToString() + "', " +
                                      " OpType = '" + Escape(this.OpType) + "' " +
                                      " WHERE ID = '" + this.ID.ToString() + "';";
        MySQLClass.cmd1.ExecuteNonQuery();
        return true;
      }
      catch (MySqlException ex)
      {
        return false;
      }
    }

    /// <summary>
    /// Removes every privilege row of the given user, not a single privilege.
    /// </summary>
    public static bool delete(string userid)
    {
      try
      {
        MySQLClass.cmd1.CommandText = "DELETE FROM OrderStatusPrivilege WHERE userid = '" + Escape(userid) + "';";
        MySQLClass.cmd1.ExecuteNonQuery();
        return true;
      }
      catch (MySqlException ex)
      {
        return false;
      }
    }

    /// <summary>
    /// For ids 1 to 4 this returns 5. On an empty table max(id)+1 is NULL, the read throws, the
    /// exception is caught and 1 is returned.
    /// </summary>
    public static long nextof()
    {
      MySQLClass.cmd1.CommandText = "SELECT max(id) + 1 FROM OrderStatusPrivilege ;";
      MySqlDataReader mySqlDataReader = MySQLClass.cmd1.ExecuteReader();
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

      return 1;
    }

    /// <summary>
    /// Looks up one privilege row by its id and returns null when none matches.
    /// </summary>
    public static OrderStatusPrivilege Retrieveorderstatus(string IDString)
    {
      OrderStatusPrivilege orderstatusPrivilege = null;
      MySQLClass.cmd1.CommandText = "SELECT * FROM OrderStatusPrivilege WHERE id = '" + Escape(IDString) + "';";
      MySqlDataReader mySqlDataReader = MySQLClass.cmd1.ExecuteReader();
      try
      {
        if (mySqlDataReader.Read())
        {
          orderstatusPrivilege = new OrderStatusPrivilege()
          {
            ID = mySqlDataReader.GetInt64(0),
            userid = mySqlDataReader.GetInt32(1),
            StatusId = mySqlDataReader.GetInt64(2),
            OpType = mySqlDataReader.GetValue<string>(3)
          };
        }
      }
      catch (Exception ex)
      {
      }
      finally
      {
        mySqlDataReader.Close();
      }

      return orderstatusPrivilege;
    }

    /// <summary>
    /// The LEFT JOIN keeps every status, even one the user has no rows for. For each status, the
    /// user's rows are packed as "id|OpType" ordered by OpType, or "" when there are none. For
    /// example, rows (10, OpType 0) and (11, OpType 3) on status 2 give "10|0,11|3". In the
    /// resulting objects OpType holds this packed text and strdump holds the status name.
    /// </summary>
    public static List<OrderStatusPrivilege> Allorderstatus(int userid, bool all = false)
    {
      List<OrderStatusPrivilege> orderstatusPrivilegeList = new List<OrderStatusPrivilege>();
      MySQLClass.cmd1.CommandText = "SELECT os.id,IFNULL(GROUP_CONCAT(CONCAT(cd.id,'|', cd.`OpType`) ORDER BY cd.OpType ASC),'') ,os.StatusStr  " +
                                    Environment.NewLine +
                                    "FROM orderstatus AS os " + Environment.NewLine +
                                    "LEFT JOIN OrderStatusPrivilege AS cd ON os.`Id` = cd.`StatusId` AND cd.userid = '" +
                                    userid.ToString() + "'  " + Environment.NewLine +
                                    "GROUP BY os.id;";

      MySqlDataReader mySqlDataReader = MySQLClass.cmd1.ExecuteReader();
      // The optional placeholder with StatusId 0 is added before reading, so it comes first.
      if (all && mySqlDataReader.HasRows)
      {
        OrderStatusPrivilege orderstatusPrivilege = new OrderStatusPrivilege()
        {
          ID = 0L,
          userid = userid,
          StatusId = 0L,
          OpType = "",
          strdump = ""
        };
        orderstatusPrivilegeList.Add(orderstatusPrivilege);
      }

      while (mySqlDataReader.Read())
      {
        OrderStatusPrivilege orderstatusPrivilege = new OrderStatusPrivilege()
        {
          ID = 0L,
          userid = userid,
          StatusId = mySqlDataReader.GetInt64(0),
          OpType = mySqlDataReader.GetValue<string>(1),
          strdump = mySqlDataReader.GetValue<string>(2)
        };
        orderstatusPrivilegeList.Add(orderstatusPrivilege);
      }

      mySqlDataReader.Close();
      
      return orderstatusPrivilegeList;
    }
    
    /// <summary>
    /// Always filters by the logged-in user from UserParameter.CurrentUser. A privid of -1 accepts
    /// OpType 0 to 3, and any other value selects only that type. Statuses 2 and 5 give "2,5", and
    /// no rows give "".
    /// </summary>
    public static string AllorderstatusPriv(int privid = -1, MySqlCommand cmd1 = null)
    {
      if (cmd1 is null)
        cmd1 = MySQLClass.cmd1;
      
      string str = "";
      cmd1.CommandText = "SELECT os.StatusId " + Environment.NewLine +
                                    "FROM OrderStatusPrivilege AS os " + Environment.NewLine +
                                    "WHERE userid = '" + UserParameter.CurrentUser.UserId.ToString() + "' " +
                                    (privid != -1 ? " and OpType = '" + privid.ToString() + "' " : " and OpType in (0,1,2,3) ") +
                                    Environment.NewLine +
                                    "order BY os.StatusId;";

      MySqlDataReader mySqlDataReader = cmd1.ExecuteReader();
      while (mySqlDataReader.Read())
        str = str + mySqlDataReader.GetValue<string>(0) + ",";
      // The trailing comma is removed only when at least one id was read.
      if (!string.IsNullOrWhiteSpace(str))
        str = str.Substring(0, str.Length - 1);
      mySqlDataReader.Close();
      
      return str;
    }
  }
}

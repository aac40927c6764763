/*
 * Keeps per-user notification settings in the OrderStatusNotification table: a user, a status id
 * and a free-text PrjId string. Every method works through a shared command, MySQLClass.cmd1, or a
 * supplied one. insert gets Id from the database, update and delete rely on it, and
 * Allorderstatusnotification loads all of a user's rows.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;

namespace GARDETIA.Classes
{
  public class OrderStatusNotification
  {
    public long Id { get; set; }

    public int UserId { get; set; }

    public int StatusId { get; set; }

    public string PrjId { get; set; }

    public static string StrQuery = " CREATE TABLE IF NOT EXISTS OrderStatusNotification " +
                                    " (Id BIGINT AUTO_INCREMENT,UserId INT,StatusId INT,PrjId Varchar(100),PRIMARY KEY(Id)) " +
                                    " ENGINE=MyISAM DEFAULT CHARSET=utf8;";

    public OrderStatusNotification()
    {
      // The chained assignment sets StatusId to 0 and then copies that value into Id. UserId keeps
      // the default 0.
      this.Id = StatusId = 0;
      // PrjId starts empty rather than null, so insert and update always have a string to escape.
      this.PrjId = "";
    }

    private static string Escape(string value) => MySqlHelper.EscapeString(value ?? "");

    public bool insert()
    {
      try
      {
        MySQLClass.cmd1.CommandText =
          " INSERT INTO orderstatusnotification (UserId,StatusId,PrjId) " +
          " VALUES ('" + this.UserId.ToString() + "', '" + this.StatusId.ToString() + "', '" + Escape(this.PrjId) + "');";
        // The new auto-increment key is returned by this appended SELECT and stored in Id.
        MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
        this.Id = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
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
        // Only PrjId needs escaping, because the other interpolated values are numbers.
        MySQLClass.cmd1.CommandText = " UPDATE orderstatusnotification SET " +
                                      $" userid = '{UserId}', " +
                                      $" StatusId = '{StatusId}', " +
                                      $" PrjId = '{Escape(PrjId)}' " +
                                      $" WHERE Id = '{Id}';";

        MySQLClass.cmd1.ExecuteNonQuery();
        return true;
      }
      catch (MySqlException ex)
      {
        return false;
      }
    }

    public bool delete()
    {
      try
      {
        MySQLClass.cmd1.CommandText = " delete from orderstatusnotification " +
                                      $"  WHERE Id = '{Id}';";

        MySQLClass.cmd1.ExecuteNonQuery();
        // Id is reset after deletion so the object no longer carries the removed row's key.
        Id = 0L;
        return true;
      }
      catch (MySqlException ex)
      {
        return false;
      }
    }

    /// <summary>
    /// Returns the user's rows in id order. Columns are read by position, so they depend on the
    /// column order in StrQuery.
    /// </summary>
    public static List<OrderStatusNotification> Allorderstatusnotification(int userid, MySqlCommand cmdtemp = null)
    {
      if (cmdtemp is null)
        cmdtemp = MySQLClass.cmd1;
      
      List<OrderStatusNotification> orderstatusNotificationList = new List<OrderStatusNotification>();
      cmdtemp.CommandText = "SELECT cd.*  FROM orderstatusnotification AS cd " +
                            " WHERE userid = '" + userid + "' " +
                            " ORDER BY id; ";

      MySqlDataReader mySqlDataReader = cmdtemp.ExecuteReader();
      while (mySqlDataReader.Read())
        orderstatusNotificationList.Add(new OrderStatusNotification()
        {
          Id = mySqlDataReader.GetInt64(0),
          UserId = mySqlDataReader.GetInt32(1),
          StatusId = mySqlDataReader.GetInt32(2),
          PrjId = mySqlDataReader.GetValue<string>(3)
        });
      mySqlDataReader.Close();
      
      return orderstatusNotificationList;
    }
  }
}

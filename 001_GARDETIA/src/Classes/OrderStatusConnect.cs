/*
 * Stores links between pairs of orders in the OrderStatusConnect table and reads them back, either
 * as objects or as rows added to a grid. Every method runs on the one shared command
 * MySQLClass.cmd1 and overwrites its CommandText. Calls must therefore run one after another, and
 * each reader must be closed before the next call. insert fills ID from the database, and update
 * relies on that ID to find its row.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;

namespace GARDETIA.Classes
{
  [Serializable]
  public class OrderStatusConnect
  {
    public long ID { get; set; }
    public long FOrderId { get; set; }
    public long SOrderId { get; set; }

    /// <summary>
    /// Creation statement for the backing table. Id auto-increments, which is what lets insert read
    /// the new key back with LAST_INSERT_ID.
    /// </summary>
    public static string StrQuery = " CREATE TABLE IF NOT EXISTS OrderStatusConnect " +
                                    " (Id BIGINT AUTO_INCREMENT,FOrderId VARCHAR(100),SOrderId TEXT,PRIMARY KEY(Id)) " +
                                    " ENGINE=MyISAM DEFAULT CHARSET=utf8; ";

    public OrderStatusConnect() { }

    /// <summary>
    /// A null value becomes an empty string before escaping. The result is always placed inside
    /// single quotes in the SQL text.
    /// </summary>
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
        // The name is based on how many values have been accepted, so numbering stays contiguous
        // when blanks are skipped.
        string name = "@p" + names.Count;
        cmd.Parameters.AddWithValue(name, value);
        names.Add(name);
      }
      return string.Join(",", names);
    }

    public bool insert()
    {
      try
      {
        // Both values are longs, so ToString yields only digits and no escaping is needed.
        MySQLClass.cmd1.CommandText = " INSERT INTO OrderStatusConnect (FOrderId,SOrderId) " +
                                      " VALUES ('" + this.FOrderId.ToString() + "','" + this.SOrderId.ToString() +
                                      "');";
        MySQLClass.cmd1.CommandText = MySQLClass.cmd1.CommandText + "SELECT LAST_INSERT_ID();";
        this.ID = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
        return true;
      }
      catch (MySqlException ex)
      {
        // A MySqlException is reported as false and ID keeps its old value. Any other exception
        // propagates.
        return false;
      }
    }

    public bool update()
    {
      try
      {
        // The row is matched by ID. If no row has that ID, the statement still succeeds and the
        // method returns true.
        MySQLClass.cmd1.CommandText = " UPDATE OrderStatusConnect SET " +
                                      " FOrderId = '" + this.FOrderId.ToString() + "', " +
                                      " SOrderId = '" + this.SOrderId.ToString() + "' " +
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
    /// Deletes by a caller-supplied id string, which is escaped and quoted.
    /// </summary>
    public static bool delete(string id)
    {
      try
      {
        MySQLClass.cmd1.CommandText = "DELETE FROM OrderStatusConnect WHERE ID = '" + Escape(id) + "';";

        MySQLClass.cmd1.ExecuteNonQuery();
        return true;
      }
      catch (MySqlException ex)
      {
        return false;
      }
    }

    /// <summary>
    /// Returns null when no row matches. It also returns null, having swallowed the exception, when
    /// reading the columns fails. A failure in ExecuteReader itself propagates, because that call
    /// sits outside the try.
    /// </summary>
    public static OrderStatusConnect Retrieveorderstatus(string IDString)
    {
      OrderStatusConnect orderstatusConnect = null;
      MySQLClass.cmd1.CommandText = "SELECT * FROM OrderStatusConnect WHERE id = '" + Escape(IDString) + "';";
      MySqlDataReader mySqlDataReader = MySQLClass.cmd1.ExecuteReader();
      try
      {
        if (mySqlDataReader.Read())
        {
          orderstatusConnect = new OrderStatusConnect()
          {
            ID = mySqlDataReader.GetInt64(0),
            FOrderId = mySqlDataReader.GetInt64(1),
            SOrderId = mySqlDataReader.GetInt64(2)
          };
        }
      }
      catch (Exception ex)
      {
      }
      finally
      {
        // Closing the reader in finally frees the shared connection for its next command, even
        // after an error.
        mySqlDataReader.Close();
      }

      return orderstatusConnect;
    }

    /// <summary>
    /// Appends to dgv one row per link that has Id on either side, joined to its order, its account
    /// and its optional status. The IF picks the other side of each pair. For a link (forderid 5,
    /// sorderid 9), Id 5 shows order 9 and Id 9 shows order 5. Archive switches the join to
    /// archivedorders. Headers come from getLangStr, except the last column, which has a fixed
    /// header and holds the link row id used by delete.
    /// </summary>
    public static void AllOrderStatusConnect(DataGridView dgv, string Id, bool Archive = false)
    {
      string str = "Orders";
      if (Archive)
        str = "archivedorders";
      string safeId = Escape(Id);
      MySQLClass.cmd1.CommandText = "SELECT IF(cd.forderid = '" + safeId + "',cd.sorderid, cd.forderid) as '" +
                                    Functions.getLangStr("Order") + " " + Functions.getLangStr("Number") + "', " +
                                    $" CONCAT('{Functions.getLangStr("Order")} ',IF(o.OrderType = 'Sell','{Functions.getLangStr("Sell")}','{Functions.getLangStr("Buy")}'), ' {Functions.getLangStr("Number")} ',IF(cd.forderid = '{safeId}',cd.sorderid, cd.forderid))  AS '{Functions.getLangStr("OrderName")}', " +
                                    $" acc.accountstring as '{Functions.getLangStr("AccountName")}',DATE_FORMAT(o.orderdate,'%Y-%m-%d') AS '{Functions.getLangStr("OrderDate")}',IFNULL(os.StatusStr,'') AS '{Functions.getLangStr("Status")}',cd.id as 'الرقم' " +
                                    " FROM OrderStatusConnect AS cd JOIN " + str + " as o " +
                                    "  ON o.orderid = IF(cd.forderid = '" + safeId + "',cd.sorderid, cd.forderid) " +
                                    " join accounts as acc " +
                                    " ON acc.accountid = o.theaccountid " +
                                    " LEFT JOIN orderstatus AS os ON os.Id = o.orderstatus" +
                                    " WHERE FOrderId = '" + safeId + "' OR SOrderId = '" + safeId + "' " +
                                    " ORDER BY cd.id; ";

      // The reader starts as null so the finally block can test it with ?. before closing.
      MySqlDataReader mySqlDataReader = null;
      mySqlDataReader = MySQLClass.cmd1.ExecuteReader();
      try
      {
        // Rows are added after whatever rows dgv already holds, because nothing here clears the
        // grid. A read error stops the loop quietly and keeps the rows added so far.
        while (mySqlDataReader.Read())
          dgv.Rows.Add(mySqlDataReader.GetValue<string>(0), mySqlDataReader.GetValue<string>(1),
            mySqlDataReader.GetValue<string>(2), mySqlDataReader.GetValue<string>(3),
            mySqlDataReader.GetValue<string>(4), mySqlDataReader.GetValue<string>(5));
      }
      catch (Exception ex)
      {
      }
      finally
      {
        mySqlDataReader?.Close();
      }
    }

    public static List<OrderStatusConnect> Allorderstatus(bool all = false, string withid = "")
    {
      List<OrderStatusConnect> orderstatusConnectList = new List<OrderStatusConnect>();
      string inList = withid != "" ? AddListParameters(MySQLClass.cmd1, withid) : "";
      MySQLClass.cmd1.CommandText = "SELECT cd.*  FROM OrderStatusConnect AS cd " +
                                    (withid != "" ? " WHERE cd.id in (" + inList + ") " : "") + " ORDER BY id; ";

      MySqlDataReader mySqlDataReader = MySQLClass.cmd1.ExecuteReader();
      // HasRows is checked before any Read, so the placeholder always comes ahead of the real
      // rows.
      if (all && mySqlDataReader.HasRows)
      {
        OrderStatusConnect orderstatusConnect = new OrderStatusConnect()
        {
          ID = 0L,
          FOrderId = 0L,
          SOrderId = 0L
        };
        orderstatusConnectList.Add(orderstatusConnect);
      }

      while (mySqlDataReader.Read())
      {
        OrderStatusConnect orderstatusConnect = new OrderStatusConnect()
        {
          ID = mySqlDataReader.GetInt64(0),
          FOrderId = mySqlDataReader.GetInt64(1),
          SOrderId = mySqlDataReader.GetInt64(2)
        };
        orderstatusConnectList.Add(orderstatusConnect);
      }

      mySqlDataReader.Close();
      // Clears the IN parameters so they do not carry into the next command that runs on cmd1.
      MySQLClass.cmd1.Parameters.Clear();

      return orderstatusConnectList;
    }
  }
}

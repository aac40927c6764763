/*
 * Maps rows of the orderstatus table to OrderStatus objects and back, through MySQL commands. The
 * insert, update and delete methods run on the shared static MySQLClass.cmd1, and the static read
 * methods default to that same command when none is passed, so each call rewrites its text and
 * parameters. insert stores the new auto-increment key in ID, which later update and delete calls
 * use to find the row. Database errors on writes become a false return instead of an exception.
 */
using GARDETIA.Classes.Database;
namespace GARDETIA.Classes
{
    [System.Serializable]
    public class OrderStatus
    {
        public long ID { get; set; }
        public string StatusStr { get; set; }
        public string ColumnsName { get; set; }
        public bool Reserved { get; set; }
        public OrderStatus()
        {
            // New objects start with empty strings rather than null.
            StatusStr = ColumnsName = "";
            Reserved = false;
        }
        public bool insert()
        {
            try
            {
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.Clear();
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@StatusStr", StatusStr);
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@ColumnsName", ColumnsName);
                // Reserved is concatenated as C# bool text ("True" or "False"), which MySQL reads
                // as a boolean literal. The appended SELECT LAST_INSERT_ID() runs in the same
                // batch, so ExecuteScalar returns the Id generated by this insert.
                GARDETIA.Classes.Database.MySQLClass.cmd1.CommandText = " INSERT INTO orderstatus (StatusStr,ColumnsName,Reserved) VALUES (@StatusStr,@ColumnsName," + Reserved + ");"; GARDETIA.Classes.Database.MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                // Keeping the generated key makes a later update() or delete() on this object
                // target the row just inserted.
                ID = System.Convert.ToInt64(GARDETIA.Classes.Database.MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {
            }
            // Reached only after a MySqlException; other exception types still propagate to the
            // caller.
            return false;
        }

        public bool update()
        {
            try
            {
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.Clear();
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@StatusStr", StatusStr);
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@ColumnsName", ColumnsName);
                // Only the two text fields are bound as parameters; Reserved and ID are written
                // into the statement text.
                GARDETIA.Classes.Database.MySQLClass.cmd1.CommandText = " UPDATE orderstatus SET  StatusStr = @StatusStr" +
                    ",  ColumnsName = @ColumnsName,  Reserved = " + Reserved + "  WHERE ID = '" + ID + "';";
                GARDETIA.Classes.Database.MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {
            }
            return false;
        }

        public bool delete()
        {
            try
            {
                // This query binds no parameters, so any parameters left on the shared command
                // from an earlier call are not cleared here.
                GARDETIA.Classes.Database.MySQLClass.cmd1.CommandText = "DELETE FROM orderstatus WHERE ID = '" + ID + "';";
                GARDETIA.Classes.Database.MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {
            }
            return false;
        }

        /// <summary>
        /// Returns null when no row matches or when reading the row throws. Errors from
        /// ExecuteReader itself are raised before the try block, so they reach the caller.
        /// </summary>
        public static OrderStatus Retrieveorderstatus(string IDString, MySql.Data.MySqlClient.MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = GARDETIA.Classes.Database.MySQLClass.cmd1;
            OrderStatus orderstatus = null;
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@IDString", IDString);
            cmd1.CommandText = "SELECT * FROM orderstatus WHERE id = @IDString;";
            MySql.Data.MySqlClient.MySqlDataReader reader = cmd1.ExecuteReader();
            try
            {
                // Only the first matching row is read; because id is the primary key, at most one
                // row can match.
                if (reader.Read())
                {
                    orderstatus = new OrderStatus();
                    // Column indices follow the table layout in StrQuery: 0 Id, 1 StatusStr, 2
                    // ColumnsName, 3 Reserved.
                    orderstatus.ID = reader.GetInt64(0);
                    orderstatus.StatusStr = reader.GetValue<string>(1);
                    orderstatus.ColumnsName = reader.GetValue<string>(2);
                    orderstatus.Reserved = reader.GetBoolean(3);

                }
            }
            catch (System.Exception)
            {
            }
            finally
            {
                reader.Close();
            }
            return orderstatus;
        }
        public static System.Collections.Generic.List<OrderStatus> Allorderstatus(bool all = false, string withid = "", MySql.Data.MySqlClient.MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = GARDETIA.Classes.Database.MySQLClass.cmd1;
            System.Collections.Generic.List<OrderStatus> orderstatuslist = new System.Collections.Generic.List<OrderStatus>();
            cmd1.Parameters.Clear();
            string idFilter = "";
            if (withid != "")
            {
                string[] ids = withid.Split(',');
                string[] names = new string[ids.Length];
                for (int i = 0; i < ids.Length; i++)
                {
                    names[i] = "@withid" + i;
                    // Each piece is trimmed of spaces, then of quote characters, then of spaces
                    // again, so " '7' " becomes "7".
                    cmd1.Parameters.AddWithValue(names[i], ids[i].Trim().Trim('\'', '"').Trim());
                }
                // One parameter is created per element, so the number of ids can vary without
                // changing the query pattern.
                idFilter = " WHERE cd.id in (" + string.Join(",", names) + ") ";
            }
            cmd1.CommandText = "SELECT cd.*  FROM orderstatus AS cd " + idFilter + " ORDER BY id; ";
            MySql.Data.MySqlClient.MySqlDataReader reader = cmd1.ExecuteReader();
            // When all is set, an extra first entry with ID 0 and the localized "ShowAll" text is
            // added. HasRows is checked first, so an empty result stays an empty list.
            if (all && reader.HasRows)
            {
                OrderStatus orderstatus = new OrderStatus();
                orderstatus.ID = 0;
                orderstatus.StatusStr = GARDETIA.Global.Functions.getLangStr("ShowAll");
                orderstatus.ColumnsName = "";
                orderstatus.Reserved = false;
                orderstatuslist.Add(orderstatus);

            }
            while (reader.Read())
            {
                OrderStatus orderstatus = new OrderStatus();
                orderstatus.ID = reader.GetInt64(0);
                orderstatus.StatusStr = reader.GetValue<string>(1);
                orderstatus.ColumnsName = reader.GetValue<string>(2);
                orderstatus.Reserved = reader.GetBoolean(3);

                orderstatuslist.Add(orderstatus);
            }
            reader.Close();
            return orderstatuslist;
        }
        /// <summary>
        /// Returns 0 both when the table is empty and when any error occurs, because the catch
        /// clause accepts every exception type.
        /// </summary>
        public static int CountInDB(MySql.Data.MySqlClient.MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = GARDETIA.Classes.Database.MySQLClass.cmd1;
            MySql.Data.MySqlClient.MySqlDataReader reader = null;
            try
            {
                // Count ignores nothing here, because Id is the primary key and is never NULL.
                cmd1.CommandText = "SELECT Count(os.ID) " + System.Environment.NewLine + "FROM orderstatus AS os ;";
                reader = cmd1.ExecuteReader();
                if (reader.Read())
                {
                    return reader.GetInt32(0);
                }
            }
            catch
            {
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
            return 0;
        }

        /// <summary>
        /// This statement defines the column order that the reader indices in the read methods
        /// depend on.
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS OrderStatus (Id BIGINT AUTO_INCREMENT,StatusStr VARCHAR(100),ColumnsName TEXT,Reserved BOOL,PRIMARY KEY(Id)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";
    }
}

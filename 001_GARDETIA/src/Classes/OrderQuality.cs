/*
 * Stores quality rows keyed by the pair Id and theOrderId in the OrderQuality MySQL table, each
 * with seven integer and ten text fields. insert and update clear the shared static command
 * MySQLClass.cmd1, set its SQL text and then call addParameters to bind every property; their
 * finally blocks clear the parameters again. getNext reads the current largest Id, delete removes
 * one keyed row, and getlist reads back every row sharing an Id with a given order. Columns are
 * read by position, so reads depend on the column order in StrQuery.
 */
using GARDETIA.Classes.Database;
using System;
using System.Collections.Generic;

namespace GARDETIA.Classes
{
    public  class OrderQuality
    {

        /// <summary>
        /// The composite key (Id, theOrderId) lets one Id appear under several orders. getlist
        /// reads columns 0 to 18 in exactly this declared order, so adding or moving a column
        /// shifts every read after it.
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS OrderQuality (Id BIGINT,theOrderId BIGINT," +
            "cmb1 INT,cmb2 INT,cmb3 INT,cmb4 INT,cmb5 INT," +
            "cmb6 INT,cmb7 INT," +
            "dhan VARCHAR(30),profile VARCHAR(30),lamaa VARCHAR(30)," +
            "DId VARCHAR(30),DQntIn VARCHAR(30),DQntOut VARCHAR(30),DCalc VARCHAR(30),DQnt VARCHAR(30),DJanzer VARCHAR(30)," +
            "DTime VARCHAR(30),PRIMARY KEY(Id,theOrderId)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";

        /// <summary>
        /// Id and theOrderId together identify a row; update and delete match on both.
        /// </summary>
        public long Id { get; set; }
        public long theOrderId { get; set; }
        public int cmb1 { get; set; }
        public int cmb2 { get; set; }
        public int cmb3 { get; set; }
        public int cmb4 { get; set; }
        public int cmb5 { get; set; }
        public int cmb6 { get; set; }
        public int cmb7 { get; set; }
        public string dhan { get; set; }
        public string profile { get; set; }
        public string lamaa { get; set; }
        public string DId { get; set; }
        public string DQntIn { get; set; }
        public string DQntOut { get; set; }
        public string DCalc { get; set; }
        public string DQnt { get; set; }
        public string DJanzer { get; set; }
        public string DTime { get; set; }

        public OrderQuality()
        {

        }

        /// <summary>
        /// Returns the largest stored Id itself, not one past it: stored Ids 3 and 7 give 7. IFNULL
        /// turns an empty table's NULL into 1, any exception also yields 1, and the reader is
        /// closed in finally.
        /// </summary>
        public static long getNext()
        {
            MySql.Data.MySqlClient.MySqlDataReader rr = null;
            try
            {
                Database.MySQLClass.cmd1.CommandText = "SELECT IFNULL(MAX(id),1) FROM OrderQuality;";
                rr = Database.MySQLClass.cmd1.ExecuteReader();
                if (rr.Read())
                    return rr.GetInt64(0);
            }
            catch { }
            finally
            {
                if (rr != null)
                    rr.Close();
            }
            return 1;
        }

        /// <summary>
        /// Binds all nineteen properties by name, sending null strings as empty strings. It adds to
        /// the collection without clearing it, so callers clear it first to start from an empty
        /// set.
        /// </summary>
        private void addParameters()
        {
            var p = Database.MySQLClass.cmd1.Parameters;
            p.AddWithValue("@Id", this.Id);
            p.AddWithValue("@theOrderId", this.theOrderId);
            p.AddWithValue("@cmb1", this.cmb1);
            p.AddWithValue("@cmb2", this.cmb2);
            p.AddWithValue("@cmb3", this.cmb3);
            p.AddWithValue("@cmb4", this.cmb4);
            p.AddWithValue("@cmb5", this.cmb5);
            p.AddWithValue("@cmb6", this.cmb6);
            p.AddWithValue("@cmb7", this.cmb7);
            p.AddWithValue("@dhan", this.dhan ?? "");
            p.AddWithValue("@profile", this.profile ?? "");
            p.AddWithValue("@lamaa", this.lamaa ?? "");
            p.AddWithValue("@DId", this.DId ?? "");
            p.AddWithValue("@DQntIn", this.DQntIn ?? "");
            p.AddWithValue("@DQntOut", this.DQntOut ?? "");
            p.AddWithValue("@DCalc", this.DCalc ?? "");
            p.AddWithValue("@DQnt", this.DQnt ?? "");
            p.AddWithValue("@DJanzer", this.DJanzer ?? "");
            p.AddWithValue("@DTime", this.DTime ?? "");
        }

        /// <summary>
        /// REPLACE acts as an upsert on the key pair: if a row with the same Id and theOrderId
        /// exists, MySQL deletes it and writes this one. Returns false only on a MySqlException.
        /// </summary>
        public bool insert()
        {
            try
            {
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.CommandText = " REPLACE INTO OrderQuality (Id,theOrderId,cmb1,cmb2,cmb3,cmb4,cmb5,cmb6,cmb7,dhan,profile,lamaa,DId,DQntIn,DQntOut,DCalc,DQnt,DJanzer,DTime) "
             + "VALUES (@Id,@theOrderId,@cmb1,@cmb2,@cmb3,@cmb4,@cmb5,@cmb6,@cmb7"
             + ",@dhan,@profile,@lamaa,@DId,@DQntIn,@DQntOut,@DCalc,@DQnt,@DJanzer,@DTime);";
                addParameters();

                Database.MySQLClass.cmd1.ExecuteNonQuery();

                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {
            }
            finally
            {
                Database.MySQLClass.cmd1.Parameters.Clear();
            }

            return false;

        }
        /// <summary>
        /// Overwrites the seventeen non-key columns of the row matching both Id and theOrderId. The
        /// key values come from the same addParameters call and are used only in the WHERE clause.
        /// True means the statement ran, even if nothing matched.
        /// </summary>
        public bool update()
        {
            try
            {
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.CommandText = " UPDATE OrderQuality SET "
                          + "cmb1 = @cmb1, "
                          + "cmb2 = @cmb2, "
                          + "cmb3 = @cmb3, "
                          + "cmb4 = @cmb4, "
                          + "cmb5 = @cmb5, "
                          + "cmb6 = @cmb6, "
                          + "cmb7 = @cmb7, "
                          + "dhan = @dhan, "
                          + "profile = @profile, "
                          + "lamaa = @lamaa, "
                          + "DId = @DId, "
                          + "DQntIn = @DQntIn, "
                          + "DQntOut = @DQntOut, "
                          + "DCalc = @DCalc, "
                          + "DQnt = @DQnt, "
                          + "DJanzer = @DJanzer, "
                          + "DTime = @DTime "
                          + "WHERE Id = @Id AND theOrderId = @theOrderId ;";
                addParameters();

                Database.MySQLClass.cmd1.ExecuteNonQuery();

                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {
            }
            finally
            {
                Database.MySQLClass.cmd1.Parameters.Clear();
            }

            return false;
        }
        /// <summary>
        /// Static because it needs only the key pair, given as strings that MySQL compares with the
        /// BIGINT columns; a null argument is sent as an empty string.
        /// </summary>
        public static bool delete(string Id, string theOrderId)
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = "DELETE FROM OrderQuality "
             + "WHERE Id = @Id AND theOrderId = @theOrderId;";
                MySQLClass.cmd1.Parameters.AddWithValue("@Id", Id ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@theOrderId", theOrderId ?? "");

                MySQLClass.cmd1.ExecuteNonQuery();

                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {
            }
            finally
            {
                MySQLClass.cmd1.Parameters.Clear();
            }

            return false;
        }


        /// <summary>
        /// Takes the Id of one row stored for the given order, then returns every row with that Id,
        /// whatever its theOrderId. With no matching order the subquery yields NULL, nothing
        /// compares equal to NULL, and the list is empty.
        /// </summary>
        public static List<OrderQuality> getlist(string theorderid)
        {
            List<OrderQuality> list = new List<OrderQuality>();
            Database.MySQLClass.cmd1.Parameters.Clear();
            Database.MySQLClass.cmd1.CommandText = "SELECT * FROM OrderQuality WHERE id = (SELECT id FROM OrderQuality WHERE theorderid = @theorderid LIMIT 1);";
            Database.MySQLClass.cmd1.Parameters.AddWithValue("@theorderid", theorderid ?? "");
            var dr = Database.MySQLClass.cmd1.ExecuteReader();
            // Clearing is possible here because ExecuteReader has already executed the query.
            Database.MySQLClass.cmd1.Parameters.Clear();
            // Any read error ends the loop and returns the rows built so far; the reader is still
            // closed in finally.
            try
            {
                int i = 0;
                while (dr.Read())
                {
                    OrderQuality material = new OrderQuality();
                    // i restarts for each row so the index follows the declared column order, from
                    // Id at 0 to DTime at 18.
                    i = 0;
                    material.Id = dr.GetInt64(i++);
                    material.theOrderId = dr.GetInt64(i++);
                    material.cmb1 = dr.GetInt32(i++);
                    material.cmb2 = dr.GetInt32(i++);
                    material.cmb3 = dr.GetInt32(i++);
                    material.cmb4 = dr.GetInt32(i++);
                    material.cmb5 = dr.GetInt32(i++);
                    material.cmb6 = dr.GetInt32(i++);
                    material.cmb7 = dr.GetInt32(i++);
                    material.dhan = dr.GetValue<string>(i++);
                    material.profile = dr.GetValue<string>(i++);
                    material.lamaa = dr.GetValue<string>(i++);
                    material.DId = dr.GetValue<string>(i++);
                    material.DQntIn = dr.GetValue<string>(i++);
                    material.DQntOut = dr.GetValue<string>(i++);
                    material.DCalc = dr.GetValue<string>(i++);
                    material.DQnt = dr.GetValue<string>(i++);
                    material.DJanzer = dr.GetValue<string>(i++);
                    material.DTime = dr.GetValue<string>(i++);
                    list.Add(material);
                }
            }
            catch (Exception) { }
            finally
            {
                dr.Close();
            }

            return list;
        }
    }
}

/*
 * Maps rows of the participationtype table to objects and back through the shared static command
 * MySQLClass.cmd1, except the row count, which runs on cmd2. Each method overwrites that command's
 * text and parameter list before running it, so a reader opened by one method must be closed
 * before the next call reuses the command. insert stores the generated key in Id, and update and
 * delete then select the row by that Id. The read methods either fill the current instance, return
 * one column, build a list of objects or fill a report DataTable.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace GARDETIA.Classes
{
    /// <summary>
    /// In-memory copy of one participationtype row; the property order matches the column positions
    /// 0 to 6 that retreiveParticipation and AllParticipation read.
    /// </summary>
    public class ParticipationType
    {
        public long Id { get; set; }
        public string PTString { get; set; }
        public int PTType { get; set; }
        public int POC { get; set; }
        public int PMVisit { get; set; }
        public int PMonth { get; set; }
        public double PPirce { get; set; }

        /// <summary>
        /// A new object is a blank, zero-priced record; Id stays 0 until insert or
        /// retreiveParticipation sets it.
        /// </summary>
        public ParticipationType()
        {
            PTString = "";
            PTType = 0;
            POC = 0;
            PMVisit = 0;
            PMonth = 0;
            PPirce = 0.00;
        }

        /// <summary>
        /// Sends the INSERT and SELECT LAST_INSERT_ID() as one batch, so ExecuteScalar returns the
        /// new key, which is stored in Id. Any exception is caught and reported only as false, and
        /// Id then keeps its old value.
        /// </summary>
        public bool insert()
        {
            try
            {
                // Only PTString is sent as a parameter; the numeric fields are written into the
                // text with ToString(), and PPirce uses the invariant culture's decimal separator.
                MySQLClass.cmd1.CommandText =
                    @" INSERT INTO participationtype (PTString,PTType,POC,PMVisit,PMonth,PPirce) VALUES (?PTString, '" + PTType.ToString() + "', '" + POC.ToString() + "', '" + PMVisit.ToString() + "', '" + PMonth.ToString() + "', '" + PPirce.ToString(System.Globalization.CultureInfo.InvariantCulture) + "');";
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                // Drops parameters left on the shared command by an earlier call before ?PTString
                // is added.
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?PTString", PTString));
                Id = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch
            { }
            return false;
        }

        /// <summary>
        /// Rewrites every column of the row whose Id matches. If no row has that Id, nothing
        /// changes and the method still returns true; only an exception gives false.
        /// </summary>
        public bool update()
        {
            try
            {
                MySQLClass.cmd1.CommandText =
                    @" UPDATE participationtype SET  PTString = ?PTString,  PTType = '" + PTType.ToString() + "',  POC = '" + POC.ToString() + "',  PMVisit = '" + PMVisit.ToString() + "',  PMonth = '" + PMonth.ToString() + "',  PPirce = '" + PPirce.ToString(System.Globalization.CultureInfo.InvariantCulture) + "'  WHERE Id = '" + Id.ToString() + "';";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?PTString", PTString));
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch
            { }
            return false;
        }

        /// <summary>
        /// Removes the row by Id. It returns true whenever the statement runs, even when no row
        /// matched.
        /// </summary>
        public bool delete()
        {
            try
            {
                MySQLClass.cmd1.CommandText =
                    @"DELETE FROM participationtype WHERE Id = '" + Id.ToString() + "'; ";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch
            { }
            return false;
        }

        /// <summary>
        /// Loads the row with the given Id into this instance, reading columns by position. When no
        /// row matches, the fields keep their previous values. Database errors are not caught here
        /// and reach the caller.
        /// </summary>
        public void retreiveParticipation(string ID)
        {
            MySQLClass.cmd1.CommandText = @"SELECT * FROM participationtype WHERE Id = ?ID LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();

            MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?ID", ID));
            MySql.Data.MySqlClient.MySqlDataReader databaseReader = MySQLClass.cmd1.ExecuteReader();
            if (databaseReader.Read())
            {
                Id = databaseReader.GetInt64(0);
                PTString = databaseReader.GetValue<string>(1);
                PTType = databaseReader.GetInt32(2);
                POC = databaseReader.GetInt32(3);
                PMVisit = databaseReader.GetInt32(4);
                PMonth = databaseReader.GetInt32(5);
                PPirce = databaseReader.GetDouble(6);
            }
            databaseReader.Close();
        }
        /// <summary>
        /// Returns the PMVisit column of one row, or 0 when no row has that Id, so a missing row
        /// and a stored 0 look the same to the caller.
        /// </summary>
        public static int retreivePMVisitstatic(string ID)
        {
            MySQLClass.cmd1.CommandText = @"SELECT PMVisit FROM participationtype WHERE Id = ?ID LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();

            MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?ID", ID));
            MySql.Data.MySqlClient.MySqlDataReader databaseReader = MySQLClass.cmd1.ExecuteReader();
            int num = 0;
            if (databaseReader.Read())
            {
                num = databaseReader.GetInt32(0);
            }
            databaseReader.Close();

            return num;
        }
        /// <summary>
        /// Same lookup pattern for POC: 0 comes back when the Id is not found.
        /// </summary>
        public static int retreivePOC(string ID)
        {
            MySQLClass.cmd1.CommandText = @"SELECT POC FROM participationtype WHERE Id = ?ID LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();

            MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?ID", ID));
            MySql.Data.MySqlClient.MySqlDataReader databaseReader = MySQLClass.cmd1.ExecuteReader();
            int num = 0;
            if (databaseReader.Read())
            {
                num = databaseReader.GetInt32(0);
            }
            databaseReader.Close();

            return num;
        }

        /// <summary>
        /// Lists every row ordered by id. With All set, a placeholder entry with Id -1, PTType -1,
        /// POC -1 and an Arabic caption is put first. For example, two stored rows give a list of
        /// three.
        /// </summary>
        public static List<ParticipationType> AllParticipation(bool All = false)
        {
            List<ParticipationType> list = new List<ParticipationType>();
            MySQLClass.cmd1.CommandText =
                @"SELECT * FROM participationtype ORDER BY id;";
            MySQLClass.cmd1.Parameters.Clear();

            MySql.Data.MySqlClient.MySqlDataReader databaseReader = MySQLClass.cmd1.ExecuteReader();
            if (All)
            {
                ParticipationType Obj = new ParticipationType();
                Obj.Id = -1;
                Obj.PTString = "جميع الإشتراكات";
                Obj.PTType = -1;
                Obj.POC = -1;
                Obj.PMVisit = 0;
                Obj.PMonth = 0;
                Obj.PPirce = 0;
                list.Add(Obj);
            }
            while (databaseReader.Read())
            {
                ParticipationType Obj = new ParticipationType();
                Obj.Id = databaseReader.GetInt64(0);
                Obj.PTString = databaseReader.GetValue<string>(1);
                Obj.PTType = databaseReader.GetInt32(2);
                Obj.POC = databaseReader.GetInt32(3);
                Obj.PMVisit = databaseReader.GetInt32(4);
                Obj.PMonth = databaseReader.GetInt32(5);
                Obj.PPirce = databaseReader.GetDouble(6);
                list.Add(Obj);
            }
            databaseReader.Close();
            return list;
        }
        /// <summary>
        /// Reports whether the table holds at least one row. It runs on cmd2 rather than cmd1, and
        /// the finally block closes the reader on the early return as well. Any error yields false.
        /// </summary>
        public static bool ContainParticipations()
        {
            MySql.Data.MySqlClient.MySqlDataReader databaseReader = null;

            try
            {
                MySQLClass.cmd2.CommandText =
                    @"SELECT count(*) FROM participationtype;";
                MySQLClass.cmd2.Parameters.Clear();

                databaseReader = MySQLClass.cmd2.ExecuteReader();
                // COUNT(*) returns a single row, so Read succeeds and any nonzero count gives
                // true.
                if (databaseReader.Read())
                    return databaseReader.GetInt32(0) != 0;
            }
            catch
            { }
            finally
            {
                databaseReader?.Close();
            }

            return false;
        }
        public static System.Data.DataTable ReportParticipation(string from, string to, string prjId)
        {
            // The project filter is added only when prjId is non-blank and not "0", so "0" or
            // blank means all projects. ?prjId is still added below and goes unused when the
            // clause is absent.
            MySQLClass.cmd1.CommandText = "" +
            @"SELECT (@row:=@row+1) AS 'C1',rs.resourcestring AS 'C2',mp.projectstring AS 'C3',DATE_FORMAT(inv.invoicedate, '%Y-%m-%d') AS 'C4',(ka.currread - ka.prevread) AS 'C5',ka.price AS 'C6',(ka.currread - ka.prevread) * ka.price AS 'C7' " + Environment.NewLine +
            @" FROM participationtype AS ka JOIN resources AS rs ON rscid = resourceid " + Environment.NewLine +
            @" JOIN invoices AS inv ON inv.invoiceid = ka.invid " + Environment.NewLine +
            @" JOIN projects AS mp ON mp.projectid = ka.prjid " + Environment.NewLine +
            @" ,(SELECT @row := 0) r " + Environment.NewLine +
            @" WHERE DATE(inv.invoicedate) BETWEEN DATE(?from) AND DATE(?to) " + Environment.NewLine +
            (string.IsNullOrWhiteSpace(prjId) || prjId == "0" ? "" : @" AND mp.projectid = ?prjId ") +
            @" GROUP BY DATE(inv.invoicedate),rs.resourceid,ka.prjid;" + Environment.NewLine;
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?from", from));
            MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?to", to));
            MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?prjId", prjId));

            System.Data.DataTable resultDT = new System.Data.DataTable();

            // The adapter runs cmd1 and copies all result rows into resultDT.
            MySql.Data.MySqlClient.MySqlDataAdapter mySqlDataAdapter = new MySql.Data.MySqlClient.MySqlDataAdapter(MySQLClass.cmd1);
            mySqlDataAdapter.Fill(resultDT);

            return resultDT;
        }
    }
}

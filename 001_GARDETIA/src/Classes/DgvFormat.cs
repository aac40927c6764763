/*
 * Saves and loads per-user layouts for data grids in the dgvformat table, keyed by user id and
 * grid name. A layout holds three comma-separated strings: column names, column widths and column
 * order, which the list properties split and parse on every access. insert writes a layout with
 * REPLACE, and Copy duplicates all of one user's layouts for another user. retreive, getColsOrder
 * and getColsNames read a layout for UserParameter.CurrentUser, so that user must be set before
 * they are called. All database work goes through the shared static MySQLClass.cmd1.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;

namespace GARDETIA.Classes
{
    class DgvFormat
    {
        public int UserId { get; set; }
        public string DgvName { get; set; }
        public string DgvString { get; set; }
        public string DgvSize { get; set; }
        public string colsOrder { get; set; }
        /// <summary>
        /// Blank entries are skipped, and an entry that fails int.TryParse becomes 0 because
        /// TryParse sets its out value to 0; for example "2, 0,,x" gives [2, 0, 0]. Throws if
        /// colsOrder is null.
        /// </summary>
        public List<int> colsOrderList
        {
            get
            {
                List<int> res = new List<int>();
                string[] dgvOrderS = colsOrder.Split(',');
                foreach (string s in dgvOrderS)
                {
                    if (s.Trim() != "")
                    {
                        int p;
                        int.TryParse(s, out p);
                        res.Add(p);
                    }
                }
                return res;
            }
        }
        /// <summary>
        /// Names are trimmed and blank entries dropped, keeping text order; for example " A , ,B"
        /// gives ["A", "B"].
        /// </summary>
        public List<string> colsNamesList
        {
            get
            {
                List<string> res = new List<string>();
                string[] dgvOrderS = DgvString.Split(',');
                foreach (string s in dgvOrderS)
                {
                    if (s.Trim() != "")
                    {
                        res.Add(s.Trim());
                    }
                }
                return res;
            }
        }
        /// <summary>
        /// Widths are parsed by double.TryParse in the current culture, so the decimal separator it
        /// accepts depends on machine settings; an entry that fails to parse becomes 0.
        /// </summary>
        public List<double> colsWidthsList
        {
            get
            {
                List<double> res = new List<double>();
                string[] dgvOrderS = DgvSize.Split(',');
                foreach (string s in dgvOrderS)
                {
                    if (s.Trim() != "")
                    {
                        double p;
                        double.TryParse(s, out p);
                        res.Add(p);
                    }
                }
                return res;
            }
        }
        public DgvFormat()
        {
            // The chained assignment sets all four strings to empty, so the split-based properties
            // never start from null.
            DgvSize = DgvString = colsOrder = DgvName = "";
        }
        public bool insert()
        {

            try
            {
                // REPLACE INTO first deletes any row that collides with the new one on a primary
                // or unique key, then inserts. Where such a key covers user and grid, saving the
                // same grid twice overwrites the old layout.
                MySQLClass.cmd1.CommandText = " Replace INTO dgvformat (UserId,DgvName,DgvString,DgvSize,colsorder) " +
                                                      " VALUES ('" + this.UserId.ToString() + "',?DgvName,?DgvString,?DgvSize,?colsOrder);";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?DgvName", this.DgvName ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("?DgvString", this.DgvString ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("?DgvSize", this.DgvSize ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("?colsOrder", this.colsOrder ?? "");
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;

            }
            catch (MySqlException)
            {

            }


            return false;



        }
        public static bool Copy(string ToUserId, string FromUserId)
        {

            try
            {
                // INSERT ... SELECT copies every layout row of FromUserId under ToUserId in one
                // statement; a source user with no rows copies nothing and the method still
                // returns true.
                MySQLClass.cmd1.CommandText = " INSERT INTO dgvformat (UserId,DgvName,DgvString,DgvSize,colsorder) " +
                                               " SELECT ?ToUserId,DgvName,DgvString,DgvSize,colsorder " +
                                               " FROM dgvformat WHERE userid = ?FromUserId; ";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?ToUserId", ToUserId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("?FromUserId", FromUserId ?? "");
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;

            }
            catch
            {

            }


            return false;



        }
        /// <summary>
        /// Always returns an object; on no match or any exception it is an empty layout carrying
        /// the requested name and UserId 0, so callers need not check for null.
        /// </summary>
        public static DgvFormat retreive(string dgvstr)
        {
            DgvFormat dgvItem = new DgvFormat();
            dgvItem.DgvName = dgvstr;
            MySqlDataReader Reader = null;
            try
            {
                MySQLClass.cmd1.CommandText = "Select * from dgvformat where userid = '" + UserParameter.CurrentUser.UserId.ToString() + "' and dgvname = ?dgvname;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?dgvname", dgvstr ?? "");

                Reader = MySQLClass.cmd1.ExecuteReader();
                if (Reader.Read())
                {
                    // Columns are read by position: UserId, DgvName, DgvString, DgvSize,
                    // colsorder.
                    dgvItem.UserId = Reader.GetInt32(0);
                    dgvItem.DgvName = Reader.GetValue<string>(1);
                    dgvItem.DgvString = Reader.GetValue<string>(2);
                    dgvItem.DgvSize = Reader.GetValue<string>(3);
                    dgvItem.colsOrder = Reader.GetValue<string>(4);
                }

            }
            catch
            {
            }
            finally
            {
                // The finally block closes the reader on every path, including after an exception.
                if (Reader != null) { Reader.Close(); }
            }


            return dgvItem;
        }
        /// <summary>
        /// Reads only colsorder and parses it as colsOrderList does; returns an empty list when the
        /// layout is missing or the query fails.
        /// </summary>
        public static List<int> getColsOrder(string dgvstr)
        {
            List<int> colsOrder = new List<int>();
            MySqlDataReader Reader = null;
            try
            {
                MySQLClass.cmd1.CommandText = "Select colsorder from dgvformat where userid = '" + UserParameter.CurrentUser.UserId + "' and dgvname = ?dgvname;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?dgvname", dgvstr ?? "");

                Reader = MySQLClass.cmd1.ExecuteReader();
                if (Reader.Read())
                {
                    string[] dgvOrderS = Reader.GetValue<string>(0).Split(',');
                    foreach (string s in dgvOrderS)
                    {
                        if (s.Trim() != "")
                        {
                            int p;
                            int.TryParse(s, out p);
                            colsOrder.Add(p);
                        }
                    }
                }

            }
            catch
            {
            }
            finally
            {
                if (Reader != null) { Reader.Close(); }
            }


            return colsOrder;
        }
        /// <summary>
        /// Returns the raw comma-separated column-name string, or an empty string when no layout
        /// exists or the query fails.
        /// </summary>
        public static string getColsNames(string dgvstr)
        {
            string dgvString = "";
            MySqlDataReader Reader = null;
            try
            {
                MySQLClass.cmd1.CommandText = "Select dgvstring from dgvformat where userid = '" + UserParameter.CurrentUser.UserId.ToString() + "' and dgvname = ?dgvname;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?dgvname", dgvstr ?? "");

                Reader = MySQLClass.cmd1.ExecuteReader();
                if (Reader.Read())
                {
                    dgvString = Reader.GetValue<string>(0);

                }

            }
            catch
            {
            }
            finally
            {
                if (Reader != null) { Reader.Close(); }
            }


            return dgvString;
        }

    }

}

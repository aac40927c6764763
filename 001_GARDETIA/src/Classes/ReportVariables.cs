/*
 * Holds the cover and footer image names stored per report title in the reportvariables table, and
 * works out which names a report should use. GetReportVar is the entry point. It loads the stored
 * row and creates a default row when no cover is stored. Files under ConfigFiles can then override
 * the names, and when a file lists two choices the user is asked to pick one. The CRUD methods use
 * Database.MySQLClass.cmd1, while the two getters accept another MySqlCommand and fall back to
 * cmd1.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.IO;
using GARDETIA.Classes.Database;

namespace GARDETIA.Classes
{
    public class ReportVariables
    {

        #region Properties
        public Int64 Id { get; set; }
        public String ReportName { get; set; }
        public String Cover { get; set; }
        public String Footer { get; set; }
        #endregion

        #region Constructor
        public ReportVariables()
        {
            // The chained assignment sets all three strings to "", so a blank-Cover test works
            // before any load.
            this.ReportName = this.Cover = this.Footer = "";
        }
        #endregion

        #region methods
        /// <summary>
        /// INSERT and SELECT LAST_INSERT_ID() run as one batch, and the scalar result becomes Id.
        /// This always uses cmd1, even when GetReportVar was given another command.
        /// </summary>
        public bool insert()
        {
            try
            {
                Database.MySQLClass.cmd1.CommandText = "INSERT INTO reportvariables (ReportName,Cover,Footer) VALUES (?ReportName,?Cover,?Footer" +
                 ");";
                Database.MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ReportName", ReportName ?? ""));
                Database.MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Cover", Cover ?? ""));
                Database.MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Footer", Footer ?? ""));
                Id = Convert.ToInt64(Database.MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException ex)
            {
            }
            return false;
        }
        /// <summary>
        /// Rewrites the row whose Id matches and returns true whether or not any row matched.
        /// </summary>
        public bool update()
        {
            try
            {
                Database.MySQLClass.cmd1.CommandText = " UPDATE reportvariables SET " +
                " ReportName = ?ReportName, " +
                " Cover = ?Cover, " +
                " Footer = ?Footer " +
                " WHERE Id = '" + Id.ToString() + "';";
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ReportName", ReportName ?? ""));
                Database.MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Cover", Cover ?? ""));
                Database.MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Footer", Footer ?? ""));
                Database.MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException ex)
            {
            }
            return false;
        }
        public bool delete()
        {
            try
            {
                Database.MySQLClass.cmd1.CommandText = " DELETE FROM reportvariables " +
                " WHERE Id = '" + Id.ToString() + "';";
                Database.MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException ex)
            {

            }
            return false;
        }

        /// <summary>
        /// The optional command lets a caller run the lookup on a command of its own; without one,
        /// cmd1 is used. Only the first matching row is read, with columns taken by position as Id,
        /// ReportName, Cover, Footer. With no match the result is a blank object with Id 0, never
        /// null.
        /// </summary>
        public static ReportVariables GetReportVariables(string ReportName
            , MySql.Data.MySqlClient.MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = Database.MySQLClass.cmd1;

            cmd1.CommandText = "SELECT * FROM reportvariables" +
            " WHERE ReportName = ?ReportName;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?ReportName", ReportName ?? ""));
            MySql.Data.MySqlClient.MySqlDataReader ObjReader;
            ObjReader = cmd1.ExecuteReader();
            ReportVariables VAR = new ReportVariables();
            if (ObjReader.Read())
            {
                VAR.Id = ObjReader.GetInt64(0);
                VAR.ReportName = ObjReader.GetValue<string>(1);
                VAR.Cover = ObjReader.GetValue<string>(2);   
                VAR.Footer = ObjReader.GetValue<string>(3); 
            }
            ObjReader.Close();
            return VAR;
        }
        /// <summary>
        /// Reads every row with the same positional mapping as GetReportVariables.
        /// </summary>
        public static List<ReportVariables> AllReportVariables()
        {
            List<ReportVariables> VARs = new List<ReportVariables>();
            Database.MySQLClass.cmd1.CommandText = "SELECT * FROM reportvariables;";
            MySql.Data.MySqlClient.MySqlDataReader ObjReader;
            ObjReader = Database.MySQLClass.cmd1.ExecuteReader();
            while (ObjReader.Read())
            {
                ReportVariables VAR = new ReportVariables();
                VAR.Id = ObjReader.GetInt64(0);
                VAR.ReportName = ObjReader.GetValue<string>(1);
                VAR.Cover = ObjReader.GetValue<string>(2);
                VAR.Footer = ObjReader.GetValue<string>(3);               
                 VARs.Add(VAR);
            }
            ObjReader.Close();
            return VARs;
        }



        /// <summary>
        /// To Get ReportVariables and if there is no ReportVariable Raw in Database it will create It 
        /// </summary>
        /// <param name="ReportTitle">String</param>
        /// <param name="cmd1">MySqlCommand</param>
        /// <returns>ReportVariables</returns>
        public static ReportVariables GetReportVar(string ReportTitle, MySqlCommand cmd1 = null)
        {
            // Passes the chosen command on, so the lookup runs on it.
            if (cmd1 == null)
                cmd1 = Database.MySQLClass.cmd1;
            ReportVariables Variable = ReportVariables.GetReportVariables(ReportTitle, cmd1);
            if (string.IsNullOrWhiteSpace(Variable.Cover) && !File.Exists("ConfigFiles//NoHeader.txt"))
            {
                Variable.ReportName = ReportTitle;
                Variable.Cover = "cover.png";
                Variable.Footer = "footer.png";
                Variable.insert();
            }


            // File overrides come after the database values and are not saved back. The text is
            // trimmed, then split on Environment.NewLine, and a single line is used as it is.
            // Example: "a.png\r\nb.png" on Windows gives two entries and the user is asked; a true
            // answer picks a.png, otherwise b.png. Any lines after the second are ignored.
            if (File.Exists("ConfigFiles/cover.txt"))
            {
                Variable.Cover = File.ReadAllText("ConfigFiles/cover.txt").Trim();
                string[] cover = Variable.Cover.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                if (cover.Length > 1 && cover[1].Trim() != "")
                {
                    if (GARDETIA.Style.ScreenMessages.GetPanel("", "اختر ترويسة الرأس", true, true, true, "الأولى", "الثانية"))
                        Variable.Cover = cover[0];
                    else
                        Variable.Cover = cover[1];
                }
            }
            // Same override rule for the footer, with its own prompt.
            if (File.Exists("ConfigFiles/footer.txt"))
            {
                Variable.Footer = File.ReadAllText("ConfigFiles/footer.txt").Trim();
                string[] footer = Variable.Footer.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                if (footer.Length > 1 && footer[1].Trim() != "")
                {
                    if (GARDETIA.Style.ScreenMessages.GetPanel("", "اختر ترويسة الذيل", true, true, true, "الأولى", "الثانية"))
                        Variable.Footer = footer[0];
                    else
                        Variable.Footer = footer[1];
                }
            }
            // Final fallback: an empty Cover or Footer becomes cover.png or footer.png. This
            // covers the case where NoHeader.txt skipped the insert and no file gave a name.
            Variable.Cover = Variable.Cover.Equals("") ? "cover.png" : Variable.Cover;
            Variable.Footer = Variable.Footer.Equals("") ? "footer.png" : Variable.Footer;

            return Variable;

        }


        #endregion
    }
}

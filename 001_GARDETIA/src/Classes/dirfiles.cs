/*
 * Maps rows of the dirfiles table to objects and runs the queries that read, search, number and
 * delete entries of a tree linked by FileParent. Every method reuses the static command
 * MySQLClass.cmd1, replacing its text and parameters, and each method closes its reader before
 * returning so that the next call can use the connection. Child ids are produced by getNextIdOf by
 * extending the parent's id. GetPathFile rebuilds a path from the ids that are prefixes of a given
 * id. AllDirFiles and DirFilesSearcher filter rows through a join with userfilesprivilege, keyed
 * on UserParameter.CurrentUser.UserTen. RetreiveListofFiles and retreiveFile read columns by
 * position, so they depend on the column order that insert writes.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using System.Data;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
namespace GARDETIA.Classes
{
    public class DirFiles : ICloneable
    {

        public string FileId { get; set; }
        public string FileString { get; set; }
        public string FileParent { get; set; }
        public string FileType { get; set; }//Dir OR File
        public bool FileVisible { get; set; }
        public string DirContent { get; set; }//All OR File OR Dir
        public DateTime InsertDate { get; set; }
        public DateTime ModificationDate { get; set; }
        public int EndDate { get; set; }
        public string Description { get; set; }
        public char isActive { get; set; }
        public DirFiles()
        {
            FileString = "";
            FileParent = "";
            FileType = "";//Dir OR File
            DirContent = "All";//All OR File OR Dir
            FileVisible = false;
            // Both dates default to the local time at construction, and insert stores them as text
            // in HelperVars.DateTimeFormat.
            InsertDate = DateTime.Now;
            ModificationDate = DateTime.Now;
            EndDate = 0;
            Description = "";
            isActive = 'Y';
        }
        /// <summary>
        /// Shallow copy; the members are strings, a bool, ints, a char and DateTimes, so nothing
        /// mutable is shared.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
        /// <summary>
        /// Writes all eleven columns in table order; any exception, such as a repeated FileId, is
        /// swallowed and returned as false.
        /// </summary>
        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.CommandText = " INSERT INTO dirfiles (FileId,FileString,FileParent,FileType,FileVisible,DirContent,InsertDate,ModificationDate,EndDate,Description,isActive) VALUES (?FileId,?FileString,?FileParent,?FileType,?FileVisible,?DirContent,?InsertDate,?ModificationDate,?EndDate,?Description,?isActive);";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?FileId", FileId));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?FileString", FileString));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?FileParent", FileParent));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?FileType", FileType));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?FileVisible", FileVisible));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?DirContent", DirContent));
                // Dates are passed as formatted strings rather than DateTime values, so what is
                // stored depends on that format string.
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?InsertDate", InsertDate.ToString(HelperVars.DateTimeFormat)));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ModificationDate", ModificationDate.ToString(HelperVars.DateTimeFormat)));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?EndDate", EndDate));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Description", Description));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?isActive", isActive.ToString()));
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// Overwrites every column, InsertDate included, for the row matching FileId. It returns
        /// true even when no row matches, and only MySqlException is caught.
        /// </summary>
        public bool update()
        {
            try
            {
                MySQLClass.cmd1.CommandText = " UPDATE dirfiles SET " +
                                                            " FileString = ?FileString, " +
                                                            " FileParent = ?FileParent, " +
                                                            " FileType = ?FileType, " +
                                                            " FileVisible = ?FileVisible, " +
                                                            " DirContent = ?DirContent, " +
                                                            " InsertDate = ?InsertDate, " +
                                                            " ModificationDate = ?ModificationDate, " +
                                                            " EndDate = ?EndDate, " +
                                                            " Description = ?Description, " +
                                                            " isActive = ?isActive " +
                                                            " WHERE FileId = ?FileId;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?FileId", FileId));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?FileString", FileString));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?FileParent", FileParent));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?FileType", FileType));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?FileVisible", FileVisible));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?DirContent", DirContent));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?InsertDate", InsertDate.ToString(HelperVars.DateTimeFormat)));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ModificationDate", ModificationDate.ToString(HelperVars.DateTimeFormat)));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?EndDate", EndDate));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Description", Description));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?isActive", isActive.ToString()));
                MySQLClass.cmd1.ExecuteNonQuery();


                return true;
            }
            catch (MySqlException) { }
            return false;
        }

        /// <summary>
        /// Removes only the row itself; its children keep pointing at the removed id.
        /// </summary>
        public static bool Delete(string FileId)
        {
            try
            {
                MySQLClass.cmd1.CommandText = " Delete From dirfiles WHERE FileId = ?FileId;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?FileId", FileId));
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException) { }
            return false;
        }


        /// <summary>
        /// Sends two statements in one command. The first deletes the row FileId, and the second
        /// deletes its direct children, the rows whose FileParent is FileId; grandchildren are left
        /// in place. When isactive is non-blank, both deletes also require that isActive value, so
        /// "N" removes only inactive entries. ?isactive is bound even when the text does not use
        /// it.
        /// </summary>
        public static bool DeleteByParent(string FileId, string isactive = "")
        {
            try
            {
                MySQLClass.cmd1.CommandText = " Delete From dirfiles WHERE FileId = ?FileId" + (!string.IsNullOrWhiteSpace(isactive) ? " and isactive = ?isactive " : "" ) + ";"
                                             +"Delete From dirfiles WHERE FileParent = ?FileId" + (!string.IsNullOrWhiteSpace(isactive) ? " and isactive = ?isactive " : "" ) + ";";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?FileId", FileId));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?isactive", isactive));
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException) { }
            return false;
        }
        /// <summary>
        /// Returns the name stored for FileId, or "" when no row matches or reading fails.
        /// ExecuteReader runs before the try, so a failing query throws to the caller.
        /// </summary>
        public static string RetreiveFileString(string FileId)
        {
            MySQLClass.cmd1.CommandText = "Select FileString FROM  dirfiles WHERE FileId = ?FileId LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?FileId", FileId));
            MySqlDataReader read1 = MySQLClass.cmd1.ExecuteReader();
            try
            {
                if (read1.Read()) { return read1.GetValue<string>(0); }
            }
            catch (Exception) { } finally { read1.Close(); }
            return "";
        }

        /// <summary>
        /// Same filter as the order table's list: the rows under parentid with isActive equal to
        /// type. A read error ends the loop and returns the rows gathered so far.
        /// </summary>
        public static List<DirFiles> RetreiveListofFiles(char type, string parentid)
        {
            List<DirFiles> list=new List<DirFiles>();
            MySqlDataReader dr = null;
            MySQLClass.cmd1.CommandText = "Select * FROM  dirfiles WHERE Fileparent = ?parentid and isactive = ?type;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?parentid", parentid));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?type", type.ToString()));
            try
            {
                dr = MySQLClass.cmd1.ExecuteReader();
                while (dr.Read())
                {
                    DirFiles d =new DirFiles();
                    d.FileId = dr.GetValue<string>( 0);
                    d.FileString = dr.GetValue<string>(1);
                    d.FileParent = dr.GetValue<string>(2);
                    d.FileType = dr.GetValue<string>(3);
                    // Columns 0–10 are read by position in the order insert writes them, so a
                    // change to the table layout must be mirrored here and in retreiveFile.
                    d.FileVisible = dr.GetBoolean(4);
                    d.DirContent = dr.GetValue<string>(5);
                    d.InsertDate = dr.GetDateTime(6);
                    d.ModificationDate = dr.GetDateTime(7);
                    d.EndDate = dr.GetInt32(8);
                    d.Description = dr.GetValue<string>(9);
                    d.isActive = dr.GetChar(10);
                    list.Add(d);
                }
            }
            catch { } finally { if (dr != null) dr.Close(); }
            return list;
        }



        /// <summary>
        /// Tests whether the name FileString already exists directly under FileParent. A match
        /// returns that same name, and no match or a read failure returns "", so a non-empty result
        /// means the name is taken.
        /// </summary>
        public static string RetreiveFileStringInDir(string FileParent, string FileString)
        {
            MySQLClass.cmd1.CommandText = "Select FileString FROM dirfiles WHERE FileParent = ?FileParent AND FileString = ?FileString LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?FileParent", FileParent));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?FileString", FileString));
            MySqlDataReader read1 = MySQLClass.cmd1.ExecuteReader();
            try
            {
                if (read1.Read()) { return read1.GetValue<string>(0); }
            }
            catch (Exception) { } finally { read1.Close(); }
            return "";
        }
        /// <summary>
        /// Returns each visible entry as one string of seven '#'-separated fields: parent, id,
        /// name, type, DirContent, -1000000 for 'Dir' rows or 1000000 otherwise, and EndDate. An
        /// example is "0#001#Docs#Dir#All#-1000000#0".
        /// </summary>
        public static List<string> AllDirFiles()
        {
            List<string> dirList = null;
            // A row is dropped when isActive is 'N', or when its privilege row has groupname equal
            // to UserTen and Privilege 0; rows with no privilege row are kept. The LIKE keeps only
            // ids that start with the FileId of the first privilege row marked isroot, and the
            // prefix is '' when there is none. Ordering by id length before text puts "9" ahead of
            // "10".
            MySQLClass.cmd1.CommandText = @"SELECT DISTINCT FileParent, dirf.FileId, FileString, FileType, DirContent,IF(FileType = 'Dir',-1000000,1000000 ),EndDate " + Environment.NewLine
                                  + "FROM dirfiles AS dirf LEFT JOIN userfilesprivilege AS usrfp ON dirf.FileId = usrfp.FileId " + Environment.NewLine
                                  + "WHERE isActive != 'N' AND (IFNULL(usrfp.groupname,?UserTen) != ?UserTen OR IFNULL(usrfp.Privilege,-1) != 0) " + Environment.NewLine
                                  + "AND dirf.fileid LIKE CONCAT( IFNULL((SELECT userfilesprivilege.Fileid FROM userfilesprivilege WHERE isroot = TRUE LIMIT 1),''),'%') " + Environment.NewLine
                                  + "ORDER BY FileParent ASC, LENGTH(dirf.FileId) ASC, dirf.FileId ASC;  " + Environment.NewLine;
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?UserTen", UserParameter.CurrentUser.UserTen));
            MySqlDataReader dr = MySQLClass.cmd1.ExecuteReader();
            // The list is created only when rows exist, so an empty result comes back as null
            // rather than an empty list.
            if (dr.HasRows) dirList = new List<string>();
            while (dr.Read())
                dirList.Add(dr.GetValue<string>(0) + "#" + dr.GetValue<string>(1) + "#" + dr.GetValue<string>(2) + "#" + dr.GetValue<string>(3) + "#" + dr.GetValue<string>(4) + "#" + dr.GetValue<string>(5) + "#" + dr.GetValue<string>(6));
            dr.Close();
            return dirList;
        }

        /// <summary>
        /// Builds a slash-separated path from every row whose fileid is a prefix of the given id,
        /// plus the row "0". Rows are read in descending fileid order, and each name is put in
        /// front of the path built so far. For example, with rows "0" Root, "001" A and "00102" B,
        /// the id "00102" reads B, A, Root and yields "/Root/A/B".
        /// </summary>
        public static string GetPathFile(string fileid)
        {
            MySQLClass.cmd1.CommandText =
                    "SELECT fileid,filestring,fileparent FROM dirfiles WHERE ?fileid LIKE CONCAT(fileid,'%') OR fileid = '0' ORDER BY fileid DESC; ";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?fileid", fileid));

            MySqlDataReader dr=MySQLClass.cmd1.ExecuteReader();

            string s = "";

            while (dr.Read())
            {
                // Prepending makes the later, shorter ids come first in the path.
                s = "/"+dr.GetValue<string>(1) + s;
            }
            dr.Close();
            return s;
        }



        /// <summary>
        /// Finds the next child id under parentID. The first pass walks the children in numeric
        /// order and looks for a gap. With children 100101, 100102 and 100104, FID goes 100101 →
        /// 100102; then 100104 − 100102 = 2 &gt; 1, so it returns 100103. Without a gap, or if
        /// reading fails, it falls through to the second query.
        /// </summary>
        public static string getNextIdOf(string parentID)
        {
            MySQLClass.cmd1.CommandText = "SELECT fileid FROM dirfiles where FileParent = ?parentID ORDER BY LENGTH(FileId) ASC, FileId ASC;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?parentID", parentID));

             MySqlDataReader dr = null;
                long FID = 0;
            try
            {
                dr = MySQLClass.cmd1.ExecuteReader();
                bool check = false;

                if (dr.Read())
                    FID = dr.GetInt64(0);

                while (dr.Read())
                {
                    if (dr.GetInt64(0) - FID > 1)
                    {
                        check = true;
                        FID++;
                        break;
                    }
                    else FID = dr.GetInt64(0);
                }


                if (check) return FID + "";
            }
            catch { }
            finally { if (dr != null) dr.Close(); }

            // Returns 1 + the largest child id, with MySQL evaluating the addition numerically.
            // When parentID has no children, MAX is NULL and the parent id with "00" appended is
            // used instead, so parent "1001" gives 100100 + 1 = 100101. If parentID itself has no
            // row, the expression is NULL, and Convert.ToString turns the DBNull into "".
            MySQLClass.cmd1.CommandText = "SELECT 1 + IFNULL( MAX( FileId ) ,  CONCAT(?parentID,(SELECT Repeat('0',2) FROM dirfiles WHERE FileId = ?parentID LIMIT 1)) ) " +
                                          "FROM dirfiles WHERE FileParent =  ?parentID LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?parentID", parentID));
            return Convert.ToString(MySQLClass.cmd1.ExecuteScalar());
        }



        /// <summary>
        /// Same MAX + 1 over all ids as the order table's version, but without the fallback to "1".
        /// The value read is returned as is, and a failed query gives "".
        /// </summary>
        public static string getNextInt()
        {

            MySQLClass.cmd1.CommandText = "SELECT MAX(CAST(fileid AS SIGNED))+1 FROM dirfiles;";

            MySqlDataReader dr = null;
            string ret = "";
            try
            {
                dr = MySQLClass.cmd1.ExecuteReader();

                if (dr.Read())
                    ret = dr.GetValue<string>(0);
            }
            catch { }
            finally { if (dr != null) dr.Close(); }

            return ret;
        }


        /// <summary>
        /// Looks up one row by id or by name in a single query and returns the first match, or null
        /// when nothing matches. It has no catch, so read errors reach the caller after the reader
        /// is closed.
        /// </summary>
        public static DirFiles retreiveFile(string ID)
        {
            DirFiles dirfile = null;
            MySQLClass.cmd1.CommandText = "SELECT * FROM dirfiles WHERE FileId = ?ID OR FileString =?ID LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ID", ID));
            MySqlDataReader read1 = MySQLClass.cmd1.ExecuteReader();
            try
            {
            if (read1.Read())
            {
                dirfile = new DirFiles();
                dirfile.FileId = read1.GetValue<string>(0);
                dirfile.FileString = read1.GetValue<string>(1);
                dirfile.FileParent = read1.GetValue<string>(2);
                dirfile.FileType = read1.GetValue<string>(3);
                dirfile.FileVisible = read1.GetBoolean(4);
                dirfile.DirContent = read1.GetValue<string>(5);
                dirfile.InsertDate = read1.GetDateTime(6);
                dirfile.ModificationDate = read1.GetDateTime(7);
                dirfile.EndDate = read1.GetInt32(8);
                dirfile.Description = read1.GetValue<string>(9);
                dirfile.isActive = read1.GetChar(10);
            }
            }
            finally { read1.Close(); }
            return dirfile;
        }


        /// <summary>
        /// Splits SearchString on single spaces and skips empty pieces. A row matches when every
        /// word appears in its name, or every word appears in its description. For example, "red
        /// box" becomes (name LIKE %red% AND name LIKE %box%) OR (description LIKE %red% AND
        /// description LIKE %box%).
        /// </summary>
        public static DataTable DirFilesSearcher(string SearchString)
        {
            DataTable dt;

            try
            {
                string searchquery = "";
                string searchquery2 = "";
                string filedir = "dirf.FileString";
                string filedir2 = "dirf.Description";
                List<MySqlParameter> searchparams = new List<MySqlParameter>();
                string[] splitsearch = SearchString.Split(' ');
                for (int i = 0; i < splitsearch.Length; i++)
                {
                    if (!splitsearch[i].Equals(""))
                    {
                        // Each word gets a numbered parameter, ?search0, ?search1 and so on, and
                        // the name half and the description half share it.
                        string pname = "?search" + searchparams.Count;
                        searchquery = searchquery + " " + filedir + " like CONCAT('%'," + pname + ",'%') and ";
                        searchquery2 = searchquery2 + " " + filedir2 + " like CONCAT('%'," + pname + ",'%') and ";
                        searchparams.Add(new MySqlParameter(pname, splitsearch[i]));
                    }
                }
                if (!searchquery.Equals(""))
                {

                    // Cuts the trailing "and " (four characters) that the loop leaves after the
                    // last word.
                    searchquery = searchquery.Substring(0, searchquery.Length - 4);
                    searchquery2 = searchquery2.Substring(0, searchquery2.Length - 4);
                    // With no words, searchquery stays "" and the query lists every permitted
                    // entry.
                    searchquery = " AND ((" + searchquery + ") OR (" + searchquery2 + ")) ";
                }

                // The privilege filter differs from AllDirFiles: it keeps only rows whose
                // privilege row is absent or belongs to UserTen, and then only where Privilege is
                // not 0. The inner join to the parent row drops entries whose parent is missing.
                // The quoted aliases become the DataTable's column names.
                MySQLClass.cmd1.CommandText =
                                      @"SELECT dirf.FileId AS 'رقم الملف',dirf.FileString AS 'اسم الملف',Pdirf.FileString AS 'المجلد',dirf.Description AS 'الوصف' " +
                                      "FROM dirfiles AS dirf LEFT JOIN userfilesprivilege AS usrfp ON dirf.FileId = usrfp.FileId " +
                                      "JOIN dirfiles AS Pdirf ON dirf.FileParent= Pdirf.FileId " +
                                      "WHERE dirf.isActive != 'N' AND IFNULL(usrfp.groupname,?UserTen) = ?UserTen AND IFNULL(usrfp.Privilege,-1) != 0 "
                                       + searchquery + " ORDER BY dirf.FileId ASC; ";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?UserTen", UserParameter.CurrentUser.UserTen));
                foreach (MySqlParameter p in searchparams)
                    MySQLClass.cmd1.Parameters.Add(p);

            }
            catch
            {
            }

            // The fill runs outside the try, so errors from executing the query reach the caller.
            dt = new DataTable();
            MySqlDataAdapter da1 = new MySqlDataAdapter(MySQLClass.cmd1);
            da1.Fill(dt);
            return dt;
        }

    }
}

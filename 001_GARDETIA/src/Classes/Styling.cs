/*
 * Stores tile layouts in a MySQL "styling" table, one row per tile keyed by style id, grid column
 * x, grid row y and page, and rearranges WinForms tile controls on a panel. Every database method
 * reuses the one static command MySQLClass.cmd1, replacing its text and parameters, so calls must
 * not overlap and each reader must be closed before the next command runs. Pages are read into 8×5
 * arrays. Export walks every page plus page -1 and writes separator-joined lines to a .sty file,
 * and import parses those lines back through insert. Most database methods swallow exceptions and
 * return an empty or default result.
 */
namespace GARDETIA.Classes
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using System.Data;
    using Database;
    using MySql.Data.MySqlClient;
    using System.IO;
    using Global;
    using GARDETIA.Global;
    using Classes.Database;

    class Styling
    {
        private static string[] AppWords;

        public string StyleId { get; set; }
        public int x { get; set; }
        public int y { get; set; }
        public int Color { get; set; }
        public Char Size { get; set; }
        public string Form { get; set; }
        public string styleString { get; set; }
        public string styleIcon { get; set; }
        public int Page { get; set; }
        /// <summary>
        /// getPagesCount and getHomeForm compare this column against their LRPage argument, so it
        /// also serves as a page filter.
        /// </summary>
        public string Fun { get; set; }
        public int StyleApp  { get; set; }
        public int LRPage { get; set; }

        /// <summary>
        /// Defaults used for blank grid slots: colour 0, page 0, size 's', empty form and Fun,
        /// StyleApp 1.
        /// </summary>
        public Styling()
        {
            this.Color = 0; this.Page = 0; this.Form = "";
            this.Size = 's';
            this.Fun = "";
            this.StyleApp = 1;
            this.LRPage = 0;
        }

        /// <summary>
        /// Matches with LIKE and a wildcard on both sides, so "Inv" also finds "Invoice", and any %
        /// or _ inside formname acts as a wildcard. The result is true only when the first matching
        /// row has a non-blank Form, and any database error gives false.
        /// </summary>
        public static bool containsForm(string formname)
        {
            MySqlDataReader reader = null;
            try
            {
                MySQLClass.cmd1.CommandText = "SELECT Form FROM styling Where Form Like ?Form;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Form", "%" + formname + "%"));
                reader = MySQLClass.cmd1.ExecuteReader();
                string res = "";
                if (reader.Read())
                {
                    res = reader.GetValue<string>(0);
                }
                reader.Close();
                return !string.IsNullOrWhiteSpace(res);
            }
            catch (Exception ex)
            {
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
            return false;
        }

        /// <summary>
        /// The icon name is taken from the form name, so both fields hold the same value.
        /// </summary>
        public Styling(string StyleId, int x , int y, int Color, string Form, string styleString , char Size = 's',int Page = 0, string Fun = "",int StyleApp = 1,int LRPage = 0)
        {
            this.StyleId = StyleId;
            this.x = x;
            this.y = y;
            this.Color = Color;
            this.Size = Size;
            this.Form = this.styleIcon = Form;
            this.styleString = styleString;
            this.Page = Page;
            this.Fun = Fun;
            this.StyleApp = StyleApp;
        }

        /// <summary>
        /// Chosen whenever the seventh argument is a string, as in clone and the import methods,
        /// because the other overload expects the char size there.
        /// </summary>
        public Styling(string StyleId, int x, int y, int Color, string styleIcon, string Form, string styleString, char Size = 's', int Page = 0, string Fun = "", int StyleApp = 1,int LRPage = 0)
        {
            this.StyleId = StyleId;
            this.x = x;
            this.y = y;
            this.Color = Color;
            this.Size = Size;
            this.Form = Form;
            this.styleString = styleString;
            this.styleIcon = styleIcon;
            this.Page = Page;
            this.Fun = Fun;
            this.StyleApp = StyleApp;
        }

        /// <summary>
        /// Deletes every row of the given style, across all of its pages.
        /// </summary>
        public static void removeStyle(string styleId)
        {
            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM styling WHERE StyleId = ?StyleId ;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?StyleId", styleId));
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Empties the whole table for all styles; the command needs no parameters, so the old ones
        /// are left in place.
        /// </summary>
        public static void removeAllStyle()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM styling;";
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// REPLACE INTO makes MySQL delete any existing row that collides on the table's key and
        /// insert this one, so saving a tile twice leaves one row. A null StyleId is saved as
        /// "admin", and LRPage is not among the written columns.
        /// </summary>
        public void insert()
        {
            try
            {
                if(StyleId == null)
                {
                    StyleId = "admin";
                }
                MySQLClass.cmd1.CommandText = "Replace INTO styling(StyleId, x, y, Color, Size, Form,styleString,styleIcon,Page,Fun,StyleApp) VALUES (?StyleId, ?x, ?y, ?Color, ?Size, ?Form,?styleString,?styleIcon,?Page,?Fun,?StyleApp);";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?StyleId", MySqlDbType.String)).Value = StyleId;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?x", MySqlDbType.Int32)).Value = x;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?y", MySqlDbType.Int32)).Value = y;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Color", MySqlDbType.Int32)).Value = Color;
                // The char size is sent as a one-character VarChar value.
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Size", MySqlDbType.VarChar)).Value = Size;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Form", MySqlDbType.VarChar)).Value = Form;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?styleString", MySqlDbType.VarChar)).Value = styleString;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?styleIcon", MySqlDbType.VarChar)).Value = styleIcon;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Page", MySqlDbType.Int32)).Value = Page;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Fun", MySqlDbType.VarChar)).Value = Fun;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?StyleApp", MySqlDbType.Int32)).Value = StyleApp;
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Changes only the Fun column of the row matched by StyleId, x, y and Page; when no row
        /// matches nothing changes and no error is raised.
        /// </summary>
        public void updateFun()
        {
            try
            {
                if (StyleId == null)
                {
                    StyleId = "admin";
                }
                MySQLClass.cmd1.CommandText = "UPDATE styling set Fun = ?Fun  " +
                    " WHERE StyleId = ?StyleId AND x = ?x AND y = ?y AND page = ?Page; ";



                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?StyleId", MySqlDbType.String)).Value = StyleId;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?x", MySqlDbType.Int32)).Value = x;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?y", MySqlDbType.Int32)).Value = y;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Color", MySqlDbType.Int32)).Value = Color;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Size", MySqlDbType.VarChar)).Value = Size;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Form", MySqlDbType.VarChar)).Value = Form;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?styleString", MySqlDbType.VarChar)).Value = styleString;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?styleIcon", MySqlDbType.VarChar)).Value = styleIcon;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Page", MySqlDbType.Int32)).Value = Page;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Fun", MySqlDbType.VarChar)).Value = Fun;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?StyleApp", MySqlDbType.Int32)).Value = StyleApp;
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Removes the one tile at this object's style, position and page.
        /// </summary>
        public void delete()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM styling WHERE StyleId = ?StyleId AND x = ?x AND " +
                    " y = ?y AND Page = ?Page ;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?StyleId", MySqlDbType.String)).Value = StyleId;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?x", MySqlDbType.Int32)).Value = x;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?y", MySqlDbType.Int32)).Value = y;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Page", MySqlDbType.Int32)).Value = Page;
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch (Exception ex) { }
            // Sits outside the try, so the cleanup runs even when the delete itself failed.
            Refdelete();
        }

        /// <summary>
        /// Deletes, across every style, each row whose icon, form and display string are all null
        /// or empty, which clears blank placeholder tiles.
        /// </summary>
        public void Refdelete()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM styling WHERE ((ISNULL(styleicon) OR styleicon = '') AND (ISNULL(form) OR form = '') AND (ISNULL(stylestring) OR stylestring = ''));";
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Subtracting 80 from Top moves each control whose name starts with "Tile" 80 pixels
        /// toward the top of the panel; other controls keep their place.
        /// </summary>
        public static void ShiftDownControls(Panel PP)
        {
            foreach (Control c in PP.Controls)
            {
                if (c.Name.StartsWith("Tile"))
                {
                    c.Top -= 80;
                }
            }
        }

        /// <summary>
        /// Adding 80 to Top moves each "Tile" control 80 pixels toward the bottom, undoing
        /// ShiftDownControls.
        /// </summary>
        public static void ShiftUpControls(Panel PP)
        {
            foreach (Control c in PP.Controls)
            {
                if (c.Name.StartsWith("Tile"))
                {
                    c.Top += 80;
                }
            }
        }

        /// <summary>
        /// Counts distinct Page values of the style, for example rows on pages -1, 0 and 1 give 3.
        /// A non-blank LRPage limits the count to rows whose Fun equals it. There is no catch here,
        /// so database errors reach the caller.
        /// </summary>
        public static int getPagesCount(string styleid,string LRPage = "")
        {
            int pagesCount = 0;
            MySQLClass.cmd1.CommandText = "SELECT COUNT(DISTINCT Page) as PagesCount FROM styling WHERE StyleId = ?StyleId "+(!string.IsNullOrWhiteSpace(LRPage)?" AND Fun = ?LRPage " : "" )+ ";";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?StyleId", styleid));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?LRPage", LRPage));
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            if (reader.Read())
            {
                pagesCount = reader.GetInt32(0);
            }
            reader.Close();
            return pagesCount;
        }

        /// <summary>
        /// Builds an 8×5 grid whose indices 1..7 by 1..4 are pre-filled with blank tiles for this
        /// style and page; row 0 and column 0 stay null unless a stored row has x or y of 0. The
        /// Fun filter is applied only when page is -1 and LRPage is non-blank.
        /// </summary>
        public static Styling[,] getHomeForm(string styleid, int page = 0,string LRPage = "")
        {
            Styling[,] sty = new Styling[8, 5];
            for (var i = 1; i < 8; i++)
                for (var j = 1; j < 5; j++)
                {
                    sty[i, j] = new Styling();
                    sty[i, j].x = i;
                    sty[i, j].y = j;
                    sty[i, j].Page = page;
                    sty[i, j].StyleId = styleid;
                }
            MySqlDataReader reader = null;
            try
            {
                MySQLClass.cmd1.CommandText = "SELECT * FROM styling WHERE StyleId = ?StyleId AND Page = ?Page "+ (!string.IsNullOrWhiteSpace(LRPage) && page == -1 ? " AND (fun = ?LRPage) " :"") + ";";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?StyleId", styleid));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Page",page));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?LRPage", LRPage));
                reader = MySQLClass.cmd1.ExecuteReader();
                while (reader.Read())
                {
                    Styling sty1 = new Styling();
                    sty1.StyleId = styleid;
                    sty1.Form = reader["Form"] as string;
                    sty1.styleString = reader["styleString"] as string;
                    sty1.styleIcon = reader["styleIcon"] as string;
                    sty1.x = reader.GetInt32(reader.GetOrdinal("x"));
                    sty1.y = reader.GetInt32(reader.GetOrdinal("y"));
                    sty1.Color = reader.GetInt32(reader.GetOrdinal("Color"));
                    // Takes the first character of the stored Size value.
                    sty1.Size = reader.GetChar(reader.GetOrdinal("Size"));
                    sty1.Page = reader.GetInt32(reader.GetOrdinal("Page"));
                    sty1.Fun = reader.GetValue<string>(reader.GetOrdinal("Fun"));
                    sty1.StyleApp = reader.GetInt32(reader.GetOrdinal("StyleApp"));
                    // A stored row replaces the blank default at its position; an x of 8 or more
                    // or a y of 5 or more throws, the catch ends reading, and the grid is returned
                    // with the rows read so far.
                    sty[sty1.x, sty1.y] = sty1;
                }
                reader.Close();
            }
            catch (Exception ex)
            {
            }
            finally
            {
                if(reader != null)
                  reader.Close();
            }
            return sty;
        }

        /// <summary>
        /// Removes controls named with a "Tile" or "XPic" prefix.
        /// </summary>
        public static void removeTilesFrom(Panel PP)
        {
            for(int i = 0; i  <PP.Controls.Count; ++i)
            {
                if(PP.Controls[i].Name.StartsWith("Tile") || PP.Controls[i].Name.StartsWith("XPic") )
                {
                    PP.Controls.RemoveAt(i);
                    // RemoveAt moves the later controls down one index, so stepping back keeps the
                    // loop from skipping the control that took the removed one's place.
                    --i;
                }
            }
        }

        /// <summary>
        /// Returns false as soon as one "Tile" control's first child has text, and true for a panel
        /// with no tiles. Each tile must hold at least one child control, or indexing Controls[0]
        /// throws.
        /// </summary>
        public static bool isEmptyPanel(Panel PP)
        {
            foreach (Control c in PP.Controls)
            {
                if (c.Name.StartsWith("Tile"))
                {
                    if(c.Controls[0].Text != "")
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// A zero userID falls back to the current user and a null command to the shared one, so
        /// callers can pass a command on another connection. The subquery reads the user's userten
        /// value and treats it as the style id. Any row found gives true, and any error, including
        /// a subquery that returns several rows, gives false.
        /// </summary>
        public static bool ISFormInUserStyle(String FormName,int userID = 0, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
            {
                cmd1 = MySQLClass.cmd1;
            }
            if (userID == 0)
            {
                userID = UserParameter.CurrentUser.UserId;
            }
            cmd1.CommandText = "Select '1' as res from styling where form = ?FormName and styleid =(select userten from users where userid = ?UserId)";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?FormName", FormName));
            cmd1.Parameters.Add(new MySqlParameter("?UserId", userID.ToString()));
            MySqlDataReader reader = null;
            try
            {
                reader =  cmd1.ExecuteReader();
                if (reader.Read())
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

        /// <summary>
        /// Returns one grid per page. For an ordinary style pages 0 to count-1 are loaded, so this
        /// expects page numbers without gaps. The comparison with "Admin" is case-sensitive.
        /// </summary>
        public static List<Styling[,]> getAllPages(String styleId)
        {
            List<Styling[,]> sty = new List<Styling[,]>();
            int i = 0;
            int pagesCount = getPagesCount(styleId);
            String LRPage = "";
            // For "Admin" the loop starts at page -1 and the count drops by one to make room for
            // it. Example: pages -1, 0, 1 and 2 give a count of 4, reduced to 3, and the loop
            // loads -1, 0, 1 and 2. LRPage "0" limits page -1 to rows whose Fun is "0".
            if(styleId == "Admin")
            {
                LRPage = "0";
                pagesCount -= 1;
                i = -1;
            }
            // With no stored pages a single blank page-0 grid is returned. For "Admin" with only
            // one stored page the count becomes 0, so this blank grid is added and the loop still
            // adds page -1 after it.
            if (pagesCount <= 0)
            {
                Styling[,] sty2 = new Styling[8, 5];
                for (var j = 1; j < 8; j++)
                    for (var k = 1; k < 5; k++)
                    {
                        sty2[j, k] = new Styling();
                        sty2[j, k].x = j;
                        sty2[j, k].y = k;
                        sty2[j, k].Page = 0;
                        sty2[j, k].StyleId = styleId;
                    }
                sty.Add(sty2);
            }
            while(i < pagesCount)
            {
                sty.Add(getHomeForm(styleId, i,LRPage));
                i++;
            }
            return sty;
        }

        /// <summary>
        /// Returns each style id once, in sorted order; errors are not caught here.
        /// </summary>
        public static List<String> AllStylesName()
        {
            List<String> s = new List<string>();
            MySQLClass.cmd1.CommandText = "SELECT DISTINCT StyleId FROM styling ORDER BY StyleId;";
            MySQLClass.cmd1.Parameters.Clear();
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            while (reader.Read())
            {

                s.Add(reader.GetValue<string>(0));
            }
            reader.Close();
            return s;
        }

        /// <summary>
        /// Hides only tiles whose first child has empty text; calling with hide false shows them
        /// again.
        /// </summary>
        public static void hideEmptyTiles(Panel PP,bool hide = true)
        {
            foreach(Control c in PP.Controls)
            {
                if(c.Name.StartsWith("Tile"))
                {
                    if(c.Controls[0].Text == "")
                    {
                        c.Visible = !hide;
                    }
                }
            }
        }

        private static void Pic_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Exchanges the content of two tiles while each keeps its own StyleId, x, y and Page, so
        /// each object stays at its grid position. The clone keeps sty1's old values, which the
        /// first block overwrites before sty2 reads them. Only the objects change; insert must be
        /// called to save the swap.
        /// </summary>
        public static void swapTiles(Styling sty1,Styling sty2)
        {
            Styling sty3 = sty1.clone();
            sty1.Color = sty2.Color;
            sty1.Form = sty2.Form;
            sty1.Size = sty2.Size;
            sty1.styleIcon = sty2.styleIcon;
            sty1.styleString = sty2.styleString;
            sty1.Fun = sty2.Fun;
            sty1.StyleApp = sty2.StyleApp;

            sty2.Color = sty3.Color;
            sty2.Form = sty3.Form;
            sty2.Size = sty3.Size;
            sty2.styleIcon = sty3.styleIcon;
            sty2.styleString = sty3.styleString;
            sty2.Fun = sty3.Fun;
            sty2.StyleApp = sty3.StyleApp;                                                          
        }

        /// <summary>
        /// Copies every field except LRPage into a new object through the overload that keeps the
        /// icon separate from the form.
        /// </summary>
        public Styling clone()
        {
            return new Styling(this.StyleId,this.x,this.y,this.Color,this.styleIcon,this.Form,this.styleString,this.Size,this.Page,this.Fun,this.StyleApp);
        }
        public void openTile()
        {
            
        }

        /// <summary>
        /// Paths are relative to the working directory. The icon is taken from W-Icons when
        /// present, otherwise from Win8-Icons, and Image.FromFile throws when neither file exists.
        /// Image.FromFile also keeps the file open until the image is disposed.
        /// </summary>
        public Image getTileImg()
        {
            if (File.Exists("SystemFiles\\W-Icons\\" + this.styleIcon + ".png"))
                return Image.FromFile("SystemFiles\\W-Icons\\" + this.styleIcon + ".png");
            else
                return Image.FromFile("SystemFiles\\Win8-Icons\\" + this.styleIcon + ".png");
        }

        /// <summary>
        /// Event-handler form that exports the "admin" style to style3.sty.
        /// </summary>
        public static void ExportStyling(object sender, EventArgs e)
        {
            ExportStyling("admin", "style3");
        }

        /// <summary>
        /// Appends the page -1 grid to all pages of the style and writes one line per tile with a
        /// non-blank display string and icon; blank default tiles are left out.
        /// </summary>
        public static void ExportStyling(string styleId, string fileName)
        {
            var text = "";
            List<Styling[,]> s = Styling.getAllPages(styleId);
            s.Add(Styling.getHomeForm(styleId, -1));
            foreach (var l in s)
            {
                var m = l;
                var rows = m.GetUpperBound(0);
                var columns = m.GetUpperBound(1);
                for (var i = m.GetLowerBound(0); i <= rows; i++)
                    for (var j = m.GetLowerBound(1); j <= columns; j++)
                    {
                        Styling sty = m[i, j];
                        if (sty != null)
                        {
                            if (!string.IsNullOrWhiteSpace(sty.styleString) && !string.IsNullOrWhiteSpace(sty.styleIcon))
                            {
                                // Field order is StyleId, x, y, Color, styleIcon, Form,
                                // styleString, Size, Page, Fun, StyleApp, which gives the eleven
                                // fields that the import methods read as arr[0] to arr[10].
                                text += sty.StyleId + HelperVars.SEP + sty.x + HelperVars.SEP + sty.y + HelperVars.SEP + sty.Color + HelperVars.SEP +
                                    sty.styleIcon + HelperVars.SEP + sty.Form + HelperVars.SEP + sty.styleString + HelperVars.SEP + sty.Size + HelperVars.SEP +
                                    sty.Page + HelperVars.SEP + sty.Fun + HelperVars.SEP + sty.StyleApp + "\n";
                            }
                        }
                    }
            }
            // Overwrites any existing file of that name in the C-Files folder.
            File.WriteAllText("SystemFiles\\C-Files\\" + fileName + ".sty", text);
        }
        /// <summary>
        /// Event-handler form that imports Choose.sty.
        /// </summary>
        public static void ImportStyling(object sender, EventArgs e)
        {
            ImportStyling("Choose");
        }

        /// <summary>
        /// A missing file throws from File.ReadAllLines.
        /// </summary>
        public static void ImportStyling(string fileName)
        {
            String[] currentFile = File.ReadAllLines("SystemFiles\\C-Files\\" + fileName + ".sty");
            // The style named in the first field of the first line is cleared before loading, so
            // the file replaces that style. An empty file, or the file "styleChoosePage", clears
            // nothing.
            if (currentFile.Count() != 0 && !fileName.Equals("styleChoosePage"))
            {
                Styling.removeStyle(currentFile[0].Split(HelperVars.SEP)[0]);
            }
            foreach (var line in currentFile)
            {
                if (!string.IsNullOrWhiteSpace(line))
                {
                    // A line needs at least nine fields; fewer throws, and a non-numeric field
                    // makes int.Parse throw. Either one stops the import with the earlier lines
                    // already saved. Fields ten to twelve are optional and default to "", 1 and 1,
                    // so an eleven-field export line sets Fun and StyleApp and leaves LRPage at 1.
                    var arr = line.Split(HelperVars.SEP);
                    Styling sty = new Styling(arr[0], int.Parse(arr[1]), int.Parse(arr[2]),
                        int.Parse(arr[3]), arr[4], arr[5], arr[6], char.Parse(arr[7]), int.Parse(arr[8]),
                        arr.Length >= 10 ? arr[9] : "", arr.Length >= 11 ? int.Parse(arr[10]) : 1, arr.Length >= 12 ? int.Parse(arr[11]) : 1);       
                    sty.insert();
                }
            }
        }

        /// <summary>
        /// Clears every style, loads the named file, then always loads Choose.sty on top of it;
        /// because insert uses REPLACE, a Choose row with the same key overwrites the row loaded
        /// just before it.
        /// </summary>
        public static void ImportStylingWithChoose(string fileName,bool LRPageInFun = false)
        {
            String[] currentFile = File.ReadAllLines("SystemFiles\\C-Files\\" + fileName + ".sty");
            Styling.removeAllStyle();
            foreach (var line in currentFile)
            {
                if (!string.IsNullOrWhiteSpace(line))
                {
                    var arr = line.Split(HelperVars.SEP);
                    Styling sty = new Styling(arr[0], int.Parse(arr[1]), int.Parse(arr[2]),
                        int.Parse(arr[3]), arr[4], arr[5], arr[6], char.Parse(arr[7]), int.Parse(arr[8]),
                        arr.Length >= 10 ? arr[9] : "", arr.Length >= 11 ? int.Parse(arr[10]) : 1, arr.Length >= 12 ? int.Parse(arr[11]) : 1);                    
                    sty.insert();
                }
            }
            String[] currentFile2 = File.ReadAllLines("SystemFiles\\C-Files\\"+"Choose.sty");
            foreach (var line in currentFile2)
            {
                if (!string.IsNullOrWhiteSpace(line))
                {
                    var arr = line.Split(HelperVars.SEP);
                    Styling sty = new Styling(arr[0], int.Parse(arr[1]), int.Parse(arr[2]),
                        int.Parse(arr[3]), arr[4], arr[5], arr[6], char.Parse(arr[7]), int.Parse(arr[8]),
                        arr.Length >= 10 ? arr[9] : "", arr.Length >= 11 ? int.Parse(arr[10]) : 1, arr.Length >= 12 ? int.Parse(arr[11]) : 1);
                    sty.insert();
                }
            }
        }

        /// <summary>
        /// Reads every row of every style in the order MySQL returns them; an error stops reading
        /// and returns the rows collected so far.
        /// </summary>
        public static List<Styling> getallstyles()
        {
            List<Styling> s = new List<Styling>();
            MySqlDataReader reader = null;
            try
            {
                MySQLClass.cmd1.CommandText = "SELECT * FROM styling";
                reader = MySQLClass.cmd1.ExecuteReader();
                while (reader.Read())
                {
                    Styling sty1 = new Styling();
                    sty1.StyleId = reader["StyleId"] as string;
                    sty1.Form = reader["Form"] as string;
                    sty1.styleString = reader["styleString"] as string;
                    sty1.styleIcon = reader["styleIcon"] as string;
                    sty1.x = reader.GetInt32(reader.GetOrdinal("x"));
                    sty1.y = reader.GetInt32(reader.GetOrdinal("y"));
                    sty1.Color = reader.GetInt32(reader.GetOrdinal("Color"));
                    // Only the first character of the stored Size value is kept.
                    sty1.Size = reader.GetChar(reader.GetOrdinal("Size"));
                    sty1.Page = reader.GetInt32(reader.GetOrdinal("Page"));
                    sty1.Fun = reader.GetValue<string>(reader.GetOrdinal("Fun"));
                    sty1.StyleApp = reader.GetInt32(reader.GetOrdinal("StyleApp"));
                    s.Add(sty1);
                }
                reader.Close();
            }
            catch (Exception ex)
            {
            }
            finally
            {
               if(reader != null)
                  reader.Close();
            }
            
            return s;
        }

    }
}

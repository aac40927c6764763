/*
 * Keeps the point-of-sale button grid in the MySQL table POSButtons and gives it back as a list of
 * button objects. Each button carries its text, grid cell and span, an action, an optional hotkey
 * and an item id. LoadButtons reads only active rows, and Delete and SaveAll hide rows by clearing
 * IsActive rather than removing them. Each database method uses the command passed to it, or the
 * shared Database.MySQLClass.cmd1 when none is given. Insert and Update go through SetParams,
 * while SaveAll writes the whole grid in one text batch.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using static GARDETIA.Global.Enums;
using Keys = System.Windows.Forms.Keys;

namespace GARDETIA.Classes
{
    /// <summary>
    /// One grid button; Row and Col give its top-left cell, and ColSpan and RowSpan give how many
    /// cells it covers.
    /// </summary>
    public class POSButtons : ICloneable
    {
        public int Id { get; set; }
        public string Text { get; set; } = "";
        public int Row { get; set; }
        public int Col { get; set; }
        public int ColSpan { get; set; } = 1;
        public int RowSpan { get; set; } = 1;
        public ButtonAction Action { get; set; }
        public Keys Hotkey { get; set; }
        public string ItemId { get; set; } = "";

        /// <summary>
        /// Returns active buttons sorted by Row, then Col, and returns an empty list instead of
        /// throwing when the query or any row fails.
        /// </summary>
        public static List<POSButtons> LoadButtons(MySql.Data.MySqlClient.MySqlCommand cmd1 = null)
        {
            try
            {
                cmd1 ??= Database.MySQLClass.cmd1;
                // The IFNULL fallbacks match the column defaults in StrQuery, so null columns read
                // the same as fresh rows and the GetString/GetInt32 calls below never meet a null.
                cmd1.CommandText = "SELECT Id, `Text`, `Row`, `Col`,        " +
                                     "IFNULL(ColSpan,1), IFNULL(RowSpan,1), " +
                                     "IFNULL(Action,'NONE'), IFNULL(Hotkey,'None'), " +
                                     "IFNULL(ItemId,'') " +
                                   "FROM POSButtons WHERE IsActive = 1 " +
                                   "ORDER BY `Row`, `Col`;";
                var list = new List<POSButtons>();
                using var r = cmd1.ExecuteReader();
                while (r.Read())
                {
                    // The result of TryParse is ignored: an action name the enum does not know,
                    // compared case-insensitively, leaves act at default(ButtonAction), the enum's
                    // zero value.
                    Enum.TryParse(r.GetString(6), true, out ButtonAction act);
                    list.Add(new POSButtons
                    {
                        Id = r.GetInt32(0),
                        Text = r.GetString(1),
                        Row = r.GetInt32(2),
                        Col = r.GetInt32(3),
                        ColSpan = r.GetInt32(4),
                        RowSpan = r.GetInt32(5),
                        Action = act,
                        Hotkey = ParseKey(r.GetString(7)),
                        ItemId = r.GetString(8)
                    });
                }
                return list;
            }
            catch { return new List<POSButtons>(); }
        }

        /// <summary>
        /// Adds the button as a new row and copies the generated key into Id; on any error it
        /// returns false and Id keeps its old value.
        /// </summary>
        public bool Insert(MySql.Data.MySqlClient.MySqlCommand cmd1 = null)
        {
            try
            {
                cmd1 ??= Database.MySQLClass.cmd1;
                cmd1.CommandText = "INSERT INTO POSButtons " +
                    "(`Text`, `Row`, `Col`, ColSpan, RowSpan, Action, Hotkey, ItemId) " +
                    "VALUES (@t, @r, @c, @cs, @rs, @a, @hk, @iid);";
                SetParams(cmd1);
                cmd1.ExecuteNonQuery();
                Id = Convert.ToInt32(cmd1.LastInsertedId);
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Rewrites every stored column of the row whose key equals Id and returns false on any
        /// error; a matching row is not required.
        /// </summary>
        public bool Update(MySql.Data.MySqlClient.MySqlCommand cmd1 = null)
        {
            try
            {
                cmd1 ??= Database.MySQLClass.cmd1;
                cmd1.CommandText = "UPDATE POSButtons SET `Text`=@t, `Row`=@r, `Col`=@c, " +
                                   "ColSpan=@cs, RowSpan=@rs, Action=@a, Hotkey=@hk, ItemId=@iid " +
                                   "WHERE Id=@id;";
                SetParams(cmd1);
                // Added after SetParams because SetParams clears the parameter list first.
                cmd1.Parameters.AddWithValue("@id", Id);
                cmd1.ExecuteNonQuery();
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Soft delete: the row stays but IsActive=0 hides it from LoadButtons.
        /// </summary>
        public bool Delete(MySql.Data.MySqlClient.MySqlCommand cmd1 = null)
        {
            try
            {
                cmd1 ??= Database.MySQLClass.cmd1;
                cmd1.Parameters.Clear();
                cmd1.CommandText = "UPDATE POSButtons SET IsActive=0 WHERE Id=@id;";
                cmd1.Parameters.AddWithValue("@id", Id);
                cmd1.ExecuteNonQuery();
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Replaces the saved layout with the given buttons in one batch: every row is first made
        /// inactive, and each given button is then upserted as active. Rows whose buttons are not
        /// in the list therefore stay hidden.
        /// </summary>
        public static bool SaveAll(IEnumerable<POSButtons> buttons, MySql.Data.MySqlClient.MySqlCommand cmd1 = null)
        {
            cmd1 ??= Database.MySQLClass.cmd1;
            try
            {
                cmd1.Parameters.Clear();
                var sb = new System.Text.StringBuilder();
                // POSButtons is created with ENGINE=InnoDB, so a ROLLBACK after a failed statement
                // undoes the statements that have already run in this batch.
                sb.Append("START TRANSACTION;");
                sb.Append("UPDATE POSButtons SET IsActive=0;");

                foreach (var b in buttons)
                {
                    string t = MySql.Data.MySqlClient.MySqlHelper.EscapeString(b.Text);
                    string a = MySql.Data.MySqlClient.MySqlHelper.EscapeString(b.Action.ToString());
                    // A button with Id 0 or below is sent as null, so AUTO_INCREMENT gives it a
                    // new key; a positive Id hits the primary key and goes through ON DUPLICATE
                    // KEY UPDATE instead. New keys are not written back to the objects.
                    string idVal = (b.Id > 0) ? b.Id.ToString() : "null";

                    string hk = MySql.Data.MySqlClient.MySqlHelper.EscapeString(b.Hotkey.ToString());
                    string iid = MySql.Data.MySqlClient.MySqlHelper.EscapeString(b.ItemId ?? "");

                    sb.Append($"INSERT INTO POSButtons (Id, `Text`, `Row`, `Col`, ColSpan, RowSpan, Action, Hotkey,ItemId, IsActive) " +
                              $"VALUES ({idVal}, '{t}', '{b.Row}', '{b.Col}', '{b.ColSpan}', '{b.RowSpan}', '{a}', '{hk}', '{iid}',1) " +
                              "ON DUPLICATE KEY UPDATE " +
                              "`Text`=VALUES(`Text`), `Row`=VALUES(`Row`), `Col`=VALUES(`Col`), " +
                              "ColSpan=VALUES(ColSpan), RowSpan=VALUES(RowSpan), Action=VALUES(Action), Hotkey=VALUES(Hotkey), ItemId=VALUES(ItemId) , IsActive=1;");
                }

                sb.Append("COMMIT;");
                // The final SELECT gives ExecuteScalar a non-null value, so reaching that
                // statement makes the method return true.
                sb.Append("SELECT 1;");
                cmd1.CommandText = sb.ToString();

                return cmd1.ExecuteScalar() != null;
            }
            catch
            {
                // A failure mid-batch leaves the transaction open; this sends ROLLBACK and
                // swallows any error from it, so the caller only sees false.
                try { cmd1.Parameters.Clear(); cmd1.CommandText = "ROLLBACK;"; cmd1.ExecuteNonQuery(); } catch { }
                return false;
            }
            finally
            {
                cmd1.Parameters.Clear();
            }
        }

        /// <summary>
        /// Binds the parameters shared by Insert and Update; Action and Hotkey are stored by enum
        /// name, so LoadButtons can parse them back, and a null ItemId is stored as an empty
        /// string.
        /// </summary>
        private void SetParams(MySql.Data.MySqlClient.MySqlCommand cmd1)
        {
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@t", Text);
            cmd1.Parameters.AddWithValue("@r", Row);
            cmd1.Parameters.AddWithValue("@c", Col);
            cmd1.Parameters.AddWithValue("@cs", ColSpan);
            cmd1.Parameters.AddWithValue("@rs", RowSpan);
            cmd1.Parameters.AddWithValue("@a", Action.ToString());
            cmd1.Parameters.AddWithValue("@hk", Hotkey.ToString());
            cmd1.Parameters.AddWithValue("@iid", ItemId ?? "");
        }

        /// <summary>
        /// Case-insensitive parse into Keys, so "f5" gives Keys.F5; text that does not parse gives
        /// Keys.None.
        /// </summary>
        public static Keys ParseKey(string s) =>
            Enum.TryParse(s, true, out Keys k) ? k : Keys.None;

        /// <summary>
        /// Shallow copy. Every property is a value type or a string, so changing the copy does not
        /// change the original.
        /// </summary>
        public Object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Builds eight unsaved buttons (Id 0) in a four-row grid of two columns, each two cells
        /// wide; the first column holds placeholders with no action.
        /// </summary>
        public static List<POSButtons> MakeTestButtons()
        {
            return new List<POSButtons>
            {
                new POSButtons{Text="New",      Row=0, Col=0, ColSpan=2, RowSpan=1, Action=ButtonAction.NONE},
                new POSButtons{Text="New",      Row=1, Col=0, ColSpan=2, RowSpan=1, Action=ButtonAction.NONE},
                new POSButtons{Text="New",      Row=2, Col=0, ColSpan=2, RowSpan=1, Action=ButtonAction.NONE},
                new POSButtons{Text="New",      Row=3, Col=0, ColSpan=2, RowSpan=1, Action=ButtonAction.NONE},

                new POSButtons{Text="حفظ وجديد",  Row=0, Col=2, ColSpan=2, RowSpan=1, Action=ButtonAction.SAVE_OPEN},
                new POSButtons{Text="جديد",         Row=1, Col=2, ColSpan=2, RowSpan=1, Action=ButtonAction.OPEN},
                new POSButtons{Text="حذف",         Row=2, Col=2, ColSpan=2, RowSpan=1, Action=ButtonAction.DELETE},
                new POSButtons{Text="طباعة",        Row=3, Col=2, ColSpan=2, RowSpan=1, Action=ButtonAction.PRINT},
            };
        }

        /// <summary>
        /// DDL that creates the table only when it is missing; IsActive defaults to 1, so rows
        /// added by Insert are active.
        /// </summary>
        public static readonly string StrQuery = "CREATE TABLE IF NOT EXISTS POSButtons ( " +
                            "  Id       INT AUTO_INCREMENT PRIMARY KEY, " +
                            "  `Text`   VARCHAR(300) NOT NULL DEFAULT '', " +
                            "  `Row`    INT NOT NULL DEFAULT 0, " +
                            "  `Col`    INT NOT NULL DEFAULT 0, " +
                            "  ColSpan  INT NOT NULL DEFAULT 1, " +
                            "  RowSpan  INT NOT NULL DEFAULT 1, " +
                            "  Action   VARCHAR(50)  NOT NULL DEFAULT 'NONE', " +
                            "  Hotkey   VARCHAR(30)  NOT NULL DEFAULT 'None', " +
                            "  ItemId   VARCHAR(30)  NOT NULL DEFAULT '', " +
                            "  IsActive TINYINT(1)   NOT NULL DEFAULT 1) ENGINE=InnoDB DEFAULT CHARSET=utf8;";
    }
}

/*
 * Maps rows of the moneyfile table to objects and runs the list queries and date-range reports
 * built on that table. Instance methods insert, update, soft-delete (isActive 'N'), hard-delete
 * and reload one row from the object's own fields, while static methods return filtered lists and
 * reports as DataTables. Every method works through the single shared command MySQLClass.cmd1:
 * each clears its parameter list, adds its own parameters, then sets CommandText and executes, so
 * calls must not overlap. The write methods return false when MySQL raises an error; the read
 * methods let exceptions propagate, except RetreiveMFileId, which returns an empty string.
 */
namespace GARDETIA.Classes
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using GARDETIA.Classes.Database;
    using GARDETIA.Global;
    using MySql.Data.MySqlClient;

    /// <summary>
    /// One moneyfile row held in memory: insert and update write its fields, retreiveMoneyFile
    /// fills them, and MoneyList holds the money records linked to it through money.FILEID.
    /// </summary>
    public class MoneyFile
    {
        #region Public Properties

        /// <summary>
        /// Zero on a new object until insert stores the generated key; update, delete and
        /// Permenantdelete use it as their WHERE key.
        /// </summary>
        public long MoneyFileId { get; set; }

        public string MFileType { get; set; }

        /// <summary>
        /// Compared with accounts.accountid in the list and report queries, and rewritten together
        /// with Acc2 and Acc3 by staticUpdateAccounts.
        /// </summary>
        public string Acc1 { get; set; }

        public string Acc2 { get; set; }

        public string Acc3 { get; set; }

        public string FNumber { get; set; }

        public int ImagesCount { get; set; }

        public string FilesNames { get; set; }

        public int NotesTypesID { get; set; }

        /// <summary>
        /// RetreiveMFileId reads the noteid column as pieces separated by '█', each split on ','
        /// with the note at index 1 and the returned id at index 0.
        /// </summary>
        public string NoteID { get; set; }

        public string ONote { get; set; }

        public string MID { get; set; }

        /// <summary>
        /// 'Y' on a new object; delete and Permenantdelete set it to 'N', and the State argument of
        /// the list queries is compared with this column.
        /// </summary>
        public char isActive { get; set; }

        /// <summary>
        /// retreiveMoneyData appends one Money per linked record, with only MoneyId set.
        /// </summary>
        public List<Money> MoneyList { get; set; }

        #endregion Public Properties

        #region construct

        /// <summary>
        /// Acc1, Acc2, Acc3 and FNumber are not set here and stay null until assigned, so an insert
        /// straight after construction sends them as they are.
        /// </summary>
        public MoneyFile()
        {
            this.MoneyList = new List<Money>();
            this.MFileType = "FileIn";
            this.NotesTypesID = this.ImagesCount = 0;
            this.FilesNames = "";
            this.NoteID = "";
            this.ONote = "";
            this.MID = "";
            this.isActive = 'Y';
        }

        #endregion construct

        #region functions

        private static string AddListParameters(string name, string list)
        {
            List<string> names = new();
            foreach (string item in list.Split(','))
            {
                string value = item.Trim().Trim('\'');
                if (value.Length == 0)
                {
                    continue;
                }
                // Numbering by names.Count instead of the item position keeps the names gapless
                // when empty items are skipped.
                string parameterName = "@" + name + names.Count;
                MySQLClass.cmd1.Parameters.AddWithValue(parameterName, value);
                names.Add(parameterName);
            }
            // A list with no usable item yields "NULL", so IN (NULL) matches no row and only the
            // ISNULL branch of the caller's condition can pass.
            return names.Count > 0 ? string.Join(",", names) : "NULL";
        }

        /// <summary>
        /// Loads every column value as a parameter for insert and update; clearing first stops
        /// parameters left by an earlier statement on the shared command from being sent with this
        /// one.
        /// </summary>
        private void AddFileParameters()
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@MFileType", this.MFileType);
            MySQLClass.cmd1.Parameters.AddWithValue("@Acc1", this.Acc1);
            MySQLClass.cmd1.Parameters.AddWithValue("@Acc2", this.Acc2);
            MySQLClass.cmd1.Parameters.AddWithValue("@Acc3", this.Acc3);
            MySQLClass.cmd1.Parameters.AddWithValue("@FNumber", this.FNumber);
            MySQLClass.cmd1.Parameters.AddWithValue("@ImagesCount", this.ImagesCount.ToString());
            MySQLClass.cmd1.Parameters.AddWithValue("@FilesNames", this.FilesNames);
            MySQLClass.cmd1.Parameters.AddWithValue("@NotesTypesID", this.NotesTypesID.ToString());
            MySQLClass.cmd1.Parameters.AddWithValue("@NoteID", this.NoteID);
            MySQLClass.cmd1.Parameters.AddWithValue("@ONote", this.ONote);
            MySQLClass.cmd1.Parameters.AddWithValue("@MID", this.MID);
            MySQLClass.cmd1.Parameters.AddWithValue("@isActive", this.isActive.ToString());
            // update's WHERE clause needs @MoneyFileId; insert's SQL does not name it, so that
            // value has no effect there.
            MySQLClass.cmd1.Parameters.AddWithValue("@MoneyFileId", this.MoneyFileId.ToString());
        }

        public bool insert()
        {
            try
            {
                this.AddFileParameters();
                // MoneyFileId is left out of the column list so the database assigns the key.
                MySQLClass.cmd1.CommandText = @" INSERT INTO moneyfile " +
                    @" (MFileType,Acc1,Acc2,Acc3,FNumber,ImagesCount,FilesNames,NotesTypesID,NoteID,ONote,MID,isActive) VALUES " +
                    @" (@MFileType,@Acc1,@Acc2,@Acc3," +
                    @"@FNumber,@ImagesCount,@FilesNames," +
                    @"@NotesTypesID,@NoteID,@ONote" +
                    @",@MID,@isActive);";

                // The second statement returns the new key in the same round trip; the INSERT
                // produces no result set, so ExecuteScalar reads the first column of the SELECT's
                // row.
                MySQLClass.cmd1.CommandText += @"SELECT LAST_INSERT_ID();";
                this.MoneyFileId = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySqlException)
            {
            }
            // Reached only after a MySqlException, in which case MoneyFileId keeps its earlier
            // value; other exception types propagate to the caller.
            return false;
        }

        public bool update()
        {
            try
            {
                this.AddFileParameters();
                // Every column is overwritten from the object, so fields never loaded or assigned
                // are written as they stand.
                MySQLClass.cmd1.CommandText =
                    @" UPDATE moneyfile SET " +
                    @" MFileType = @MFileType, " +
                    @" Acc1 = @Acc1, " +
                    @" Acc2 = @Acc2, " +
                    @" Acc3 = @Acc3, " +
                    @" FNumber = @FNumber, " +
                    @" ImagesCount = @ImagesCount, " +
                    @" FilesNames = @FilesNames, " +
                    @" NotesTypesID = @NotesTypesID, " +
                    @" NoteID = @NoteID, " +
                    @" ONote = @ONote, " +
                    @" MID = @MID, " +
                    @" isActive = @isActive " +
                    @" WHERE MoneyFileId = @MoneyFileId;";

                // The affected-row count is not checked: a MoneyFileId matching no row still
                // returns true.
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }

        /// <summary>
        /// Marks the row inactive instead of removing it, so it still appears in list queries whose
        /// State filter is empty or 'N'.
        /// </summary>
        public bool delete()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@MoneyFileId", this.MoneyFileId.ToString());
                MySQLClass.cmd1.CommandText =
                    @" UPDATE moneyfile SET " +
           @" isActive = 'N' " +
           @" WHERE MoneyFileId = @MoneyFileId;";

                MySQLClass.cmd1.ExecuteNonQuery();
                // Set only after the statement succeeds, keeping the object in step with the row.
                this.isActive = 'N';
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }

        /// <summary>
        /// Removes the row itself; the linked money rows are not touched by this statement.
        /// </summary>
        public bool Permenantdelete()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@MoneyFileId", this.MoneyFileId.ToString());
                MySQLClass.cmd1.CommandText = " Delete From moneyfile  " + @" WHERE MoneyFileId = @MoneyFileId;";

                MySQLClass.cmd1.ExecuteNonQuery();
                this.isActive = 'N';
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }

        /// <summary>
        /// Loads one row into this object; when no row matches, Read returns false and every field
        /// keeps its previous value.
        /// </summary>
        public void retreiveMoneyFile(string ID)
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@ID", ID);
            MySQLClass.cmd1.CommandText =
                @"SELECT MF.* FROM moneyfile AS MF " +
                @"WHERE MoneyFileId = @ID;";
            MySqlDataReader MyDataReader;
            MyDataReader = MySQLClass.cmd1.ExecuteReader();
            if (MyDataReader.Read())
            {
                // Columns are read by position from MF.*, so ordinals 0 to 12 depend on the
                // table's column order matching the sequence written by insert.
                this.MoneyFileId = MyDataReader.GetInt64(0);
                this.MFileType = MyDataReader.GetValue<string>(1);
                this.Acc1 = MyDataReader.GetValue<string>(2);
                this.Acc2 = MyDataReader.GetValue<string>(3);
                this.Acc3 = MyDataReader.GetValue<string>(4);
                this.FNumber = MyDataReader.GetValue<string>(5);
                this.ImagesCount = MyDataReader.GetInt32(6);
                this.FilesNames = MyDataReader.GetValue<string>(7);
                this.NotesTypesID = MyDataReader.GetInt32(8);
                this.NoteID = MyDataReader.GetValue<string>(9);
                this.ONote = MyDataReader.GetValue<string>(10);
                this.MID = MyDataReader.GetValue<string>(11);
                this.isActive = MyDataReader.GetChar(12);
            }
            MyDataReader.Close();
        }

        /// <summary>
        /// Appends the ids of the money records of type 'MFile' that belong to this file and have
        /// at least one moneydet row; existing MoneyList entries are kept.
        /// </summary>
        public void retreiveMoneyData(string ID)
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@ID", ID);
            // The join with moneydet yields one row per detail line, so DISTINCT reduces the
            // result to one row per money record.
            MySQLClass.cmd1.CommandText =
                    " SELECT DISTINCT M.MoneyId " +
                    " FROM moneyfile AS MF " +
                    " JOIN money AS M ON M.FILEID = MF.MoneyFileId " +
                    " JOIN moneydet AS MDET ON MDET.MoneyId = M.MoneyId " +
                    " WHERE MoneyFileId = @ID AND moneytype = 'MFile' " +
                    " ORDER BY M.MoneyId;";

            MySqlDataReader MyDataReader;
            MyDataReader = MySQLClass.cmd1.ExecuteReader();
            int index = 0;

            while (MyDataReader.Read())
            {
                this.MoneyList.Add(new Money());
                this.MoneyList[index].MoneyId = MyDataReader.GetInt64(0);
                index++;
            }
            MyDataReader.Close();
        }

        /// <summary>
        /// Finds the id paired with NoteID inside the delimited noteid column and returns it, or ""
        /// when none is found or any exception occurs. For a column value "12,A█15,B█" and NoteID
        /// "B", the first query matches, the split gives "12,A", "15,B" and "", and "15" is
        /// returned.
        /// </summary>
        public static string RetreiveMFileId(string NoteID)
        {
            string ss = "";
            MySqlDataReader myDataReader = null;
            try
            {
                string s = ""; // string with [id,ns█]

                // try exactly
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@NoteID", NoteID);
                // Requiring '█' right after NoteID matches it as a whole entry, so "B" does not
                // match ",BC█".
                MySQLClass.cmd1.CommandText = @"SELECT noteid FROM moneyfile WHERE noteid LIKE CONCAT('%,', @NoteID, '█%');";

                myDataReader = MySQLClass.cmd1.ExecuteReader();
                if (myDataReader.Read())
                {
                    s = myDataReader.GetValue<string>(0);
                }
                else
                {
                    // try the not surly
                    myDataReader.Close();
                    // @NoteID is still on the command, so only the text changes; the earlier
                    // reader was closed just above because a connection allows one open reader at
                    // a time. This looser pattern also matches notes that only begin with NoteID,
                    // which the exact comparison below filters out.
                    MySQLClass.cmd1.CommandText = @"SELECT noteid FROM moneyfile WHERE noteid LIKE CONCAT('%,', @NoteID, '%');";
                    myDataReader = MySQLClass.cmd1.ExecuteReader();
                    while (myDataReader.Read())
                    {
                        // Appending '█' to each row joins all matching rows into one list that the
                        // same split can walk.
                        s += myDataReader.GetValue<string>(0) + "█";
                    }
                }

                // Splitting on '█' leaves an empty last piece whenever the text ends with the
                // delimiter.
                string[] Arr = s.Split('█');
                for (int index = 0; index < Arr.Length; index++)
                {
                    // A piece with no comma, such as that empty last piece, throws on index [1];
                    // when no earlier piece matched, the empty catch turns this into the ""
                    // result.
                    if (Arr[index].Split(',')[1].Equals(NoteID))
                    {
                        ss = Arr[index].Split(',')[0];
                        break;
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // Closes whichever reader was opened last, also when the loop threw.
                if (myDataReader != null)
                {
                    myDataReader.Close();
                }
            }

            return ss;
        }

        /// <summary>
        /// Builds a filtered list with one row per file, its account name, note text and color, and
        /// the dates of its earliest and latest money record. Each non-empty filter adds a
        /// parameter and a condition; SearchString must not be null because it is split without a
        /// check.
        /// </summary>
        public static DataTable retreiveAllMoneyFile(string AccID, string SearchString, string State, string type, string id = "", bool JoinUsers = false, string AllowedNotes = "", string Userid = "")
        {
            MySQLClass.cmd1.Parameters.Clear();
            string SearchCondition = "";
            if (!string.IsNullOrWhiteSpace(AccID))
            {
                MySQLClass.cmd1.Parameters.AddWithValue("@AccID", AccID);
                // Each condition starts with " AND " so they can be joined in any combination; the
                // first prefix is stripped below.
                SearchCondition += " AND ac.accountid = @AccID ";
            }
            if (!string.IsNullOrWhiteSpace(State))
            {
                MySQLClass.cmd1.Parameters.AddWithValue("@State", State);
                SearchCondition += " AND mf.isactive = @State ";
            }
            if (!string.IsNullOrWhiteSpace(type))
            {
                MySQLClass.cmd1.Parameters.AddWithValue("@type", type);
                SearchCondition += " AND mf.mfiletype = @type ";
            }
            if (!string.IsNullOrWhiteSpace(id))
            {
                MySQLClass.cmd1.Parameters.AddWithValue("@id", id);
                SearchCondition += " AND mf.moneyfileid = @id ";
            }
            if (!string.IsNullOrWhiteSpace(Userid))
            {
                MySQLClass.cmd1.Parameters.AddWithValue("@Userid", Userid);
                // Keeps files that have at least one money record with a moneydet row whose
                // moneydettype equals Userid.
                SearchCondition += " AND EXISTS (SELECT 1 FROM money AS um JOIN moneydet AS mdet ON mdet.moneyid = um.moneyid WHERE um.fileid = mf.moneyfileid AND mdet.moneydettype = @Userid) ";
            }
            if (!string.IsNullOrWhiteSpace(AllowedNotes))
            {
                // The ISNULL branch keeps files whose notestypesid finds no notestypes row through
                // the LEFT JOIN.
                SearchCondition += " AND (nt.notestypesid IN (" + AddListParameters("AllowedNote", AllowedNotes) + ") OR ISNULL(nt.notestypesid)) ";
            }
            if (!string.IsNullOrWhiteSpace(SearchCondition))
            {
                // Substring(4) removes " AND" from the front: " AND ac.accountid = @AccID "
                // becomes " ac.accountid = @AccID ".
                SearchCondition = SearchCondition.Substring(4);
            }
            // Dates are formatted as year-month-day, and a file with no money record shows a
            // single space instead of NULL.
            string DateFirstString = " ,IFNULL(DATE_FORMAT(d1.md,'%Y-%m-%d'),' ') AS 'تاريخ أول حركة' ";

            string DateLastString = ", IFNULL(DATE_FORMAT(d2.md,'%Y-%m-%d'),' ') AS 'تاريخ آخر حركة' ";

            // Two grouped subqueries give the minimum and maximum money date per file; LEFT JOIN
            // keeps files with no money records, whose dates are then NULL.
            string DateFirstLastJoin = " LEFT JOIN " +
                                             " (SELECT mf1.moneyfileid,min(m1.moneydate) as md " +
                                             " FROM moneyfile AS mf1 " +
                                             " JOIN money AS m1 ON m1.FILEID = mf1.MoneyFileId " +
                                             "  GROUP BY mf1.moneyfileid " +
                                             "  ) AS d1 ON mf.MoneyFileId = d1.MoneyFileId" + Environment.NewLine +

                                             " LEFT JOIN " +
                                             "  (SELECT mf1.moneyfileid, max(m1.MoneyDate) as md FROM moneyfile AS mf1 " +
                                             "  JOIN money AS m1 ON m1.FILEID = mf1.MoneyFileId " +
                                             "  GROUP BY mf1.moneyfileid " +
                                             "  ) AS d2 ON mf.MoneyFileId = d2.MoneyFileId" + Environment.NewLine;

            string SearchWhereNotes = "";
            string SearchWhereMoneyString = "";
            string SearchWhereMFNumber = "";

            string MFNumberString = "mf.FNumber";
            string notesFString = "nt.notestypesstring";
            string MoneyString = "m.MoneyString";
            // Splitting on single spaces gives empty tokens for repeated spaces; they are skipped,
            // so parameter numbers can have gaps, as in @Search0 and @Search2 for "ab  cd".
            string[] spltIsd = SearchString.Split(' ');
            for (int i = 0; i < spltIsd.Length; i++)
            {
                if (!spltIsd[i].Equals(""))
                {
                    string searchParameter = "@Search" + i;
                    MySQLClass.cmd1.Parameters.AddWithValue(searchParameter, spltIsd[i]);
                    // Within one field every token must match, joined by "and"; the three fields
                    // are then joined by OR, so all tokens must appear in the same field.
                    SearchWhereMFNumber += " " + MFNumberString + " like CONCAT('%', " + searchParameter + ", '%') and ";
                    SearchWhereNotes += " " + notesFString + " like CONCAT('%', " + searchParameter + ", '%') and ";
                    SearchWhereMoneyString += " " + MoneyString + " like CONCAT('%', " + searchParameter + ", '%') and ";
                }
            }
            if (!SearchWhereMFNumber.Equals(""))
            {
                // Removing the last four characters drops the trailing "and " and leaves a space,
                // giving valid SQL after the final LIKE.
                SearchWhereMFNumber = SearchWhereMFNumber.Substring(0, SearchWhereMFNumber.Length - 4);
                SearchWhereNotes = SearchWhereNotes.Substring(0, SearchWhereNotes.Length - 4);
                SearchWhereMoneyString = SearchWhereMoneyString.Substring(0, SearchWhereMoneyString.Length - 4);
                // This group takes a leading AND only when another filter is already set.
                SearchCondition += (SearchCondition.Length == 0 ? " (" : " AND (") + SearchWhereMFNumber + " OR " + SearchWhereNotes + " OR " + SearchWhereMoneyString + ") ";
            }

            string MoneyFileString = " (SELECT moneyfileid,mfiletype,fnumber,notestypesid,acc1,isactive FROM moneyfile) AS mf " + Environment.NewLine;

            // The LEFT JOIN yields one row per money record of a file, which is why the SELECT
            // uses DISTINCT to return one row per file.
            string MoneyString1 = " LEFT JOIN (SELECT fileid,moneyid,MoneyString FROM money) AS m ON m.fileid = mf.moneyfileid " + Environment.NewLine;

            // With a LEFT JOIN, files whose acc1 has no account still appear with a NULL name,
            // unless AccID is given, since ac.accountid = @AccID then excludes them.
            string AccountString = " LEFT JOIN (SELECT accountid,accountstring FROM accounts) AS ac ON ac.AccountId = mf.acc1 " + Environment.NewLine;

            string NotesString = " LEFT JOIN (SELECT notestypesid,notestypesstring,notescolor FROM notestypes) AS nt ON mf.notestypesid = nt.notestypesid " + Environment.NewLine;

            // Rows are newest first by MoneyFileId, and the WHERE keyword is added only when some
            // condition was built.
            MySQLClass.cmd1.CommandText = $@" SELECT DISTINCT mf.MoneyFileId AS '#',mf.MFileType,mf.FNumber AS 'رقم الملف',ac.AccountString AS 'اسم الحساب',IFNULL(nt.notestypesstring,'') AS 'ملاحظة',IFNULL(nt.notescolor,'') AS 'اللون' 
                        {DateFirstString}
                        {DateLastString},IFNULL(nt.notestypesid,'') AS 'NOTEID' {"" + Environment.NewLine}
                                                FROM {Environment.NewLine}
                                                {MoneyFileString} 
                                                {MoneyString1}
                                                {AccountString} 
                                                {NotesString} 
                                                {DateFirstLastJoin} 
                                                {Environment.NewLine}
                                                {(string.IsNullOrWhiteSpace(SearchCondition) ? "" : "WHERE " + SearchCondition)} ORDER BY mf.moneyfileid DESC;" + Environment.NewLine;

            DataTable dt = new();
            MySqlDataAdapter DataSet = new(MySQLClass.cmd1);
            DataSet.Fill(dt);

            return dt;
        }

        /// <summary>
        /// Same filters as retreiveAllMoneyFile without the money join and date columns, so the
        /// search covers only file number and note text. The AccID argument is reused to build the
        /// WHERE clause once its value is in a parameter.
        /// </summary>
        public static DataTable retreiveAllMoneyFilesOnly(string AccID, string SearchString, string State, string type, string id = "", bool JoinUsers = false, string AllowedNotes = "", string Userid = "")
        {
            MySQLClass.cmd1.Parameters.Clear();
            if (!string.IsNullOrWhiteSpace(AccID))
            {
                MySQLClass.cmd1.Parameters.AddWithValue("@AccID", AccID);
                // For AccID "5" and State "Y", the clause becomes " WHERE mf.Acc1 = @AccID  AND
                // mf.isActive = @State ".
                AccID = " WHERE mf.Acc1 = @AccID ";
            }
            if (!string.IsNullOrWhiteSpace(State))
            {
                MySQLClass.cmd1.Parameters.AddWithValue("@State", State);
                // A blank AccID means no clause exists yet, so this filter opens it with WHERE
                // instead of AND.
                if (string.IsNullOrWhiteSpace(AccID))
                {
                    AccID = " WHERE mf.isActive = @State ";
                }
                else
                {
                    AccID += " AND mf.isActive = @State ";
                }
            }
            if (!string.IsNullOrWhiteSpace(type))
            {
                MySQLClass.cmd1.Parameters.AddWithValue("@type", type);
                if (string.IsNullOrWhiteSpace(AccID))
                {
                    AccID = " WHERE mf.MFileType = @type ";
                }
                else
                {
                    AccID += " AND mf.MFileType = @type ";
                }
            }
            if (!string.IsNullOrWhiteSpace(id))
            {
                MySQLClass.cmd1.Parameters.AddWithValue("@id", id);
                // From here on the check looks for the WHERE keyword, which gives the same
                // decision because every clause built above begins with it.
                if (AccID.Contains("WHERE"))
                {
                    AccID += " AND mf.moneyfileid = @id ";
                }
                else
                {
                    AccID = " WHERE mf.moneyfileid = @id ";
                }
            }
            if (!string.IsNullOrWhiteSpace(AllowedNotes))
            {
                if (AccID.Contains("WHERE"))
                {
                    // The IN list and the ISNULL test are grouped in parentheses.
                    AccID += " AND (nt.notestypesid IN (" + AddListParameters("AllowedNote", AllowedNotes) + ") OR ISNULL(nt.notestypesid)) ";
                }
                else
                {
                    // If the clause text is empty, appending gives the same result as assigning.
                    AccID += " WHERE (nt.notestypesid IN (" + AddListParameters("AllowedNote", AllowedNotes) + ") OR ISNULL(nt.notestypesid)) ";
                }
            }
            if (!string.IsNullOrWhiteSpace(Userid))
            {
                MySQLClass.cmd1.Parameters.AddWithValue("@Userid", Userid);
                if (AccID.Contains("WHERE"))
                {
                    AccID += " AND EXISTS (SELECT 1 FROM money AS um JOIN moneydet AS mdet ON mdet.moneyid = um.moneyid WHERE um.fileid = mf.moneyfileid AND mdet.moneydettype = @Userid) ";
                }
                else
                {
                    AccID += " WHERE EXISTS (SELECT 1 FROM money AS um JOIN moneydet AS mdet ON mdet.moneyid = um.moneyid WHERE um.fileid = mf.moneyfileid AND mdet.moneydettype = @Userid) ";
                }
            }

            string SearchWhereNotes = "";
            string SearchWhereMFNumber = "";

            string MFNumberString = "mf.FNumber";
            string notesFString = "nt.notestypesstring";
            // Tokens are handled as in retreiveAllMoneyFile, but only two fields are searched.
            string[] spltIsd = SearchString.Split(' ');
            for (int i = 0; i < spltIsd.Length; i++)
            {
                if (!spltIsd[i].Equals(""))
                {
                    string searchParameter = "@Search" + i;
                    MySQLClass.cmd1.Parameters.AddWithValue(searchParameter, spltIsd[i]);
                    SearchWhereMFNumber += " " + MFNumberString + " like CONCAT('%', " + searchParameter + ", '%') and ";
                    SearchWhereNotes += " " + notesFString + " like CONCAT('%', " + searchParameter + ", '%') and ";
                }
            }
            if (!SearchWhereMFNumber.Equals(""))
            {
                SearchWhereMFNumber = SearchWhereMFNumber.Substring(0, SearchWhereMFNumber.Length - 4);
                SearchWhereNotes = SearchWhereNotes.Substring(0, SearchWhereNotes.Length - 4);
                if (string.IsNullOrWhiteSpace(AccID))
                {
                    AccID = " WHERE (" + SearchWhereMFNumber + " OR " + SearchWhereNotes + ") ";
                }
                else
                {
                    AccID += " AND (" + SearchWhereMFNumber + " OR " + SearchWhereNotes + ") ";
                }
            }
            // The inner join with accounts leaves out files whose acc1 has no account row; one row
            // per file needs no DISTINCT since nothing here multiplies rows.
            MySQLClass.cmd1.CommandText = $@" SELECT mf.MoneyFileId AS '#',mf.MFileType,mf.FNumber AS 'رقم الملف',ac.accountstring AS 'اسم الحساب',IFNULL(nt.notestypesstring,'') AS 'ملاحظة',IFNULL(nt.notescolor,'') AS 'اللون',IFNULL(nt.notestypesid,'') AS 'NOTEID'  FROM moneyfile AS mf JOIN accounts AS ac ON ac.accountid = mf.acc1 LEFT JOIN notestypes AS nt ON mf.notestypesid = nt.notestypesid{AccID} ORDER BY mf.moneyfileid DESC;";

            DataTable dt = new();
            MySqlDataAdapter DataSet = new(MySQLClass.cmd1);
            DataSet.Fill(dt);

            return dt;
        }

        /// <summary>
        /// Shared by the three reports: clears the command and sets the period and user; the SQL
        /// wraps both dates in DATE(), so time parts are ignored and BETWEEN includes both end
        /// days.
        /// </summary>
        private static void AddPeriodParameters(string from, string to, string userid)
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@FromDate", from);
            MySQLClass.cmd1.Parameters.AddWithValue("@ToDate", to);
            MySQLClass.cmd1.Parameters.AddWithValue("@UserId", userid);
        }

        /// <summary>
        /// One row per money record of a file dated in the period and owned by the user. C5 adds
        /// the moneyneg sums of 'MoneyIn' records whose fileid points at this money record to the
        /// moneyneg of its detail lines with detid 1 or 3; C6 is the moneypos of those lines. For
        /// example, 300 and 200 give C5 500.
        /// </summary>
        public static DataTable RetreiveLastMFileMovementSPDetail(string from, string to, string userid)
        {
            AddPeriodParameters(from, to, userid);
            MySQLClass.cmd1.CommandText =
            " SELECT ac.accountid AS 'C1'," +
            @"mf.moneyfileid AS 'C2'," +
            @"CONCAT(DATE(moneydate),'') AS 'C3'," +
            @"MoneyString AS 'C4', " +
            @"(IFNULL(pay.sumx, 0) + IFNULL(mfm.pay, 0)) AS 'C5'," +
            @"IFNULL(mfm.total, 0) AS 'C6' " +
            @"FROM moneyfile AS mf " +
            @"JOIN money AS m ON m.fileid = mf.moneyfileid " +
            @"JOIN accounts AS ac ON ac.accountid = mf.acc1 " +
            @"LEFT JOIN (SELECT m.moneyid, IFNULL(SUM(md.moneyneg), 0) AS sumx " +
            @"FROM money AS py " +
            @"LEFT JOIN money AS m " +
            @" ON m.moneyid = py.fileid " +
            @"LEFT JOIN moneydet AS md " +
            @" ON md.moneyid = py.moneyid " +
            @" WHERE py.moneytype = 'MoneyIn' " +
            @" AND py.fileid != 0 " +
            @" AND DATE(py.moneydate) BETWEEN DATE(@FromDate) AND DATE(@ToDate) " +
            @" GROUP BY py.fileid) AS pay " +

            @"  ON pay.moneyid = m.moneyid " +

            @"LEFT JOIN (SELECT md.moneyid, IFNULL(SUM(md.moneyneg), 0) AS pay, IFNULL(SUM(md.moneypos), 0) AS total " +
            @"  FROM money AS m LEFT JOIN moneydet AS md " +
            @"  ON md.moneyid = m.moneyid " +
            @" WHERE m.moneytype = 'MFile' " +
            @" AND md.detid IN(1, 3) GROUP BY md.moneyid) AS mfm ON mfm.moneyid = m.moneyid " +
            @"" +
            @" WHERE DATE(moneydate)BETWEEN DATE(@FromDate) AND DATE(@ToDate) " +
            @" AND " +
            @" m.moneyuserid = @UserId " +
            @" ORDER BY ac.accountid ";

            DataTable dt = new();
            MySqlDataAdapter DataSet = new(MySQLClass.cmd1);
            DataSet.Fill(dt);

            return dt;
        }

        /// <summary>
        /// One row per file of the user. C3 sums moneypos of acc1 detail lines dated in the period,
        /// C4 sums their moneyneg plus moneyneg from records linked to the file's money records,
        /// and C5 is C3 minus C4: 1000 and 400 + 100 give C5 500. C6 is the period net of acc1 over
        /// all its detail lines.
        /// </summary>
        public static DataTable RetreiveLastMFileMovementSP(string from, string to, string userid)
        {
            AddPeriodParameters(from, to, userid);
            // UserId is used with LIKE, so '%' in it widens the match, and it only selects which
            // files appear; the sums include every money record of those files. The outer WHERE on
            // md and m turns those LEFT JOINs into inner ones.
            MySQLClass.cmd1.CommandText =
                @"SELECT mf.acc1 AS 'C1',ac.accountstring AS 'C2',SUM(md.moneypos) AS 'C3',SUM(moneyneg)+IFNULL(payment.total ,0) AS 'C4' " + Environment.NewLine +
                @" ,SUM(md.moneypos) - (SUM(moneyneg) + IFNULL(payment.total, 0)) AS 'C5',accMoney.total AS 'C6'" + Environment.NewLine +
                @" ,mf.moneyfileid AS 'C7',mf.mfiletype AS 'C8'" + Environment.NewLine +
                @" FROM(SELECT * FROM moneyfile WHERE moneyfileid IN(SELECT fileid FROM money WHERE moneyuserid LIKE @UserId))AS mf LEFT JOIN money AS m ON m.fileid = mf.moneyfileid" + Environment.NewLine +
                @" LEFT JOIN moneydet AS md ON md.moneyid = m.moneyid" + Environment.NewLine +
                @" LEFT JOIN accounts AS ac ON ac.accountid = mf.acc1" + Environment.NewLine +

                @" LEFT JOIN (SELECT mf.moneyfileid, mf.acc1, SUM(md.moneyneg) AS total" + Environment.NewLine +
                @" FROM money AS m JOIN money AS pay ON pay.moneyid = m.fileid LEFT JOIN moneyfile AS mf ON mf.moneyfileid = pay.fileid" + Environment.NewLine +
                @" LEFT JOIN moneydet AS md ON md.moneyid = m.moneyid" + Environment.NewLine +
                @"  WHERE md.theaccountid = mf.acc1 AND DATE(m.moneydate) BETWEEN DATE(@FromDate) AND DATE(@ToDate)" + Environment.NewLine +
                @"  GROUP BY mf.moneyfileid) AS payment ON payment.moneyfileid = mf.moneyfileid" + Environment.NewLine +

                @"  LEFT JOIN (SELECT ac.accountid, SUM(md.moneypos - md.moneyneg) AS total FROM moneydet AS md LEFT JOIN" + Environment.NewLine +
                @" money AS m ON m.moneyid = md.moneyid" + Environment.NewLine +
                @" LEFT JOIN accounts AS ac ON md.theaccountid = ac.accountid" + Environment.NewLine +
                @" WHERE DATE(m.moneydate) BETWEEN DATE(@FromDate) AND DATE(@ToDate)" + Environment.NewLine +
                @" GROUP BY ac.accountid ) AS accMoney ON accMoney.accountid = mf.acc1" + Environment.NewLine +

                @" WHERE md.theaccountid = mf.acc1 AND DATE(m.moneydate)BETWEEN DATE(@FromDate) AND DATE(@ToDate)" + Environment.NewLine +
                @" GROUP BY mf.moneyfileid";

            DataTable dt = new();
            MySqlDataAdapter DataSet = new(MySQLClass.cmd1);
            DataSet.Fill(dt);

            return dt;
        }

        /// <summary>
        /// Same row shape as RetreiveLastMFileMovementSPDetail plus the file type in C7, with
        /// optional filters. OrderBy 'A' sorts by account name; any other value sorts by money
        /// date.
        /// </summary>
        public static DataTable RetreiveLastMFileMovement(string from, string to, string userid, char OrderBy = 'A')
        {
            bool HaveDate = true;
            if (string.IsNullOrWhiteSpace(from) || string.IsNullOrWhiteSpace(to) || string.IsNullOrWhiteSpace(userid))
            {
                // A blank from, to or userid turns off every date condition and also the user
                // condition, since the whole WHERE clause depends on this flag.
                HaveDate = false;
            }

            // The parameters are added even when HaveDate is false; unused parameters do not
            // change the query.
            AddPeriodParameters(from, to, userid);
            // With dates present, a userid of "X" keeps the date filter but drops the user
            // condition, so records of all users are listed.
            MySQLClass.cmd1.CommandText =
            @" SELECT mf.moneyfileid AS 'C1'," +
            @"CONCAT(DATE(moneydate),'') AS 'C2'," +
            @"ac.accountstring AS 'C3'," +
            @"MoneyString AS 'C4'," +
            @"" + Environment.NewLine +
            @"  (IFNULL(pay.sumx,0)+IFNULL(mfm.pay,0)) as 'C5'," +
            @"IFNULL(mfm.total,0) as 'C6' " +
            @",mf.mfiletype as 'C7' " +
            @" FROM moneyfile AS mf " +
            @"JOIN money AS m ON m.fileid = mf.moneyfileid " +
            @" JOIN accounts AS ac ON ac.accountid = mf.acc1 " +
            @" " + Environment.NewLine +
            @" " + Environment.NewLine +
            @"  " + Environment.NewLine +
            @" LEFT JOIN ( " + Environment.NewLine +
            @" SELECT m.moneyid,IFNULL(SUM(md.moneyneg),0) AS sumx FROM money AS py " + Environment.NewLine +
            @" LEFT JOIN money AS m ON m.moneyid = py.fileid LEFT JOIN moneydet AS md " + Environment.NewLine +
            @" ON md.moneyid = py.moneyid " + Environment.NewLine +
            @" WHERE py.moneytype = 'MoneyIn' AND py.fileid !=0 " +
            (HaveDate
            ? @" AND DATE(py.moneydate) BETWEEN DATE(@FromDate) AND DATE(@ToDate) " : "") + @" GROUP BY py.fileid) AS pay " +

            @" ON pay.moneyid = m.moneyid " + Environment.NewLine +

            @"" + Environment.NewLine +
            @" LEFT JOIN (" + Environment.NewLine +
            @"  SELECT md.moneyid,IFNULL(SUM(md.moneyneg),0) AS pay,IFNULL(SUM(md.moneypos),0) AS total FROM money AS m LEFT JOIN moneydet AS md " +
            @" " + Environment.NewLine +
            @"   ON md.moneyid = m.moneyid " + Environment.NewLine +
            @"  WHERE  m.moneytype = 'MFile' " +
            (HaveDate ? @" AND DATE(m.moneydate) BETWEEN DATE(@FromDate) AND DATE(@ToDate)" : "") + @" AND md.detid IN(1,3) " + Environment.NewLine +
            @"  GROUP BY md.moneyid) AS mfm ON mfm.moneyid = m.moneyid " + Environment.NewLine +
            @"" + Environment.NewLine +
            @" " + (HaveDate ? " WHERE  DATE(moneydate) BETWEEN DATE(@FromDate) AND DATE(@ToDate) " +
            @" " + (userid != "X" ? @"  AND  m.moneyuserid = @UserId  " : "") : "") +
            (OrderBy.Equals('A') ? @" ORDER BY ac.accountstring " : "order by moneydate");

            DataTable dt = new DataTable();
            MySqlDataAdapter DataSet = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet.Fill(dt);

            return dt;
        }

        /// <summary>
        /// Replaces oldAccountID with newAccountID in acc1, acc2 and acc3 through three separate
        /// statements. If a later statement fails, the earlier ones stay applied and false is
        /// returned.
        /// </summary>
        public static bool staticUpdateAccounts(string newAccountID, string oldAccountID)
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@newAccountID", newAccountID);
                MySQLClass.cmd1.Parameters.AddWithValue("@oldAccountID", oldAccountID);

                // Each column is updated independently, so a file holding the old id in several
                // columns has each of them changed.
                MySQLClass.cmd1.CommandText = "UPDATE moneyfile SET acc1 = @newAccountID WHERE acc1 = @oldAccountID ";
                MySQLClass.cmd1.ExecuteNonQuery();

                MySQLClass.cmd1.CommandText = "UPDATE moneyfile SET acc2 = @newAccountID WHERE acc2 = @oldAccountID ";
                MySQLClass.cmd1.ExecuteNonQuery();

                MySQLClass.cmd1.CommandText = "UPDATE moneyfile SET acc3 = @newAccountID WHERE acc3 = @oldAccountID ";
                MySQLClass.cmd1.ExecuteNonQuery();

                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }

        #endregion functions
    }
}

/*
 * Maps a row of the MySQL notes table onto a mutable object and gathers the queries that read,
 * write and report on that table, often joined with accounts, items, money and moneydet. Instance
 * methods act on the row named by this object's NoteId (or, for group updates, its NoteRefId), and
 * full-row writes take their values from addNoteParameters, which rebuilds the parameter list of
 * the command it is given. Nearly every query runs on the shared static command MySQLClass.cmd1,
 * so each method overwrites its CommandText and, when it binds values, clears and re-adds
 * Parameters first; log reads use CmdLog and the two availability checks use cmd3. Listing methods
 * assemble SQL from string pieces switched by SystemOptions flags, run it through a
 * MySqlDataAdapter and return the first filled table, while reader-based methods close their
 * reader on the normal path so the next statement on the connection can run.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
namespace GARDETIA.Classes
{
    /// <summary>
    /// Binary serialization covers every instance field, so the private column list below travels
    /// with the property values whenever a note is serialized.
    /// </summary>
    [Serializable]
    public class Notes
    {

        /// <summary>
        /// Column names for the INSERT in insert(), in the same order as its VALUES list and as the
        /// ordinal reads in retrieve(); adding or moving a column means changing all three
        /// together. NoteId is listed so the VALUES list can pass null for it and let the database
        /// fill in the key that LAST_INSERT_ID then reports.
        /// </summary>
        private string notes_attribute_list = " NoteId, NoteType, NoteManualId, NoteCategory, NoteTitle, NoteUsers, NoteAccountId, NoteRoomId, NoteF, NoteDate1, NoteDate2, NoteDate3, NoteF1, NoteF2, NoteF3, NoteF4, NoteF5, NoteF6, NoteF7, NoteF8, NoteF9,NoteF10, NoteF11, NoteF12, NoteF13, NoteBody, NotePriority, NoteChecked, NoteRepetition,NoteFileExt, NoteRefId ";
        /// <summary>
        /// Row key: filled by retrieve and the reader-based loaders, set from LAST_INSERT_ID by
        /// insert, and written into the WHERE clause of update, delete, PermenantDelete and
        /// deActivateN.
        /// </summary>
        public long NoteId { get; set; }

        public string NoteType { get; set; }

        public string NoteManualId { get; set; }

        /// <summary>
        /// Stored as a one-character string; GetMemos filters on 'A', getConditionedMemos on 'M'
        /// and GetTask on 'T'.
        /// </summary>
        public char NoteCategory { get; set; }

        public string NoteTitle { get; set; }

        /// <summary>
        /// Compared with user ids and with '*' in GetMemos and getConditionedMemos, where '*' makes
        /// a memo visible to every non-admin user; GetTask joins it to users.UserId.
        /// </summary>
        public string NoteUsers { get; set; }

        public string NoteAccountId { get; set; }

        /// <summary>
        /// Nullable so a database NULL survives a round trip: retrieve maps NULL to null and
        /// addNoteParameters writes null back as DBNull. The category constructor sets it to 0, not
        /// null.
        /// </summary>
        public int? NoteRoomId { get; set; }

        /// <summary>
        /// Single status letter. Listings filter on values such as 'A', 'C', 'D', 'F', 'P', 'T' and
        /// 'Y'; delete() writes 'N' by default and deActivateN writes 'Y'. Many reports also keep
        /// an 'N' row when NoteF11, NoteF12 or NoteF13 holds the text 'True'.
        /// </summary>
        public char NoteF { get; set; }

        public DateTime NoteDate1 { get; set; }

        /// <summary>
        /// Before1After2 treats NoteDate2 through NoteDate3 as an inclusive day range, and
        /// Before1After1 measures its window around NoteDate2.
        /// </summary>
        public DateTime NoteDate2 { get; set; }

        public DateTime NoteDate3 { get; set; }

        /// <summary>
        /// NoteF1 through NoteF13 are free text columns whose use depends on the query. Several
        /// reports split NoteF1 on '█' and show its first non-empty segment; AllAppointments joins
        /// NoteF1 to resources and NoteF2 to users.
        /// </summary>
        public string NoteF1 { get; set; }

        public string NoteF2 { get; set; }

        /// <summary>
        /// Compared against item ids (items.itemid) and suit ids in the dress queries, and counted
        /// per value by getCounts.
        /// </summary>
        public string NoteF3 { get; set; }

        public string NoteF4 { get; set; }

        public string NoteF5 { get; set; }

        public string NoteF6 { get; set; }

        public string NoteF7 { get; set; }

        /// <summary>
        /// thereBeforeFirst and allNotesVIP test this column for the exact text 'True'.
        /// </summary>
        public string NoteF8 { get; set; }

        public string NoteF9 { get; set; }

        public string NoteF10 { get; set; }

        /// <summary>
        /// NoteF11, NoteF12 and NoteF13 are compared with the exact text 'True'; any one of them
        /// keeps a NoteF = 'N' row in the listings that include such rows. delete() rewrites only
        /// these three besides NoteF.
        /// </summary>
        public string NoteF11 { get; set; }

        public string NoteF12 { get; set; }

        public string NoteF13 { get; set; }

        /// <summary>
        /// The queries split this text on '█': the second segment and the last segment are parsed
        /// as dates, and allWeddingNotesBetween2Dates reads ten characters right after the first
        /// separator.
        /// </summary>
        public string NoteBody { get; set; }

        public string NoteRepetition { get; set; }

        public string NoteFileExt { get; set; }

        /// <summary>
        /// allNotesVIP selects rows where this is 'Y' when called with Premium set.
        /// </summary>
        public char NoteChecked { get; set; }

        /// <summary>
        /// getConditionedMemos maps 0 to 3 to labels and shows every other value with the last
        /// label; memo lists sort ascending on it after the date.
        /// </summary>
        public int NotePriority { get; set; }

        /// <summary>
        /// Groups rows that belong together: updateAll rewrites every row sharing this value and
        /// removeDueUpdate deletes them. retrieve reads NULL here as 0.
        /// </summary>
        public long NoteRefId { get; set; }
        /// <summary>
        /// Starts a new unsaved note of the given category with empty text fields, NoteF 'A',
        /// NoteRoomId 0 and NoteDate1 taken from HelperVars.NowDate. NoteDate2 and NoteDate3 stay
        /// at default(DateTime), which addNoteParameters formats like any other date, so callers
        /// set them before insert when they matter. NoteType, NoteUsers, NoteAccountId,
        /// NoteRepetition and NoteFileExt remain null and are written as empty strings.
        /// </summary>
        public Notes(char NoteCategory)
        {

            this.NoteCategory = NoteCategory;
            this.NoteDate1 = GARDETIA.Global.HelperVars.NowDate;
            this.NoteF = 'A';
            this.NoteManualId = "";
            this.NoteRoomId = 0;
            this.NoteTitle = string.Empty;
            this.NoteBody = "";
            // Chained assignment passes the same empty string from right to left, so all thirteen
            // extra fields start as "" rather than null.
            NoteF1 = NoteF2 = NoteF3 = NoteF4 = NoteF5 = NoteF6 = NoteF7 = NoteF8 = NoteF9 = NoteF10 = NoteF11 = NoteF12 = NoteF13 = "";
        }

        /// <summary>
        /// Used by the reader-based loaders, which set each property themselves; every property
        /// starts at its type's default.
        /// </summary>
        public Notes()
        {
        }

        /// <summary>
        /// Fills only the id, type, body and the first two dates; the rest keep their defaults, and
        /// update() on such an object would write those defaults over the stored row.
        /// </summary>
        public Notes(long id, string NoteType, string NoteBody, DateTime StartDate, DateTime EndDate)
        {
            this.NoteId = id;
            this.NoteType = NoteType;
            this.NoteBody = NoteBody;
            this.NoteDate1 = StartDate;
            this.NoteDate2 = EndDate;
        }

        /// <summary>
        /// Loads every column of one row into this object by ordinal and returns true when a row
        /// was found. With logid above zero it reads from noteslog on MySQLClass.CmdLog, matching
        /// both NoteId and logid; otherwise it reads notes on cmd1. An exception during the reads
        /// returns false, possibly after some properties were already overwritten, and the finally
        /// block closes the reader on every path.
        /// </summary>
        public bool retrieve( long noteID,long logid=0)
        {
            MySqlCommand cmd=null;
            if (logid>0)
                cmd=MySQLClass.CmdLog;
            else
                cmd=MySQLClass.cmd1;

            // Trace: noteID 42 and logid 0 give SELECT * FROM notes WHERE NoteId = 42 LIMIT 1;
            // with logid 7 the table becomes noteslog and AND logid = '7' is added. SELECT * ties
            // the ordinal reads below to the physical column order of the table.
            cmd.CommandText = @"SELECT * FROM notes" + (logid > 0 ? "log":"")+ $@"   WHERE NoteId = {noteID}" + (logid > 0 ? $@" AND logid = '{logid}' " : "") + @" LIMIT 1;";
            // ExecuteReader sits outside the try, so a failing query reaches the caller instead of
            // returning false.
            MySqlDataReader dataReader = cmd.ExecuteReader();
            try
            {
                if (dataReader.Read())
                {
                    int index = 0;
                    NoteId = dataReader.GetInt64(index++);
                    // In noteslog the column right after NoteId is skipped, so every later ordinal
                    // is one higher than in notes: NoteRefId is read at 31 instead of 30.
                    if (logid>0)
                        index++;
                    NoteType = dataReader.GetValue<string>(index++);
                    NoteManualId = dataReader.GetValue<string>(index++);
                    NoteCategory = dataReader.GetChar(index++);
                    NoteTitle = dataReader.GetValue<string>(index++);
                    NoteUsers = dataReader.GetValue<string>(index++);
                    NoteAccountId = dataReader.GetValue<string>(index++);
                    // The index++ inside IsDBNull has already advanced the counter, so index - 1
                    // reads the same column again when it is not NULL.
                    NoteRoomId = dataReader.IsDBNull(index++) ? (int?)null : dataReader.GetInt32(index - 1);
                    NoteF = dataReader.GetChar(index++);
                    NoteDate1 = dataReader.GetDateTime(index++);
                    NoteDate2 = dataReader.GetDateTime(index++);
                    NoteDate3 = dataReader.GetDateTime(index++);
                    NoteF1 = dataReader.GetValue<string>(index++);
                    NoteF2 = dataReader.GetValue<string>(index++);
                    NoteF3 = dataReader.GetValue<string>(index++);
                    NoteF4 = dataReader.GetValue<string>(index++);
                    NoteF5 = dataReader.GetValue<string>(index++);
                    NoteF6 = dataReader.GetValue<string>(index++);
                    NoteF7 = dataReader.GetValue<string>(index++);
                    NoteF8 = dataReader.GetValue<string>(index++);
                    NoteF9 = dataReader.GetValue<string>(index++);
                    NoteF10 = dataReader.GetValue<string>(index++);
                    NoteF11 = dataReader.GetValue<string>(index++);
                    NoteF12 = dataReader.GetValue<string>(index++);
                    NoteF13 = dataReader.GetValue<string>(index++);
                    NoteBody = dataReader.GetValue<string>(index++);
                    NotePriority = dataReader.GetInt32(index++);
                    NoteChecked = dataReader.GetChar(index++);
                    NoteRepetition = dataReader.GetValue<string>(index++);
                    NoteFileExt = dataReader.GetValue<string>(index++);
                    // Last column, read without advancing index; Convert.ToInt64 accepts whatever
                    // integer type the provider returns, and NULL becomes 0.
                    NoteRefId = dataReader.IsDBNull(index) ? 0 : System.Convert.ToInt64(dataReader.GetValue(index));
                    return true;
                }
                return false;
            }
            catch
            {
                // Any read failure, such as a cast that does not fit the column type, lands here;
                // the finally block still closes the reader.
                return false;
            }
            finally
            {
                // Runs after each return above, freeing the connection for the next command.
                dataReader.Close();
            }
        }

        /// <summary>
        /// Rebuilds the full parameter set used by insert, update and updateAll. Null strings
        /// become empty strings, chars and numbers become their string form, a null NoteRoomId
        /// becomes DBNull, and the three dates are formatted with dateFormat so the caller decides
        /// the text MySQL parses.
        /// </summary>
        private void addNoteParameters(MySqlCommand cmd, string dateFormat)
        {
            // Cleared first because cmd1 is shared; parameters left by an earlier call would
            // otherwise collide with the names added below.
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@NoteType", NoteType ?? "");
            cmd.Parameters.AddWithValue("@NoteManualId", NoteManualId ?? "");
            cmd.Parameters.AddWithValue("@NoteCategory", NoteCategory.ToString());
            cmd.Parameters.AddWithValue("@NoteTitle", NoteTitle ?? "");
            cmd.Parameters.AddWithValue("@NoteUsers", NoteUsers ?? "");
            cmd.Parameters.AddWithValue("@NoteAccountId", NoteAccountId ?? "");
            cmd.Parameters.AddWithValue("@NoteRoomId", NoteRoomId is null ? (object)DBNull.Value : NoteRoomId.Value);
            cmd.Parameters.AddWithValue("@NoteF", NoteF.ToString());
            cmd.Parameters.AddWithValue("@NoteDate1", NoteDate1.ToString(dateFormat));
            cmd.Parameters.AddWithValue("@NoteDate2", NoteDate2.ToString(dateFormat));
            cmd.Parameters.AddWithValue("@NoteDate3", NoteDate3.ToString(dateFormat));
            // Names follow the array position: index 0 binds @NoteF1 and index 12 binds @NoteF13,
            // matching the placeholders in the INSERT and UPDATE texts.
            string[] fields = { NoteF1, NoteF2, NoteF3, NoteF4, NoteF5, NoteF6, NoteF7, NoteF8, NoteF9, NoteF10, NoteF11, NoteF12, NoteF13 };
            for (int i = 0; i < fields.Length; i++)
                cmd.Parameters.AddWithValue("@NoteF" + (i + 1), fields[i] ?? "");
            cmd.Parameters.AddWithValue("@NoteBody", NoteBody ?? "");
            cmd.Parameters.AddWithValue("@NotePriority", NotePriority.ToString());
            cmd.Parameters.AddWithValue("@NoteChecked", NoteChecked.ToString());
            cmd.Parameters.AddWithValue("@NoteRepetition", NoteRepetition ?? "");
            cmd.Parameters.AddWithValue("@NoteFileExt", NoteFileExt ?? "");
            cmd.Parameters.AddWithValue("@NoteRefId", NoteRefId.ToString());
        }

        /// <summary>
        /// Inserts this object as a new row and stores the generated key in NoteId. A
        /// MySqlException returns false with NoteId unchanged; other exceptions reach the caller.
        /// </summary>
        public bool insert()
        {
            try
            {
                addNoteParameters(MySQLClass.cmd1, global::GARDETIA.Global.HelperVars.DateTimeFormat);
                // null for NoteId lets the table assign the key; the remaining thirty placeholders
                // line up with notes_attribute_list after NoteId.
                MySQLClass.cmd1.CommandText = @"INSERT INTO notes ( " + notes_attribute_list + " ) VALUES (null,@NoteType,@NoteManualId,@NoteCategory,@NoteTitle,@NoteUsers,@NoteAccountId,@NoteRoomId,@NoteF,@NoteDate1,@NoteDate2,@NoteDate3,@NoteF1,@NoteF2,@NoteF3,@NoteF4,@NoteF5,@NoteF6,@NoteF7,@NoteF8,@NoteF9,@NoteF10,@NoteF11,@NoteF12,@NoteF13,@NoteBody,@NotePriority,@NoteChecked,@NoteRepetition,@NoteFileExt,@NoteRefId);";
                // Both statements go into one command so they run on the same connection;
                // LAST_INSERT_ID is kept per connection and must run on the one that did the
                // insert.
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";

                // The INSERT returns no result set, so ExecuteScalar yields the single value of
                // the SELECT; Convert handles the unsigned integer MySQL gives back.
                NoteId = System.Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());

                return true;
            }
            catch (MySqlException) { }
            return false;
        }

        /// <summary>
        /// Counts every row in notes, whatever its status or category.
        /// </summary>
        public static long getCountofNotes()
        {

            long count = 0;
            MySQLClass.cmd1.CommandText = @"select count(*) FROM notes;";
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();

            // COUNT(*) yields one row, so the loop runs once; GetInt64 matches the BIGINT that
            // COUNT returns, and 0 remains if nothing is read.
            while (reader.Read())
            {
                count = reader.GetInt64(0);
            }
            reader.Close();
            return count;
        }
        /// <summary>
        /// Looks for a different note (NoteId not equal to ID) whose NoteTitle equals AccId and
        /// whose NoteDate1 falls on the same calendar day as NoteDate1, which MySQL casts from the
        /// passed string. Returns the first such note with the columns up to NoteBody filled, or
        /// null when none exists.
        /// </summary>
        public static Notes retreiveNote2(long ID, string AccId, string NoteDate1)
        {
            Notes note = null;
            // CAST(... AS DATE) on both sides drops the time, so 09:00 and 18:00 on the same day
            // match.
            MySQLClass.cmd1.CommandText = @" SELECT * FROM notes " +
                                             $@" WHERE NoteId != '{ID}' " +
                                           @"AND NoteTitle = @AccId AND CAST(NoteDate1 AS DATE) = CAST(@NoteDate1 AS DATE)  LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@AccId", AccId);
            MySQLClass.cmd1.Parameters.AddWithValue("@NoteDate1", NoteDate1);
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();

            if (reader.Read())
            {
                note = new Notes();

                int index = 0;
                note.NoteId = reader.GetInt64(index++);
                note.NoteType = reader.GetValue<string>(index++);
                note.NoteManualId = reader.GetValue<string>(index++);
                note.NoteCategory = reader.GetChar(index++);
                note.NoteTitle = reader.GetValue<string>(index++);
                note.NoteUsers = reader.GetValue<string>(index++);
                note.NoteAccountId = reader.GetValue<string>(index++);
                note.NoteRoomId = reader.IsDBNull(index++) ? (int?)null : reader.GetInt32(index - 1);
                note.NoteF = reader.GetChar(index++);
                note.NoteDate1 = reader.GetDateTime(index++);
                note.NoteDate2 = reader.GetDateTime(index++);
                note.NoteDate3 = reader.GetDateTime(index++);
                note.NoteF1 = reader.GetValue<string>(index++);
                note.NoteF2 = reader.GetValue<string>(index++);
                note.NoteF3 = reader.GetValue<string>(index++);
                note.NoteF4 = reader.GetValue<string>(index++);
                note.NoteF5 = reader.GetValue<string>(index++);
                note.NoteF6 = reader.GetValue<string>(index++);
                note.NoteF7 = reader.GetValue<string>(index++);
                note.NoteF8 = reader.GetValue<string>(index++);
                note.NoteF9 = reader.GetValue<string>(index++);
                note.NoteF10 = reader.GetValue<string>(index++);
                note.NoteF11 = reader.GetValue<string>(index++);
                note.NoteF12 = reader.GetValue<string>(index++);
                note.NoteF13 = reader.GetValue<string>(index++);
                note.NoteBody = reader.GetValue<string>(index++);
                // Closed in both branches before returning so cmd1's connection is free for the
                // caller's next query.
                reader.Close();
            }
            else
                reader.Close();
            return note;
        }

        /// <summary>
        /// Reads one note by key into a new object, filling the columns up to NoteBody; priority,
        /// checked flag, repetition, file extension and NoteRefId stay at their defaults. Returns
        /// null when no row matches.
        /// </summary>
        public static Notes retreiveNote(long ID)
        {
            Notes note = null;
            // The ordinal reads below depend on SELECT * returning the notes columns in table
            // order, the same order retrieve uses.
            MySQLClass.cmd1.CommandText = @"SELECT * FROM notes WHERE NoteId = " + ID.ToString() + @" LIMIT 1;";
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();

            if (reader.Read())
            {
                note = new Notes();

                int index = 0;
                note.NoteId = reader.GetInt64(index++);
                note.NoteType = reader.GetValue<string>(index++);
                note.NoteManualId = reader.GetValue<string>(index++);
                note.NoteCategory = reader.GetChar(index++);
                note.NoteTitle = reader.GetValue<string>(index++);
                note.NoteUsers = reader.GetValue<string>(index++);
                note.NoteAccountId = reader.GetValue<string>(index++);
                note.NoteRoomId = reader.IsDBNull(index++) ? (int?)null : reader.GetInt32(index - 1);
                note.NoteF = reader.GetChar(index++);
                note.NoteDate1 = reader.GetDateTime(index++);
                note.NoteDate2 = reader.GetDateTime(index++);
                note.NoteDate3 = reader.GetDateTime(index++);
                note.NoteF1 = reader.GetValue<string>(index++);
                note.NoteF2 = reader.GetValue<string>(index++);
                note.NoteF3 = reader.GetValue<string>(index++);
                note.NoteF4 = reader.GetValue<string>(index++);
                note.NoteF5 = reader.GetValue<string>(index++);
                note.NoteF6 = reader.GetValue<string>(index++);
                note.NoteF7 = reader.GetValue<string>(index++);
                note.NoteF8 = reader.GetValue<string>(index++);
                note.NoteF9 = reader.GetValue<string>(index++);
                note.NoteF10 = reader.GetValue<string>(index++);
                note.NoteF11 = reader.GetValue<string>(index++);
                note.NoteF12 = reader.GetValue<string>(index++);
                note.NoteF13 = reader.GetValue<string>(index++);
                note.NoteBody = reader.GetValue<string>(index++);

                reader.Close();
            }
            else
                reader.Close();
            return note;
        }

        /// <summary>
        /// Writes every column except NoteId back to the row with this NoteId and returns false on
        /// any exception. Dates go out in the pattern yyyy-M-d H:m:s, while insert and updateAll
        /// use HelperVars.DateTimeFormat.
        /// </summary>
        public bool update()
        {
            try
            {
                // The pattern has no leading zeros: month 3, day 5 at 09:07:02 becomes 3-5 9:7:2
                // after the four-digit year, which MySQL still reads as a datetime.
                addNoteParameters(MySQLClass.cmd1, "yyyy-M-d H:m:s");
                // SET covers all thirty non-key columns, so any property left unset on this object
                // is written as its default.
                MySQLClass.cmd1.CommandText = @"UPDATE notes SET NoteType = @NoteType,NoteManualId = @NoteManualId, NoteCategory = @NoteCategory, NoteTitle = @NoteTitle, NoteUsers = @NoteUsers, NoteAccountId = @NoteAccountId, NoteRoomId = @NoteRoomId, NoteF = @NoteF, " +
                    "NoteDate1 = @NoteDate1, NoteDate2 = @NoteDate2, NoteDate3 = @NoteDate3, NoteF1 = @NoteF1, NoteF2 = @NoteF2" +
                    ",NoteF3 = @NoteF3, NoteF4 = @NoteF4, NoteF5 = @NoteF5, NoteF6 = @NoteF6, NoteF7 = @NoteF7, NoteF8 = @NoteF8, NoteF9 = @NoteF9, NoteF10 = @NoteF10, NoteF11 = @NoteF11, NoteF12 = @NoteF12, NoteF13 = @NoteF13, NoteBody = @NoteBody, NotePriority = @NotePriority, NoteChecked = @NoteChecked, NoteRepetition = @NoteRepetition, NoteFileExt = @NoteFileExt, NoteRefId = @NoteRefId" +
                    " WHERE NoteId = " + NoteId.ToString() + @";";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Rewrites the shared fields of every row whose NoteRefId equals this object's, leaving
        /// each row's NoteId, NoteManualId, dates, NoteFileExt and NoteRefId as stored. When
        /// NoteRefId is 0 the statement applies to every row holding 0 there. Returns false only on
        /// a MySqlException.
        /// </summary>
        public bool updateAll()
        {
            try
            {
                addNoteParameters(MySQLClass.cmd1, global::GARDETIA.Global.HelperVars.DateTimeFormat);
                MySQLClass.cmd1.CommandText = @"UPDATE notes SET NoteType = @NoteType, NoteCategory = @NoteCategory, NoteTitle = @NoteTitle, NoteUsers = @NoteUsers, NoteAccountId = @NoteAccountId, NoteRoomId = @NoteRoomId, NoteF = @NoteF, " +
                    "NoteF1 = @NoteF1, NoteF2 = @NoteF2" +
                    ",NoteF3 = @NoteF3, NoteF4 = @NoteF4, NoteF5 = @NoteF5, NoteF6 = @NoteF6, NoteF7 = @NoteF7, NoteF8 = @NoteF8, NoteF9 = @NoteF9, NoteF10 = @NoteF10, NoteF11 = @NoteF11, NoteF12 = @NoteF12, NoteF13 = @NoteF13, NoteBody = @NoteBody, NotePriority = @NotePriority, NoteChecked = @NoteChecked, NoteRepetition = @NoteRepetition " +
                    "WHERE NoteRefId = " + NoteRefId.ToString() + @";";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException) { }
            return false;
        }

        /// <summary>
        /// Marks the row instead of removing it: NoteF gets status ('N' by default) and NoteF11 to
        /// NoteF13 are saved from this object in the same statement. Rows marked 'N' still appear
        /// in the listings that accept 'N' when one of those three fields is 'True'. Any exception
        /// returns false.
        /// </summary>
        public bool delete(char status = 'N')
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@status", status.ToString());
                MySQLClass.cmd1.Parameters.AddWithValue("@NoteF11", NoteF11 ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@NoteF12", NoteF12 ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@NoteF13", NoteF13 ?? "");
                MySQLClass.cmd1.CommandText = @"UPDATE notes SET NoteF = @status,NoteF11 = @NoteF11,NoteF12 = @NoteF12,NoteF13 = @NoteF13 WHERE NoteId = " + NoteId.ToString() + @";";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Removes the row with this NoteId from notes outright, unlike delete(), which only
        /// changes its status; the key is quoted and MySQL converts it back to a number for the
        /// comparison. Any exception returns false.
        /// </summary>
        public bool PermenantDelete()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "Delete From notes WHERE NoteId = '" + NoteId.ToString() + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch { return false; }

        }

        /// <summary>
        /// Shared column list with Arabic headings, built once during type initialisation, so the
        /// value of HelperVars.SEP at that moment is fixed into the text. SUBSTRING_INDEX(x, SEP,
        /// 1) keeps what precedes the first separator: for NoteF6 holding 'a' + SEP + 'b' it yields
        /// 'a'. One column takes the second '█' segment of NoteBody and shows a fixed text when it
        /// does not parse as a date.
        /// </summary>
        private static readonly string selectStr_Notes = @" SELECT NoteId, NoteTitle AS 'الاسم', SUBSTRING_INDEX(NoteF1,'" + global::GARDETIA.Global.HelperVars.SEP + @"',1) AS 'الهاتف', NoteF2 AS 'العنوان', IFNULL(DATE(SUBSTRING_INDEX(SUBSTRING_INDEX(NoteBody,'█',2),'█',-1)),'تم') AS 'تاريخ الإستلام', NoteF3 AS 'رقم البدلة', NoteF4 AS 'السعر', NoteF5 AS 'عربون', SUBSTRING_INDEX(NoteF6,'" + global::GARDETIA.Global.HelperVars.SEP + @"',1) AS 'دفعة ثانية', SUBSTRING_INDEX(NoteF7,'" + global::GARDETIA.Global.HelperVars.SEP + @"',1) AS 'دفعة ثالثة', NoteF8 AS 'لبسة اولى', DATE_FORMAT(NoteDate2,'%Y-%m-%d') AS 'تاريخ العرس', DATE_FORMAT(NoteDate3,'%Y-%m-%d') AS 'تاريخ الإرجاع', NoteBody as 'ملاحظات',NoteF9 AS 'بدلة ثانية',NoteF10 AS 'نوع الحجز' ";

        /// <summary>
        /// Same columns as selectStr_Notes, each qualified with the alias n for queries that join
        /// notes to other tables.
        /// </summary>
        private static readonly string selectStr_Notes2 = @" SELECT n.NoteId, n.NoteTitle AS 'الاسم', SUBSTRING_INDEX(n.NoteF1,'" + global::GARDETIA.Global.HelperVars.SEP + @"',1) AS 'الهاتف', n.NoteF2 AS 'العنوان', IFNULL(DATE(SUBSTRING_INDEX(SUBSTRING_INDEX(n.NoteBody,'█',2),'█',-1)),'تم') AS 'تاريخ الإستلام', n.NoteF3 AS 'رقم البدلة', n.NoteF4 AS 'السعر', n.NoteF5 AS 'عربون', SUBSTRING_INDEX(n.NoteF6,'" + global::GARDETIA.Global.HelperVars.SEP + @"',1) AS 'دفعة ثانية', SUBSTRING_INDEX(n.NoteF7,'" + global::GARDETIA.Global.HelperVars.SEP + @"',1) AS 'دفعة ثالثة', n.NoteF8 AS 'لبسة اولى', DATE_FORMAT(n.NoteDate2,'%Y-%m-%d') AS 'تاريخ العرس', DATE_FORMAT(n.NoteDate3,'%Y-%m-%d') AS 'تاريخ الإرجاع', n.NoteBody as 'ملاحظات',n.NoteF9 AS 'بدلة ثانية',n.NoteF10 AS 'نوع الحجز' ";

        /// <summary>
        /// Lists notes as a DataTable with Arabic column headings, filtered by NoteF through
        /// noteType and, when both d1 and d2 are given, by the day of NoteDate1. Three
        /// SystemOptions flags change the SQL: Wedding-Total-DGV adds an account balance column,
        /// Dress-Account-Searcher swaps the title for the account name and NoteF5 for summed
        /// payments, and Dress-Item-Searcher swaps NoteF3 for the item name.
        /// </summary>
        public static async Task<DataTable> allNotes(DateTime? d1 = null, DateTime? d2 = null,char noteType = 'A')
        {
            // A flag counts only when the option value is exactly "Y"; any other value or letter
            // case leaves it off.
            bool dressAccountSearcher = SystemOptions.GetVal("Dress-Account-Searcher") == "Y";
            bool weddingTotalDGV = SystemOptions.GetVal("Wedding-Total-DGV") == "Y";
            string amountLeft = "";
            if (weddingTotalDGV)
            {
                // Correlated subquery: the balance of the account whose id equals the note's
                // title, summed over all of that account's detail rows, not only this note's
                // payments. Example: one line with moneypos 100 and moneyneg 30 plus one with
                // moneyneg 20 gives 50.
                amountLeft = ",(SELECT SUM(md.moneypos - md.moneyneg) AS 'الرصيد' FROM moneydet AS md WHERE md.theaccountid = n.notetitle) AS 'الرصيد'";
            }
            // The phone column shows the first '█' segment of NoteF1, or the second when the first
            // is empty: '█Q' shows 'Q' and 'P█Q' shows 'P'. The last NoteBody segment is converted
            // to latin1 for its own column.
            string selectStr = @" SELECT NoteId AS '#', NoteTitle AS 'الاسم', IF(SUBSTRING_INDEX(n.NoteF1,'█',1) = '',SUBSTRING_INDEX(SUBSTRING_INDEX(n.NoteF1,'█',2),'█',-1),SUBSTRING_INDEX(n.NoteF1,'█',1)) AS 'الهاتف', SUBSTRING_INDEX(SUBSTRING_INDEX(NoteF1,'█',2),'█',-1) AS 'رقم العريس',NoteF2 AS 'العنوان', DATE_FORMAT(NoteDate1,'%Y-%m-%d') AS 'تاريخ الوصل',IFNULL(DATE(SUBSTRING_INDEX(SUBSTRING_INDEX(NoteBody,'█',2),'█',-1)),'تم') AS 'تاريخ الإستلام', NoteF3 AS 'رقم البدلة', NoteF4 AS 'السعر', NoteF5 AS 'عربون', SUBSTRING_INDEX(NoteF6,'" + global::GARDETIA.Global.HelperVars.SEP + @"',1) AS 'دفعة ثانية', SUBSTRING_INDEX(NoteF7,'" + global::GARDETIA.Global.HelperVars.SEP + @"',1) AS 'دفعة ثالثة', NoteF8 AS 'لبسة اولى', DATE_FORMAT(NoteDate2,'%Y-%m-%d') AS 'تاريخ العرس', DATE_FORMAT(NoteDate3,'%Y-%m-%d') AS 'تاريخ الإرجاع',CONVERT(SUBSTRING_INDEX(n.notebody,'█',-1) USING latin1) AS 'تاريخ البروفا',NoteBody as 'ملاحظات',NoteF9 AS 'بدلة ثانية',NoteF10 AS 'نوع الحجز',IF(n.NoteF = 'N','مستلم','غير مستلم') AS 'مستلم أم لا',NoteManualId AS 'رقم يدوي' " + amountLeft;
            string joinStr = "";
            string groupByStr = "";

            if (dressAccountSearcher)
            {
                // string.Replace is case sensitive, so it rewrites 'NoteTitle' and 'NoteF5' in the
                // column list but leaves the lowercase n.notetitle inside amountLeft alone. IFNULL
                // falls back to the raw title when no account matches.
                selectStr = selectStr.Replace("NoteTitle", "IFNULL(acc.accountstring,NoteTitle)").Replace("NoteF5", "SUM(mdet.moneyneg)");
                // LEFT JOINs keep notes with no account or no payments; joining money and moneydet
                // yields one row per payment line, which the grouping below folds back into one
                // row per note for the SUM.
                joinStr = @" LEFT JOIN accounts AS acc ON acc.accountid = notetitle 
                             LEFT JOIN money AS m ON m.fileid = n.noteid 
                             LEFT JOIN moneydet AS mdet ON mdet.moneyid = m.moneyid AND theaccountid = acc.accountid 
                            ";
                // Needed once the payment lines are joined; without it a note with three payment
                // lines would appear three times and the SUM would cover the whole result.
                groupByStr = "GROUP BY n.noteid";
            }

            if (SystemOptions.GetVal("Dress-Item-Searcher") == "Y")
            {
                // Shows the item name when NoteF3 holds an item id and the stored NoteF3 text
                // otherwise; joinStr grows with += so this join stacks with the account joins.
                selectStr = selectStr.Replace("NoteF3", "IFNULL(it.itemstring,NoteF3)");
                joinStr += @" LEFT JOIN items AS it ON it.itemid = notef3 ";
            }


            string dateStr = "";
            // Both ends are needed; with only one date the listing has no date limit. DATE() on
            // both sides makes the range inclusive of whole days.
            if (d1.HasValue && d2.HasValue)
                dateStr = $@" AND DATE(NoteDate1) BETWEEN DATE('{d1?.ToString(GARDETIA.Global.HelperVars.DateOnlyFormat)}') AND " +
                          $@" DATE('{d2?.ToString(GARDETIA.Global.HelperVars.DateOnlyFormat)}') ";

            // Exposes NoteF11 to NoteF13 under the short headings F11 to F13 in the branches that
            // append it.
            string paymentNotesStr = @" ,n.NoteF11 AS 'F11',n.NoteF12 AS 'F12',n.NoteF13 AS 'F13' ";

            // 'R' builds its own column list with the n alias and keeps only NoteF 'A' rows,
            // without selectStr, amountLeft or the F11 to F13 columns. With Dress-Account-Searcher
            // set it reads acc.accountstring directly, so a note without a matching account shows
            // NULL in that column.
            if (noteType == 'R')
                MySQLClass.cmd1.CommandText = @" SELECT n.NoteId, " + (dressAccountSearcher ? "acc.accountstring" : "n.NoteTitle") + @" AS 'الاسم', SUBSTRING_INDEX(n.NoteF1,'" + global::GARDETIA.Global.HelperVars.SEP + @"',1) AS 'الهاتف',SUBSTRING_INDEX(SUBSTRING_INDEX(NoteF1,'█',2),'█',-1) AS 'رقم العريس', n.NoteF2 AS 'العنوان',DATE_FORMAT(NoteDate1,'%Y-%m-%d') AS 'تاريخ الوصل', DATE_FORMAT(n.NoteDate1,'%Y-%m-%d') AS 'تاريخ الاضافة', n.NoteF3 AS 'رقم البدلة', n.NoteF4 AS 'السعر', n.NoteF5 AS 'عربون', SUBSTRING_INDEX(n.NoteF6,'" + global::GARDETIA.Global.HelperVars.SEP + @"',1) AS 'دفعة ثانية', SUBSTRING_INDEX(n.NoteF7,'" + global::GARDETIA.Global.HelperVars.SEP + @"',1) AS 'دفعة ثالثة', n.NoteF8 AS 'لبسة اولى', DATE_FORMAT(n.NoteDate2,'%Y-%m-%d') AS 'تاريخ العرس', DATE_FORMAT(n.NoteDate3,'%Y-%m-%d') AS 'تاريخ الإرجاع', n.NoteBody as 'ملاحظات',n.NoteF9 AS 'بدلة ثانية',n.NoteF10 AS 'نوع الحجز' " + @"
                                                 FROM notes as n " + @"
                                                 " + joinStr + @"
                                                WHERE NoteF='A' " + dateStr + @"
                                                " + groupByStr + @"; ";
            else if (noteType == 'T' || noteType == 'C' || noteType == 'D' || noteType == 'F' || noteType == 'P')
            {
                // These five letters filter on NoteF equal to noteType alone, so 'N' rows with
                // 'True' flags are not added here.
                MySQLClass.cmd1.CommandText = selectStr + @"
                                                " + paymentNotesStr + @"
                                                 FROM notes as n " + @"
                                                 " + joinStr + @"
                                              WHERE NoteF='" + noteType + @"' "
                                              + dateStr + @"
                                              " + groupByStr + @"
                                              ; ";
            }
            else if (noteType == 'B')
            {
                // 'B' lists every status. WHERE 1=1 exists only so the date filter, which starts
                // with AND, has something to attach to; with no dates there is no WHERE clause at
                // all.
                MySQLClass.cmd1.CommandText = selectStr + @"
                                                FROM notes as n " + @"
                                                 " + joinStr + @"
                                              "
                                               + (!string.IsNullOrWhiteSpace(dateStr) ? @" WHERE 1=1 " + dateStr : "") + @" " +
                                              groupByStr + @"; ";
            }
            else
            {
                // Every other letter, including the default 'A', takes rows with NoteF equal to
                // noteType or rows marked 'N' whose NoteF11, NoteF12 or NoteF13 is 'True'. The
                // outer parentheses make the date filter apply to both alternatives.
                MySQLClass.cmd1.CommandText = selectStr + @"
                                                 " + paymentNotesStr + @"
                                                 FROM notes as n " + @"
                                                 " + joinStr + @"
                                              WHERE ((NoteF = '" + noteType + @"' ) " + @"
                                              " + @"OR (n.NoteF='N' AND " + @"
                                              " + @" (IF(n.NoteF11='True',TRUE,FALSE)  " + @"
                                              " + @" OR IF(n.NoteF12='True',TRUE,FALSE) " + @"
                                              " + @" OR IF(n.NoteF13='True',TRUE,FALSE)))) " + @"
                                              " + dateStr + groupByStr + @"; ";
            }


            MySqlDataAdapter dataAdapter = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet dataSet = new DataSet();
            dataAdapter.Fill(dataSet);

            // Only one SELECT runs, so the DataSet holds a single table.
            return dataSet.Tables[0];
        }

        /// <summary>
        /// Maps each moneyid of a 'ByHand' money record dated between DateFrom and DateTo to
        /// 'account name - NoteF3' of the note it is filed under, keeping only records with a
        /// nonzero moneyneg line and at least one detail line for AccountID. Errors are swallowed
        /// and whatever was read so far is returned.
        /// </summary>
        public static Dictionary<string, string> allNotesData(string AccountID, string DateFrom, string DateTo)
        {
            Dictionary<string, string> returnDictionary = new Dictionary<string, string>();
            MySqlDataReader reader = null;

            // The IN subquery picks money records that touch AccountID; the joins then report the
            // account named by the note's title, which need not be AccountID.
            MySQLClass.cmd1.CommandText = @"SELECT DISTINCT mdet.moneyid,acc.accountString,n.notef3 " +
                                            "\n" + @" FROM money AS m JOIN notes AS n ON m.fileid = n.noteid " +
                                            "\n" + @" JOIN MoneyDet AS mdet ON mdet.moneyid = m.moneyid " +
                                            "\n" + "" + "" + @" JOIN accounts AS acc ON acc.accountid = n.notetitle " +
                                            "\n" + @" WHERE m.moneytype = 'ByHand' AND DATE(m.moneydate) BETWEEN DATE(@DateFrom) AND DATE(@DateTo) " + @"" +
                                            @" AND mdet.moneyneg != 0 " +
                                            @" AND mdet.moneyid IN ( SELECT Moneyid from moneydet where theaccountid  = @AccountID ); ";
            // Cleared before binding because cmd1 is shared and may still hold parameters with
            // other names from an earlier call.
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@DateFrom", DateFrom);
            MySQLClass.cmd1.Parameters.AddWithValue("@DateTo", DateTo);
            MySQLClass.cmd1.Parameters.AddWithValue("@AccountID", AccountID);
            try
            {
                reader = MySQLClass.cmd1.ExecuteReader();
                while (reader.Read())
                {
                    // DISTINCT does not stop one moneyid from appearing with different names, so
                    // the first row read for a key wins: rows (7, 'X', '12') and (7, 'Y', '12')
                    // leave key '7' mapped to 'X - 12'.
                    if (!returnDictionary.ContainsKey(reader.GetValue<string>(0)))
                    {
                        returnDictionary.Add(reader.GetValue<string>(0), reader.GetValue<string>(1) + " - " + reader.GetValue<string>(2));
                    }
                }
            }
            catch (Exception) { }
            finally
            {
                // The reader is null when ExecuteReader itself threw; otherwise closing it frees
                // cmd1's connection.
                if (reader != null)
                    reader.Close();
            }

            return returnDictionary;
        }

        /// <summary>
        /// Lists notes whose NoteDate1 day lies between d1 and d2 inclusive, limited to NoteChecked
        /// 'Y' when Premium is set and to NoteF8 'True' otherwise. NoteF is not filtered, so rows
        /// of any status appear. The option flags change columns and joins as in allNotes.
        /// </summary>
        public static DataTable allNotesVIP(DateTime d1, DateTime d2, bool Premium = false)
        {
            bool dressAccountSearcher = SystemOptions.GetVal("Dress-Account-Searcher") == "Y";
            bool weddingTotalDGV = SystemOptions.GetVal("Wedding-Total-DGV") == "Y";
            string amountLeft = "";
            if (weddingTotalDGV)
            {
                amountLeft = ",(SELECT SUM(md.moneypos - md.moneyneg) AS 'الرصيد' FROM moneydet AS md WHERE md.theaccountid = n.notetitle) AS 'الرصيد'";
            }
            string selectStr = @" SELECT NoteId AS '#', NoteTitle AS 'الاسم', IF(SUBSTRING_INDEX(n.NoteF1,'█',1) = '',SUBSTRING_INDEX(SUBSTRING_INDEX(n.NoteF1,'█',2),'█',-1),SUBSTRING_INDEX(n.NoteF1,'█',1)) AS 'الهاتف',SUBSTRING_INDEX(SUBSTRING_INDEX(n.NoteF1,'█',2),'█',-1) AS 'رقم العريس', NoteF2 AS 'العنوان',DATE_FORMAT(n.NoteDate1,'%Y-%m-%d') AS 'تاريخ الوصل', IFNULL(DATE(SUBSTRING_INDEX(SUBSTRING_INDEX(NoteBody,'█',2),'█',-1)),'تم') AS 'تاريخ الإستلام', NoteF3 AS 'رقم البدلة', NoteF4 AS 'السعر', NoteF5 AS 'عربون', SUBSTRING_INDEX(NoteF6,'" + global::GARDETIA.Global.HelperVars.SEP + @"',1) AS 'دفعة ثانية', SUBSTRING_INDEX(NoteF7,'" + global::GARDETIA.Global.HelperVars.SEP + @"',1) AS 'دفعة ثالثة', NoteF8 AS 'لبسة اولى', DATE_FORMAT(NoteDate2,'%Y-%m-%d') AS 'تاريخ العرس', DATE_FORMAT(NoteDate3,'%Y-%m-%d') AS 'تاريخ الإرجاع',CONVERT(SUBSTRING_INDEX(n.notebody,'█',-1) USING latin1) AS 'تاريخ البروفا', NoteBody as 'ملاحظات',NoteF9 AS 'بدلة ثانية',NoteF10 AS 'نوع الحجز',IF(n.NoteF = 'N','مستلم','غير مستلم') AS 'مستلم أم لا',NoteManualId AS 'رقم يدوي' " + amountLeft;
            string joinStr = "";
            string groupByStr = "";

            if (dressAccountSearcher)
            {
                selectStr = selectStr.Replace("NoteTitle", "IFNULL(acc.accountstring,NoteTitle)").Replace("NoteF5", "SUM(mdet.moneyneg)");
                joinStr = @" LEFT JOIN accounts AS acc ON acc.accountid = notetitle 
                             LEFT JOIN money AS m ON m.fileid = n.noteid 
                             LEFT JOIN moneydet AS mdet ON mdet.moneyid = m.moneyid AND theaccountid = acc.accountid 
                             ";
                groupByStr = "GROUP BY n.noteid";
            }

            if (SystemOptions.GetVal("Dress-Item-Searcher") == "Y")
            {
                selectStr = selectStr.Replace("NoteF3", "IFNULL(it.itemstring,NoteF3)");
                joinStr += @" LEFT JOIN items AS it ON it.itemid = notef3 ";
            }

            // d1 and d2 are formatted with HelperVars.DateOnlyFormat and compared through DATE(),
            // so times of day are ignored.
            MySQLClass.cmd1.CommandText = selectStr + @"
                                                 FROM notes as n " + @"
                                                 " + joinStr + @"
                                              WHERE " + (Premium ? " NoteChecked = 'Y' " : " NoteF8 = 'True' ") + @" AND DATE(NoteDate1) BETWEEN DATE('" + d1.ToString(GARDETIA.Global.HelperVars.DateOnlyFormat) + @"') AND " +
                                              " DATE('" + d2.ToString(GARDETIA.Global.HelperVars.DateOnlyFormat) + @"') " + @" " + groupByStr + @";";

            MySqlDataAdapter dataAdapter = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet dataSet = new DataSet();
            dataAdapter.Fill(dataSet);

            return dataSet.Tables[0];
        }

        /// <summary>
        /// Searches notes by suit id, by user or not at all, newest NoteId first. A nonblank suitId
        /// matches NoteF3, NoteF9 or the title; otherwise a nonblank UserId matches NoteUsers;
        /// otherwise every row is returned. With after set, only notes whose NoteDate2 is today or
        /// later remain. noteType only chooses between the two query shapes: 'B' adds the F11 to
        /// F13 columns and an extra alternative for 'N' rows.
        /// </summary>
        public static DataTable allNotesBySuitId(string suitId, char noteType = 'A', string UserId = "",bool after=false)
        {
            // The value is passed through FunctionsClass.StringChange before it is placed into the
            // SQL text.
            suitId = FunctionsClass.StringChange(suitId);
            string paymentNotesStr = @" ,n.NoteF11 AS 'F11',n.NoteF12 AS 'F12',n.NoteF13 AS 'F13' ";
            bool weddingTotalDGV = SystemOptions.GetVal("Wedding-Total-DGV") == "Y";
            string amountLeft = "";
            if (weddingTotalDGV)
            {
                amountLeft = ",(SELECT SUM(md.moneypos - md.moneyneg) AS 'الرصيد' FROM moneydet AS md WHERE md.theaccountid = n.notetitle) AS 'الرصيد'";
            }
            bool dressAccountSearcher = SystemOptions.GetVal("Dress-Account-Searcher") == "Y";
            string selectStr = @" SELECT NoteId AS '#', NoteTitle AS 'الاسم', IF(SUBSTRING_INDEX(n.NoteF1,'█',1) = '',SUBSTRING_INDEX(SUBSTRING_INDEX(n.NoteF1,'█',2),'█',-1),SUBSTRING_INDEX(n.NoteF1,'█',1)) AS 'الهاتف', SUBSTRING_INDEX(SUBSTRING_INDEX(n.NoteF1,'█',2),'█',-1) AS 'رقم العريس',NoteF2 AS 'العنوان',DATE_FORMAT(n.NoteDate1,'%Y-%m-%d') AS 'تاريخ الوصل', IFNULL(DATE(SUBSTRING_INDEX(SUBSTRING_INDEX(NoteBody,'█',2),'█',-1)),'تم') AS 'تاريخ الإستلام', NoteF3 AS 'رقم البدلة', NoteF4 AS 'السعر', NoteF5 AS 'عربون', SUBSTRING_INDEX(NoteF6,'" + global::GARDETIA.Global.HelperVars.SEP + @"',1) AS 'دفعة ثانية', SUBSTRING_INDEX(NoteF7,'" + global::GARDETIA.Global.HelperVars.SEP + @"',1) AS 'دفعة ثالثة', NoteF8 AS 'لبسة اولى', DATE_FORMAT(NoteDate2,'%Y-%m-%d') AS 'تاريخ العرس', DATE_FORMAT(NoteDate3,'%Y-%m-%d') AS 'تاريخ الإرجاع', CONVERT(SUBSTRING_INDEX(n.notebody,'█',-1) USING latin1) AS 'تاريخ البروفا',NoteBody as 'ملاحظات',NoteF9 AS 'بدلة ثانية',NoteF10 AS 'نوع الحجز',NoteManualId AS 'رقم يدوي' " + amountLeft;
            string joinStr = "";
            string groupByStr = "";
            string queryPartial = "";

            if (dressAccountSearcher)
            {
                selectStr = selectStr.Replace("NoteTitle", "IFNULL(acc.accountstring,NoteTitle)").Replace("NoteF5", "SUM(mdet.moneyneg)");
                joinStr = @" LEFT JOIN accounts AS acc ON acc.accountid = NoteTitle " + "\n" +
                           @" LEFT JOIN money AS m ON m.fileid = n.noteid " + "\n" +
                           @" LEFT JOIN moneydet AS mdet ON mdet.moneyid = m.moneyid AND theaccountid = acc.accountid " + "\n";
                // With account search the title holds an account id, so it must equal suitId
                // exactly.
                queryPartial = $" NoteTitle = '{suitId}' ";
                groupByStr = "GROUP BY n.noteid";
            }
            else
            {
                // Plain text search: suitId 'ab' matches a title such as 'xaby'.
                queryPartial = $" NoteTitle Like '%{suitId}%'";
            }

            if (SystemOptions.GetVal("Dress-Item-Searcher") == "Y")
            {
                selectStr = selectStr.Replace("NoteF3", "IFNULL(it.itemstring,NoteF3)");
                joinStr += @" LEFT JOIN items AS it ON it.itemid = notef3 " + "\n";

            }
            // suitId takes precedence over UserId, and '1' = '1' keeps the WHERE clause valid when
            // both are blank.
            if (noteType != 'B')
                MySQLClass.cmd1.CommandText = selectStr + @"
                                                 FROM notes as n " + @"
                                                 " + joinStr + @"
                                              WHERE (" + (!string.IsNullOrWhiteSpace(suitId)
                                                                    ? $"NoteF3 = '{suitId}' OR NoteF9 = '{suitId}' OR {queryPartial} "
                                                                    : !string.IsNullOrWhiteSpace(UserId)
                                                                        ? @"NoteUsers = '" + UserId + @"'"
                                                                        : @" '1' = '1' ") + @") "+
                                              (!after?"":
                                              " AND CAST(n.NoteDate2 AS DATE) >= CAST('" + DateTime.Now.ToString(GARDETIA.Global.HelperVars.DateOnlyFormat) + @"' AS DATE)")+@"
                                              " + groupByStr + " ORDER BY n.noteid DESC;";
            else
                MySQLClass.cmd1.CommandText = selectStr + paymentNotesStr + @"
                                                 FROM notes as n" + @"
                                                 " + joinStr + @"
                                              WHERE (" + (!string.IsNullOrWhiteSpace(suitId) ? $"NoteF3 = '{suitId}' OR NoteF9 = '{suitId}' OR {queryPartial} " +
                                                                                        $" OR (n.NoteF='N' AND NoteF3='{suitId}'OR NoteF9='{suitId}' AND " +
                                                                                        @"  (IF(n.NoteF11='True',TRUE,FALSE)   OR IF(n.NoteF12='True',TRUE,FALSE)  OR IF(n.NoteF13='True',TRUE,FALSE))) " : !string.IsNullOrWhiteSpace(UserId) ? "NoteUsers = '" + UserId + @"'" : " '1' = '1' ") + ")" +
                                              (!after?"":
                                              " AND CAST(n.NoteDate2 AS DATE) >= CAST('" + DateTime.Now.ToString(GARDETIA.Global.HelperVars.DateOnlyFormat) + @"' AS DATE)")+ @"
                                              " + groupByStr + " ORDER BY n.noteid DESC;";
            MySqlDataAdapter dataAdapter = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet dataSet = new DataSet();
            dataAdapter.Fill(dataSet);

            return dataSet.Tables[0];
        }

        /// <summary>
        /// Names the date column that allNotesBetween2Dates and Mabe3at2Dates filter and sort on.
        /// </summary>
        public enum dateType { noteDate1, noteDate2, noteDate3 };
        /// <summary>
        /// Lists notes whose chosen date column falls on or between d1 and d2 by day, newest first.
        /// A noteType other than 'B' also requires NoteF to equal it or the row to be 'N' with a
        /// 'True' flag in NoteF11 to NoteF13; 'B' keeps every status. The option flags change
        /// columns and joins as in allNotes.
        /// </summary>
        public static DataTable allNotesBetween2Dates(DateTime d1, DateTime d2, dateType dtype, char noteType = 'A')
        {
            bool dressAccountSearcher = SystemOptions.GetVal("Dress-Account-Searcher") == "Y";
            bool weddingTotalDGV = SystemOptions.GetVal("Wedding-Total-DGV") == "Y";
            string amountLeft = "";
            if (weddingTotalDGV)
            {
                amountLeft = ",(SELECT SUM(md.moneypos - md.moneyneg) AS 'الرصيد' FROM moneydet AS md WHERE md.theaccountid = n.notetitle) AS 'الرصيد'";
            }
            string selectStr = @" SELECT n.NoteId AS '#', n.NoteTitle AS 'الاسم', IF(SUBSTRING_INDEX(n.NoteF1,'█',1) = '',SUBSTRING_INDEX(SUBSTRING_INDEX(n.NoteF1,'█',2),'█',-1),SUBSTRING_INDEX(n.NoteF1,'█',1)) AS 'الهاتف', SUBSTRING_INDEX(SUBSTRING_INDEX(n.NoteF1,'█',2),'█',-1) AS 'رقم العريس',n.NoteF2 AS 'العنوان',DATE_FORMAT(n.NoteDate1,'%Y-%m-%d') AS 'تاريخ الوصل', IFNULL(DATE(SUBSTRING_INDEX(SUBSTRING_INDEX(n.NoteBody,'█',2),'█',-1)),'تم') AS 'تاريخ الإستلام', n.NoteF3 AS 'رقم البدلة', n.NoteF4 AS 'السعر', n.NoteF5 AS 'عربون', SUBSTRING_INDEX(n.NoteF6,'" + global::GARDETIA.Global.HelperVars.SEP + @"',1) AS 'دفعة ثانية', SUBSTRING_INDEX(n.NoteF7,'" + global::GARDETIA.Global.HelperVars.SEP + @"',1) AS 'دفعة ثالثة', n.NoteF8 AS 'لبسة اولى', DATE_FORMAT(n.NoteDate2,'%Y-%m-%d') AS 'تاريخ العرس', DATE_FORMAT(n.NoteDate3,'%Y-%m-%d') AS 'تاريخ الإرجاع',CONVERT(SUBSTRING_INDEX(n.notebody,'█',-1) USING latin1) AS 'تاريخ البروفا', n.NoteBody as 'ملاحظات',n.NoteF9 AS 'بدلة ثانية',n.NoteF10 AS 'نوع الحجز',n.NoteManualId AS 'رقم يدوي'  " + amountLeft;
            string joinStr = "";
            string groupByStr = "";

            if (dressAccountSearcher)
            {
                selectStr = selectStr.Replace("n.NoteTitle", "IFNULL(acc.accountstring,n.NoteTitle)").Replace("n.NoteF5", "SUM(mdet.moneyneg)");
                // Inner joins here, unlike allNotes: a note with no money record or no detail line
                // for its account produces no row.
                joinStr = @" LEFT JOIN accounts AS acc ON acc.accountid = n.notetitle " + "\n" +
                           @" JOIN money AS m ON m.fileid = n.noteid " + "\n" +
                           @" JOIN moneydet AS mdet ON mdet.moneyid = m.moneyid AND theaccountid = acc.accountid " + "\n";
                groupByStr = "GROUP BY n.noteid";
            }

            if (SystemOptions.GetVal("Dress-Item-Searcher") == "Y")
            {
                selectStr = selectStr.Replace("n.NoteF3", "IFNULL(it.itemstring,n.NoteF3)");
                joinStr += @" LEFT JOIN items AS it ON it.itemid = n.notef3 " + "\n";

            }



            string paymentNotesStr = @" ,n.NoteF11 AS 'F11',n.NoteF12 AS 'F12',n.NoteF13 AS 'F13' ";
            // noteDate1 and noteDate2 pick their own columns; noteDate3 and any other value fall
            // through to NoteDate3.
            string selectedDateType = dtype == dateType.noteDate2 ? "NoteDate2" : dtype == dateType.noteDate1 ? "NoteDate1" : "NoteDate3";
            // Each self-join on the same NoteId keeps n's row only if that note's date passes one
            // bound, n1 the lower and n2 the upper, so together they act as an inclusive day
            // range. Because joins filter before WHERE, the range also binds the 'N' alternative
            // even though the WHERE has no parentheses around its OR.
            if (noteType != 'B')
                MySQLClass.cmd1.CommandText = selectStr + paymentNotesStr + @"
                                                  " + @"
                                                 FROM notes as n " + @"
                                                 " + joinStr + @"
                                                " + @"
                                                INNER JOIN notes n1 ON n1.NoteId=n.NoteId AND CAST(n1." + selectedDateType + @" AS DATE) >= CAST('" + d1.ToString(GARDETIA.Global.HelperVars.DateOnlyFormat) + @"' AS DATE)
                                                " + @"
                                                INNER JOIN notes n2 ON n2.NoteId=n.NoteId AND CAST(n2." + selectedDateType + @" AS DATE) <= CAST('" + d2.ToString(GARDETIA.Global.HelperVars.DateOnlyFormat) + @"' AS DATE)
                                                WHERE n.NoteF='" + noteType + @"' " + @"
                                              " + @"OR (n.NoteF='N' AND " + @"
                                              " + @" (IF(n.NoteF11='True',TRUE,FALSE)  " + @"
                                              " + @" OR IF(n.NoteF12='True',TRUE,FALSE) " + @"
                                              " + @" OR IF(n.NoteF13='True',TRUE,FALSE))) " + @"
                                               " + @" 
                                              " + groupByStr + @" 
                                              " + @" 
                                              ORDER BY n." + selectedDateType + @" DESC;";
            else
                MySQLClass.cmd1.CommandText = selectStr + paymentNotesStr + @"
                                                 FROM notes as n " + @"
                                                 " + joinStr + @"
                                                " + @"
                                                INNER JOIN notes n1 ON n1.NoteId=n.NoteId AND CAST(n1." + selectedDateType + @" AS DATE) >= CAST('" + d1.ToString(GARDETIA.Global.HelperVars.DateOnlyFormat) + @"' AS DATE)
                                                " + @"
                                                INNER JOIN notes n2 ON n2.NoteId=n.NoteId AND CAST(n2." + selectedDateType + @" AS DATE) <= CAST('" + d2.ToString(GARDETIA.Global.HelperVars.DateOnlyFormat) + @"' AS DATE) 
                                               " + @" 
                                              " + groupByStr + @" 
                                              " + @" 
                                              ORDER BY n." + selectedDateType + @" DESC;";


            MySqlDataAdapter dataAdapter = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet dataSet = new DataSet();
            dataAdapter.Fill(dataSet);

            return dataSet.Tables[0];
        }
        /// <summary>
        /// Like allNotesBetween2Dates, but the range is tested on a date read from NoteBody instead
        /// of a date column, and the status filter is fixed to 'A' rows or 'N' rows with a 'True'
        /// flag. Any exception returns null instead of a table, so callers must check for null.
        /// </summary>
        public static DataTable allWeddingNotesBetween2Dates(DateTime d1, DateTime d2, int noteNum)
        {
            try
            {

                bool dressAccountSearcher = SystemOptions.GetVal("Dress-Account-Searcher") == "Y";
                bool weddingTotalDGV = SystemOptions.GetVal("Wedding-Total-DGV") == "Y";
                string amountLeft = "";
                if (weddingTotalDGV)
                {
                    amountLeft = ",(SELECT SUM(md.moneypos - md.moneyneg) AS 'الرصيد' FROM moneydet AS md WHERE md.theaccountid = n.notetitle) AS 'الرصيد'";
                }
                string selectStr = @" SELECT n.NoteId AS '#', n.NoteTitle AS 'الاسم', IF(SUBSTRING_INDEX(n.NoteF1,'█',1) = '',SUBSTRING_INDEX(SUBSTRING_INDEX(n.NoteF1,'█',2),'█',-1),SUBSTRING_INDEX(n.NoteF1,'█',1)) AS 'الهاتف',SUBSTRING_INDEX(SUBSTRING_INDEX(n.NoteF1,'█',2),'█',-1) AS 'رقم العريس', n.NoteF2 AS 'العنوان',DATE_FORMAT(n.NoteDate1,'%Y-%m-%d') AS 'تاريخ الوصل', IFNULL(DATE(SUBSTRING_INDEX(SUBSTRING_INDEX(n.NoteBody,'█',2),'█',-1)),'تم') AS 'تاريخ الإستلام',CONVERT(SUBSTRING_INDEX(n.notebody,'█',-1) USING latin1) AS 'تاريخ البروفا',n.NoteF3 AS 'رقم البدلة', n.NoteF4 AS 'السعر', n.NoteF5 AS 'عربون', SUBSTRING_INDEX(n.NoteF6,'" + global::GARDETIA.Global.HelperVars.SEP + @"',1) AS 'دفعة ثانية', SUBSTRING_INDEX(n.NoteF7,'" + global::GARDETIA.Global.HelperVars.SEP + @"',1) AS 'دفعة ثالثة', n.NoteF8 AS 'لبسة اولى', DATE_FORMAT(n.NoteDate2,'%Y-%m-%d') AS 'تاريخ العرس', DATE_FORMAT(n.NoteDate3,'%Y-%m-%d') AS 'تاريخ الإرجاع', n.NoteBody as 'ملاحظات',n.NoteF9 AS 'بدلة ثانية',n.NoteF10 AS 'نوع الحجز',n.NoteManualId AS 'رقم يدوي' " + amountLeft;
                string joinStr = "";
                string groupByStr = "";

                if (dressAccountSearcher)
                {
                    selectStr = selectStr.Replace("n.NoteTitle", "IFNULL(acc.accountstring,n.NoteTitle)").Replace("n.NoteF5", "SUM(mdet.moneyneg)");
                    joinStr = @" LEFT JOIN accounts AS acc ON acc.accountid = n.notetitle " + "\n" +
                               @" JOIN money AS m ON m.fileid = n.noteid " + "\n" +
                               @" JOIN moneydet AS mdet ON mdet.moneyid = m.moneyid AND theaccountid = acc.accountid " + "\n";
                    groupByStr = "GROUP BY n.noteid";
                }

                if (SystemOptions.GetVal("Dress-Item-Searcher") == "Y")
                {
                    selectStr = selectStr.Replace("n.NoteF3", "IFNULL(it.itemstring,n.NoteF3)");
                    joinStr += @" LEFT JOIN items AS it ON it.itemid = n.notef3 " + "\n";
                }

                string paymentNotesStr = @" ,n.NoteF11 AS 'F11',n.NoteF12 AS 'F12',n.NoteF13 AS 'F13' ";
                // noteNum 0 reads the ten characters right after the first '█'; any other value
                // reads everything after the second '█'. Trace with body 'x█AAAAAAAAAA█BBBB':
                // POSITION gives 2, SUBSTRING from there is '█AAAAAAAAAA█BBBB', dropping one
                // character leaves 'AAAAAAAAAA█BBBB', and its first ten characters are
                // 'AAAAAAAAAA'. In the other case '█' sits at 11 in that remainder, so reading
                // from 12 yields 'BBBB'. DATE() then parses the text.
                string part1 = noteNum == 0 ? "DATE(SUBSTRING(SUBSTRING(SUBSTRING(n1.notebody, POSITION('█' IN n1.notebody)),2),1,10))" :
                    "DATE(SUBSTRING(SUBSTRING(SUBSTRING(n1.notebody, POSITION('█' IN n1.notebody)),2),POSITION('█' IN SUBSTRING(SUBSTRING(n1.notebody, POSITION('█' IN n1.notebody)),2))+1))";
                // Same extraction on the n2 alias for the upper bound; part1 and part2 have to
                // stay identical apart from the alias so both bounds read the same segment.
                string part2 = noteNum == 0 ? "DATE(SUBSTRING(SUBSTRING(SUBSTRING(n2.notebody, POSITION('█' IN n2.notebody)),2),1,10))" :
                    "DATE(SUBSTRING(SUBSTRING(SUBSTRING(n2.notebody, POSITION('█' IN n2.notebody)),2),POSITION('█' IN SUBSTRING(SUBSTRING(n2.notebody, POSITION('█' IN n2.notebody)),2))+1))";
                // A body without '█' makes POSITION return 0, SUBSTRING from 0 gives an empty
                // string and DATE yields NULL; any text that does not parse as a date likewise
                // fails the join condition and leaves the note out.
                MySQLClass.cmd1.CommandText = selectStr + paymentNotesStr + @"
                                                  " + @"
                                                 FROM notes as n " + @"
                                                 " + joinStr + @"
                                                " + @"
                                                INNER JOIN notes n1 ON n1.NoteId=n.NoteId AND CAST( " + part1 + @" AS DATE) >= CAST('" + d1.ToString(GARDETIA.Global.HelperVars.DateOnlyFormat) + @"' AS DATE)
                                                " + @"
                                                INNER JOIN notes n2 ON n2.NoteId=n.NoteId AND CAST( " + part2 + @" AS DATE) <= CAST('" + d2.ToString(GARDETIA.Global.HelperVars.DateOnlyFormat) + @"' AS DATE)
                                                WHERE n.NoteF='A' " + @"
                                              " + @"OR (n.NoteF='N' AND " + @"
                                              " + @" (IF(n.NoteF11='True',TRUE,FALSE)  " + @"
                                              " + @" OR IF(n.NoteF12='True',TRUE,FALSE) " + @"
                                              " + @" OR IF(n.NoteF13='True',TRUE,FALSE)))" + @"
                                              " + @" 
                                              " + groupByStr + @" 
                                              ;";

                MySqlDataAdapter dataAdapter = new MySqlDataAdapter(MySQLClass.cmd1);
                DataSet dataSet = new DataSet();
                dataAdapter.Fill(dataSet);

                return dataSet.Tables[0];
            }
            catch (Exception)
            {
                // Failures while building the SQL or during Fill both end here.
                return null;
            }
        }

        /// <summary>
        /// Returns a date-range listing like allNotesBetween2Dates with no NoteF filter, its
        /// columns starting with the suit number after the id. The chosen date column bounds the
        /// range through the n1 and n2 self-joins and orders the result newest first.
        /// </summary>
        public static DataTable Mabe3at2Dates(DateTime d1, DateTime d2, dateType dtype, char noteType = 'A')
        {
            bool dressAccountSearcher = SystemOptions.GetVal("Dress-Account-Searcher") == "Y";
            bool weddingTotalDGV = SystemOptions.GetVal("Wedding-Total-DGV") == "Y";
            string amountLeft = "";
            if (weddingTotalDGV)
            {
                amountLeft = ",(SELECT SUM(md.moneypos - md.moneyneg) AS 'الرصيد' FROM moneydet AS md WHERE md.theaccountid = n.notetitle) AS 'الرصيد'";
            }
            string selectedDateType = dtype == dateType.noteDate2 ? "NoteDate2" : dtype == dateType.noteDate1 ? "NoteDate1" : "NoteDate3";
            string paymentNotesStr = @" ,n.NoteF11 AS 'F11',n.NoteF12 AS 'F12',n.NoteF13 AS 'F13' ";

            // Built line by line with newlines between columns; the Replace calls below look for
            // 'n.NoteTitle', 'n.NoteF5' and 'n.NoteF3', so those spellings must stay exact.
            string selectStr = @" SELECT n.NoteId AS '#', " + "\n" +
                                @"n.NoteF3 AS 'رقم البدلة'," + "\n" +
                @"n.NoteTitle AS 'الاسم', " + "\n" +
                @"IF(SUBSTRING_INDEX(n.NoteF1,'█',1) = '', " + "\n" +
                @"SUBSTRING_INDEX(SUBSTRING_INDEX(n.NoteF1,'█',2),'█',-1), " + "\n" +
                @"SUBSTRING_INDEX(n.NoteF1,'█',1)) AS 'الهاتف', " + "\n" +
                @"SUBSTRING_INDEX(SUBSTRING_INDEX(n.NoteF1,'█',2),'█',-1) AS 'رقم العريس'," + "\n" +
                @"n.NoteF2 AS 'العنوان', " + "\n" +
                @"DATE_FORMAT(n.NoteDate1,'%Y-%m-%d') AS 'تاريخ الوصل'," + "\n" +
                @"n.NoteF4 AS 'السعر', " + "\n" +
                @"n.NoteF5 AS 'عربون', " + "\n" +
                @"SUBSTRING_INDEX(n.NoteF6,'" + global::GARDETIA.Global.HelperVars.SEP + @"',1) AS 'دفعة ثانية', " + "\n" +
                @"SUBSTRING_INDEX(n.NoteF7,'" + global::GARDETIA.Global.HelperVars.SEP + @"',1) AS 'دفعة ثالثة', " + "\n" +
                @"DATE_FORMAT(n.NoteDate2,'%Y-%m-%d') AS 'تاريخ العرس', " + "\n" +
                @"DATE_FORMAT(n.NoteDate3,'%Y-%m-%d') AS 'تاريخ الإرجاع'," + "\n" +
                @"IFNULL(DATE(SUBSTRING_INDEX(SUBSTRING_INDEX(n.NoteBody,'█',2),'█',-1)),'تم') AS 'تاريخ الإستلام'," + "\n" +
                @"CONVERT(SUBSTRING_INDEX(n.notebody,'█',-1) USING latin1) AS 'تاريخ البروفا'," + "\n" +
                @"n.NoteF10 AS 'نوع الحجز' " + "\n" + amountLeft;
            string joinStr = "";
            string groupByStr = "";

            if (dressAccountSearcher)
            {
                selectStr = selectStr.Replace("n.NoteTitle", "IFNULL(acc.accountstring,n.NoteTitle)").Replace("n.NoteF5", "SUM(mdet.moneyneg)");
                joinStr = @" LEFT JOIN accounts AS acc ON acc.accountid = n.notetitle " + "\n" +
                           @" JOIN money AS m ON m.fileid = n.noteid " + "\n" +
                           @" JOIN moneydet AS mdet ON mdet.moneyid = m.moneyid AND theaccountid = acc.accountid " + "\n";
                groupByStr = "GROUP BY n.noteid";
            }

            if (SystemOptions.GetVal("Dress-Item-Searcher") == "Y")
            {
                selectStr = selectStr.Replace("n.NoteF3", "IFNULL(it.itemstring,n.NoteF3)");
                joinStr += @" LEFT JOIN items AS it ON it.itemid = n.notef3 " + "\n";

            }

            // There is no WHERE clause; only the two self-join bounds filter rows.
            MySQLClass.cmd1.CommandText = selectStr + paymentNotesStr + @"
                                                  " + @"
                                                 FROM notes as n " + @"
                                                 " + joinStr + @"
                                                " + @"
                                                INNER JOIN notes n1 ON n1.NoteId=n.NoteId AND CAST(n1." + selectedDateType + @" AS DATE) >= CAST('" + d1.ToString(GARDETIA.Global.HelperVars.DateOnlyFormat) + @"' AS DATE)
                                                " + @"
                                                INNER JOIN notes n2 ON n2.NoteId=n.NoteId AND CAST(n2." + selectedDateType + @" AS DATE) <= CAST('" + d2.ToString(GARDETIA.Global.HelperVars.DateOnlyFormat) + @"' AS DATE)
                                               " + @" 
                                              " + groupByStr + @" 
                                              " + @" 
                                              ORDER BY n." + selectedDateType + @" DESC;";


            MySqlDataAdapter dataAdapter = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet dataSet = new DataSet();
            dataAdapter.Fill(dataSet);

            return dataSet.Tables[0];
        }

        /// <summary>
        /// Lists items under itemparent, matched as a prefix so '12' also matches '123', excluding
        /// type 'c_cont', that no note names in NoteF3 with a NoteDate1 day between from and to.
        /// Items are sorted by name.
        /// </summary>
        public static DataTable getUnRentedNotesReport(string from, string to, string itemparent)
        {
            // The date test sits in the ON clause, not in WHERE: a note outside the range counts
            // as no match, leaving n.noteid NULL and the item listed. Moved to WHERE, it would
            // remove those NULL-extended rows and the report would list nothing.
            MySQLClass.cmd1.CommandText = @"  SELECT it.itemid AS 'C1',it.itemstring AS 'C2' " + "\n" +
                                            @" FROM items AS it " + "\n" +
                                            @" LEFT JOIN notes AS n ON it.itemid = notef3    " + "\n" +
                                            @" AND DATE(notedate1) BETWEEN DATE(@from) AND DATE(@to)" + "\n" +
                                            @" WHERE ISNULL(n.noteid)" + "\n" +
                                            @" AND it.itemparent LIKE CONCAT(@itemparent, '%') AND it.`itemtype` != 'c_cont'" + "\n" +
                                            @" ORDER BY it.itemstring ASC; ";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@from", from);
            MySQLClass.cmd1.Parameters.AddWithValue("@to", to);
            MySQLClass.cmd1.Parameters.AddWithValue("@itemparent", itemparent);

            DataTable dataTable = new DataTable();
            MySqlDataAdapter dataAdapter = new MySqlDataAdapter(MySQLClass.cmd1);
            dataAdapter.Fill(dataTable);

            return dataTable;
        }

        /// <summary>
        /// Parameterless overload: a call with no arguments binds here rather than to the overload
        /// below whose parameters all have defaults, because C# prefers the candidate that needs no
        /// default values filled in. It lists 'A' notes and 'N' notes with a 'True' flag that have
        /// at least one payment line for their account, as columns C1 to C8.
        /// </summary>
        public static DataTable getNotesReport()
        {
            // C4 is the last '█' segment of NoteBody and C5 the second; C7 is the second and C8
            // the first '█' segment of NoteF1. The inner joins to money and moneydet require a
            // payment line, and GROUP BY n.noteid folds the payment lines back into one row per
            // note.
            MySQLClass.cmd1.CommandText = @" SELECT DATE_FORMAT(NoteDate1,'%Y-%m-%d') AS 'C1', IFNULL(acc.accountstring,NoteTitle) AS 'C2',DATE_FORMAT(NoteDate2,'%Y-%m-%d') AS 'C3'," + System.Environment.NewLine +
                                        @" DATE_FORMAT(DATE(SUBSTRING_INDEX(NoteBody,'█',-1)),'%Y-%m-%d') AS 'C4'," + System.Environment.NewLine +
                                        @" IFNULL(DATE(SUBSTRING_INDEX(SUBSTRING_INDEX(NoteBody,'█',2),'█',-1)),'تم') AS 'C5',DATE_FORMAT(NoteDate3,'%Y-%m-%d') AS 'C6'," + System.Environment.NewLine +
                                        @" SUBSTRING_INDEX(SUBSTRING_INDEX(NoteF1,'█',2),'█',-1) AS 'C7',SUBSTRING_INDEX(NoteF1,'█',1) AS 'C8'" + System.Environment.NewLine +
                                        @" FROM notes AS n " +
                                            @" LEFT JOIN accounts AS acc ON acc.accountid = notetitle " + System.Environment.NewLine +
                                            @" JOIN money AS m ON m.fileid = n.noteid " + System.Environment.NewLine +
                                            @" JOIN moneydet AS mdet ON mdet.moneyid = m.moneyid AND theaccountid = acc.accountid " + System.Environment.NewLine +
                                            @" LEFT JOIN items AS it ON it.itemid = notef3 " + System.Environment.NewLine +
                                        @" WHERE NoteF = 'A' " +
                                        @" OR (n.NoteF='N' AND " +
                                            @" (IF(n.NoteF11='True',TRUE,FALSE)  " +
                                            @" OR IF(n.NoteF12='True',TRUE,FALSE) " +
                                            @" OR IF(n.NoteF13='True',TRUE,FALSE))) " + System.Environment.NewLine +
                                        @" GROUP BY n.noteid; ";

            DataTable dataTable = new DataTable();
            MySqlDataAdapter dataAdapter = new MySqlDataAdapter(MySQLClass.cmd1);
            dataAdapter.Fill(dataTable);

            return dataTable;
        }

        /// <summary>
        /// Report of notes by type: 0 when NoteDate1 is today, 1 when the second NoteBody segment
        /// is today, 2 when NoteDate3 lies between from and to, 3 when the last NoteBody segment
        /// lies between them, each for 'A' notes and 'N' notes with a 'True' flag; 4 lists every
        /// note with NoteDate1 in the range. from and to go inside DATE('...') as given, so they
        /// must be text MySQL reads as dates.
        /// </summary>
        public static DataTable getNotesReport(int type = 0, string from = "", string to = "")
        {
            // Remaining amount per note: NoteF4 minus the payments summed over the joined detail
            // lines. Example: NoteF4 '500' with payments 200 and 100 gives 200, as MySQL converts
            // the text to a number.
            string moneyCount = "notef4 - SUM(mdet.moneyneg) ";
            string query = "";
            if (type == 0)
            {
                query = @" (NoteF = 'A' OR (n.NoteF='N' AND " +
                                            " (IF(n.NoteF11='True',TRUE,FALSE) " +
                                            " OR IF(n.NoteF12='True',TRUE,FALSE) " +
                                            " OR IF(n.NoteF13='True',TRUE,FALSE)))) " +
                                        @" AND DATE(notedate1) = DATE(NOW()) ";
            }
            else if (type == 1)
            {
                query = @" (NoteF = 'A' OR (n.NoteF='N' AND " +
                                            " (IF(n.NoteF11='True',TRUE,FALSE) " +
                                            " OR IF(n.NoteF12='True',TRUE,FALSE) " +
                                            " OR IF(n.NoteF13='True',TRUE,FALSE)))) " +
                                        @" AND DATE(SUBSTRING_INDEX(SUBSTRING_INDEX(NoteBody,'█',2),'█',-1)) = DATE(NOW()) ";
            }
            else if (type == 2)
            {
                query = @" (NoteF = 'A' OR (n.NoteF='N' AND " +
                                            " (IF(n.NoteF11='True',TRUE,FALSE) " +
                                            " OR IF(n.NoteF12='True',TRUE,FALSE) " +
                                            " OR IF(n.NoteF13='True',TRUE,FALSE)))) " +
              @" AND DATE(NoteDate3) between DATE('" + from + @"') and DATE('" + to + @"') ";
            }
            else if (type == 3)
            {
                query = @" (NoteF = 'A' OR (n.NoteF='N' AND " +
                                            " (IF(n.NoteF11='True',TRUE,FALSE) " +
                                            " OR IF(n.NoteF12='True',TRUE,FALSE) " +
                                            " OR IF(n.NoteF13='True',TRUE,FALSE)))) " +
                      @" AND DATE(SUBSTRING_INDEX(NoteBody,'█',-1)) between DATE('" + from + @"') and DATE('" + to + @"') ";
            }
            // Type 4 skips the balance wrapper and returns one row per note sorted by item name,
            // with C5 left empty.
            if (type == 4)
            {
                moneyCount = "'-' ";
                query = @$" DATE(notedate1) between DATE('{from}') and DATE('{to}')  ";

                MySQLClass.cmd1.CommandText = @" SELECT IFNULL(acc.accountstring,NoteTitle) AS 'C1',it.itemstring AS 'C2',IF(SUBSTRING_INDEX(n.NoteF1,'█',1) = '',SUBSTRING_INDEX(SUBSTRING_INDEX(n.NoteF1,'█',2),'█',-1),SUBSTRING_INDEX(n.NoteF1,'█',1)) AS 'C3',SUBSTRING_INDEX(NoteBody,'█',1) AS 'C4','' AS 'C5',DATE_FORMAT(NoteDate1,'%Y-%m-%d') AS 'C6',DATE_FORMAT(NoteDate2,'%Y-%m-%d') AS 'C7' " + System.Environment.NewLine +
                                        " FROM notes AS n " + System.Environment.NewLine +
                                        " LEFT JOIN accounts AS acc ON acc.accountid = notetitle " + System.Environment.NewLine +
                                        " LEFT JOIN money AS m ON m.fileid = n.noteid " + System.Environment.NewLine +
                                        " LEFT JOIN moneydet AS mdet ON mdet.moneyid = m.moneyid AND theaccountid = acc.accountid " + System.Environment.NewLine +
                                        " LEFT JOIN items AS it ON it.itemid = notef3   " + System.Environment.NewLine +
                                        " WHERE " + query + " " + System.Environment.NewLine +
                                        " GROUP BY n.noteid" +
                                        " ORDER BY it.itemstring ASC; ";
            }
            else
            {
                // Types 0 to 3: the inner query gives one row per note with its account id, that
                // row is joined to every moneydet line of the account, and C5 becomes the
                // account's total moneypos minus moneyneg per account and note. Example: lines
                // +300, -100 and -50 give 150. Notes whose account has no detail lines, or whose
                // title matches no account, drop out at this join.
                MySQLClass.cmd1.CommandText = "SELECT nt.c1,nt.c2,nt.c3,nt.c4,SUM(m.moneypos) - SUM(m.moneyneg) AS 'C5'" +
                                     " FROM moneydet AS m JOIN(" +
                                                               @" SELECT IFNULL(acc.accountstring,NoteTitle) AS 'C1',it.itemstring AS 'C2',IF(SUBSTRING_INDEX(n.NoteF1,'█',1) = '',SUBSTRING_INDEX(SUBSTRING_INDEX(n.NoteF1,'█',2),'█',-1),SUBSTRING_INDEX(n.NoteF1,'█',1)) AS 'C3',SUBSTRING_INDEX(NoteBody,'█',1) AS 'C4'," + moneyCount + @" AS 'C5',acc.accountid,noteid " + System.Environment.NewLine +
                                             " FROM notes AS n " + System.Environment.NewLine +
                                             " LEFT JOIN accounts AS acc ON acc.accountid = notetitle " + System.Environment.NewLine +
                                             " LEFT JOIN money AS m ON m.fileid = n.noteid " + System.Environment.NewLine +
                                             " LEFT JOIN moneydet AS mdet ON mdet.moneyid = m.moneyid AND theaccountid = acc.accountid " + System.Environment.NewLine +
                                             " LEFT JOIN items AS it ON it.itemid = notef3   " + System.Environment.NewLine +
                                             " WHERE " + query + " " + System.Environment.NewLine +
                                             " GROUP BY n.noteid" +
                                             " ORDER BY it.itemstring ASC" +
                                            ")" +
                                      " AS nt ON m.theaccountid = nt.accountid " +
                                     " GROUP BY nt.accountid,nt.noteid;";

            }


            DataTable dataTable = new DataTable();
            MySqlDataAdapter dataAdapter = new MySqlDataAdapter(MySQLClass.cmd1);
            dataAdapter.Fill(dataTable);

            return dataTable;
        }
        /// <summary>
        /// Same account-balance report as the wrapped form of getNotesReport, but type picks the
        /// status: 0 'A' and 1 'D' with NoteDate1 between from and to, 2 'F', 3 'P' and 4 'C' with
        /// no date limit. Each type also keeps 'N' notes with a 'True' flag in NoteF11 to NoteF13.
        /// </summary>
        public static DataTable getNotesReport5(int type = 0, string from = "", string to = "")
        {
            string moneyCount = "notef4 - SUM(mdet.moneyneg) ";

            string query = "";
            if (type == 0)
            {
                query = $@" (NoteF = 'A' OR (n.NoteF='N' AND " +
                                            " (IF(n.NoteF11='True',TRUE,FALSE) " +
                                            " OR IF(n.NoteF12='True',TRUE,FALSE) " +
                                            " OR IF(n.NoteF13='True',TRUE,FALSE)))) " +
                   $@" AND DATE(notedate1) BETWEEN DATE('{from}') AND DATE('{to}') ";
            }
            else if (type == 1)
            {
                query = $@" (NoteF = 'D' OR (n.NoteF='N' AND " +
                                            " (IF(n.NoteF11='True',TRUE,FALSE) " +
                                            " OR IF(n.NoteF12='True',TRUE,FALSE) " +
                                            " OR IF(n.NoteF13='True',TRUE,FALSE)))) " +
                   $@" AND DATE(notedate1) BETWEEN DATE('{from}') AND DATE('{to}') ";
            }
            else if (type == 2)
            {
                // Types 2 to 4 carry no date condition, so from and to have no effect for them.
                query = @" (NoteF = 'F' OR (n.NoteF='N' AND " +
                                            " (IF(n.NoteF11='True',TRUE,FALSE) " +
                                            " OR IF(n.NoteF12='True',TRUE,FALSE) " +
                                            " OR IF(n.NoteF13='True',TRUE,FALSE)))) ";
            }
            else if (type == 3)
            {
                query = @" (NoteF = 'P' OR (n.NoteF='N' AND " +
                                            " (IF(n.NoteF11='True',TRUE,FALSE) " +
                                            " OR IF(n.NoteF12='True',TRUE,FALSE) " +
                                            " OR IF(n.NoteF13='True',TRUE,FALSE)))) ";
            }
            else if (type == 4)
            {
                query = @" (NoteF = 'C' OR (n.NoteF='N' AND " +
                                            " (IF(n.NoteF11='True',TRUE,FALSE) " +
                                            " OR IF(n.NoteF12='True',TRUE,FALSE) " +
                                            " OR IF(n.NoteF13='True',TRUE,FALSE)))) ";
            }
            MySQLClass.cmd1.CommandText = "SELECT nt.c1,nt.c2,nt.c3,nt.c4,SUM(m.moneypos) - SUM(m.moneyneg) AS 'C5'" +
                                 " FROM moneydet AS m JOIN(" +
                                                           @" SELECT IFNULL(acc.accountstring,NoteTitle) AS 'C1',it.itemstring AS 'C2',IF(SUBSTRING_INDEX(n.NoteF1,'█',1) = '',SUBSTRING_INDEX(SUBSTRING_INDEX(n.NoteF1,'█',2),'█',-1),SUBSTRING_INDEX(n.NoteF1,'█',1)) AS 'C3',SUBSTRING_INDEX(NoteBody,'█',1) AS 'C4'," + moneyCount + @" AS 'C5',acc.accountid,noteid " + System.Environment.NewLine +
                                         " FROM notes AS n " + System.Environment.NewLine +
                                         " LEFT JOIN accounts AS acc ON acc.accountid = notetitle " + System.Environment.NewLine +
                                         " LEFT JOIN money AS m ON m.fileid = n.noteid " + System.Environment.NewLine +
                                         " LEFT JOIN moneydet AS mdet ON mdet.moneyid = m.moneyid AND theaccountid = acc.accountid " + System.Environment.NewLine +
                                         " LEFT JOIN items AS it ON it.itemid = notef3   " + System.Environment.NewLine +
                                         " WHERE " + query + " " + System.Environment.NewLine +
                                         " GROUP BY n.noteid" +
                                         " ORDER BY it.itemstring ASC" +
                                        ")" +
                                  " AS nt ON m.theaccountid = nt.accountid " +
                                 " GROUP BY nt.accountid,nt.noteid;";

            DataTable dataTable = new DataTable();
            MySqlDataAdapter dataAdapter = new MySqlDataAdapter(MySQLClass.cmd1);
            dataAdapter.Fill(dataTable);

            return dataTable;
        }

        /// <summary>
        /// Lists the payment lines of one note for one account: nonzero moneyneg, detail type other
        /// than 'Closed', ordered by money record, date and line id. CONCAT(x, '') turns each value
        /// into text so every column of the table is a string.
        /// </summary>
        public static DataTable getMoneyNotes(string Id, string AccId)
        {
            MySQLClass.cmd1.CommandText = @" SELECT CONCAT(m.moneyid,'') as 'moneyId',CONCAT(m.moneydate,'') AS 'التاريخ',CONCAT(mdet.moneyneg,'') AS 'الدفعة',CONCAT(mdet.detid,'') AS 'detid' " +
                " FROM notes AS n JOIN money AS m ON m.fileid = n.noteid " +
                " JOIN moneydet AS mdet ON mdet.moneyid = m.moneyid " +
                                        " WHERE n.noteid = @Id AND mdet.moneyneg !=0 AND theaccountid = @AccId " +
                                        " AND mdet.moneydettype != 'Closed' " +
                                        " ORDER BY m.moneyid ASC,m.moneydate,mdet.detid; ";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@Id", Id);
            MySQLClass.cmd1.Parameters.AddWithValue("@AccId", AccId);
            DataTable dataTable = new DataTable();
            MySqlDataAdapter dataAdapter = new MySqlDataAdapter(MySQLClass.cmd1);
            dataAdapter.Fill(dataTable);

            return dataTable;
        }

        /// <summary>
        /// Groups payment lines by note id: each entry holds one string array per line with eight
        /// values, namely note id, account id, manual id, account name, a fixed label, money date,
        /// amount and an empty string. NoteAccId is placed inside WHERE ( ) as raw SQL, so the
        /// caller passes a complete condition on the aliases n, m, mdet or acc. Errors are
        /// swallowed and the groups read so far are returned.
        /// </summary>
        public static Dictionary<string, List<string[]>> getNotesDof3a(string NoteAccId)
        {
            Dictionary<string, List<string[]>> queryResult = new Dictionary<string, List<string[]>>();
            MySQLClass.cmd1.CommandText = @"  SELECT CONCAT(n.noteid,''),acc.accountid,n.NoteManualId,acc.accountstring,'دفعة من الحساب',DATE_FORMAT(m.moneydate,'%Y-%m-%d'),CONCAT(mdet.moneyneg,'') AS 'الدفعة',''" +
                " FROM notes AS n JOIN money AS m ON m.fileid = n.noteid " +
                @" JOIN moneydet AS mdet ON mdet.moneyid = m.moneyid " +
                                        " JOIN accounts AS acc ON acc.accountid = mdet.theaccountid " +
                                        " WHERE (" + NoteAccId + ") AND mdet.moneyneg != 0 " +
                                        " AND mdet.moneydettype != 'Closed' " +
                                        " ORDER BY n.noteid,m.moneyid ASC,m.moneydate,mdet.detid; ";

            MySqlDataReader datareader = null;
            try
            {
                datareader = MySQLClass.cmd1.ExecuteReader();
                string noteId = "";
                while (datareader.Read())
                {
                    noteId = datareader.GetValue<string>(0);
                    // ORDER BY n.noteid keeps each note's lines together and in payment order; a
                    // key is created the first time its id appears.
                    if (!queryResult.ContainsKey(noteId))
                        queryResult.Add(noteId, new List<string[]>());

                    var row = new List<string>();

                    // FieldCount is 8 for this query, so each array has eight entries in SELECT
                    // order.
                    for (int i = 0; i < datareader.FieldCount; i++)
                    {
                        row.Add(datareader.GetValue<string>(i));
                    }
                    queryResult[noteId].Add(row.ToArray());

                }
            }
            catch { }
            finally
            {
                if (datareader != null)
                    datareader.Close();
            }
            return queryResult;
        }
        /// <summary>
        /// Same grouping and filters as getNotesDof3a, keeping only the amount text of each payment
        /// line per note id; NoteAccId is again a raw SQL condition.
        /// </summary>
        public static Dictionary<string, List<string>> getMoneyNotesAll(string NoteAccId)
        {
            Dictionary<string, List<string>> queryResult = new Dictionary<string, List<string>>();
            MySQLClass.cmd1.CommandText = @" SELECT n.noteid,CONCAT(mdet.moneyneg,'') AS 'الدفعة' " +
                                        @" FROM notes AS n JOIN money AS m ON m.fileid = n.noteid " +
                                        @" JOIN moneydet AS mdet ON mdet.moneyid = m.moneyid " +
                                        @" JOIN accounts AS acc ON acc.accountid = mdet.theaccountid " +
                                        @" WHERE (" + NoteAccId + ") AND mdet.moneyneg != 0 " +
                                         " AND mdet.moneydettype != 'Closed' " +
                                        @" ORDER BY n.noteid,m.moneyid ASC,m.moneydate,mdet.detid; ";

            MySqlDataReader datareader = null;
            try
            {
                datareader = MySQLClass.cmd1.ExecuteReader();
                string noteId = "";
                while (datareader.Read())
                {
                    noteId = datareader.GetValue<string>(0);
                    if (!queryResult.ContainsKey(noteId))
                        queryResult.Add(noteId, new List<string>());
                    queryResult[noteId].Add(datareader.GetValue<string>(1));
                }
            }
            catch { }
            finally
            {
                if (datareader != null)
                    datareader.Close();
            }
            return queryResult;
        }

        /// <summary>
        /// Returns true when another note (NoteId other than noteId) with NoteF3 equal to suitId
        /// and NoteF8 'True' has a NoteDate2 on or after the day of date. The default -1 excludes
        /// only a row whose id is -1. Query errors return false, the same as no match.
        /// </summary>
        public static bool thereBeforeFirst(string suitId, DateTime date, long noteId = -1)
        {
            MySQLClass.cmd1.CommandText = " SELECT count(noteid) " +
                                        $" FROM notes " +
                                        " WHERE NoteF3 = @suitId AND NoteF8='True' " +
                                        @" AND CAST(NoteDate2 AS DATE)>= CAST('" + date.ToString(GARDETIA.Global.HelperVars.DateOnlyFormat) + @"' AS DATE) " +
                                        $" AND noteId<> {noteId}" + ";";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@suitId", suitId);

            MySqlDataReader reader = null;
            try
            {
                reader = MySQLClass.cmd1.ExecuteReader();
                if (reader.Read())
                {
                    return reader.GetInt32(0) > 0;
                }
                return false;
            }
            catch { }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
            return false;
        }


        /// <summary>
        /// Returns true when another note not marked 'N' or 'C' uses suitId in NoteF3 or NoteF9 and
        /// its NoteDate2 to NoteDate3 day range, inclusive, contains returndate or Weddingdate.
        /// Example: with NoteDate2 on the 10th and NoteDate3 on the 14th, a Weddingdate on the 14th
        /// counts and one on the 15th does not, unless returndate lands inside. Errors return
        /// false.
        /// </summary>
        public static bool Before1After2(string suitId, DateTime returndate, DateTime Weddingdate, long noteId = -1)
        {
            MySQLClass.cmd1.CommandText = @"SELECT count(noteid) FROM notes WHERE (NoteF3=@suitId OR NoteF9=@suitId) AND NoteF != 'N' AND NoteF != 'C' " +
                $@"  AND ( DATE('" + returndate.ToString(GARDETIA.Global.HelperVars.DateOnlyFormat) + "') BETWEEN DATE(NoteDate2) AND DATE(NoteDate3) " +
                @"  OR DATE('" + Weddingdate.ToString(GARDETIA.Global.HelperVars.DateOnlyFormat) + "') BETWEEN DATE(NoteDate2) AND DATE(NoteDate3)) " +
                $@" AND noteId<> {noteId}" + ";";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@suitId", suitId);

            MySqlDataReader reader = null;
            try
            {
                reader = MySQLClass.cmd1.ExecuteReader();
                if (reader.Read())
                {
                    return reader.GetInt32(0) > 0;
                }
                return false;
            }
            catch { }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
            return false;
        }
        /// <summary>
        /// Returns true when another note not marked 'N' or 'C' uses suitId in NoteF3 or NoteF9 and
        /// has a NoteDate2 within numdayrestrect days of date. With the default 1 and a NoteDate2
        /// on the 10th, dates from the 9th to the 11th count and the 12th does not. Errors return
        /// false.
        /// </summary>
        public static bool Before1After1(string suitId, DateTime date, long noteId = -1, int numdayrestrect = 1)
        {
            // ADDDATE with a negative day count subtracts days, giving the lower end of the
            // window.
            MySQLClass.cmd1.CommandText = " SELECT count(noteid) " +
                                        $" FROM notes " +
                                        " WHERE (NoteF3=@suitId OR NoteF9=@suitId) AND (NoteF != 'N' AND NoteF != 'C') " +
                                        @" AND DATE('" + date.ToString(GARDETIA.Global.HelperVars.DateOnlyFormat) + @"') " +
                                        @" BETWEEN ADDDATE(DATE(NoteDate2),-" + numdayrestrect + @") AND ADDDATE(DATE(NoteDate2)," + numdayrestrect + @")" +
                                        $" AND noteId<> {noteId}" + ";";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@suitId", suitId);

            MySqlDataReader reader = null;
            try
            {
                reader = MySQLClass.cmd1.ExecuteReader();
                if (reader.Read())
                {
                    return reader.GetInt32(0) > 0;
                }
                return false;
            }
            catch { }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
            return false;
        }

        /// <summary>
        /// Loads every note with NoteF 'Y' and fills twelve properties by column name, so these
        /// reads do not depend on the table's column order; the other properties keep their
        /// defaults.
        /// </summary>
        public static List<Notes> allNotesList()
        {
            List<Notes> returnedList = new List<Notes>();
            MySQLClass.cmd1.CommandText = @"SELECT * FROM  notes Where NoteF = 'Y';";


            MySqlDataReader dataReader = MySQLClass.cmd1.ExecuteReader();

            while (dataReader.Read())
            {

                Notes note = new Notes();
                note.NoteBody = dataReader.GetValue<string>(dataReader.GetOrdinal("NoteBody"));
                note.NoteDate1 = dataReader.GetDateTime(dataReader.GetOrdinal("NoteDate1"));
                note.NoteDate2 = dataReader.GetDateTime(dataReader.GetOrdinal("NoteDate2"));
                note.NoteDate3 = dataReader.GetDateTime(dataReader.GetOrdinal("NoteDate3"));
                note.NoteType = dataReader.GetValue<string>(dataReader.GetOrdinal("NoteType"));
                note.NoteId = dataReader.GetInt64(dataReader.GetOrdinal("NoteId"));
                note.NoteAccountId = dataReader.GetValue<string>(dataReader.GetOrdinal("NoteAccountId"));
                note.NoteTitle = dataReader.GetValue<string>(dataReader.GetOrdinal("NoteTitle"));
                note.NoteRoomId = dataReader.GetInt32(dataReader.GetOrdinal("NoteRoomId"));
                note.NoteF1 = dataReader.GetValue<string>(dataReader.GetOrdinal("NoteF1"));
                note.NoteCategory = dataReader.GetChar(dataReader.GetOrdinal("NoteCategory"));
                note.NoteUsers = dataReader.GetValue<string>(dataReader.GetOrdinal("NoteUsers"));

                returnedList.Add(note);
            }
            dataReader.Close();

            return returnedList;
        }

        /// <summary>
        /// Returns, as text, one more than the number of notes whose column notef plus Fieldid
        /// (default '3', so notef3) equals SuitId. Example: four matching notes give '5'. Fieldid
        /// is spliced into the column name, so it must be a suffix of an existing column. A
        /// MySqlException returns an empty string.
        /// </summary>
        public static string getCounts(string SuitId, string Fieldid = "3")
        {
            string returnString = "";
            try
            {
                MySQLClass.cmd1.CommandText = @"SELECT COUNT(NoteId)+1 FROM notes WHERE notef" + Fieldid + " = @SuitId";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@SuitId", SuitId);

                MySqlDataReader dataReader = MySQLClass.cmd1.ExecuteReader();
                if (dataReader.Read())
                {
                    returnString = dataReader.GetValue<string>(0);
                }
                dataReader.Close();
                return returnString;
            }
            catch (MySqlException) { }
            return "";
        }

        /// <summary>
        /// Sets NoteF to 'Y' for this NoteId; allNotesList and GetMemos select rows with that
        /// status. Any exception returns false.
        /// </summary>
        public bool deActivateN()
        {
            try
            {
                MySQLClass.cmd1.CommandText = @"UPDATE notes SET NoteF = 'Y' WHERE NoteId = " + NoteId.ToString() + @";";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Lists memos with category 'A' and NoteF 'Y', sorted by NoteDate1 then priority. User id
        /// '1' sees all of them; any other id sees memos whose NoteUsers equals that id or '*'.
        /// </summary>
        public DataTable GetMemos(string usrID)
        {
            DataSet dataSet = null;
            string rightUserString;
            if (usrID.Equals("1"))
            {
                rightUserString = "  ";
            }
            else
            {
                rightUserString = "( NoteUsers = " + usrID + " OR NoteUsers = '*') AND ";
            }

            MySQLClass.cmd1.CommandText = @" SELECT  NoteId 'رمز الوقت', NoteTitle As 'العنوان' , NotePriority As 'الأولوية' , NoteRepetition AS 'التكرار كل' , NoteType AS 'نوع المذكرة'  , DATE_FORMAT(NoteDate2,'%Y-%m-%d') AS 'تاريخ التذكير' , DATE_FORMAT(NoteDate3, '%I:%i %p') AS 'وقت التذكير' FROM notes LEFT JOIN accounts AS Account ON NoteAccountId = Account.AccountId LEFT JOIN users AS USER ON NoteUsers=USER.UserId Where " + rightUserString + @" NoteCategory = 'A' AND NoteF = 'Y'  ORDER BY NoteDate1 ASC, NotePriority ASC;";

            MySqlDataAdapter dataAdapter = new MySqlDataAdapter(MySQLClass.cmd1);
            dataSet = new DataSet();
            dataAdapter.Fill(dataSet);

            return dataSet.Tables[0];
        }

        /// <summary>
        /// Lists id, title, day of NoteDate1 and type of every note whose NoteAccountId equals
        /// AccountId, with no status filter.
        /// </summary>
        public static DataTable getAccountMemos(string AccountId)
        {
            MySQLClass.cmd1.CommandText = @"SELECT NoteId AS Id, NoteTitle As 'العنوان' ,  Date(NoteDate1) As 'التاريخ' , NoteType As 'نوع الملاحظة' FROM notes Where NoteAccountId = @AccountId ;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@AccountId", AccountId);

            MySqlDataAdapter dataAdapter = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet dataSet = new DataSet();
            dataAdapter.Fill(dataSet);

            return dataSet.Tables[0];
        }

        /// <summary>
        /// Lists category 'M' memos whose title or body contains dumWord, narrowed by the four
        /// check flags and by user as in GetMemos. isCurr_cb takes priority, then isBt2Dates_cb,
        /// then the isNext_cb cases; isDeleted_cb decides whether 'N' rows are included. With
        /// isCurr_cb, isBt2Dates_cb and isNext_cb all clear and isDeleted_cb clear too, the query
        /// asks for NoteID = 0 instead of a search.
        /// </summary>
        public DataTable getConditionedMemos(DateTime d1, DateTime d2, string dumWord, bool isCurr_cb, bool isNext_cb, bool isDeleted_cb, bool isBt2Dates_cb, string userId)
        {
            string rightUserString = " ";
            if (userId.Equals("1"))
            {
                rightUserString = "  ";
            }
            else
            {
                rightUserString = "( NoteUsers = @userId OR NoteUsers = '*') AND ";
            }

            // CONCAT wraps the bound word in '%' on the server, so the search text stays a
            // parameter; an empty dumWord matches every row whose title or body is not NULL.
            string name_body = " ( NoteTitle Like CONCAT('%', @dumWord, '%') OR NoteBody Like CONCAT('%', @dumWord, '%') )";
            // Labels NotePriority 0 to 3; every other value, NULL included, falls to ELSE.
            string priorityString = " CASE NotePriority " +
                                    " WHEN '0' THEN 'عالية جدا' " +
                                    " WHEN '1' THEN 'عالية' " +
                                    " WHEN '2' THEN 'متوسطة' " +
                                    " WHEN '3' THEN 'منخفضة' " +
                                    " ELSE 'منخفضة جدا' " +
                                    " END ";
            string selectString = " SELECT  NoteId 'رمز الوقت', NoteTitle As 'العنوان' , " + priorityString + @" As 'الأولوية' ,  NoteType AS 'نوع الملاحظة' , DATE_FORMAT(NoteDate1,'%Y-%m-%d') AS 'التاريخ'  , IF(NoteUsers  = '*','جميع الموظفين',users.UserString) AS 'الموظف/ين'  , NoteChecked As 'الاتمام' , NoteF AS 'الحالة'  FROM notes LEFT JOIN accounts AS Account ON NoteAccountId = Account.AccountId LEFT JOIN users ON NoteUsers=users.UserId Where NoteCategory = 'M' AND " + rightUserString;

            if (isCurr_cb)
            {
                // Current view: next and deleted shows all matches; next alone drops 'N' rows;
                // deleted alone keeps 'N' rows plus rows dated today or earlier; neither keeps
                // non-'N' rows dated today or earlier. Today comes from HelperVars.NowDate.
                if (isNext_cb & isDeleted_cb)
                    MySQLClass.cmd1.CommandText = selectString + name_body + @" order by NoteDate1 ASC, NotePriority ASC limit 5000";
                else if (isNext_cb && !isDeleted_cb)
                    MySQLClass.cmd1.CommandText = selectString + name_body + @" AND NoteF != 'N' order by NoteDate1 limit 5000";
                else if (!isNext_cb & isDeleted_cb)
                    MySQLClass.cmd1.CommandText = selectString + name_body + @" AND ( NoteF = 'N' OR Date(NoteDate1) <= '" + GARDETIA.Global.HelperVars.NowDate.ToString("yyyy-MM-dd") + @"' ) order by NoteDate1 ASC, NotePriority ASC   limit 5000";
                else if (!isNext_cb && !isDeleted_cb)
                    MySQLClass.cmd1.CommandText = selectString + name_body + @" AND NoteF != 'N' AND DATE(NoteDate1) <= '" + GARDETIA.Global.HelperVars.NowDate.ToString("yyyy-MM-dd") + @"'  order by NoteDate1 ASC, NotePriority ASC limit 5000";
            }
            else if (isBt2Dates_cb & isDeleted_cb)
                MySQLClass.cmd1.CommandText = selectString + name_body + @" AND ( Date(NoteDate1) >= '" + d1.ToString("yyyy-MM-dd") + @"' and Date(NoteDate1) <= '" + d2.ToString("yyyy-MM-dd") + @"' ) ";
            else if (isBt2Dates_cb && !isDeleted_cb)
                MySQLClass.cmd1.CommandText = selectString + name_body + @" AND ( NoteF!='N' and Date(NoteDate1) >= '" + d1.ToString("yyyy-MM-dd") + @"' and Date(NoteDate1) <= '" + d2.ToString("yyyy-MM-dd") + @"' ) ";
            else if (isNext_cb & isDeleted_cb)
                MySQLClass.cmd1.CommandText = selectString + name_body + @" AND (NoteDate1 > '" + GARDETIA.Global.HelperVars.NowDate.ToString("yyyy-MM-dd") + "' Or NoteF = 'N') order by NoteDate1 ASC, NotePriority ASC  limit 5000";
            else if (isNext_cb && !isDeleted_cb)
                MySQLClass.cmd1.CommandText = selectString + name_body + @" AND ( NoteF != 'N' and NoteDate1 > '" + GARDETIA.Global.HelperVars.NowDate.ToString("yyyy-MM-dd") + @"' ) order by NoteDate1 ASC, NotePriority ASC limit 5000";
            else if (!isNext_cb & isDeleted_cb)
                MySQLClass.cmd1.CommandText = selectString + name_body + @" AND  NoteF = 'N' order by NoteDate1 ASC, NotePriority ASC limit 5000";
            else if (!isNext_cb && !isDeleted_cb)
                MySQLClass.cmd1.CommandText = selectString + "  NoteID = 0";

            // Parameters are bound after the text is chosen; @userId is added even for the admin
            // text, which does not reference it.
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@dumWord", dumWord.ToString());
            MySQLClass.cmd1.Parameters.AddWithValue("@userId", userId);

            MySqlDataAdapter dataAdapter = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet dataSet = new DataSet();
            dataAdapter.Fill(dataSet);

            return dataSet.Tables[0];
        }

        /// <summary>
        /// Deletes every note whose NoteRefId equals refId, the same grouping updateAll writes to.
        /// Exceptions reach the caller.
        /// </summary>
        public static void removeDueUpdate(string refId)
        {
            MySQLClass.cmd1.CommandText = "DELETE FROM notes WHERE ( NoteRefId=@refId );";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@refId", refId);
            MySQLClass.cmd1.ExecuteNonQuery();
        }

        /// <summary>
        /// Lists category 'T' notes joined to the assigned user, sorted by NoteDate1 then NoteF2.
        /// isAdmin '1' shows every user's tasks; any other value shows that user's tasks and those
        /// of user 3. prevCheck 'Yes' includes past dates; otherwise only dates from today on are
        /// listed. Both parameters are reused to hold the SQL fragment they select.
        /// </summary>
        public DataTable GetTask(string isAdmin, string prevCheck)
        {
            DataSet dataSet = null;

            if (isAdmin.Equals("1"))
            {
                isAdmin = " ";
            }
            else
            {
                isAdmin = " AND ( User.UserId = " + isAdmin + " OR User.UserId = 3) ";
            }

            if (prevCheck.Equals("Yes"))
            {
                prevCheck = "";
            }
            else
            {
                prevCheck = " AND DATE(NoteDate1) >= DATE(NOW()) ";
            }

            MySQLClass.cmd1.CommandText = @" SELECT  NoteId 'رمز الوقت', NoteTitle As 'العنوان'   , DATE_FORMAT(NoteDate1,'%Y-%m-%d') AS 'موعد التذكير' , NoteF3 As 'التكرار' , NoteF1 AS 'الأولوية',  User.UserString AS 'المكلف' FROM notes JOIN users AS User ON NoteUsers = User.UserId  Where NoteCategory = 'T' " + isAdmin + prevCheck + @" ORDER BY NoteDate1 ASC, NoteF2 ASC ;";

            MySqlDataAdapter dataAdapter = new MySqlDataAdapter(MySQLClass.cmd1);
            dataSet = new DataSet();
            dataAdapter.Fill(dataSet);

            return dataSet.Tables[0];
        }

        /// <summary>
        /// Searches notes joined to their account within the NoteDate1 day range. Each
        /// space-separated word must appear in the title, or each must appear in the body; an empty
        /// SearchString skips the text test. A nonblank AccId also limits the notes to that
        /// account.
        /// </summary>
        public static DataTable AllNotes(string AccId, string SearchString, string from, string to)
        {
            string counNameWhere = "";
            string counAccountNameWhere = "";

            string Name = "n.NoteTitle";
            string Note = "n.NoteBody";

            // Splitting on single spaces yields empty entries for doubled spaces; they are
            // skipped, but i still advances, so 'a  b' binds @word0 and @word2.
            string[] words = SearchString.Split(' ');

            MySQLClass.cmd1.Parameters.Clear();
            for (int i = 0; i < words.Length; i++)
            {
                if (!words[i].Equals(""))
                {
                    // Both clauses reuse the same @word parameter, one against NoteTitle and one
                    // against NoteBody.
                    counNameWhere = counNameWhere + " " + Name + " like CONCAT('%', @word" + i + ", '%') and ";
                    counAccountNameWhere = counAccountNameWhere + " " + Note + " like CONCAT('%', @word" + i + ", '%') and ";
                    MySQLClass.cmd1.Parameters.AddWithValue("@word" + i, words[i]);
                }
            }
            MySQLClass.cmd1.Parameters.AddWithValue("@from", from);
            MySQLClass.cmd1.Parameters.AddWithValue("@to", to);
            MySQLClass.cmd1.Parameters.AddWithValue("@AccId", AccId);

            if (!counNameWhere.Equals(""))
            {
                // Cuts the last four characters, 'and ', from the trailing ' and ', leaving a
                // closing parenthesis followed by a space.
                counNameWhere = counNameWhere.Substring(0, counNameWhere.Length - 4);
                counAccountNameWhere = counAccountNameWhere.Substring(0, counAccountNameWhere.Length - 4);

                // Words in the title are ANDed together, then ORed with the body test: 'red dress'
                // matches a title containing both words or a body containing both, not one word in
                // each.
                MySQLClass.cmd1.CommandText = @"SELECT NoteTitle AS 'العنوان',ac.AccountString AS 'اسم الحساب',DATE_FORMAT(NoteDate1,'%Y-%m-%d') AS 'التاريخ',TIME(NOTEDATE1) AS 'الوقت',NoteBody AS 'النص' " +
                    " FROM notes AS n JOIN accounts AS ac ON n.NoteAccountId = ac.AccountId " +
                    " WHERE DATE(NoteDate1) BETWEEN DATE(@from) AND DATE(@to) " +
                    " AND (" + counNameWhere + @" OR " + counAccountNameWhere + @" ) " + (String.IsNullOrWhiteSpace(AccId) ? "" : " AND n.NoteAccountId = @AccId ");
            }
            else
            {
                MySQLClass.cmd1.CommandText = @"SELECT NoteTitle AS 'العنوان',ac.AccountString AS 'اسم الحساب',DATE_FORMAT(NoteDate1,'%Y-%m-%d') AS 'التاريخ',TIME(NOTEDATE1) AS 'الوقت',NoteBody AS 'النص' " +
                    " FROM notes AS n JOIN accounts AS ac ON n.NoteAccountId = ac.AccountId " +
                    " WHERE DATE(NoteDate1) BETWEEN DATE(@from) AND DATE(@to) " + (String.IsNullOrWhiteSpace(AccId) ? "" : " AND n.NoteAccountId = @AccId ");
            }

            MySqlDataAdapter dataAdapter = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet dataSet = new DataSet();
            dataAdapter.Fill(dataSet);

            return dataSet.Tables[0];
        }

        /// <summary>
        /// Lists notes with NoteDate1 between from and to whose title is an account id and whose
        /// NoteF3 is an item id, with a fixed label, NoteF4 and the item name, newest NoteDate2
        /// first. The inner joins drop notes that match no account or no item.
        /// </summary>
        public static DataTable AllNotesMoney(string from, string to)
        {
            MySQLClass.cmd1.CommandText = @$"
                    SELECT CONCAT(n.noteid,'') AS 'noteid',acc.accountid,n.NoteManualId AS 'C1',
                    IFNULL(acc.accountstring,n.NoteTitle) AS 'C2', 
                    'عقد ايجار' AS 'C3', 
                    DATE_FORMAT(n.NoteDate1,'%Y-%m-%d') AS 'C4',
                    n.NoteF4 AS 'C5',
                    IFNULL(it.itemstring,n.NoteF3) AS 'C6'

                    FROM accounts AS acc 
                    JOIN notes AS n ON acc.accountid = n.notetitle  
                    JOIN items AS it ON it.itemid = n.notef3 

                    WHERE DATE(n.NoteDate1) BETWEEN DATE(@from) AND DATE(@to)

                    ORDER BY n.NoteDate2 DESC;
                ";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@from", from);
            MySQLClass.cmd1.Parameters.AddWithValue("@to", to);

            MySqlDataAdapter dataAdapter = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet dataSet = new DataSet();
            dataAdapter.Fill(dataSet);

            return dataSet.Tables[0];
        }


        /// <summary>
        /// Lists appointments between from and to, newest day first: NoteF1 joins to a resource,
        /// NoteF2 to a user and NoteAccountId to an account, so notes missing any of the three drop
        /// out. Nonblank RoomId and UserId narrow the list; both parameters are bound either way.
        /// </summary>
        public static DataTable AllAppointments(string RoomId, string UserId, string from, string to)
        {
            // The weekday column maps the English name from %W to an Arabic label, with the final
            // branch covering any value not tested. The range column splits NoteF5 on ',': for
            // 'a-b,c-d' the first part 'a-b' gives 'b' after its last '-', the last part 'c-d'
            // gives 'c' before its first '-', and the result is 'b-c'.
            MySQLClass.cmd1.CommandText = @"SELECT n.noteid AS 'الرقم',ac.AccountString as 'اسم الحساب',u.UserString AS 'الموعد مع',res.ResourceString AS 'المكان',DATE_FORMAT(n.NoteDate1,'%Y-%m-%d') AS 'التاريخ',IF(DATE_FORMAT(n.NoteDate1, '%W') = 'Saturday','السبت',IF(DATE_FORMAT(n.NoteDate1, '%W') = 'Sunday','الأحد',IF(DATE_FORMAT(n.NoteDate1, '%W') = 'Monday','الإثنين',IF(DATE_FORMAT(n.NoteDate1, '%W') = 'Tuesday','الثلاثاء',IF(DATE_FORMAT(n.NoteDate1, '%W') = 'Wednesday','الأربعاء',IF(DATE_FORMAT(n.NoteDate1, '%W') = 'Thursday','الخميس','الجمعة')))))) AS 'اليوم',CONCAT(SUBSTRING_INDEX(SUBSTRING_INDEX(n.NoteF5,',',1),'-',-1),'-',SUBSTRING_INDEX(SUBSTRING_INDEX(n.NoteF5,',',-1),'-',1)) AS 'من إلى', " + System.Environment.NewLine +
                                        @" n.NoteF6 AS 'رقم الهاتف',n.NoteF7 AS 'رقم الملف',u.UserString as 'اسم الدكتور',res.resourceString as 'الغرفة' " + System.Environment.NewLine +
                                        @" FROM notes AS n JOIN resources AS res ON res.ResourceId = n.NoteF1 " + System.Environment.NewLine +
                                        @" JOIN users AS u ON u.UserId = n.NoteF2 " + System.Environment.NewLine +
                                        @" JOIN accounts as ac ON ac.AccountId = n.noteAccountid " + System.Environment.NewLine +
                                        @" WHERE DATE(n.NoteDate1) BETWEEN DATE(@from) AND DATE(@to) " + System.Environment.NewLine +
                                        (String.IsNullOrWhiteSpace(RoomId) ? "" : " AND n.NoteF1 = @RoomId ") + System.Environment.NewLine +
                                        (String.IsNullOrWhiteSpace(UserId) ? "" : " AND n.NoteF2 = @UserId ") + System.Environment.NewLine +
                                        " ORDER BY DATE(n.NoteDate1) DESC;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@from", from);
            MySQLClass.cmd1.Parameters.AddWithValue("@to", to);
            MySQLClass.cmd1.Parameters.AddWithValue("@RoomId", RoomId);
            MySQLClass.cmd1.Parameters.AddWithValue("@UserId", UserId);

            MySqlDataAdapter dataAdapter = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet dataSet = new DataSet();
            dataAdapter.Fill(dataSet);

            return dataSet.Tables[0];
        }

        /// <summary>
        /// Deletes the row with this key outright; exceptions reach the caller.
        /// </summary>
        public static void removeNote(long NoteId)
        {
            MySQLClass.cmd1.CommandText = "DELETE FROM notes WHERE NoteId=" + NoteId.ToString() + ";";
            MySQLClass.cmd1.ExecuteNonQuery();
        }

        /// <summary>
        /// Moves every note of the current NoteAccountId, not only this one, to AccountID, then
        /// updates this object. On a MySqlException the object is left unchanged and false is
        /// returned.
        /// </summary>
        public bool UpdateAccountId(string AccountID)
        {
            try
            {
                MySQLClass.cmd1.CommandText = "UPDATE notes SET NoteAccountId = @AccountID WHERE NoteAccountId = @CurrentAccountId;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@AccountID", AccountID);
                MySQLClass.cmd1.Parameters.AddWithValue("@CurrentAccountId", this.NoteAccountId);
                MySQLClass.cmd1.ExecuteNonQuery();
                // Set only after the statement succeeded, so the object keeps the old id if the
                // update throws.
                this.NoteAccountId = AccountID;
                return true;
            }
            catch (MySqlException) { }
            return false;
        }

        /// <summary>
        /// Counts notes of any category whose NoteDate1 falls on the server's current day and
        /// returns the count as text.
        /// </summary>
        public static string getAppointmentCount()
        {
            string returnString = "";

            MySQLClass.cmd1.CommandText = " SELECT COUNT(n.noteid) FROM notes AS n " +
                                        $" WHERE DATE(n.NoteDate1) = DATE(NOW()); ";
            MySQLClass.cmd1.Parameters.Clear();

            MySqlDataReader dataReader = MySQLClass.cmd1.ExecuteReader();
            if (dataReader.Read())
            {
                returnString = dataReader.GetValue<string>(0);
            }
            dataReader.Close();

            return returnString;
        }


        /// <summary>
        /// True when any note has AccountID in NoteAccountId or in NoteTitle. SELECT EXISTS returns
        /// exactly one row holding 0 or 1, so HasRows is true after a successful query and the
        /// count test separates the two cases.
        /// </summary>
        public bool CheckExist(string AccountID)
        {

            try
            {
                MySQLClass.cmd1.CommandText = @"SELECT EXISTS(SELECT 1 FROM notes WHERE NoteAccountId = @AccountID OR Notetitle = @AccountID)";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@AccountID", AccountID);

                MySqlDataReader dataReader = MySQLClass.cmd1.ExecuteReader();
                if (dataReader.HasRows)
                {
                    dataReader.Read();
                    int count = dataReader.GetInt32(0);
                    dataReader.Close();
                    if (count == 1)
                        return true;
                    else
                        return false;
                }
            }
            catch (MySqlException) { }
            return false;
        }

        /// <summary>
        /// Same EXISTS check against NoteF3 only, reporting whether any note refers to ItemId.
        /// </summary>
        public static bool CheckExistItemId(string ItemId)
        {
            try
            {
                MySQLClass.cmd1.CommandText = @"SELECT EXISTS(SELECT 1 FROM notes WHERE NoteF3 = @ItemId)";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@ItemId", ItemId);

                MySqlDataReader dataReader = MySQLClass.cmd1.ExecuteReader();
                if (dataReader.HasRows)
                {
                    dataReader.Read();
                    int count = dataReader.GetInt32(0);
                    dataReader.Close();
                    if (count == 1)
                        return true;
                    else
                        return false;
                }
            }
            catch (MySqlException) { }
            return false;
        }

        /// <summary>
        /// Runs on MySQLClass.cmd3, leaving cmd1's text and parameters as the caller set them.
        /// Returns true when a note exists with NoteF1 equal to RoomId or NoteF2 equal to UserId,
        /// NoteF3 equal to SysId, NoteDate1 on the same day as date, and NoteF5 containing NAME. A
        /// MySqlException returns false after closing the reader.
        /// </summary>
        public bool CheckAvailableTime(string RoomId, string UserId, string SysId, string date, string NAME)
        {
            MySqlDataReader dataReader = null;


            try
            {
                MySQLClass.cmd3.CommandText = @"SELECT EXISTS(SELECT 1 FROM notes WHERE (NoteF1 = @RoomId OR NoteF2 = @UserId) AND NoteF3 = @SysId AND DATE(NoteDate1) = DATE(@date) AND notef5 LIKE CONCAT('%', @NAME, '%'))";
                MySQLClass.cmd3.Parameters.Clear();
                MySQLClass.cmd3.Parameters.AddWithValue("@RoomId", RoomId);
                MySQLClass.cmd3.Parameters.AddWithValue("@UserId", UserId);
                MySQLClass.cmd3.Parameters.AddWithValue("@SysId", SysId);
                MySQLClass.cmd3.Parameters.AddWithValue("@date", date);
                MySQLClass.cmd3.Parameters.AddWithValue("@NAME", NAME);

                dataReader = MySQLClass.cmd3.ExecuteReader();
                if (dataReader.HasRows)
                {
                    dataReader.Read();
                    int count = dataReader.GetInt32(0);
                    dataReader.Close();
                    if (count == 1)
                        return true;
                    else
                        return false;
                }
            }
            catch (MySqlException)
            {
                if (dataReader != null)
                    dataReader.Close();
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the note with key noteid has exactly this room in NoteF1, user in
        /// NoteF2, SysId in NoteF3 and NoteDate1 value; runs on cmd3 like CheckAvailableTime.
        /// </summary>
        public bool CheckAvailableTimeId(string RoomId, string UserId, string SysId, string date, string noteid = "")
        {
            MySqlDataReader dataReader = null;


            try
            {
                // Unlike CheckAvailableTime, every condition must hold together and NoteDate1 is
                // compared in full, time included, so a different time on the same day does not
                // match.
                MySQLClass.cmd3.CommandText = @"SELECT EXISTS(SELECT 1 FROM notes WHERE " +
                    " NoteId = @noteid " +
                    "AND NoteF1 = @RoomId AND NoteF2 = @UserId " +
                    "AND NoteF3 = @SysId AND NoteDate1 = @date)";
                MySQLClass.cmd3.Parameters.Clear();
                MySQLClass.cmd3.Parameters.AddWithValue("@noteid", noteid);
                MySQLClass.cmd3.Parameters.AddWithValue("@RoomId", RoomId);
                MySQLClass.cmd3.Parameters.AddWithValue("@UserId", UserId);
                MySQLClass.cmd3.Parameters.AddWithValue("@SysId", SysId);
                MySQLClass.cmd3.Parameters.AddWithValue("@date", date);

                dataReader = MySQLClass.cmd3.ExecuteReader();
                if (dataReader.HasRows)
                {
                    dataReader.Read();
                    int count = dataReader.GetInt32(0);
                    dataReader.Close();
                    if (count == 1)
                        return true;
                    else
                        return false;
                }
            }
            catch (MySqlException)
            {
                if (dataReader != null)
                    dataReader.Close();
            }
            return false;
        }

    }
}

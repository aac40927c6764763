/*
 * Maps rows of the participation table to objects and back, and builds report tables for
 * subscriptions and their freeze periods, all through MySQL. Almost every query runs on the shared
 * command MySQLClass.cmd1 by rewriting its CommandText and clearing its Parameters first, so calls
 * must not overlap and a reader opened on it must be closed before the next call; the template
 * loader uses cmd3 instead. Loaders read columns by position from SELECT *, so they depend on the
 * table's column order. Most database errors are caught and turned into a false, null, -1, empty
 * or unchanged result rather than thrown.
 */
namespace GARDETIA.Classes
{
    using GARDETIA.Global;
    using GARDETIA.Classes.Database;
    using MySql.Data.MySqlClient;
    using System;
    using System.Data;

    /// <summary>
    /// Holds one subscription row; a new instance starts with PId 0, both dates at the current time
    /// and no fingerprint until insert or a Retreive method fills it.
    /// </summary>
    public class Participation
    {
        /// <summary>
        /// Database-assigned key; insert sets it from LAST_INSERT_ID and update uses it as its only
        /// row filter.
        /// </summary>
        public long PId { get; set; }
        public int PType { get; set; }
        public string AccountId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int NumVisit { get; set; }
        public double Cost { get; set; }
        /// <summary>
        /// Template bytes sent as a LongBlob; loaders cast with as byte[], so a NULL column comes
        /// back as null.
        /// </summary>
        public byte[] fingerprint { get; set; }
        /// <summary>
        /// Stored and loaded next to the template and returned with it by
        /// retreiveAllTemplatesAndSize.
        /// </summary>
        public int fingersize { get; set; }

        public Participation()
        {
            this.PId = 0;
            this.fingerprint = null;
            this.PType = 0;
            this.AccountId = "";
            this.StartDate = this.EndDate = DateTime.Now;
            this.NumVisit = 0;
            this.Cost = 0;
            this.fingersize = 0;
        }

        /// <summary>
        /// Sends START TRANSACTION, the INSERT and SELECT LAST_INSERT_ID() as one batch so the new
        /// key is read on the same connection in the same call; ExecuteScalar yields the first
        /// value of the only row-returning statement, which becomes PId. Returns true after COMMIT
        /// and false after any exception, with rollback failures ignored.
        /// </summary>
        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "START TRANSACTION;";
                MySQLClass.cmd1.CommandText += "INSERT INTO participation(PType,AccountId,StartDate,EndDate,NumVisit,Cost,fingerprint,fingersize) VALUES ('" + PType.ToString() + "',?AccountId,'" + StartDate.ToString(HelperVars.DateTimeFormat) + "','" + EndDate.ToString(HelperVars.DateTimeFormat) + "','" + NumVisit.ToString() + "','" + Cost.ToString() + "',?fingerprint,'" + fingersize.ToString() + "');";

                // cmd1 is shared, so parameters left from an earlier call are removed before
                // binding the two values this statement uses.
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add("fingerprint", MySqlDbType.LongBlob).Value = fingerprint;
                MySQLClass.cmd1.Parameters.AddWithValue("?AccountId", AccountId);

                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                // If the batch throws here, PId keeps its previous value and the catch block runs
                // the rollback.
                PId = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());

                // COMMIT runs only when the batch succeeded; after a failure the transaction is
                // rolled back on the shared command's connection.
                MySQLClass.cmd1.CommandText = "COMMIT;";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (Exception)
            {
                try
                {
                    MySQLClass.cmd1.CommandText = "ROLLBACK;";
                    MySQLClass.cmd1.ExecuteNonQuery();
                }
                catch (Exception) { }
            }
            return false;
        }

        /// <summary>
        /// Overwrites every column of the row whose key equals PId; returns true whenever the
        /// statement runs, even when no row matched, and false on any exception.
        /// </summary>
        public bool update()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "UPDATE participation SET PType = '" + PType.ToString() + "', AccountId = ?AccountId, StartDate = '" + StartDate.ToString(HelperVars.DateTimeFormat) + "', EndDate = '" + EndDate.ToString(HelperVars.DateTimeFormat) + "', NumVisit ='" + NumVisit.ToString() + "', Cost ='" + Cost.ToString() + "', fingerprint = ?fingerprint,fingersize = '" + fingersize.ToString() + "'  WHERE PId = '" + PId.ToString() + "'; ";

                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add("fingerprint", MySqlDbType.LongBlob).Value = fingerprint;
                MySQLClass.cmd1.Parameters.AddWithValue("?AccountId", AccountId);

                MySQLClass.cmd1.ExecuteNonQuery();

                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Removes in one batch the participation row with key id, the money rows whose fileid
        /// equals id, and every fingerprintvisit row for accid; errors are swallowed, so nothing
        /// tells the caller whether rows were removed.
        /// </summary>
        public static void delete(string id, string accid)
        {
            try
            {
                MySQLClass.cmd1.CommandText = "Delete From participation where pid = ?id;";
                MySQLClass.cmd1.CommandText += "Delete From money where fileid = ?id;";
                MySQLClass.cmd1.CommandText += "Delete From fingerprintvisit where accid = ?accid;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?id", id);
                MySQLClass.cmd1.Parameters.AddWithValue("?accid", accid);
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns a zeroed 1024-byte buffer when str is empty or whitespace.
        /// </summary>
        private byte[] GetBytes1(string str)
        {
            byte[] bytes = new byte[1024];
            if (!str.Trim().Equals(""))
                Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            else
                return bytes;
            return bytes;
        }

        /// <summary>
        /// Returns an empty string for null input; otherwise copies the raw bytes into a
        /// 1024-character buffer, so the result is 1024 characters long with any unfilled tail left
        /// as NUL characters.
        /// </summary>
        private string GetString1(byte[] bytes)
        {
            if (bytes == null)
                return "";
            char[] chars = new char[1024];
            Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
            return new string(chars);
        }

        /// <summary>
        /// Loads the row with the given key into this instance; when no row matches or a
        /// MySqlException occurs, the fields keep their previous values. The parameter hides the
        /// PId property, hence this.PId on assignment.
        /// </summary>
        public void RetreiveParticipant(string PId)
        {
            MySqlDataReader dr = null;
            try
            {
                MySQLClass.cmd1.CommandText = "SELECT * FROM participation WHERE PId = ?PId";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?PId", PId);
                dr = MySQLClass.cmd1.ExecuteReader();
                if (dr.Read())
                {
                    // pos walks the columns in table order PId, PType, AccountId, StartDate,
                    // EndDate, NumVisit, Cost, fingerprint, fingersize; reordering the table's
                    // columns breaks every loader in this class.
                    int pos = 0;
                    this.PId = dr.GetInt64(pos++);
                    PType = dr.GetInt32(pos++);
                    AccountId = dr.GetValue<string>(pos++);
                    StartDate = dr.GetDateTime(pos++);
                    EndDate = dr.GetDateTime(pos++);
                    NumVisit = dr.GetInt32(pos++);
                    Cost = dr.GetDouble(pos++);
                    fingerprint = dr.GetValue(pos++) as byte[];
                    fingersize = dr.GetInt32(pos++);
                }
            }
            catch (MySqlException)
            {
            }
            finally
            {
                // Closing the reader in finally frees the command's connection for the next call
                // even after an error.
                if (dr != null)
                    dr.Close();
            }
        }

        /// <summary>
        /// With lastOne true, ordering by PID descending with LIMIT 1 picks the account's row with
        /// the highest key; with false, the first row the server returns is used. Passing cmd lets
        /// a caller run this on another command, otherwise cmd1 is used.
        /// </summary>
        public void RetreiveParticipantByAccID(string AccID, bool lastOne = true, MySqlCommand cmd = null)
        {
            if (cmd == null)
                cmd = MySQLClass.cmd1;
            MySqlDataReader dr = null;
            try
            {
                cmd.CommandText = "SELECT * FROM participation WHERE AccountId = ?AccID " + (lastOne ? "ORDER BY PID DESC LIMIT 1" : "") + "; ";
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("?AccID", AccID);
                dr = cmd.ExecuteReader();
                if (dr.Read())
                {
                    int pos = 0;
                    this.PId = dr.GetInt64(pos++);
                    PType = dr.GetInt32(pos++);
                    AccountId = dr.GetValue<string>(pos++);
                    StartDate = dr.GetDateTime(pos++);
                    EndDate = dr.GetDateTime(pos++);
                    NumVisit = dr.GetInt32(pos++);
                    Cost = dr.GetDouble(pos++);
                    fingerprint = dr.GetValue(pos++) as byte[];
                    fingersize = dr.GetInt32(pos++);
                }
            }
            catch (MySqlException)
            {
            }
            finally
            {
                if (dr != null)
                    dr.Close();
            }
        }

        /// <summary>
        /// Returns a new object for the first row the server returns for the account, with no
        /// ordering, or null when none exists or a MySqlException occurs.
        /// </summary>
        public static Participation RetreiveParticipantByAccID1(string AccID)
        {
            Participation part = null;
            MySqlDataReader dr = null;
            try
            {
                MySQLClass.cmd1.CommandText = "SELECT * FROM participation WHERE AccountId = ?AccID;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?AccID", AccID);
                dr = MySQLClass.cmd1.ExecuteReader();
                if (dr.Read())
                {
                    part = new Participation();
                    int pos = 0;
                    part.PId = dr.GetInt64(pos++);
                    part.PType = dr.GetInt32(pos++);
                    part.AccountId = dr.GetValue<string>(pos++);
                    part.StartDate = dr.GetDateTime(pos++);
                    part.EndDate = dr.GetDateTime(pos++);
                    part.NumVisit = dr.GetInt32(pos++);
                    part.Cost = dr.GetDouble(pos++);
                    part.fingerprint = dr.GetValue(pos++) as byte[];
                    part.fingersize = dr.GetInt32(pos++);
                }
            }
            catch (MySqlException)
            {
            }
            finally
            {
                if (dr != null)
                    dr.Close();
            }
            return part;
        }

        /// <summary>
        /// Same shape as RetreiveParticipantByAccID1 but picks the row with the latest EndDate, so
        /// a row ending later wins over one with a higher key.
        /// </summary>
        public static Participation LastParticipation(string AccID)
        {
            Participation part = null;
            MySqlDataReader dr = null;
            try
            {
                MySQLClass.cmd1.CommandText = "SELECT * FROM participation WHERE AccountId = ?AccID ORDER BY enddate DESC LIMIT 1;;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?AccID", AccID);
                dr = MySQLClass.cmd1.ExecuteReader();
                if (dr.Read())
                {
                    part = new Participation();
                    int pos = 0;
                    part.PId = dr.GetInt64(pos++);
                    part.PType = dr.GetInt32(pos++);
                    part.AccountId = dr.GetValue<string>(pos++);
                    part.StartDate = dr.GetDateTime(pos++);
                    part.EndDate = dr.GetDateTime(pos++);
                    part.NumVisit = dr.GetInt32(pos++);
                    part.Cost = dr.GetDouble(pos++);
                    part.fingerprint = dr.GetValue(pos++) as byte[];
                    part.fingersize = dr.GetInt32(pos++);
                }
            }
            catch (MySqlException)
            {
            }
            finally
            {
                if (dr != null)
                    dr.Close();
            }
            return part;
        }

        /// <summary>
        /// Returns the PType of the first row found for the account, or -1 when there is none or
        /// the query fails.
        /// </summary>
        public static int RetreiveParticipantTypeByAccID(string AccID)
        {
            MySqlDataReader dr = null;
            int type = -1;
            try
            {
                MySQLClass.cmd1.CommandText = "SELECT PType FROM participation WHERE AccountId = ?AccID";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?AccID", AccID);
                dr = MySQLClass.cmd1.ExecuteReader();
                if (dr.Read())
                {
                    type = dr.GetInt32(0);
                }
            }
            catch (MySqlException)
            {
            }
            finally
            {
                if (dr != null)
                    dr.Close();
            }
            return type;
        }

        /// <summary>
        /// Counts participation rows on cmd3 first to size three parallel arrays, then fills index
        /// i of each from the same joined row, so FingerPrints[i], TemplatesSizes[i] and
        /// AccNames[i] describe one participant. Slots not reached, such as those for
        /// participations with no matching account, stay null or 0. The result packs them as [0]
        /// templates, [1] sizes, [2] account names.
        /// </summary>
        public object[] retreiveAllTemplatesAndSize()
        {
            object[] dr = new object[3];
            int Count = int.Parse(Functions.GetVal("Count(PId)", "participation", "", "", MySQLClass.cmd3));
            byte[][] FingerPrints = new byte[Count][];
            int[] TemplatesSizes = new int[Count];
            string[] AccNames = new string[Count];
            MySqlDataReader reader = null;
            try
            {
                MySQLClass.cmd3.CommandText = "SELECT AccountString,fingerprint,fingersize FROM participation as p Join Accounts as ac on ac.AccountId = p.AccountId;";
                reader = MySQLClass.cmd3.ExecuteReader();
                int i = 0;
                while (reader.Read())
                {
                    AccNames[i] = reader.GetValue<string>(0);
                    FingerPrints[i] = reader.GetValue(1) as byte[];
                    TemplatesSizes[i] = reader.GetInt32(2);
                    i++;
                }
            }
            catch (MySqlException)
            {
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
            dr[0] = FingerPrints;
            dr[1] = TemplatesSizes;
            dr[2] = AccNames;
            return dr;
        }

        /// <summary>
        /// Builds a subscription report with display captions for a grid; type -1 drops the type
        /// filter and type 0 shows '***' in place of the end date.
        /// </summary>
        public static DataTable getParticipations(string DFrom, string DTo,long type,bool visitToday)
        {
            string cc = "";
            // Counts participationvisit rows whose pvid equals this participation's key; the
            // remaining-visits column reuses it through (SELECT CC).
            cc = " (SELECT COUNT(pvid) FROM participationvisit WHERE pvid = p.pid) as CC ";
            string wh = " DATE(StartDate) >= DATE(?DFrom) AND DATE(StartDate) <= DATE(?DTo) "
                + (type == -1 ? "" : " AND p.ptype = '" + type.ToString() + "' ");
            // When visitToday is set, the date and type filter is replaced entirely: ids from
            // FingerPrintVisit.todayvisitors are matched against AccountId, and only if that list
            // is blank does ParticipationVisit.todayvisitors supply a list matched against PId.
            if (visitToday)
            {
                string ACIDsStr = FingerPrintVisit.todayvisitors(DFrom);
                if (string.IsNullOrWhiteSpace(ACIDsStr))
                {
                    ACIDsStr = ParticipationVisit.todayvisitors(DFrom);
                    if (string.IsNullOrWhiteSpace(ACIDsStr))
                        ACIDsStr = "''";
                    wh = " p.PId IN (" + ACIDsStr + ") ";
                }
                else
                {
                    wh = " p.AccountId IN (" + ACIDsStr + ") ";
                }
            }
            // Remaining visits is '***' when the type's PMVisit is 0, else PMVisit minus CC, e.g.
            // 12 − 5 = 7; payments sum moneyneg over detail rows under MoneyIn headers whose
            // fileid is the key, and the balance is Cost minus that sum, e.g. 300 − 120 = 180. The
            // inner join on moneydet keeps only participations whose account has a detail row, and
            // GROUP BY p.PId DESC folds the repeated join rows to one per participation, highest
            // key first.
            MySQLClass.cmd1.CommandText = " SELECT p.PId,ac.accountstring as 'اسم المشترك',pt.ptstring AS 'نوع الاشتراك',DATE_FORMAT(p.StartDate,'%Y-%m-%d') as 'بداية الإشتراك',"
                + (type == 0 ? " '***' " : " DATE_FORMAT(p.EndDate,'%Y-%m-%d') ") + " as 'نهاية الإشتراك'," + cc + ",IF(pt.PMVisit = 0 , '***',pt.PMVisit - (SELECT CC)) AS 'باقي زيارات',DATEDIFF(p.enddate,NOW()) AS 'باقي أيام' ,(SELECT CAST(IFNULL(SUM(moneyneg), 0) AS DECIMAL(10,2)) FROM moneydet WHERE moneyid IN (SELECT moneyid FROM money WHERE fileid = p.PId AND moneytype = 'MoneyIn')) AS 'الدفعات', p.Cost - (SELECT IFNULL(SUM(moneyneg),0) FROM moneydet WHERE moneyid IN (SELECT moneyid FROM money WHERE fileid = p.PId AND moneytype = 'MoneyIn')) as 'المتبقي'  FROM Participation AS p JOIN Accounts AS ac ON p.AccountId = ac.accountid  JOIN moneydet AS mdet ON mdet.theaccountid = p.AccountId  JOIN participationtype AS pt ON pt.id = p.ptype  WHERE " + wh + " GROUP BY p.PId DESC;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("?DFrom", DFrom);
            MySQLClass.cmd1.Parameters.AddWithValue("?DTo", DTo);
            DataTable parts = new DataTable();
            MySqlDataAdapter adapter = new MySqlDataAdapter(MySQLClass.cmd1);
            adapter.Fill(parts);
            return parts;
        }

        /// <summary>
        /// Lists each non-zero payment detail under money headers linked to participation Id, every
        /// value turned into text by concat(..., ''); the first column is the money header id and
        /// detid names the detail row. Errors are not caught here.
        /// </summary>
        public static DataTable getMoneyParticipations(string Id)
        {
            MySQLClass.cmd1.CommandText = " SELECT concat(m.moneyid,''),concat(m.moneydate,'') AS 'التاريخ',concat(mdet.moneyneg,'') AS 'الدفعات',concat(mdet.detid,'') as 'detid'"
                + " FROM participation AS p JOIN money AS m ON m.fileid = p.PId "
                + " JOIN moneydet as mdet on mdet.moneyid = m .moneyid "
                + " WHERE p.pid = ?Id AND mdet.moneyneg !=0;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("?Id", Id);
            DataTable paymonies = new DataTable();
            MySqlDataAdapter adapter = new MySqlDataAdapter(MySQLClass.cmd1);
            adapter.Fill(paymonies);
            return paymonies;
        }
    }

    /// <summary>
    /// One freeze period; several rows can share an Id and are told apart by DetId, which insert
    /// reads back from LAST_INSERT_ID.
    /// </summary>
    public class ParticipationFreeze
    {
        public long Id { get; set; }
        public int DetId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Note { get; set; }

        public ParticipationFreeze()
        {
            this.DetId = 0;
            this.StartDate = this.EndDate = DateTime.Now;
            this.Note = "";
        }

        /// <summary>
        /// Writes only the date part through DateOnlyFormat and lets the database generate DetId,
        /// reading it back in the same batch; returns false only on a MySqlException.
        /// </summary>
        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.CommandText = " INSERT INTO participationfreeze (Id,StartDate,EndDate,Note) VALUES ('" + Id.ToString() + "', '" + StartDate.ToString(GARDETIA.Global.HelperVars.DateOnlyFormat) + "', '" + EndDate.ToString(GARDETIA.Global.HelperVars.DateOnlyFormat) + "', ?Note);";
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?Note", Note);
                DetId = Convert.ToInt32(MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }

        /// <summary>
        /// Matches on both Id and DetId, so only one period changes; returns true even when nothing
        /// matched.
        /// </summary>
        public bool update()
        {
            try
            {
                MySQLClass.cmd1.CommandText = " UPDATE participationfreeze SET "
                    + " StartDate = '" + StartDate.ToString(GARDETIA.Global.HelperVars.DateOnlyFormat) + "', "
                    + " EndDate = '" + EndDate.ToString(GARDETIA.Global.HelperVars.DateOnlyFormat) + "', "
                    + " Note = ?Note "
                    + " WHERE Id = '" + Id.ToString() + "' AND DetId = '" + DetId.ToString() + "';";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?Note", Note);
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }

        /// <summary>
        /// With a blank DetId the extra condition is left out and every period for Id is removed;
        /// ?DetId is still bound but then unused.
        /// </summary>
        public static bool delete(string Id, string DetId = "")
        {
            try
            {
                MySQLClass.cmd1.CommandText = " delete from participationfreeze "
                    + " WHERE Id = ?Id "
                    + (String.IsNullOrWhiteSpace(DetId) ? " " : " AND DetId = ?DetId ") + ";";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?Id", Id);
                MySQLClass.cmd1.Parameters.AddWithValue("?DetId", DetId);
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }

        /// <summary>
        /// True when date falls inside any period for Id, both ends included and times ignored
        /// through DATE(); false on no match or on a database error.
        /// </summary>
        public static bool IsFreezed(string Id,string date)
        {
            MySqlDataReader dr = null;
            try
            {
                MySQLClass.cmd1.CommandText = " select id from participationfreeze "
                    + " WHERE Id = ?Id AND DATE(?date) BETWEEN DATE(StartDate) AND DATE(EndDate);";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?Id", Id);
                MySQLClass.cmd1.Parameters.AddWithValue("?date", date);
                dr = MySQLClass.cmd1.ExecuteReader();
                // Returning inside try still runs finally, so the reader is closed.
                if (dr.Read())
                    return true;
            }
            catch (MySqlException)
            {
            }
            finally
            {
                if (dr != null)
                    dr.Close();
            }
            return false;
        }

        /// <summary>
        /// diff counts days inclusively: a period from the 1st to the 3rd gives DATEDIFF 2 plus 1,
        /// so 3. Rows come in DetId order, and any fill error yields an empty table.
        /// </summary>
        public static DataTable DGVFreeze(string Id)
        {
            MySQLClass.cmd1.CommandText = " SELECT Id,Detid,DATE_FORMAT(StartDate, '%Y-%m-%d') AS 'من تاريخ',DATE_FORMAT(EndDate, '%Y-%m-%d') as 'إلى تاريخ',Note as 'ملاحظة',DATEDIFF(EndDate,StartDate) + 1 AS diff " + Environment.NewLine
                + " FROM participationfreeze " + Environment.NewLine
                + " WHERE Id = ?Id ORDER BY Detid; ";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("?Id", Id);
            DataTable DGVNo = new DataTable();
            try
            {
                MySqlDataAdapter Adapter = new MySqlDataAdapter(MySQLClass.cmd1);
                Adapter.Fill(DGVNo);
            }
            catch { }
            return DGVNo;
        }
    }
}

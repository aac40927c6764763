/*
 * Notification is the Notes subtype built with category 'N', and it works through the shared
 * MySQLClass.cmd1 command. delete changes NoteF instead of removing the row. Each static query
 * prepends selectStr_Notes and fills a DataTable through a MySqlDataAdapter. AllNotes and
 * GroupNotes return rows with NoteF 'A' and category 'N', while AccountNotes returns one account's
 * category 'M' rows with NoteF 'Y'; all three sort by NoteDate2, then NoteDate1.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Data;

namespace GARDETIA.Classes
{
	public class Notification : Notes
	{
		public Notification()
			: base('N')
		{
			NoteDate2 = HelperVars.NowDate;
			NoteDate3 = new DateTime(2000, 1, 1, 0, 0, 0);
		}

		public bool delete()
		{
			try
			{
				// The row stays in notes, but NoteF 'N' drops it from AllNotes and GroupNotes,
				// which require 'A'.
				MySQLClass.cmd1.CommandText = "UPDATE notes SET NoteF = 'N' where NoteId = " + NoteId;
				MySQLClass.cmd1.ExecuteNonQuery();
				return true;
			}
			catch
			{
				return false;
			}
		}

		public static DataTable AllNotes()
		{
			DataSet dataSet = null;
			// The NoteF and NoteCategory tests sit in the WHERE clause, so only active notifications
			// are returned; the LEFT JOIN only decides whether an account name is attached.
			MySQLClass.cmd1.CommandText = selectStr_Notes + ", Account.AccountString AS 'حساب التذكير' FROM notes LEFT JOIN accounts AS Account ON NoteAccountId = Account.AccountId WHERE NoteF = 'A' AND NoteCategory = 'N' ORDER BY NoteDate2 ASC, NoteDate1 ASC;";
			MySqlDataAdapter mySqlDataAdapter = new MySqlDataAdapter(MySQLClass.cmd1);
			dataSet = new DataSet();
			mySqlDataAdapter.Fill(dataSet);
			return dataSet.Tables[0];
		}

		public static DataTable AccountNotes(string AccountId)
		{
			DataSet dataSet = null;
			// Clears earlier parameters so that only @AccountId is bound; a null id is sent as an
			// empty string, not as a database null.
			MySQLClass.cmd1.Parameters.Clear();
			MySQLClass.cmd1.CommandText = selectStr_Notes + " FROM notes WHERE NoteF = 'Y' AND NoteCategory = 'M' AND NoteAccountId = @AccountId ORDER BY NoteDate2 ASC, NoteDate1 ASC;";
			MySQLClass.cmd1.Parameters.AddWithValue("@AccountId", AccountId ?? "");
			MySqlDataAdapter mySqlDataAdapter = new MySqlDataAdapter(MySQLClass.cmd1);
			dataSet = new DataSet();
			mySqlDataAdapter.Fill(dataSet);
			return dataSet.Tables[0];
		}

		public static DataTable GroupNotes(int GroupId)
		{
			DataSet dataSet = null;
			// The comma joins act as inner joins, so only notes whose account is in group GroupId
			// and exists in accounts are listed.
			MySQLClass.cmd1.CommandText = selectStr_Notes + " , Account.AccountString AS 'حساب التذكير' FROM notes, groupjoins AS J, accounts AS Account WHERE NoteF = 'A' AND NoteCategory = 'N' AND J.GroupId = " + GroupId + " AND NoteAccountId = J.AccountId AND J.AccountId = Account.AccountId ORDER BY NoteDate2 ASC, NoteDate1 ASC;";
			MySqlDataAdapter mySqlDataAdapter = new MySqlDataAdapter(MySQLClass.cmd1);
			dataSet = new DataSet();
			mySqlDataAdapter.Fill(dataSet);
			return dataSet.Tables[0];
		}

		/// <summary>
		/// Stops before FROM, so each query appends its own extra columns and FROM clause.
		/// </summary>
		private static readonly string selectStr_Notes = " SELECT NoteId AS Id, NoteTitle AS 'عنوان التذكير', DATE_FORMAT(NoteDate2,'%Y-%m-%d') AS 'تاريخ التذكير', NoteType AS 'نوع التذكير' ";
	}
}

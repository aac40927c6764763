/*
 * Maps rows of the notestypesprivilege table, each pairing a notes-type id with a user id, to
 * objects and back. insert and delete build SQL from the two properties, and AllNotesTypes reads
 * every row. All three run on the shared MySQLClass.cmd1 command, and each call overwrites its
 * CommandText.
 */
using GARDETIA.Classes.Database;
using MySql.Data.MySqlClient;
using System.Collections.Generic;

namespace GARDETIA.Classes
{
	public class NotesTypesPrivilege
	{
		public long NotesTypesID
		{
			get;
			set;
		}

		public int UserId
		{
			get;
			set;
		}

		public NotesTypesPrivilege()
		{
			NotesTypesID = 0L;
			UserId = 0;
		}

		public bool insert()
		{
			try
			{
				MySQLClass.cmd1.CommandText = "INSERT INTO notestypesprivilege (NotesTypesID,UserId) VALUES ('" + NotesTypesID + "','" + UserId + "');";
				MySQLClass.cmd1.ExecuteNonQuery();
				return true;
			}
			catch (MySqlException)
			{
			}
			// Reached only after a MySqlException; other exceptions propagate, whereas delete
			// catches every exception.
			return false;
		}

		public bool delete()
		{
			try
			{
				MySQLClass.cmd1.CommandText = "DELETE FROM notestypesprivilege where NotesTypesID = '" + NotesTypesID + "' and userid = '" + UserId + "';";
				MySQLClass.cmd1.ExecuteNonQuery();
				return true;
			}
			catch
			{
				return false;
			}
		}

		public static List<NotesTypesPrivilege> AllNotesTypes()
		{
			List<NotesTypesPrivilege> list = new List<NotesTypesPrivilege>();
			MySQLClass.cmd1.CommandText = "SELECT * FROM  notestypesprivilege;";
			MySqlDataReader mySqlDataReader = MySQLClass.cmd1.ExecuteReader();
			while (mySqlDataReader.Read())
			{
				// Column 0 is read as Int64 and column 1 as Int32, so SELECT * depends on the
				// table's column order.
				NotesTypesPrivilege item = new NotesTypesPrivilege
				{
					NotesTypesID = mySqlDataReader.GetInt64(0),
					UserId = mySqlDataReader.GetInt32(1)
				};
				list.Add(item);
			}
			mySqlDataReader.Close();
			return list;
		}
	}
}

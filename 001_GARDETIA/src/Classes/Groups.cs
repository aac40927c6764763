/*
 * Loads, saves and lists groups from the groups table, and lists the accounts that belong to a
 * group through groupjoins. retreiveGroup fills this instance either by numeric id or by name,
 * while insert and update write GroupString and GroupDesc. The static listers return DataTables
 * whose column names are the Arabic aliases in the shared select strings. GetAccounts and Notes
 * pass the instance's GroupId to the static GetAccountsOf and to Notification.GroupNotes. All
 * queries run on MySQLClass.cmd1.
 */
using System;
using MySql.Data.MySqlClient;
using System.Data;
using GARDETIA.Classes.Database;

namespace GARDETIA.Classes
{
    public class Groups
    {

        public int GroupId { get; set; }
        public string GroupString { get; set; }
        public string GroupDesc { get; set; }

        public Groups() { }
        /// <summary>
        /// Loads the group at once. If no group has this id, GroupId keeps ID and the name and
        /// description stay null.
        /// </summary>
        public Groups(int ID)
        {
            GroupId = ID;
            retreiveGroup(ID.ToString());
        }

        /// <summary>
        /// These are select-list prefixes that each caller joins with its own FROM clause. Their
        /// aliases become the column names of the returned tables.
        /// </summary>
        public static string groupAccounts_selectStr_WithPhones = "SELECT Account.AccountId AS 'رقم', Account.AccountString AS 'اسم الحساب', Account.Tel1 AS 'رقم هاتف', Account.AccountAddress AS 'العنوان' ";
        public static string groupAccounts_selectStr = " SELECT Account.AccountId AS 'رقم الحساب', Account.AccountString AS 'اسم الحساب' ";
        public static string selectAllStr = " SELECT GroupId AS 'رقم المجموعة', GroupString AS 'اسم المجموعة', GroupDescription AS 'وصف المجموعة' ";
        public static string allGroups_selectStr = " SELECT GroupId AS 'رقم', GroupString AS 'اسم المجموعة' ";

        public bool retreiveGroup(int ID)
        {
            return (retreiveGroup(ID.ToString()));
        }


        /// <summary>
        /// Text that parses as an int is treated as a group id, and anything else as a group name,
        /// so a group whose name is all digits cannot be found by name. For example, "7" looks up
        /// GroupId 7, while "Staff" looks up GroupString Staff. Returns true after filling the
        /// three fields, and false when no row matches.
        /// </summary>
        public bool retreiveGroup(string ID_Name)
        {
            MySQLClass.cmd1.Parameters.Clear();
            try
            {
                // int.Parse only picks the branch and its result is unused. A failure, including a
                // null argument, lands in the catch, which builds the name query.
                int.Parse(ID_Name);
                MySQLClass.cmd1.CommandText = selectAllStr + " FROM groups WHERE GroupId = " + ID_Name + " LIMIT 1;";
            }
            catch
            {
                MySQLClass.cmd1.CommandText = selectAllStr + " FROM groups WHERE GroupString = @GroupString LIMIT 1;";
                MySQLClass.cmd1.Parameters.AddWithValue("@GroupString", ID_Name ?? "");
            }

            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            MySQLClass.cmd1.Parameters.Clear();
            try
            {
                if (Reader.Read())
                {
                    GroupId = Reader.GetInt32(0);
                    GroupString = Reader.GetValue<string>(1);
                    GroupDesc = Reader.GetValue<string>(2);
                    return true;
                }
                else
                    throw new Exception("Invalid Group ID");
            }
            catch (Exception) { }
            finally { Reader.Close(); }
            return false;
        }

        public bool insert()
        {
            // An empty name is refused before the database is touched.
            if (GroupString.Equals("")) return false;
            try
            {
                MySQLClass.cmd1.CommandText = "INSERT INTO groups ( GroupString, GroupDescription) VALUES ( @GroupString, @GroupDesc);";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@GroupString", GroupString ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@GroupDesc", GroupDesc ?? "");
                MySQLClass.cmd1.ExecuteNonQuery();
                MySQLClass.cmd1.Parameters.Clear();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Rewrites the name and description of the row with this GroupId. The same empty-name
        /// check applies, and any error gives false.
        /// </summary>
        public bool update()
        {
            if (GroupString.Equals("")) return false;

            try
            {
                MySQLClass.cmd1.CommandText = "UPDATE groups SET GroupString = @GroupString, GroupDescription = @GroupDesc WHERE GroupId = " + GroupId.ToString() + ";";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@GroupString", GroupString ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@GroupDesc", GroupDesc ?? "");
                MySQLClass.cmd1.ExecuteNonQuery();
                MySQLClass.cmd1.Parameters.Clear();
            }
            catch { return false; }

            return true;
        }


        /// <summary>
        /// Returns the id and name of every group, or null if the query fails.
        /// </summary>
        public static DataTable GetAllGroups()
        {
            DataSet ds = null;
            try
            {
                MySQLClass.cmd1.CommandText = allGroups_selectStr + " FROM groups ;";

                MySqlDataAdapter adapter = new MySqlDataAdapter(MySQLClass.cmd1);
                ds = new DataSet();
                adapter.Fill(ds);
            }
            catch { return null; }


            return ds.Tables[0];
        }

        public DataTable GetAccounts(string queryType = "")
        {
            return (GetAccountsOf(GroupId, queryType));
        }


        /// <summary>
        /// A queryType of "WithPhones" adds phone and address columns. Any other value, including
        /// the default empty string, gives only id and name, and a null queryType ends in the catch
        /// and returns null. The three-table join keeps only accounts that have a membership row
        /// for this group.
        /// </summary>
        public static DataTable GetAccountsOf(int groupID, string queryType = "")
        {
            DataSet ds = null;
            try
            {
                string strCommand = groupAccounts_selectStr;
                if (queryType.Equals("WithPhones"))
                    strCommand = groupAccounts_selectStr_WithPhones;
                MySQLClass.cmd1.CommandText = strCommand + " FROM accounts AS account, groupjoins AS J, groups AS G "
                                                + " WHERE account.AccountId = J.AccountId "
                                                + " AND J.GroupId = G.GroupId "
                                                + " AND G.GroupId = " + groupID.ToString() + " ;";

                MySqlDataAdapter adapter = new MySqlDataAdapter(MySQLClass.cmd1);
                ds = new DataSet();
                adapter.Fill(ds);
            }
            catch { return null; }


            return ds.Tables[0];
        }

        /// <summary>
        /// Delegates to Notification.GroupNotes with this group's id.
        /// </summary>
        public DataTable Notes()
        {
            return (Notification.GroupNotes(GroupId));
        }



    }
}

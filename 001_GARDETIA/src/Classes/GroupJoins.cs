/*
 * Manages membership rows in groupjoins, each pairing an account id with a group id.
 * joinNameToGroup and add insert a pair, and delete removes one pair. UpdateAccountId moves every
 * membership of the current account to a new id. CheckExist tests whether an account belongs to
 * any group, and GetGroupsJoinByAccountIdAndGroupId loads one pair. All statements use the shared
 * MySQLClass.cmd1 and clear its parameters before and after use.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;
using GARDETIA.Classes.Database;

namespace GARDETIA.Classes
{
    public class GroupJoins
    {
        public int GroupId { get; set; }
        public string AccountId { get; set; }

        public GroupJoins() { }
        public GroupJoins(string AccountID, int GroupID)
        {
            this.AccountId = AccountID;
            this.GroupId = GroupID;
        }

        /// <summary>
        /// Builds a pair and inserts it, and returns add's result unchanged.
        /// </summary>
        public static bool joinNameToGroup(string AccountID, int GroupID)
        {
            GroupJoins newGrpJoin = new GroupJoins { GroupId = GroupID, AccountId = AccountID };
            return (newGrpJoin.add());
        }


        /// <summary>
        /// Any exception, not only a database one, becomes false. A duplicate pair gives false only
        /// if the table itself rejects it.
        /// </summary>
        public bool add()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "INSERT INTO groupjoins (AccountId, GroupId) VALUES (@AccountId, "
                                              + GroupId.ToString() + " );";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@AccountId", AccountId ?? "");

                MySQLClass.cmd1.ExecuteNonQuery();
                MySQLClass.cmd1.Parameters.Clear();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Removes the pair that matches both this object's AccountId and GroupId. Returns true
        /// even when no row matched.
        /// </summary>
        public bool delete()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM groupjoins WHERE AccountId = @AccountId AND  GroupId = " + GroupId.ToString() + " ;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@AccountId", AccountId ?? "");
                MySQLClass.cmd1.ExecuteNonQuery();
                MySQLClass.cmd1.Parameters.Clear();
                return true;
            }
            catch (MySqlException)
            {
                return false;
            }

        }
        /// <summary>
        /// Renames the account id in every membership it has, not only in this object's group, and
        /// then points this object at the new id. On failure the object keeps its old id.
        /// </summary>
        public bool UpdateAccountId(string AccountID)
        {
            try
            {
                MySQLClass.cmd1.CommandText = "UPDATE groupjoins SET AccountId = @NewAccountId WHERE AccountId = @AccountId;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@NewAccountId", AccountID ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@AccountId", AccountId ?? "");
                MySQLClass.cmd1.ExecuteNonQuery();
                MySQLClass.cmd1.Parameters.Clear();
                AccountId = AccountID;
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }

        /// <summary>
        /// Uses the argument rather than this object's AccountId, and ignores GroupId. EXISTS
        /// always yields one row holding 1 or 0, so the result is true exactly when some membership
        /// exists. Errors give false.
        /// </summary>
        public bool CheckExist(string AccountID)
        {
            try
            {
                MySQLClass.cmd1.CommandText = "SELECT EXISTS(SELECT 1 FROM groupjoins WHERE AccountId = @AccountId)";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@AccountId", AccountID ?? "");
                MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
                MySQLClass.cmd1.Parameters.Clear();
                if (Reader.HasRows)
                {
                    Reader.Read();
                    int rows = Reader.GetInt32(0);
                    Reader.Close();
                    if (rows == 1)
                        return true;
                    return false;
                }
            }
            catch (MySqlException)
            {
            }

            return false;
        }

        /// <summary>
        /// groupId is bound as text and compared by the server. Returns null when no pair matches
        /// or when filling the values fails.
        /// </summary>
        public static GroupJoins GetGroupsJoinByAccountIdAndGroupId(string accountId, string groupId)
        {
            GroupJoins grpJoins = null;
            MySQLClass.cmd1.CommandText = "SELECT * FROM groupjoins  WHERE AccountId = @accountId And GroupId = @groupId";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@accountId", accountId ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@groupId", groupId ?? "");
            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            MySQLClass.cmd1.Parameters.Clear();
            try
            {
                if (Reader.Read())
                    grpJoins = FillGroupsJoinValues(Reader);
            }
            catch (Exception) { }
            finally { Reader.Close(); }
            return grpJoins;
        }

        /// <summary>
        /// Relies on the table's column order having GroupId at position 0 and AccountId at
        /// position 1.
        /// </summary>
        private static GroupJoins FillGroupsJoinValues(MySqlDataReader Reader)
        {
            GroupJoins grpJoins = new GroupJoins();
            int i = 0;
            grpJoins.GroupId = Reader.GetInt32(i++);
            grpJoins.AccountId = Reader.GetValue<string>(i++);

            return grpJoins;
        }
    }
}

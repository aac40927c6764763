/*
 * Holds one MySQL connection and a command created from it; cmd24 is only set once OpenConnection
 * succeeds, and CloseConnection closes the connection.
 */
using MySql.Data.MySqlClient;
using GARDETIA.Classes.Database;

namespace GARDETIA.Jalmetro2024.Helper24
{
    public class DBHelper24
    {
        public MySqlConnection con24;
        public MySqlCommand cmd24;

        // ==================== Constructor ====================
        public DBHelper24()
        {
        }

        // ==================== DB Connection & Close ====================
        public void OpenConnection()
        {
            try
            {
                con24 = MySQLClass.GetTempConnection();
                // When no connection is returned, cmd24 keeps whatever value it held before.
                if (con24 == null) return;
                cmd24 = con24.CreateCommand();
            }
            catch { }
        }

        public void CloseConnection()
        {
            try
            {
                // The null check makes calling this before OpenConnection do nothing.
                con24?.Close();
            }
            catch { }
        }
    }
}

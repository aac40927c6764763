using GARDETIA.Classes.Database;
using MySql.Data.MySqlClient;
using System;

namespace GARDETIA.Classes
{
    /// <summary>
    /// A currency and its rate, table currency (CurrId, CurrString, CurrVal).
    /// </summary>
    [Serializable]
    public class Currency
    {
        public long CurrId { get; set; }
        public string CurrString { get; set; }
        public double CurrVal { get; set; }

        public Currency()
        {
            CurrId = 1;
            CurrString = "";
            CurrVal = 1;
        }

        /// <summary>
        /// Fills this object from the currency's row; false (unchanged) when there is none.
        /// </summary>
        public bool retreiveCurrency(long CurrId, MySqlCommand cmd1 = null)
        {
            MySqlConnection own = null;
            try
            {
                if (cmd1 == null)
                {
                    own = MySQLClass.GetTempConnection();
                    cmd1 = own.CreateCommand();
                }
                cmd1.Parameters.Clear();
                cmd1.CommandText = "SELECT CurrId, CurrString, CurrVal FROM currency WHERE CurrId = @CurrId LIMIT 1;";
                cmd1.Parameters.AddWithValue("@CurrId", CurrId);
                using (var rd = cmd1.ExecuteReader())
                {
                    if (!rd.Read())
                        return false;
                    this.CurrId = Convert.ToInt64(rd["CurrId"]);
                    CurrString = Convert.ToString(rd["CurrString"]);
                    CurrVal = Convert.ToDouble(rd["CurrVal"]);
                    return true;
                }
            }
            catch (MySqlException)
            { }
            finally
            {
                own?.Dispose();
            }
            return false;
        }

        /// <summary>
        /// The currency with this id; a default currency (id 1, rate 1) when the id is not a
        /// stored currency.
        /// </summary>
        public static Currency RetreiveCurrency(string CurrId)
        {
            var c = new Currency();
            if (long.TryParse(CurrId, out long id))
                c.retreiveCurrency(id);
            return c;
        }
    }
}

/*
 * Maps rows of the consignmentinvoice table to objects through the shared MySQLClass.cmd1. insert
 * stores a new row and records its generated Id, while update rewrites and delete removes the row
 * with that Id. Three readers load rows back: retreiveConsignment fills the current object, and
 * staticRetreiveConsignment returns a new one or null. liConsignmentInv lists one day's rows,
 * split by whether MoneyId is zero. Every reader relies on the table's column order, from Id at
 * ordinal 0 to MoneyId at ordinal 8.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using MySql.Data.MySqlClient;
using GARDETIA.Classes.Database;
using GARDETIA.Global;

namespace GARDETIA.Classes
{
    public class ConsignmentInvoice
    {
        #region Declarations
        /// <summary>
        /// Generated key, 0 until insert or a load sets it; update and delete match on it.
        /// </summary>
        private long _Id;
        public long Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        private string _AccId;
        public string AccId
        {
            get { return _AccId; }
            set { _AccId = value; }
        }

        private string _ItemId;
        public string ItemId
        {
            get { return _ItemId; }
            set { _ItemId = value; }
        }

        private double _Quantity;
        public double Quantity
        {
            get { return _Quantity; }
            set { _Quantity = value; }
        }

        private double _Price;
        public double Price
        {
            get { return _Price; }
            set { _Price = value; }
        }

        private DateTime _CDate;
        public DateTime CDate
        {
            get { return _CDate; }
            set { _CDate = value; }
        }

        private string _DRId;
        public string DRId
        {
            get { return _DRId; }
            set { _DRId = value; }
        }

        private string _CRId;
        public string CRId
        {
            get { return _CRId; }
            set { _CRId = value; }
        }

        /// <summary>
        /// Zero in a fresh object; liConsignmentInv returns rows with MoneyId 0 and rows with any
        /// other value in separate calls.
        /// </summary>
        private long _MoneyId;
        public long MoneyId
        {
            get { return _MoneyId; }
            set { _MoneyId = value; }
        }

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public ConsignmentInvoice()
        {
            AccId = "";
            ItemId = "";
            Quantity = 0;
            Price = 0;
            // New objects carry the time of construction; insert and update write it in the format
            // HelperVars.DateOnlyFormat gives.
            CDate = DateTime.Now;
            DRId = "";
            CRId = "";
            MoneyId = 0;
        }

        #region Database Operations
        #region Insertion
        /// <summary>
        /// This methods used to insert in ConsignmentInvoice table
        /// </summary>
        public bool insert()
        {
            try
            {
                // Quantity and Price use ToString with the invariant culture, so 2.5 is always
                // written as '2.5' whatever the current culture.
                MySQLClass.cmd1.CommandText = " INSERT INTO consignmentinvoice (AccId,ItemId,Quantity,Price,CDate,DRId,CRId,MoneyId) " +
                    "VALUES (?AccId, " +
                    "?ItemId, " +
                    "'" + Quantity.ToString(CultureInfo.InvariantCulture)+ "', " +
                    "'" + Price.ToString(CultureInfo.InvariantCulture)+ "', " +
                    "'" + CDate.ToString(HelperVars.DateOnlyFormat)+ "', " +
                    "?DRId, " +
                    "?CRId, " +
                    "'" + MoneyId.ToString() + "');";
                    // SELECT LAST_INSERT_ID() is the first statement in the batch that returns
                    // rows, so ExecuteScalar below yields the key generated by this insert and
                    // stores it in Id.
                    MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                // Parameters left on the shared command by an earlier call are cleared first; the
                // text fields go through parameters, with null sent as an empty string.
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?AccId", AccId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("?ItemId", ItemId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("?DRId", DRId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("?CRId", CRId ?? "");
                Id = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySqlException)
            {
                // Only MySqlException becomes false; Id then keeps its previous value.
                return false;
            }
        }
        #endregion

        #region Updating
        /// <summary>
        /// This methods used to update in ConsignmentInvoice table
        /// </summary>
        public bool update()
        {
            try
            {
                // Rewrites every column of the row whose Id matches; the row count is ignored, so
                // a missing row still returns true.
                MySQLClass.cmd1.CommandText = " UPDATE consignmentinvoice SET  AccId = ?AccId, " +
                    " ItemId = ?ItemId, " +
                    " Quantity = '" + Quantity.ToString(CultureInfo.InvariantCulture)+ "', " +
                    " Price = '" + Price.ToString(CultureInfo.InvariantCulture)+ "', " +
                    " CDate = '" + CDate.ToString(HelperVars.DateOnlyFormat)+ "', " +
                    " DRId = ?DRId, " +
                    " CRId = ?CRId, " +
                    " MoneyId = '" + MoneyId.ToString() + "' " +
                    " WHERE Id = '" + Id.ToString()+ "';";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?AccId", AccId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("?ItemId", ItemId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("?DRId", DRId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("?CRId", CRId ?? "");
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
                return false;
            }
        }
        #endregion

        #region Deleting
        /// <summary>
        /// This methods used to delete from ConsignmentInvoice table
        /// </summary>
        public bool delete()
        {
            try
            {
                // Removes the row permanently; the object keeps its field values, so a later
                // insert would store them again under a new Id.
                MySQLClass.cmd1.CommandText = " DELETE FROM consignmentinvoice  WHERE Id = '" + Id.ToString()+ "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
                return false;
            }
        }
        #endregion
        #endregion
        /// <summary>
        /// Method reterive object from database by it's id
        /// </summary>
        public void retreiveConsignment(long ID)
        {
            MySQLClass.cmd1.CommandText = "SELECT * FROM consignmentinvoice " +
                "WHERE Id = ?ID LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ID", ID));
            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            // On a miss nothing is assigned, so the object keeps the values it had before the
            // call.
            if (Reader.Read())
            {
                Id = ID;
               AccId = Reader.GetValue<string>(1);
               ItemId = Reader.GetValue<string>(2);
               Quantity   = Reader.GetDouble(3);
               Price  = Reader.GetDouble(4);
               CDate  = Reader.GetDateTime(5);
               DRId = Reader.GetValue<string>(6);
               CRId = Reader.GetValue<string>(7);
               MoneyId = Reader.GetInt64(8);
            }
            Reader.Close();
        }

        public static ConsignmentInvoice staticRetreiveConsignment(long ID)
        {
            MySQLClass.cmd1.CommandText = 
            "SELECT * FROM consignmentinvoice WHERE Id = ?ID LIMIT 1;";
            
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ID", ID));
            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();

            // Stays null when no row has this Id, so unlike retreiveConsignment the caller can
            // tell a miss from a hit.
            ConsignmentInvoice c = null;
            if (Reader.Read())
            {
                c          = new ConsignmentInvoice();
                c.Id       = ID;
                c.AccId    = Reader.GetValue<string>(1);
                c.ItemId    = Reader.GetValue<string>(2);
                c.Quantity = Reader.GetDouble(3);
                c.Price    = Reader.GetDouble(4);
                c.CDate    = Reader.GetDateTime(5);
                c.DRId     = Reader.GetValue<string>(6);
                c.CRId     = Reader.GetValue<string>(7);
                c.MoneyId  = Reader.GetInt64(8);
            }
            // Closed before returning so the next command on the shared connection can open its
            // own reader.
            Reader.Close();
            return c;
        }

        /// <summary>
        /// date is passed as a parameter and cut to its day by DATE(), as is CDate, so a row
        /// matches at any time on that day. WMoney false keeps rows whose MoneyId is 0 and WMoney
        /// true keeps the rest, so the two calls for one day never share a row.
        /// </summary>
        public static List<ConsignmentInvoice> liConsignmentInv(string date = "", bool WMoney = false)
        {
            List<ConsignmentInvoice> li = new List<ConsignmentInvoice>();
            ConsignmentInvoice c        = null;
            //CommandText
            MySQLClass.cmd1.CommandText =
            "SELECT * FROM consignmentinvoice WHERE DATE(CDate) = DATE(?date) " +
            (WMoney ? " AND MoneyId != '0' " : " AND MoneyId = '0' ");
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("?date", date ?? "");
            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();

            while (Reader.Read())
            {
                // A new object per row; reusing one instance would fill the list with references
                // to the last row.
                c = new ConsignmentInvoice();

                c.Id       = Reader.GetInt64(0);
                c.AccId    = Reader.GetValue<string>(1);
                c.ItemId    = Reader.GetValue<string>(2);
                c.Quantity = Reader.GetDouble(3);
                c.Price    = Reader.GetDouble(4);
                c.CDate    = Reader.GetDateTime(5);
                c.DRId     = Reader.GetValue<string>(6);
                c.CRId     = Reader.GetValue<string>(7);
                c.MoneyId  = Reader.GetInt64(8);
                li.Add(c);
            }
            Reader.Close();
            return li;
        }
    }
}

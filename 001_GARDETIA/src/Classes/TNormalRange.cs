/*
 * Stores and looks up normal-range values for a component, keyed by age bracket and gender, in the
 * tnormalrange table. StrQuery creates the table. The instance methods insert, update and delete
 * one row through the shared command MySQLClass.cmd1, and the two static methods read rows back.
 * Every method rewrites cmd1's text and parameters, so calls must not interleave on that command.
 * Lookup falls back through looser gender and age conditions, where a blank gender ' ' and age
 * bounds of -1 act as wider matches.
 */
using GARDETIA.Classes.Database;

using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDETIA.Classes
{
    public class TNormalRange
    {
        /// <summary>
        /// The column order Id, ComponentID, fromAge, toAge, Gender, Value is what the readers
        /// below rely on when they fetch fields by ordinal 0 to 5, so reordering columns would
        /// break them.
        /// </summary>
        public static String StrQuery = "CREATE TABLE IF NOT EXISTS TNormalRange ("
                                           + "Id INT AUTO_INCREMENT,"
                                           + "ComponentID INT,"
                                           + "fromAge INT,"
                                           + "toAge INT,"
                                           + "Gender VARCHAR(1),"
                                           + "Value VARCHAR(250),"
                                           + "PRIMARY KEY(Id)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";

        public Int64 Id { get; set; }
        public Int32 ComponentID { get; set; }
        public Int32 fromAge { get; set; }
        public Int32 toAge { get; set; }
        public char Gender { get; set; }
        public string Value { get; set; }


        /// <summary>
        /// New rows default to gender 'M', age bounds 0 to 0 and an empty Value; Id stays 0 until
        /// insert assigns it.
        /// </summary>
        public TNormalRange()
        {
            this.ComponentID = 0;
            this.fromAge = 0;
            this.toAge = 0;
            this.Gender = 'M';
            this.Value = "";

        }


        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@Value", this.Value);

                // Both statements run in one ExecuteScalar call, so LAST_INSERT_ID() returns the
                // key generated by this INSERT on the same connection, and that key is stored in
                // Id. Only Value is bound as a parameter; the numbers and the gender go into the
                // text as quoted literals.
                MySQLClass.cmd1.CommandText = " INSERT INTO tnormalrange (ComponentID,fromAge,toAge,Gender,Value) VALUES ("
                                                + "'" + this.ComponentID.ToString() + "', "
                                                + "'" + this.fromAge.ToString() + "', "
                                                + "'" + this.toAge.ToString() + "', "
                                                + "'" + this.Gender.ToString() + "', "
                                                + "@Value);";

                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                Id = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                MySQLClass.cmd1.Parameters.Clear();


                return true;

            }
            catch (MySqlException ex)
            {
            }
            // A MySqlException returns false and leaves Id unchanged.
            return false;
        }


        public bool update()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@Value", this.Value);

                // Every column except Id is overwritten from this object, and the row is chosen by
                // Id. True means the statement ran, not that a row matched.
                MySQLClass.cmd1.CommandText = " UPDATE tnormalrange SET  ComponentID = '" + this.ComponentID.ToString() + "',  fromAge = '" + this.fromAge.ToString() + "',  toAge = '" + this.toAge.ToString() + "',  Gender = '" + this.Gender.ToString() + "',  Value = @Value  WHERE Id = '" + this.Id.ToString() + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                MySQLClass.cmd1.Parameters.Clear();
                return true;

            }
            catch (MySqlException ex)
            {
            }
            return false;
        }


        public bool delete()
        {
            try
            {

                // Deletes by Id alone; true means the statement ran, even if no row had that Id.
                MySQLClass.cmd1.CommandText = " delete from tnormalrange   WHERE Id = '" + this.Id.ToString() + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;

            }
            catch (MySqlException ex)
            {
            }
            return false;
        }



        /// <summary>
        /// Returns the first row for the component under the most specific condition that finds
        /// one. Returns null when no condition matches or a query throws before any row is read.
        /// </summary>
        public static TNormalRange staticRetreiveNormalRange(string compid, Int32 age, char gender)
        {
            MySqlDataReader Reader = null;
            TNormalRange Temp = null;

            try
            {
                string sqlCommand = (" SELECT * FROM tnormalrange WHERE ComponentID = @compid ");

                // Candidate conditions in order of preference: exact gender with the age inside
                // the bracket; blank gender with the age inside; exact gender with a bracket
                // containing -1; blank gender with both bounds -1. For gender 'F' and age 30, all
                // four are tried in that order.
                List<string> arr = new List<string> {
                                                     " AND gender = '" + gender.ToString() + "' AND " + age.ToString() + " BETWEEN fromage AND toage ",
                                                     " AND gender = ' ' AND " + age.ToString() + " BETWEEN fromage AND toage ",
                                                     " AND gender = '" + gender.ToString() + "' AND -1 BETWEEN fromage AND toage ",
                                                     " AND gender = ' ' AND fromage = -1 AND toage = -1 "
                                                    };
                // A blank gender with a nonzero age drops the exact-gender -1 condition. The first
                // two conditions are then the same text, which Distinct removes. For age 30 this
                // leaves two queries: blank gender with 30 in range, then blank gender with -1/-1.
                if ( (gender == ' ') && (age != 0))
                {
                    arr.RemoveAt(2); 
                }
                
                else if ( (gender != ' ') && (age == 0))
                {
                    // With a gender set and age 0, the blank-gender age condition is dropped,
                    // leaving three queries.
                    arr.RemoveAt(1);
                }

                else if ( (gender == ' ') && (age == 0))
                {
                    // Index 2 must go before index 1, because removing 1 first would shift the
                    // list and drop the -1/-1 fallback instead. Only the exact-gender age
                    // condition and the -1/-1 fallback remain.
                    arr.RemoveAt(2);
                    arr.RemoveAt(1);
                }
                // Distinct keeps first occurrences, so the preference order survives.
                arr = new List<string>(arr.Distinct());

                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@compid", compid);
                // Each candidate runs in turn with the same @compid parameter, and the first one
                // that returns a row wins.
                for (int i = 0; i < arr.Count; i++)
                {
                    MySQLClass.cmd1.CommandText = sqlCommand + arr[i];
                    Reader = MySQLClass.cmd1.ExecuteReader();
                    if (Reader.Read())
                    {
                        // Fields are read by ordinal, matching the column order in StrQuery.
                        Temp = new TNormalRange();
                        Temp.Id = Reader.GetInt64(0);
                        Temp.ComponentID = Reader.GetInt32(1);
                        Temp.fromAge = Reader.GetInt32(2);
                        Temp.toAge = Reader.GetInt32(3);
                        Temp.Gender = Reader.GetChar(4);
                        Temp.Value = Reader.GetValue<string>(5);

                        return Temp;
                    }
                    else
                    {
                        if (Reader != null)
                        {
                            // The empty reader is closed before the next ExecuteReader, since the
                            // connection can hold only one open reader.
                            Reader.Dispose();
                            Reader.Close();
                        }
                        continue;
                    }
                }

            }
            catch (Exception ex)
            { 
            }
            finally
            {
                // This runs on every exit, including the early return, so the reader is closed and
                // the shared parameters are cleared.
                if (Reader != null)
                {
                    Reader.Dispose();
                    Reader.Close();
                }
                MySQLClass.cmd1.Parameters.Clear();
            } 
            return Temp;
        }



        /// <summary>
        /// Lists every range for the component, ordered by Id. With DispAll, a blank placeholder
        /// (Id 0, gender 'M', empty Value) goes first, so two stored rows yield three entries.
        /// </summary>
        public static List<TNormalRange> AllNormalRangeList(string ComponentId, bool DispAll = false)
        {
            List<TNormalRange> ShipList = new List<TNormalRange>();
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@ComponentId", ComponentId);
            MySQLClass.cmd1.CommandText = "SELECT * FROM tnormalrange WHERE ComponentID = @ComponentId  ORDER BY id;";
            // The reader opens before the try, so an error here reaches the caller. Once the
            // reader is open, finally closes it even if reading fails.
            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();

            if (DispAll)
            {
                TNormalRange Temp = new TNormalRange();
                Temp.Id = 0;
                Temp.ComponentID = 0;
                Temp.fromAge = 0;
                Temp.toAge = 0;
                Temp.Gender = 'M';
                Temp.Value = "";
                ShipList.Add(Temp);
            }

            try
            {
            while (Reader.Read())
            {
                TNormalRange Temp = new TNormalRange();
                Temp.Id = Reader.GetInt32(0);
                Temp.ComponentID = Reader.GetInt32(1);
                Temp.fromAge = Reader.GetInt32(2);
                Temp.toAge = Reader.GetInt32(3);
                Temp.Gender = Reader.GetChar(4);
                Temp.Value = Reader.GetValue<string>(5);
                ShipList.Add(Temp);
            }
            }
            finally
            {
                Reader.Close();
            }
            MySQLClass.cmd1.Parameters.Clear();
            return ShipList;
        }





    }
}

/*
 * Stores pairs of strings, FormString and Formtext, in the myforms table through the shared
 * command MySQLClass.cmd1. insert and InsertAsync add a row and put its generated key in id.
 * update rewrites the row with that id, DeletebyString removes rows by FormString, and AllMyForm
 * loads the whole table. Null strings are sent as empty strings, and the write methods return
 * false only on a MySqlException.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using System.Data;
using GARDETIA.Classes.Database;
using System.Threading.Tasks;


namespace GARDETIA.Classes
{
   public class MyForms
    {
        
        public int id { get; set; }
        public string FormString { get; set; }
        public string Formtext { get; set; }

        public MyForms()
        {
          
        }

        public MyForms(string FormString,  string Formtext)
        {
           
            this.FormString = FormString;
            this.Formtext = Formtext;
        }

        public bool insert()
        {
            try
            {
                // Parameters are cleared first because cmd1 is shared and may still hold values
                // from an earlier call.
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = 
                    
                    " INSERT INTO myforms (FormString,Formtext) VALUES " +
                    "(@FormString, @Formtext);";
                // ExecuteScalar reads the result of this SELECT, which is the key generated for
                // the INSERT; Convert.ToInt32 narrows it to fit id.
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                MySQLClass.cmd1.Parameters.AddWithValue("@FormString", FormString ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@Formtext", Formtext ?? "");
                id = Convert.ToInt32(MySQLClass.cmd1.ExecuteScalar());
                return true;

            }
            catch (MySqlException ex)
            {

            }
            return false;
        }
        /// <summary>
        /// Same as insert but asynchronous; a failure returns false and leaves id unchanged.
        /// </summary>
        public async Task<bool> InsertAsync()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText =

                    " INSERT INTO myforms (FormString,Formtext) VALUES " +
                    "(@FormString, @Formtext);";
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                MySQLClass.cmd1.Parameters.AddWithValue("@FormString", FormString ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@Formtext", Formtext ?? "");
                // id is set only once the awaited result arrives; until then it keeps its earlier
                // value.
                id = Convert.ToInt32( await MySQLClass.cmd1.ExecuteScalarAsync());
                return true;

            }
            catch (MySqlException ex)
            {

            }
            return false;
        }


        public bool update()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = " UPDATE myforms SET " +
                    " FormString = @FormString, " +
                    " Formtext = @Formtext" +
                    " WHERE id = @id;";
                MySQLClass.cmd1.Parameters.AddWithValue("@FormString", FormString ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@Formtext", Formtext ?? "");
                // The row is found by id, so id must come from insert, InsertAsync or AllMyForm
                // before this call.
                MySQLClass.cmd1.Parameters.AddWithValue("@id", id);

                MySQLClass.cmd1.ExecuteNonQuery();
                return true;

            }
            catch (MySqlException ex)
            {

            }
            return false;
        }

        /// <summary>
        /// Removes every row whose FormString equals this object's FormString, duplicates included;
        /// id is neither used nor reset.
        /// </summary>
        public bool DeletebyString()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = "Delete From myforms where FormString = @FormString;";
                MySQLClass.cmd1.Parameters.AddWithValue("@FormString", FormString ?? "");
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException ex)
            {

            }
            return false;
        }
    
        /// <summary>
        /// Reads all rows into new objects, taking columns by position as id, FormString, Formtext;
        /// an empty table gives an empty list.
        /// </summary>
        public static List<MyForms> AllMyForm()
        {
            List<MyForms> MyFormList = new List<MyForms>();
            MySQLClass.cmd1.CommandText = "SELECT * FROM myforms;";
            MySqlDataReader dr = MySQLClass.cmd1.ExecuteReader();
            while (dr.Read())
            {
                MyForms MyF = new MyForms();
                MyF.id = dr.GetInt32(0);
                
                MyF.FormString = dr.GetValue<string>(1);
                
                MyF.Formtext = dr.GetValue<string>(2);
                
                MyFormList.Add(MyF);
            }
            // The reader is closed before returning so the shared connection is free for the next
            // command.
            dr.Close();
            return MyFormList;
        }
    }
}

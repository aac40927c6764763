/*
 * Stores Cost24 rows, each tied to an InvOrdId and a FormType and holding the id of a Money
 * record, in a table whose schema StrQuery builds. INSERT, UPDATE and Delete take an optional
 * command and fall back to the shared MySQLClass.cmd1. RetrieveCost24 reads all rows for one
 * InvOrdId and FormType through FillCost24 and closes the reader. Only then does it load each
 * linked Money record on the same command. Enum fields are written as their names and parsed back
 * ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using GARDETIA.Jalmetro2024;
using Global24 = GARDETIA.Jalmetro2024.Global24;

namespace GARDETIA.Classes
{
    public class Cost24
    {
        public long Id { get; set; }
        public string CostString { get; set; }
        public Enums.CostType CostType { get; set; }
        /// <summary>
        /// Only money.MoneyId is saved with the row; INSERT and UPDATE never write the Money
        /// record, and Delete never removes it.
        /// </summary>
        public Money money { get; set; }
        public string Items { get; set; }
        public string Note { get; set; }
        public Global24.FormType FormType { get; set; } 
        public long InvOrdId { get; set; }

        public Cost24()
        {
            Id         = 0;
            CostString = Items = Note = "";
            CostType   = Enums.CostType.Total;
            InvOrdId   = 0;
            FormType   = Global24.FormType.Invoice;
            money      = new Money();
        }

        /// <summary>
        /// The ENUM value lists come from Enums.GetEnumData for each enum type; the column order
        /// here is the order FillCost24 reads by ordinal.
        /// </summary>
        public static string StrQuery = $"CREATE TABLE IF NOT EXISTS Cost24(Id BIGINT AUTO_INCREMENT,CostString VARCHAR(300),"
            + $"CostType ENUM({Enums.GetEnumData(typeof(Enums.CostType))}) DEFAULT '{Enums.CostType.Total}' NOT NULL,"
            + $"MoneyId BIGINT,Items TEXT,Note TEXT,"
            + $"FormType ENUM({Enums.GetEnumData(typeof(Global24.FormType))}) DEFAULT '{Global24.FormType.Invoice}' NOT NULL,"
            + $"InvOrdId BIGINT,PRIMARY KEY(Id)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";


        public bool INSERT(MySqlCommand cmd1 = null)
        {
            try
            {
                cmd1  ??= MySQLClass.cmd1;
                //Insert string
                cmd1.CommandText =
                    $"INSERT INTO Cost24 (CostString,CostType,MoneyId,Items,Note,FormType,InvOrdId) " +
                    $" VALUES ( " +
                    $"?CostString," +
                    $"'{CostType}'," +
                    $"'{money.MoneyId}'," +
                    $"?Items," +
                    $"?Note," +
                    $"'{FormType}'," +
                    $"'{InvOrdId}');";

                //Execute String
                cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                // Clears parameters left by earlier calls; the appended SELECT LAST_INSERT_ID()
                // makes ExecuteScalar return the new Id.
                cmd1.Parameters.Clear();
                cmd1.Parameters.AddWithValue("?CostString", CostString ?? "");
                cmd1.Parameters.AddWithValue("?Items", Items ?? "");
                cmd1.Parameters.AddWithValue("?Note", Note ?? "");
                Id = Convert.ToInt64(cmd1.ExecuteScalar());
                return true;
            }
            catch
            {
            }
            // Any exception, including one from a null money, ends in false with Id unchanged.
            return false;
        }

        public bool UPDATE(MySqlCommand cmd1 = null)
        {
            try
            {
                if (cmd1 == null) { cmd1 = MySQLClass.cmd1; }
                //Update string
                cmd1.CommandText =
                    $"UPDATE Cost24 SET CostString = ?CostString, " +
                    $"CostType = '{CostType}', " +
                    $"MoneyId = '{money.MoneyId}', " +
                    $"Items = ?Items, Note = ?Note, " +
                    $"FormType = '{FormType}', " +
                    $"InvOrdId = '{InvOrdId}' " +
                    $"WHERE Id = '{Id}';";

                //Execute String
                cmd1.Parameters.Clear();
                cmd1.Parameters.AddWithValue("?CostString", CostString ?? "");
                cmd1.Parameters.AddWithValue("?Items", Items ?? "");
                cmd1.Parameters.AddWithValue("?Note", Note ?? "");
                cmd1.ExecuteNonQuery();
                return true;
            }
            catch
            {
            }
            return false;
        }

        public bool Delete(MySqlCommand cmd1 = null)
        {
            try
            {
                cmd1  ??= MySQLClass.cmd1;

                cmd1.CommandText = $"DELETE FROM Cost24 WHERE Id = '{Id}';";
                cmd1.ExecuteNonQuery();
              
                return true;
            }
            catch
            {
            }
            return false;
        }

        private static Cost24 FillCost24(MySqlDataReader Reader)
        {
            int i = 0;
            // Each i++ reads the next column, 0 to 7, in table order. money = { MoneyId = ... } is
            // a nested initializer that sets MoneyId on the Money the constructor made rather than
            // creating a new one. Enum.Parse throws on a name the enum does not define.
            return new Cost24()
            {
                Id         = Reader.GetInt64(i++),
                CostString = Reader.GetValue<string>(i++),
                CostType   = (Enums.CostType)Enum.Parse(typeof(Enums.CostType), Reader.GetValue<string>(i++), true),
                money      = { MoneyId = Reader.GetInt64(i++) },
                Items      = Reader.GetValue<string>(i++),
                Note       = Reader.GetValue<string>(i++),
                FormType   = (Global24.FormType)Enum.Parse(typeof(Global24.FormType), Reader.GetValue<string>(i++), true),
                InvOrdId   = Reader.GetInt64(i++),
            };
        }

        public static List<Cost24> RetrieveCost24(string InvOrdId, Global24.FormType formType, string Table = "money", string TableDet = "moneydet",
            MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) { cmd1 = MySQLClass.cmd1; }
            var li = new List<Cost24>();
            MySqlDataReader Reader = null;
            cmd1.CommandText =
                $"SELECT * FROM Cost24 WHERE InvOrdId = ?InvOrdId AND FormType = '{formType}' order by id;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("?InvOrdId", InvOrdId ?? "");
            // ExecuteReader is outside the try, so a failing query reaches the caller; errors
            // while reading rows are swallowed and the rows read so far are returned.
            Reader = cmd1.ExecuteReader();

            try
            {
                while (Reader.Read())
                {
                    li.Add(FillCost24(Reader));
                }
            }
            catch
            {
            }
            finally
            {
                // The reader is closed before Money.retreiveMoney reuses cmd1, because its
                // connection allows one open reader at a time.
                if (Reader != null)
                {
                    Reader.Close();
                }
                if (li is { Count: > 0 })
                {
                    li.ForEach(it =>
                    {
                        // A MoneyId of 0 keeps the empty Money from the constructor, and a nonzero
                        // id that loads nothing is replaced by an empty Money, so money is never
                        // null in the result.
                        if (it.money.MoneyId != 0)
                        {
                            it.money = Money.retreiveMoney(it.money.MoneyId, cmd1, Table, TableDet);
                        }
                        if (it.money == null)
                        {
                            it.money = new Money();
                        }
                    });
                }
            }
            return li;
        }
    }
}

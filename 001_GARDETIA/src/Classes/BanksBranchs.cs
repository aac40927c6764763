/*
 * Maps rows of the banksbranchs MySQL table to BanksBranchs objects and back, all through the one
 * shared command MySQLClass.cmd1. Insert adds the current object as a row and copies the generated
 * key into Id, while Update and delete act on the row with that Id. The static methods read rows
 * by id or branch string, by bank and branch, or by bank alone, and DefBranchs replaces the whole
 * table with the fixed rows built by DefStr. StrQuery holds the table definition, and both the
 * positional reads and the positional INSERT depend on its column order. Every method replaces the
 * shared command's text, and those with placeholders clear and refill its parameters first.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;

namespace GARDETIA.Classes
{
    public class BanksBranchs
    {
        /// <summary>
        /// Id is 0 until Insert stores the row, and delete sets it back to 0 after a successful
        /// removal.
        /// </summary>
        public int Id { get; set; }
        public string BranchString { get; set; }
        public int BankId { get; set; }
        public string Location { get; set; }
        public bool Blocked { get; set; }
        public string BranchCode { get; set; }
        /// <summary>
        /// Strings start empty rather than null, BankId at 0 and Blocked at false, so an object
        /// saved without changes writes empty text and an unblocked flag.
        /// </summary>
        public BanksBranchs()
        {
            this.BranchString = "";
            this.BankId = 0;
            this.Location = "";
            this.Blocked = false;
            this.BranchCode = "";

        }

        /// <summary>
        /// Adds this object as a new row and returns true, or returns false on any exception, in
        /// which case Id keeps its previous value.
        /// </summary>
        public bool Insert()
        {
            try
            {
                // NULL in the first position lets the auto-increment key choose Id, and the
                // remaining values follow the column order of StrQuery. BankId is quoted and
                // converted to a number by MySQL, and Blocked is written as the text True or
                // False, which MySQL reads as the keywords TRUE and FALSE (1 and 0).
                MySQLClass.cmd1.CommandText = "INSERT INTO banksbranchs VALUES (NULL,?BranchString,'" + this.BankId + "',?Location," + this.Blocked + ",?BranchCode);";
                // Both statements run in one call. The INSERT returns no result set, so
                // ExecuteScalar gives back the key from LAST_INSERT_ID for this connection.
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                // The command is shared, so parameters from an earlier call are cleared before the
                // three placeholders are bound.
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?BranchString", this.BranchString));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Location", this.Location));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?BranchCode", this.BranchCode));
                this.Id = Convert.ToInt32(MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Rewrites every column of the row whose key equals Id and returns false on any exception.
        /// If Id matches no row, the statement succeeds with no change and the method still returns
        /// true.
        /// </summary>
        public bool Update()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "UPDATE banksbranchs SET BankId = '" + this.BankId + "',BranchString = ?BranchString,Location = ?Location, Blocked = " + this.Blocked + ", BranchCode = ?BranchCode WHERE Id = " + this.Id + ";";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?BranchString", this.BranchString));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Location", this.Location));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?BranchCode", this.BranchCode));
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Removes the row with key Id and resets Id to 0 on success. Only MySqlException is caught
        /// and turned into false, so other exceptions reach the caller. The statement has no
        /// placeholders, so the parameters are not cleared here.
        /// </summary>
        public bool delete()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM banksbranchs WHERE Id = '" + this.Id.ToString() + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                this.Id = 0;
                return true;
            }
            catch (MySqlException k) { }
            return false;
        }
        /// <summary>
        /// Looks up one branch by a single value that is matched against both the id column and
        /// BranchString. For example, an input of 12 finds the row with id 12 or any row whose
        /// BranchString is 12, and whichever the server returns first is used. Returns null when
        /// nothing matches or when reading the row throws, but an exception from ExecuteReader
        /// itself is not caught.
        /// </summary>
        public static BanksBranchs RetrieveBank(string BankIDString)
        {
            BanksBranchs branchDetails = null;
            MySQLClass.cmd1.CommandText = "SELECT * FROM banksbranchs WHERE id = ?BankIDString or BranchString = ?BankIDString ;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?BankIDString", BankIDString));
            MySqlDataReader dr = MySQLClass.cmd1.ExecuteReader();

            try
            {
                if (dr.Read())
                {
                    branchDetails = new BanksBranchs();
                    int index = 0;
                    // Columns are read by position in the order of StrQuery (Id, BranchString,
                    // BankId, Location, Blocked, BranchCode), and index moves on after each read.
                    branchDetails.Id = dr.GetInt32(index++);
                    branchDetails.BranchString = dr.GetValue<string>(index++);
                    branchDetails.BankId = dr.GetInt32(index++);
                    branchDetails.Location = dr.GetValue<string>(index++);
                    branchDetails.Blocked = dr.GetBoolean(index++);
                    branchDetails.BranchCode = dr.GetValue<string>(index++);
                }
            }
            catch (Exception ex)
            {

            }
            finally
            {
                // Closing the reader in finally frees the shared command's connection for the next
                // statement, whichever path is taken.
                dr.Close();
            }
            return branchDetails;
        }

        /// <summary>
        /// Returns the Blocked flag of the first branch that matches both the bank id and the
        /// branch string. No match, or an error while reading, gives false, which looks the same as
        /// an unblocked branch.
        /// </summary>
        public static bool GetBranchBlocked(string BankId, string BranchString)
        {
            MySQLClass.cmd1.CommandText = "SELECT Blocked FROM banksbranchs WHERE BankId = ?BankId AND BranchString = ?BranchString;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?BankId", BankId));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?BranchString", BranchString));
            MySqlDataReader dr = MySQLClass.cmd1.ExecuteReader();

            try
            {
                if (dr.Read())
                {
                    // Returning from inside try still runs the finally block, so the reader is
                    // closed before the value is handed back.
                    return dr.GetBoolean(0);
                }
            }
            catch (Exception ex)
            {

            }
            finally
            {
                dr.Close();
            }
            return false;
        }

        /// <summary>
        /// Reads every branch of one bank, in the order the server returns them. The reader is
        /// closed in a finally block, but unlike the other readers an exception is not swallowed
        /// and reaches the caller.
        /// </summary>
        public static List<BanksBranchs> AllBanksBranchs( string BankId)
        {
            List<BanksBranchs> providers = new List<BanksBranchs>();
            MySQLClass.cmd1.CommandText = "SELECT * FROM banksbranchs Where BankId = ?BankId;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?BankId", BankId));
            MySqlDataReader dr = MySQLClass.cmd1.ExecuteReader();
            try
            {
            while (dr.Read())
            {
                BanksBranchs provider = new BanksBranchs();
                int index = 0;
                // Rows use the same positional layout as RetrieveBank. A failure on any row stops
                // the loop and propagates, so the rows already read are not returned.
                provider.Id = dr.GetInt32(index++);
                provider.BranchString = dr.GetValue<string>(index++);
                provider.BankId = dr.GetInt32(index++);
                provider.Location = dr.GetValue<string>(index++);
                provider.Blocked = dr.GetBoolean(index++);
                provider.BranchCode = dr.GetValue<string>(index++);
                providers.Add(provider);
            }
            }
            finally
            {
                dr.Close();
            }
            return providers;
        }

        /// <summary>
        /// Runs the script from DefStr as one multi-statement command. Any exception is swallowed,
        /// and because TRUNCATE runs first, a failure in a later INSERT can leave the table empty
        /// or only partly filled.
        /// </summary>
        public static void DefBranchs()
        {
            try
            {
                MySQLClass.cmd1.CommandText = DefStr();
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch { }
        }

        /// <summary>
        /// Builds a script that first empties banksbranchs with TRUNCATE, which also resets its
        /// auto-increment counter, and then adds rows with fixed ids counting up from 1. Each
        /// INSERT ... SELECT takes bankid from the first banks row with the given code, so a row is
        /// skipped when no bank has that code. Every row gets an empty Location, Blocked set to 1,
        /// and a BranchCode equal to its BranchString. The same branch string can appear under
        /// different bank codes.
        /// </summary>
        public static string DefStr()
        {
            return " TRUNCATE TABLE banksbranchs; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '1','512',bbb.bankid,'','1','512' FROM banks AS bbb WHERE code = '10' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '2','621',bbb.bankid,'','1','621' FROM banks AS bbb WHERE code = '10' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '3','634',bbb.bankid,'','1','634' FROM banks AS bbb WHERE code = '10' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '4','752',bbb.bankid,'','1','752' FROM banks AS bbb WHERE code = '10' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '5','784',bbb.bankid,'','1','784' FROM banks AS bbb WHERE code = '10' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '6','788',bbb.bankid,'','1','788' FROM banks AS bbb WHERE code = '10' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '7','798',bbb.bankid,'','1','798' FROM banks AS bbb WHERE code = '10' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '8','905',bbb.bankid,'','1','905' FROM banks AS bbb WHERE code = '10' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '9','667',bbb.bankid,'','1','667' FROM banks AS bbb WHERE code = '10' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '10','785',bbb.bankid,'','1','785' FROM banks AS bbb WHERE code = '10' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '11','109',bbb.bankid,'','1','109' FROM banks AS bbb WHERE code = '11' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '12','516',bbb.bankid,'','1','516' FROM banks AS bbb WHERE code = '11' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '13','286',bbb.bankid,'','1','286' FROM banks AS bbb WHERE code = '12' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '14','290',bbb.bankid,'','1','290' FROM banks AS bbb WHERE code = '12' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '15','291',bbb.bankid,'','1','291' FROM banks AS bbb WHERE code = '12' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '16','292',bbb.bankid,'','1','292' FROM banks AS bbb WHERE code = '12' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '17','538',bbb.bankid,'','1','538' FROM banks AS bbb WHERE code = '12' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '18','621',bbb.bankid,'','1','621' FROM banks AS bbb WHERE code = '12' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '19','695',bbb.bankid,'','1','695' FROM banks AS bbb WHERE code = '12' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '20','699',bbb.bankid,'','1','699' FROM banks AS bbb WHERE code = '12' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '21','95',bbb.bankid,'','1','95' FROM banks AS bbb WHERE code = '10' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '22','193',bbb.bankid,'','1','193' FROM banks AS bbb WHERE code = '4' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '23','734',bbb.bankid,'','1','734' FROM banks AS bbb WHERE code = '17' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '24','742',bbb.bankid,'','1','742' FROM banks AS bbb WHERE code = '17' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '25','343',bbb.bankid,'','1','343' FROM banks AS bbb WHERE code = '14' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '26','361',bbb.bankid,'','1','361' FROM banks AS bbb WHERE code = '14' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '27','381',bbb.bankid,'','1','381' FROM banks AS bbb WHERE code = '14' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '28','454',bbb.bankid,'','1','454' FROM banks AS bbb WHERE code = '20' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '29','483',bbb.bankid,'','1','483' FROM banks AS bbb WHERE code = '20' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '30','497',bbb.bankid,'','1','497' FROM banks AS bbb WHERE code = '20' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '31','563',bbb.bankid,'','1','563' FROM banks AS bbb WHERE code = '20' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '32','569',bbb.bankid,'','1','569' FROM banks AS bbb WHERE code = '20' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '33','494',bbb.bankid,'','1','494' FROM banks AS bbb WHERE code = '20' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '34','556',bbb.bankid,'','1','556' FROM banks AS bbb WHERE code = '20' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '35','667',bbb.bankid,'','1','667' FROM banks AS bbb WHERE code = '20' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '36','172',bbb.bankid,'','1','172' FROM banks AS bbb WHERE code = '31' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '37','177',bbb.bankid,'','1','177' FROM banks AS bbb WHERE code = '31' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '38','180',bbb.bankid,'','1','180' FROM banks AS bbb WHERE code = '31' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '39','977',bbb.bankid,'','1','977' FROM banks AS bbb WHERE code = '31' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '40','984',bbb.bankid,'','1','984' FROM banks AS bbb WHERE code = '31' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '41','172',bbb.bankid,'','1','172' FROM banks AS bbb WHERE code = '52' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '42','177',bbb.bankid,'','1','177' FROM banks AS bbb WHERE code = '52' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '43','180',bbb.bankid,'','1','180' FROM banks AS bbb WHERE code = '52' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '44','977',bbb.bankid,'','1','977' FROM banks AS bbb WHERE code = '52' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '45','984',bbb.bankid,'','1','984' FROM banks AS bbb WHERE code = '52' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '46','36',bbb.bankid,'','1','36' FROM banks AS bbb WHERE code = '54' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '47','37',bbb.bankid,'','1','37' FROM banks AS bbb WHERE code = '54' LIMIT 1; INSERT INTO banksbranchs ( id,BranchString, BankId, Location, Blocked, BranchCode) SELECT '48','39',bbb.bankid,'','1','39' FROM banks AS bbb WHERE code = '54' LIMIT 1;";
        }

        /// <summary>
        /// Defines the banksbranchs table. Its column order is what Insert's positional VALUES list
        /// and the positional reads rely on. MySQL stores BOOL as TINYINT(1), which is why Blocked
        /// reads back through GetBoolean.
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS BanksBranchs (Id INT AUTO_INCREMENT,BranchString VARCHAR(100),BankId INT,Location VARCHAR(100),Blocked BOOL,BranchCode VARCHAR(50),PRIMARY KEY(Id)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";
    }
}

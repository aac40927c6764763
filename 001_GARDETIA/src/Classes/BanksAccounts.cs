/*
 * Maps rows of the banksaccounts table to BanksAccounts objects and back, covering insert, update,
 * delete, lookup by BankCode or AccountId, listing and an existence check. Every method runs its
 * SQL through the one shared command MySQLClass.cmd1, resetting its text and, for the
 * parameterised queries, clearing its parameters first, so a reader from one call must be closed
 * before the next call runs. Writes and CheckExist report MySqlException as a false return, while
 * the read methods let exceptions propagate to the caller.
 */
using GARDETIA.Classes.Database;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;

namespace GARDETIA.Classes;

public class BanksAccounts
{
    /// <summary>
    /// Row key: filled from the database by insert or a retrieve method, and used by update and
    /// delete to pick the row.
    /// </summary>
    public long BanksAccountsId { get; set; }
    public String BankCode { get; set; }
    public string AccountId { get; set; }
    public int BankId { get; set; }
    public string AccountOwnerNo { get; set; }
    public string? ChId { get; set; }

    /// <summary>
    /// Starts text fields at "" so a new object binds empty strings rather than nulls; BankId and
    /// BanksAccountsId stay 0.
    /// </summary>
    public BanksAccounts()
    {
        BankCode = "";
        AccountId = "";
        AccountOwnerNo = "";
        ChId = "";
    }

    public bool insert()
    {
        try
        {
            // The statement is sent as a batch, and the SELECT appended below makes ExecuteScalar
            // return the id MySQL generated for this INSERT.
            MySQLClass.cmd1.CommandText = " INSERT INTO banksaccounts (BankCode,AccountId,BankId,AccountOwnerNo,ChId) VALUES (@BankCode, @AccountId, @BankId, @AccountOwnerNo, @ChId);";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@BankCode", BankCode ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@AccountId", AccountId ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@BankId", BankId);
            MySQLClass.cmd1.Parameters.AddWithValue("@AccountOwnerNo", AccountOwnerNo ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@ChId", ChId ?? "");
            MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
            // Stores the generated key on this object, so a later update or delete on the same
            // instance targets the inserted row.
            BanksAccountsId = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
            return true;
        }
        catch (MySqlException)
        {
        }

        return false;
    }

    /// <summary>
    /// Writes all fields to the row keyed by BanksAccountsId; returns true even when no row
    /// matches, since the affected-row count is ignored.
    /// </summary>
    public bool update()
    {
        try
        {
            MySQLClass.cmd1.CommandText =
                " UPDATE banksaccounts SET " +
                " BankCode = @BankCode, " +
                " AccountId = @AccountId, " +
                " BankId = @BankId, " +
                " AccountOwnerNo = @AccountOwnerNo, " +
                " ChId = @ChId " +
                " WHERE BanksAccountsId = '" + BanksAccountsId + "';";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@BankCode", BankCode ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@AccountId", AccountId ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@BankId", BankId);
            MySQLClass.cmd1.Parameters.AddWithValue("@AccountOwnerNo", AccountOwnerNo ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@ChId", ChId ?? "");

            MySQLClass.cmd1.ExecuteNonQuery();
            return true;
        }
        catch (MySqlException)
        {
        }

        return false;
    }

    /// <summary>
    /// Sets ChId on every row whose AccountId matches, not just one, and returns true even if none
    /// match.
    /// </summary>
    public static bool updateChId(string ChId, string AccountId)
    {
        try
        {
            MySQLClass.cmd1.CommandText =
                " UPDATE banksaccounts SET " +
                " ChId = @ChId " +
                " WHERE AccountId = @AccountId;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@ChId", ChId ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@AccountId", AccountId ?? "");

            MySQLClass.cmd1.ExecuteNonQuery();
            return true;
        }
        catch (MySqlException)
        {
        }

        return false;
    }

    /// <summary>
    /// Unlike the other writes, this catches every exception type, so any failure becomes a false
    /// return.
    /// </summary>
    public bool delete()
    {
        try
        {
            MySQLClass.cmd1.CommandText = "DELETE FROM banksaccounts WHERE BanksAccountsId = '" + BanksAccountsId + "';";
            MySQLClass.cmd1.ExecuteNonQuery();

            return true;
        }
        catch
        {
        }

        return false;
    }

    /// <summary>
    /// Returns null when no row matches; with several matches LIMIT 1 returns just one of them.
    /// </summary>
    public static BanksAccounts retrieveBanksAccoutsByCode(string BankCode)
    {
        BanksAccounts newBanksAccouts = null;
        MySQLClass.cmd1.CommandText = "SELECT * FROM banksaccounts WHERE BankCode = @BankCode LIMIT 1;";
        MySQLClass.cmd1.Parameters.Clear();
        MySQLClass.cmd1.Parameters.AddWithValue("@BankCode", BankCode ?? "");
        MySqlDataReader rdr = MySQLClass.cmd1.ExecuteReader();
        if (rdr.Read())
        {
            newBanksAccouts = new BanksAccounts();
            newBanksAccouts.BanksAccountsId = rdr.GetInt64(rdr.GetOrdinal("BanksAccountsId"));
            // The as-string cast gives null for a database NULL, so these fields can be null
            // despite the constructor's "" defaults.
            newBanksAccouts.BankCode = rdr["BankCode"] as string;
            newBanksAccouts.AccountId = rdr["AccountId"] as string;
            // GetInt32 and GetInt64 throw on a NULL column, so this method relies on
            // BanksAccountsId and BankId being non-null.
            newBanksAccouts.BankId = rdr.GetInt32(rdr.GetOrdinal("BankId"));
            newBanksAccouts.AccountOwnerNo = rdr["AccountOwnerNo"] as string;
            newBanksAccouts.ChId = rdr["ChId"] as string;
        }

        // The reader must be closed before cmd1 can run another query on the connection.
        rdr.Close();
        return newBanksAccouts;
    }

    public static BanksAccounts retrieveBanksAccoutsByAccountId(string AccountId)
    {
        BanksAccounts newBanksAccouts = null;
        MySQLClass.cmd1.CommandText = "SELECT * FROM banksaccounts WHERE AccountId = @AccountId LIMIT 1;";
        MySQLClass.cmd1.Parameters.Clear();
        MySQLClass.cmd1.Parameters.AddWithValue("@AccountId", AccountId ?? "");
        MySqlDataReader rdr = MySQLClass.cmd1.ExecuteReader();
        if (rdr.Read())
        {
            newBanksAccouts = new BanksAccounts();
            newBanksAccouts.BanksAccountsId = rdr.GetInt64(rdr.GetOrdinal("BanksAccountsId"));
            newBanksAccouts.BankCode = rdr["BankCode"] as string;
            newBanksAccouts.AccountId = rdr["AccountId"] as string;
            newBanksAccouts.BankId = rdr.GetInt32(rdr.GetOrdinal("BankId"));
            newBanksAccouts.AccountOwnerNo = rdr["AccountOwnerNo"] as string;
            newBanksAccouts.ChId = rdr["ChId"] as string;
        }

        rdr.Close();
        return newBanksAccouts;
    }

    /// <summary>
    /// Returns an empty list when the table has no rows; each row is mapped the same way as in the
    /// retrieve methods.
    /// </summary>
    public static List<BanksAccounts> AllBanksAccounts()
    {
        List<BanksAccounts> retValue = new();

        MySQLClass.cmd1.CommandText = "SELECT * FROM banksaccounts;";
        MySqlDataReader dataReader = MySQLClass.cmd1.ExecuteReader();
        while (dataReader.Read())
        {
            BanksAccounts newPos = new();

            newPos.BanksAccountsId = dataReader.GetInt64(dataReader.GetOrdinal("BanksAccountsId"));
            newPos.BankCode = dataReader["BankCode"] as string;
            newPos.AccountId = dataReader["AccountId"] as string;
            newPos.BankId = dataReader.GetInt32(dataReader.GetOrdinal("BankId"));
            newPos.AccountOwnerNo = dataReader["AccountOwnerNo"] as string;
            newPos.ChId = dataReader["ChId"] as string;
            retValue.Add(newPos);
        }

        dataReader.Close();
        return retValue;
    }

    /// <summary>
    /// Checks for an AccountId match, not the BanksAccountsId key, despite the parameter name.
    /// </summary>
    public static bool CheckExist(string BankAccountId)
    {
        try
        {
            // EXISTS always yields one row holding 1 or 0, e.g. 1 when an AccountId matches, which
            // becomes true.
            MySQLClass.cmd1.CommandText = "SELECT EXISTS(SELECT 1 FROM banksaccounts WHERE AccountId = @BankAccountId);";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@BankAccountId", BankAccountId ?? "");
            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            if (Reader.HasRows)
            {
                Reader.Read();
                int retValue = Reader.GetInt32(0);
                Reader.Close();
                if (retValue == 1)
                    return true;
                return false;
            }
        }
        catch (MySqlException)
        {
        }

        // Reached on a MySqlException, so a query error reads the same as "not found".
        return false;
    }
}

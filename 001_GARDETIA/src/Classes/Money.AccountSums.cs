/*
 * Account balances, sums and lookup text are built from the money, moneydet and accounts tables,
 * plus invoice lines for one method. Every method runs its SQL through a shared command from
 * MySQLClass: cmd1 for most, and cmd3 for the two period-sum methods. Each one clears the
 * command's parameters, sets new command text and reads through a MySqlDataReader, which is closed
 * before the command runs again. Some methods catch database errors and return their starting
 * value (false, an empty string, a partial dictionary or zeroed totals), while others let
 * exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using GARDETIA;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using static System.Windows.Forms.DataFormats;
using GARDETIA.Classes;
using MySql.Data.MySqlClient;
using SharpCompress.Common;

namespace GARDETIA.Classes;

public partial class Money : ICloneable
{

	#region Methods .........................................................

	/// <summary>
	/// Searches ShoesMoney vouchers whose moneynotes1 holds OrderId, using four queries in turn: an
	/// exact match, OrderId inside a comma list, at its start and at its end. For example, notes
	/// "7,12,30" with OrderId "12" match only the second query. With NotRetAccString true, the
	/// method returns true at the first query that yields a row. Otherwise it appends one line per
	/// query to AccString (the comma-joined account strings of detail row 1, or an empty line) and
	/// returns false. Any exception also returns false.
	/// </summary>
	public static bool CheckExistShoesMoney(string OrderId, ref string AccString, bool NotRetAccString = true)
	{
		MySqlDataReader myReader = null;
		try
		{
			MySQLClass.cmd1.CommandText = $"SELECT GROUP_CONCAT(ac.accountstring) AS result" + Environment.NewLine +
			$"FROM money AS m JOIN moneydet AS mdet ON mdet.moneyid = m.moneyid " + Environment.NewLine +
			$"JOIN accounts AS ac ON ac.accountid = mdet.theaccountid " + Environment.NewLine +
			$"WHERE m.moneytype = '{Global.Enums.MoneyType.ShoesMoney.ToString()}' " + Environment.NewLine +
			$"AND moneynotes1 = @OrderId AND detid = '1' " + Environment.NewLine +
			$"HAVING NOT ISNULL(result); ";
			// Parameters are cleared because cmd1 is shared; the @OrderId added here stays in
			// place for the three later queries, which only replace CommandText.
			MySQLClass.cmd1.Parameters.Clear();
			MySQLClass.cmd1.Parameters.AddWithValue("@OrderId", OrderId);

            myReader = MySQLClass.cmd1.ExecuteReader();
			// Without a GROUP BY the aggregate always gives one row, and HAVING drops it when
			// nothing matched, so HasRows means at least one account was found.
			if (myReader.HasRows && NotRetAccString)
				return true;
			if (myReader.Read())
			{
				AccString = AccString + myReader.GetValue<string>(0) + Environment.NewLine;
			}
			else
				AccString = AccString + Environment.NewLine;
			// The reader must be closed before cmd1 runs the next query.
			if (myReader != null)
				myReader.Close();


			MySQLClass.cmd1.CommandText = $"SELECT GROUP_CONCAT(ac.accountstring) AS result" + Environment.NewLine +
			$"FROM money AS m JOIN moneydet AS mdet ON mdet.moneyid = m.moneyid " + Environment.NewLine +
			$"JOIN accounts AS ac ON ac.accountid = mdet.theaccountid " + Environment.NewLine +
			$"WHERE m.moneytype = '{Global.Enums.MoneyType.ShoesMoney.ToString()}' " + Environment.NewLine +

			$"AND moneynotes1 LIKE CONCAT('%,', @OrderId, ',%') AND detid = '1' " + Environment.NewLine +
			$"HAVING NOT ISNULL(result); ";

            myReader = MySQLClass.cmd1.ExecuteReader();
			if (myReader.HasRows && NotRetAccString)
				return true;
			if (myReader.Read())
			{
				AccString = AccString + myReader.GetValue<string>(0) + Environment.NewLine;
			}
			else
				AccString = AccString + Environment.NewLine;
			if (myReader != null)
				myReader.Close();

			MySQLClass.cmd1.CommandText = $"SELECT GROUP_CONCAT(ac.accountstring) AS result" + Environment.NewLine +
			$"FROM money AS m JOIN moneydet AS mdet ON mdet.moneyid = m.moneyid " + Environment.NewLine +
			$"JOIN accounts AS ac ON ac.accountid = mdet.theaccountid " + Environment.NewLine +
			$"WHERE m.moneytype = '{Global.Enums.MoneyType.ShoesMoney.ToString()}' " + Environment.NewLine +

			$"AND moneynotes1 LIKE CONCAT(@OrderId, ',%') AND detid = '1' " + Environment.NewLine +
			$"HAVING NOT ISNULL(result); ";

            myReader = MySQLClass.cmd1.ExecuteReader();
			if (myReader.HasRows && NotRetAccString)
				return true;
			if (myReader.Read())
			{
				AccString = AccString + myReader.GetValue<string>(0) + Environment.NewLine;
			}
			else
				AccString = AccString + Environment.NewLine;
			if (myReader != null)
				myReader.Close();

			MySQLClass.cmd1.CommandText = $"SELECT GROUP_CONCAT(ac.accountstring) AS result" + Environment.NewLine +
			$"FROM money AS m JOIN moneydet AS mdet ON mdet.moneyid = m.moneyid " + Environment.NewLine +
			$"JOIN accounts AS ac ON ac.accountid = mdet.theaccountid " + Environment.NewLine +
			$"WHERE m.moneytype = '{Global.Enums.MoneyType.ShoesMoney.ToString()}' " + Environment.NewLine +

			$"AND moneynotes1 LIKE CONCAT('%,', @OrderId) AND detid = '1' " + Environment.NewLine +
			$"HAVING NOT ISNULL(result); ";

            myReader = MySQLClass.cmd1.ExecuteReader();
			if (myReader.HasRows && NotRetAccString)
				return true;
			if (myReader.Read())
			{
				AccString = AccString + myReader.GetValue<string>(0) + Environment.NewLine;
			}
			else
				AccString = AccString + Environment.NewLine;
			if (myReader != null)
				myReader.Close();


			
			
			return false;
		}
		catch
		{ return false; }
		finally
		{
			if (myReader != null)
				myReader.Close();

		}
	}
	/// <summary>
	/// Finds the newest voucher (highest moneyid) of the given type that has a detail line on
	/// AccId, then sums moneyneg over every detail line of that voucher, not only AccId's line. A
	/// blank type means MoneyIn. When no voucher exists, the join is empty and IFNULL makes the
	/// result "0"; on an exception the empty string is returned.
	/// </summary>
	public static string LastMoneyIn(string AccId, string moneytype = "")
	{
		string returnedVal = "";
		MySqlDataReader myReader = null;
		if (string.IsNullOrWhiteSpace(moneytype))
        {
            moneytype = Global.Enums.MoneyType.MoneyIn.ToString();
        }

		try
		{
			MySQLClass.cmd1.CommandText = $@"
                    SELECT IFNULL(SUM(d.moneyneg) ,0)
                    FROM moneydet AS d JOIN (
                    SELECT MAX(m.moneyid) AS moneyid
                    FROM moneydet AS mdet JOIN money AS m ON mdet.moneyid = m.moneyid 
                    AND mdet.theaccountid = @AccId 
                    AND m.moneytype = @MoneyType) AS d1
                    ON d1.moneyid = d.moneyid
                    ";
			MySQLClass.cmd1.Parameters.Clear();
			MySQLClass.cmd1.Parameters.AddWithValue("@AccId", AccId);
			MySQLClass.cmd1.Parameters.AddWithValue("@MoneyType", moneytype);
            myReader = MySQLClass.cmd1.ExecuteReader();
            if (myReader.Read())
            {
                returnedVal = myReader.GetValue<string>(0);
            }
            return returnedVal;

        }
        catch
        { return returnedVal; }
		finally
		{
			if (myReader != null)
				myReader.Close();

		}
	}

	/// <summary>
	/// Gives opening balances before StartFrom: for every account except CapitalAccId, it sums
	/// moneypos minus moneyneg over vouchers dated strictly before that date and keeps only
	/// non-zero totals. For example, 500 in and 200 out before the date gives an entry of 300 for
	/// that account. GROUP BY keeps the keys unique for Add. On an error, the rows read so far are
	/// returned.
	/// </summary>
	public static Dictionary<string, double> GetGroupedAccountsMoney(string CapitalAccId, string StartFrom)
	{
		MySqlDataReader myReader = null;
		Dictionary<string, double> ResDict = new Dictionary<string, double>();
		MySQLClass.cmd1.CommandText = $" SELECT ac.accountid,SUM(moneypos) - SUM(moneyneg) AS quant " +
				$" FROM moneydet AS mdet JOIN accounts AS ac ON mdet.theaccountid = ac.accountid " +
				$" JOIN money AS m ON m.moneyid = mdet.moneyid AND DATE(moneydate) < DATE(@StartFrom) " +
				$" WHERE ac.accountid != @CapitalAccId " +
				$" GROUP BY ac.accountid HAVING quant != 0; ";
		MySQLClass.cmd1.Parameters.Clear();
		MySQLClass.cmd1.Parameters.AddWithValue("@StartFrom", StartFrom);
		MySQLClass.cmd1.Parameters.AddWithValue("@CapitalAccId", CapitalAccId);
		try
		{
			myReader = MySQLClass.cmd1.ExecuteReader();

			while (myReader.Read())
			{
                ResDict.Add(myReader.GetValue<string>(0), myReader.GetDouble(1));
			}


		}
		catch
		{ }
		finally
		{
			if (myReader != null)
				myReader.Close();
		}
		return ResDict;

	}
	/// <summary>
	/// Lists each sub-account whose id starts with Accountid (Accountid itself excluded), ordered
	/// by account string. C4 holds the last MoneyIn/MoneyOut date and C5 the last movement of any
	/// type. C6 to C13 are placeholders for item sums, and C14/C15 split the balance, rounded to
	/// one decimal: a negative balance goes into C14 as a positive number, otherwise into C15. When
	/// ZeroAccMoney is false, accounts with an absolute balance of 1 or less, or with no movements,
	/// are dropped. The method returns the C14 and C15 totals over the processed rows.
	/// </summary>
	public double[] GetMainCommissionDetails(string Accountid, DataTable dt, string projectid, bool ZeroAccMoney)
	{
		double[] TotalSum = new double[2];

		MySQLClass.cmd1.CommandText = "SELECT ac.accountid AS C1,ac.accountstring AS C2,ac.tel1 AS C3,IFNULL(LastMIn.d,' ') AS C4,IFNULL(LastMon.d,' ') AS C5, " + Environment.NewLine +
				" '' AS C6,'' AS C7,'' AS C8,'' AS C9,'' AS C10, '' AS C11,'' AS C12,'' AS C13, " + Environment.NewLine +
				" IF(AccMoney.d < 0, -AccMoney.d, 0.0) AS C14, IF(AccMoney.d >= 0, AccMoney.d, 0.0) AS C15" + Environment.NewLine +
				" FROM accounts AS ac " + Environment.NewLine +
				" LEFT JOIN (SELECT theaccountid, DATE(MAX(moneydate)) AS d FROM money AS m LEFT JOIN moneydet AS md ON md.moneyid = m.moneyid " + Environment.NewLine +
				" WHERE m.moneytype IN('MoneyIn', 'MoneyOut') AND md.theaccountid LIKE CONCAT(@AccountId, '%') AND md.theaccountid != @AccountId " + Environment.NewLine +
				" GROUP BY theaccountid ) AS LastMIn ON LastMin.theaccountid = ac.accountid " + Environment.NewLine +
				" LEFT JOIN (SELECT theaccountid, DATE(MAX(moneydate)) AS d FROM money AS m LEFT JOIN moneydet AS md ON md.moneyid = m.moneyid " + Environment.NewLine +
				" WHERE md.theaccountid LIKE CONCAT(@AccountId, '%') AND md.theaccountid != @AccountId " + Environment.NewLine +
				" GROUP BY theaccountid) AS LastMon ON LastMon.theaccountid = ac.accountid " + Environment.NewLine +
				" LEFT JOIN (SELECT theaccountid, ROUND(SUM(moneypos - moneyneg), 1) AS d " + Environment.NewLine +
				" FROM moneydet WHERE theaccountid LIKE CONCAT(@AccountId, '%') AND theaccountid != @AccountId " + Environment.NewLine +
				" GROUP BY theaccountid) AS AccMoney ON AccMoney.theaccountid = ac.accountid " + Environment.NewLine +
				" WHERE accountid LIKE CONCAT(@AccountId, '%') AND accountid != @AccountId " +
				(ZeroAccMoney ? " " : " AND ABS(AccMoney.d) > 1 ") + " ORDER BY ac.accountstring;";
		MySQLClass.cmd1.Parameters.Clear();
		MySQLClass.cmd1.Parameters.AddWithValue("@AccountId", Accountid);
		MySqlDataAdapter dataAdapter = new MySqlDataAdapter(MySQLClass.cmd1);
		DataSet SS = null;

		try
		{
			SS = new DataSet();
			dataAdapter.Fill(SS);

		}
		catch (Exception)
		{
			// If the fill fails, zero totals are returned and dt is left untouched.
			return TotalSum;
		}
		finally
		{
			dataAdapter.Dispose();
		}

		MySqlDataReader myReader = null;
		// The option's ids have their spaces removed and each id is quoted for the IN list, so "3,
		// 7" becomes "'3','7'".
		string itemids = SystemOptions.GetVal("Commission-ItemS-IDs").ToString();
		itemids = (itemids.Replace(" ", string.Empty));
		itemids = "'" + itemids.Replace(",", "','") + "'";
		foreach (DataRow Dr in SS.Tables[0].Rows)
		{
			try
			{
				// Per row, this sums field1 of itemslastprices for that row's account for each
				// configured item, with 0 when none exist. LIMIT 8 matches the eight placeholder
				// columns C6 to C13.
				MySQLClass.cmd1.CommandText = $"SELECT i.itemstring,SUM(IFNULL(lp.field1,0)) FROM items AS i  " + Environment.NewLine +
$" LEFT JOIN (SELECT * FROM itemslastprices WHERE theaccountid = @RowAccountId  ) AS lp " + Environment.NewLine +
$" ON lp.theitemid = i.itemid " + Environment.NewLine +
$" WHERE i.itemid IN({itemids}) " + Environment.NewLine +
$" GROUP BY i.itemid LIMIT 8 ";
				MySQLClass.cmd1.Parameters.Clear();
				MySQLClass.cmd1.Parameters.AddWithValue("@RowAccountId", Dr[0].ToString());

				DateTime Mon1, Mon2;
				DateTime TheNow = DateTime.Now;
				TheNow = TheNow.Date + new TimeSpan(0, 0, 0);
				// The IFNULL placeholder ' ' counts as whitespace, so accounts without a date are
				// skipped. A date is replaced by the days since it: a date three days before today
				// becomes "3", and today's date becomes a fixed text.
				if (!string.IsNullOrWhiteSpace(Dr[3].ToString()))
				{

					// If parsing fails, Mon1 stays at the default DateTime, so the check below
					// leaves the column unchanged.
					DateTime.TryParse(Dr[3].ToString(), out Mon1);

					Mon1 = Mon1.Date + new TimeSpan(0, 0, 0);
					if (Mon1 != new DateTime())
					{
						if (Mon1.ToShortDateString() != TheNow.ToShortDateString())
							Dr[3] = (TheNow.Subtract(Mon1)).TotalDays.ToString();
						else
							Dr[3] = "اليوم";
					}

				}
				if (!string.IsNullOrWhiteSpace(Dr[4].ToString()))
				{
					DateTime.TryParse(Dr[4].ToString(), out Mon2);
					Mon2 = Mon2.Date + new TimeSpan(0, 0, 0);
					if (Mon2 != new DateTime())
					{
						if (Mon2.ToShortDateString() != TheNow.ToShortDateString())
							Dr[4] = (TheNow.Subtract(Mon2)).TotalDays.ToString();
						else
							Dr[4] = "اليوم";
					}
				}


				if (myReader != null)
					myReader.Close();
				myReader = null;

				if (!string.IsNullOrWhiteSpace(itemids))
				{
					try
					{
						myReader = MySQLClass.cmd1.ExecuteReader();
						// Index 5 is C6, so the item sums fill C6 onward in item order.
						int i = 5;
						while (myReader.Read())
						{
							Dr[i++] = myReader.GetDouble(1);
						}
					}
					finally
					{
						if (myReader != null)
							myReader.Close();
					}


				}

				// Dr[13] and Dr[14] are C14 and C15; a failed parse adds 0.
				double d, d1;
				double.TryParse(Dr[13].ToString(), out d);
				double.TryParse(Dr[14].ToString(), out d1);

				TotalSum[0] += d;
				TotalSum[1] += d1;

				// The row is copied by ItemArray, so dt needs the same 15 columns in this order.
				// An exception anywhere in a row skips its remaining steps and moves to the next
				// row.
				dt.Rows.Add(Dr.ItemArray);
			}
			catch
			{ }
		}


		return TotalSum;
	}

	/// <summary>
	/// Returns the account ids from up to two detail lines of a voucher, in whatever order the
	/// database returns them; missing slots stay null. Exceptions reach the caller.
	/// </summary>
	public string[] retreiveAccountIDbyMoneyID(string MoneyID)
	{
		string[] resultReturned = new string[2];
		int mycount = 0;

		MySQLClass.cmd1.CommandText = "SELECT * FROM moneydet WHERE MoneyId=@MoneyId limit 2;";
		MySQLClass.cmd1.Parameters.Clear();
		MySQLClass.cmd1.Parameters.AddWithValue("@MoneyId", MoneyID);

		MySqlDataReader myReader = MySQLClass.cmd1.ExecuteReader();

		while (myReader.Read())
		{

			resultReturned[mycount] = myReader.GetValue<string>(myReader.GetOrdinal("theAccountId"));
			mycount++;
		}

		myReader.Close();

		return resultReturned;
	}

	/// <summary>
	/// MemberwiseClone gives a shallow copy, so reference-type fields are shared with the original.
	/// </summary>
	public object Clone()
	{
		return MemberwiseClone();
	}

	/// <summary>
	/// Returns [in, out] for an account, converted to currency CurrId. Type "Prev" counts vouchers
	/// dated before DateFromOrTo, "Now" counts all of them (optionally only one MoneyType), and any
	/// other value counts those after the date. The inner query groups by voucher currency, and the
	/// outer query adds the groups. JustForThisCurr keeps only CurrId vouchers, and a non-blank
	/// PrjId filters by project. A caller may pass its own command; otherwise MySQLClass.cmd3 is
	/// used.
	/// </summary>
	public double[] RetreivePrevOrNxtSumInOut(string AccountID, string DateFromOrTo, string Type, string CurrVal, string CurrId,
		string PrjId, string MoneyType = "", bool JustForThisCurr = false, MySqlCommand cmd3 = null)
	{

		if (cmd3 == null)
			cmd3 = MySQLClass.cmd3;

		double[] AccBalanceBeforeDate = { 0.0, 0.0 }; // { the in , out}

		if (Type.Equals("Prev"))
		{

			// Per currency group: if the group is the user's default currency and also CurrId, the
			// raw sums are used. If it is CurrId, each amount is divided by its own voucher rate;
			// otherwise the amount is divided by CurrVal. Example: target 2 with CurrVal 4, 100 in
			// currency 2 at rate 5 gives 20, and 80 in currency 3 gives 20, so the in total is 40.
			cmd3.CommandText = " SELECT IFNULL(SUM(MPos),0),IFNULL(SUM(MNeg),0) FROM ( SELECT " +
					" IF(M.CurrId = " + Global.UserParameter.CurrentUser.DefCurrency + " AND M.CurrId = @CurrId,IFNULL(SUM(D.MoneyPos),0),IF(M.CurrId = @CurrId,IFNULL(SUM(D.MoneyPos/M.CurrVal),0),IFNULL(SUM(D.MoneyPos/@CurrVal),0))) AS MPos, " +
					" IF(M.CurrId = " + Global.UserParameter.CurrentUser.DefCurrency + " AND M.CurrId = @CurrId,IFNULL(SUM(D.MoneyNeg),0),IF(M.CurrId = @CurrId,IFNULL(SUM(D.MoneyNeg/M.CurrVal),0),IFNULL(SUM(D.MoneyNeg/@CurrVal),0))) AS MNeg " +
					" FROM money AS M JOIN moneydet AS D ON  D.MoneyId = M.MoneyId " +
					" WHERE D.theAccountId = @AccountId " +
					" AND DATE(M.MoneyDate) < @DateFromOrTo " + (JustForThisCurr ? " AND m.currid = @CurrId " : " ") + Environment.NewLine +
					(String.IsNullOrWhiteSpace(PrjId) ? "" : " AND m.moneyprjid = @PrjId ") +
					" GROUP BY M.CurrId " +
					" ORDER BY M.MoneyDate ASC " +
					" ) AS a; ";

		}
		else if (Type.Equals("Now"))
		{

			// Here the raw sums are used when CurrId is 1. Otherwise one in the target currency is
			// divided by its own rate and any other by CurrVal.
			cmd3.CommandText = " SELECT IFNULL(SUM(MPos),0),IFNULL(SUM(MNeg),0) FROM ( SELECT " +
					" IF(@CurrId = 1,IFNULL(SUM(D.MoneyPos),0),IF(M.CurrId = @CurrId,IFNULL(SUM(D.MoneyPos/M.CurrVal),0),IFNULL(SUM(D.MoneyPos/@CurrVal),0))) AS MPos, " +
					" IF(@CurrId = 1,IFNULL(SUM(D.MoneyNeg),0),IF(M.CurrId = @CurrId,IFNULL(SUM(D.MoneyNeg/M.CurrVal),0),IFNULL(SUM(D.MoneyNeg/@CurrVal),0))) AS MNeg " +
					" FROM money AS M JOIN moneydet AS D ON  D.MoneyId = M.MoneyId " +
					" WHERE D.theAccountId = @AccountId " + (JustForThisCurr ? " AND m.currid = @CurrId " : " ") + Environment.NewLine +
					(String.IsNullOrWhiteSpace(PrjId) ? "" : " AND m.moneyprjid = @PrjId ") +
					(String.IsNullOrWhiteSpace(MoneyType) ? "" : " AND MoneyType = @MoneyType ") +
					" GROUP BY M.CurrId " +
					" ORDER BY M.MoneyDate ASC " +
					" ) AS a; ";


		}
		else
		{

			// Same conversion as the Prev query, but it counts only dates after DateFromOrTo.
			cmd3.CommandText = " SELECT IFNULL(SUM(MPos),0),IFNULL(SUM(MNeg),0) FROM ( SELECT " +
					" IF(M.CurrId = " + Global.UserParameter.CurrentUser.DefCurrency + " AND M.CurrId = @CurrId,IFNULL(SUM(D.MoneyPos),0),IF(M.CurrId = @CurrId,IFNULL(SUM(D.MoneyPos/M.CurrVal),0),IFNULL(SUM(D.MoneyPos/@CurrVal),0))) AS MPos, " +
					" IF(M.CurrId = " + Global.UserParameter.CurrentUser.DefCurrency + " AND M.CurrId = @CurrId,IFNULL(SUM(D.MoneyNeg),0),IF(M.CurrId = @CurrId,IFNULL(SUM(D.MoneyNeg/M.CurrVal),0),IFNULL(SUM(D.MoneyNeg/@CurrVal),0))) AS MNeg " +
					" FROM money AS M JOIN moneydet AS D ON  D.MoneyId = M.MoneyId " +
					" WHERE D.theAccountId = @AccountId " +
					" AND DATE(M.MoneyDate) > @DateFromOrTo " + (JustForThisCurr ? " AND m.currid = @CurrId " : " ") + Environment.NewLine +
					(String.IsNullOrWhiteSpace(PrjId) ? "" : " AND m.moneyprjid = @PrjId ") +
					" GROUP BY M.CurrId " +
					" ORDER BY M.MoneyDate ASC " +
					" ) AS a; ";

		}


		// All six parameters are added for every branch; each query uses only the ones it names.
		cmd3.Parameters.Clear();
		cmd3.Parameters.AddWithValue("@AccountId", AccountID);
		cmd3.Parameters.AddWithValue("@DateFromOrTo", DateFromOrTo);
		cmd3.Parameters.AddWithValue("@CurrVal", CurrVal);
		cmd3.Parameters.AddWithValue("@CurrId", CurrId);
		cmd3.Parameters.AddWithValue("@PrjId", PrjId);
		cmd3.Parameters.AddWithValue("@MoneyType", MoneyType);
		MySqlDataReader myReader = cmd3.ExecuteReader();

		// The outer SELECT yields a single row, which is added to the zeroed pair.
		while (myReader.Read())
		{
			AccBalanceBeforeDate[0] += myReader.GetDouble(0);
			AccBalanceBeforeDate[1] += myReader.GetDouble(1);
		}
		myReader.Close();

		return AccBalanceBeforeDate;

	}

	/// <summary>
	/// Sums quantity times col1 of invoice lines flagged spcol7 = '1' on the account's invoices,
	/// before the date for "Prev" and after it for any other Type. A negative total goes into slot
	/// 0 as a positive number, otherwise into slot 1. For example, -150 gives {150, 0} and 200
	/// gives {0, 200}. It always uses MySQLClass.cmd3, and exceptions reach the caller.
	/// </summary>
	public double[] RetreivePrevOrNxtHolla(string AccountID, string DateFromOrTo, string Type)
	{

		double[] AccBalanceBeforeDate = { 0.0, 0.0 }; // { the in , out}

		if (Type.Equals("Prev"))
		{

			MySQLClass.cmd3.CommandText = " SELECT IFNULL(SUM(idett.quantity*idett.col1),0) AS Holla " +
					" FROM invoicesdet AS idett JOIN invoices AS i ON i.invoiceid = idett.theinvoiceid " +
					" WHERE idett.theinvoiceid = i.invoiceid AND idett.spcol7 = '1' AND i.theAccountId = @AccountId " +
					" AND DATE(i.invoiceDate) < @DateFromOrTo; ";

		}
		else
		{

			MySQLClass.cmd3.CommandText = " SELECT IFNULL(SUM(idett.quantity*idett.col1),0) AS Holla " +
					" FROM invoicesdet AS idett JOIN invoices AS i ON i.invoiceid = idett.theinvoiceid " +
					" WHERE idett.theinvoiceid = i.invoiceid AND idett.spcol7 = '1' AND i.theAccountId = @AccountId " +
					" AND DATE(i.invoiceDate) > @DateFromOrTo; ";

		}


		MySQLClass.cmd3.Parameters.Clear();
		MySQLClass.cmd3.Parameters.AddWithValue("@AccountId", AccountID);
		MySQLClass.cmd3.Parameters.AddWithValue("@DateFromOrTo", DateFromOrTo);

		MySqlDataReader myReader = MySQLClass.cmd3.ExecuteReader();

		if (myReader.Read())
		{
			// IFNULL makes the single row 0 when no lines match, which gives {0, 0}.
			if (myReader.GetDouble(0) < 0.0)
			{
				AccBalanceBeforeDate[0] = Math.Abs(myReader.GetDouble(0));
				AccBalanceBeforeDate[1] = 0.0;
			}
			else
			{
				AccBalanceBeforeDate[0] = 0.0;
				AccBalanceBeforeDate[1] = Math.Abs(myReader.GetDouble(0));
			}
		}

		myReader.Close();

		return AccBalanceBeforeDate;

	}


	#endregion
}

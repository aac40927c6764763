/*
 * Builds account ledger reports from MySQL for the Money class, using the shared command
 * MySQLClass.cmd1. MainMofassalWithoutZeros reads every non-zero money detail line for a
 * prefix-matched set of accounts in date order. It writes formatted rows into a caller-supplied
 * DataTable while keeping running debit and credit totals per account. For each account it
 * brackets the rows with opening and closing balances from RetreivePrevOrNxtSumInOut, and it
 * expands invoice-linked lines into their item rows. AccountMoneySummary returns per-account
 * totals for money dated outside a range as a fresh DataTable.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;
using System.Windows.Forms.VisualStyles;
using System.Data.Common;
using GARDETIA.Classes.Database;
using GARDETIA.Global;

namespace GARDETIA.Classes
{
    public partial class Money : ICloneable
    {
        // _______________ Functions ___________________
        #region Functions

        public double[] MainMofassalWithoutZeros(string AccountID, string DateFrom, string DateTo, DataTable dt, string CurrVal, string CurrId, string PrjId, string lateAcc)
        {
            // Index 0 is the running debit total and index 1 the running credit total. Both are
            // reset at each new account, so the returned pair describes only the last account
            // read, or {0, 0} when no rows match.
            double[] TotSums = new double[2];

            // For example, lateAcc "'1201', 1202" yields ids ["1201", "1202"] and names
            // ["@lateAcc0", "@lateAcc1"]. Each id is bound as its own parameter instead of being
            // pasted into the SQL.
            string[] lateAccIds = string.IsNullOrWhiteSpace(lateAcc) ? new string[0] : SplitAccountIdList(lateAcc);
            string[] lateAccNames = new string[lateAccIds.Length];
            for (int i = 0; i < lateAccIds.Length; i++)
                lateAccNames[i] = "@lateAcc" + i;
            // If lateAcc is non-blank but holds only commas, no names are made and the filter
            // becomes IN (NULL), which matches no account.
            string lateAccList = lateAccNames.Length > 0 ? string.Join(",", lateAccNames) : "NULL";

            // Amounts are converted into the target currency. When the voucher's currency is
            // @currId, the amount is divided by the voucher's own currval; otherwise it is divided
            // by @currVal. For example, MoneyPos 1500 with currval 1.5 gives 1000. The account
            // filter is a prefix match, so "12" also selects 120 and 1201. The ORDER BY keeps each
            // account's rows together and each invoice's item rows adjacent, which the loop below
            // depends on.
            MySQLClass.cmd1.CommandText = " SELECT IF(d.MoneyDetString = '',IF(m.MoneyString LIKE 'سند قبض' || m.MoneyString LIKE 'سند صرف',CONCAT(m.MoneyString,' رقم ',m.TYPECNTR,' '),m.MoneyString), " +
            " CONCAT(IF(m.MoneyString LIKE 'سند قبض' || m.MoneyString LIKE 'سند صرف',CONCAT(m.MoneyString,' رقم ',m.TYPECNTR,' '),m.MoneyString),' - ',d.MoneyDetString)) AS Rs1, " +
            " m.MoneyNotes2,m.MoneyDate ,IFNULL(IF(m.Currid=@currId,d.MoneyPos/m.currval,d.MoneyPos/@currVal),0),IFNULL(IF(m.Currid=@currId,d.MoneyNeg/m.currval,d.MoneyNeg/@currVal),0), " +
            " CONCAT('شيك ',IF(c.ChId != '','#(', ''),c.ChId,IF(c.ChId != '',') ', ''),'ت. استحقاق ',DATE(c.CheckDate)), " +
            " IF(m.Currid=@currId,IFNULL(c.CheckValue,0)/m.currval,IFNULL(c.CheckValue,0)/@currVal),IFNULL(d.Checks,0),IFNULL(it.ItemString,''), " +
            " IFNULL(id.Price,0),IFNULL(id.Quantity,0),IFNULL(d.theInvoiceId,0),IFNULL(i.totvalue,0),IFNULL(i.invoicetype,''),IFNULL(d.MoneyDetType,'0'), " +
            " IFNULL(i.InvoiceNote,''),IFNULL(it.ItemType,''),IFNULL(id.Col5,''),IFNULL(id.col4,'0'),ac.AccountString,IFNULL(actit.accounttitlestring,''),ac.AccountId  " +
            " FROM moneydet AS d LEFT JOIN checksdet AS c ON d.Checks = c.MoneyId " +
            " JOIN money AS m ON d.MoneyId = m.MoneyId " +
            " LEFT JOIN invoices AS i ON i.InvoiceId=d.theInvoiceId " +
            " LEFT JOIN invoicesdet AS id ON id.theInvoiceId=i.InvoiceId " +
            " LEFT JOIN items AS it ON it.ItemId=id.theItemId " +
            " JOIN accounts AS ac ON d.theAccountId = ac.AccountId " +
            " LEFT JOIN accounttitles AS actit ON ac.accounttitle= actit.accounttitleid " +
            " WHERE ac.AccountId LIKE CONCAT(@accountId, '%') AND ac.AccountType != 2 " + ((string.IsNullOrWhiteSpace(lateAcc) == false) ? " AND ac.AccountID IN (" + lateAccList + ") " : "") + " " +
            " AND DATE(m.MoneyDate) BETWEEN @dateFrom AND @dateTo " +
            " AND (d.MoneyPos != 0 OR d.MoneyNeg != 0)  AND IFNULL(it.ItemType,'') != 'b_al' " + ((string.IsNullOrWhiteSpace(PrjId)) ? "" : " AND m.moneyprjid = @prjId ") + " ORDER BY AccountId ASC,DATE_FORMAT(m.MoneyDate, '%Y-%m-%d') ASC,m.MoneyId ASC,d.MoneyDetType ASC;";

            // cmd1 is shared, so parameters from an earlier use must go. @prjId is bound even when
            // the project clause is left out of the SQL.
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@accountId", AccountID);
            MySQLClass.cmd1.Parameters.AddWithValue("@dateFrom", DateFrom);
            MySQLClass.cmd1.Parameters.AddWithValue("@dateTo", DateTo);
            MySQLClass.cmd1.Parameters.AddWithValue("@currId", CurrId);
            MySQLClass.cmd1.Parameters.AddWithValue("@currVal", CurrVal);
            MySQLClass.cmd1.Parameters.AddWithValue("@prjId", PrjId);
            for (int i = 0; i < lateAccIds.Length; i++)
                MySQLClass.cmd1.Parameters.AddWithValue(lateAccNames[i], lateAccIds[i]);

            MySqlDataReader dr;
            // The reader is opened before the try, so the finally block only covers a reader that
            // really exists.
            dr = MySQLClass.cmd1.ExecuteReader();
            try
            {
            string note1;
            string note2;
            string date;
            double Pric = 0;
            double Qty = 0;
            // True while the reader is inside an invoice whose item rows are being listed. Its
            // rows then go through the invoice block instead of being treated as new entries.
            bool invFound = false;
            // Holds the invoice id (column 11) of the current row. currmoneyid holds the id of the
            // invoice being expanded, so the two can be compared.
            Int64 sameMoneyId = 0;
            Int64 currmoneyid = 0;
            // Set for "Sell" invoices with an integer detail type. When the next invoice starts,
            // it makes that transition close with an optional blank row instead of a plain reset.
            bool skipthis = false;
            // Records that a tag "3" header or tag "4" separator has already been written for the
            // current invoice. This stops the separator repeating and decides whether a blank row
            // closes a Sell invoice.
            bool leter = false;
            string invtype = "";
            // invType1 is the invoice type (column 13). invType is the detail type last handled
            // (column 14). invtype is the current row's detail type.
            string invType1 = "";
            string invType = "";
            string invNote = "";
            string itemType = "";
            string itemUnit = "";
            string accTitle = "";
            string accTitleNames = "";
            // Id of the account whose rows are being written. An empty value means no row has been
            // read yet.
            string accCompId = "";

            while (dr.Read())
            {
                note1 = "";
                note2 = "";
                date = dr.GetDateTime(2).ToString(HelperVars.DateOnlyFormat);

                // When the account changes after the first one, the previous account is closed
                // first. Its later movements are added to its totals, and a closing row is written
                // only if they are non-zero.
                if (!accCompId.Equals(dr.GetValue<string>(21)) && !string.IsNullOrWhiteSpace(accCompId))
                {
                    double[] Nx = (new Money()).RetreivePrevOrNxtSumInOut(accCompId, DateTo, "Nxt", CurrVal, CurrId, PrjId, "", false, null);
                    TotSums[0] = TotSums[0] + Nx[0];
                    TotSums[1] = TotSums[1] + Nx[1];
                    if (Nx[0] != 0 || Nx[1] != 0)
                        dt.Rows.Add("رصيد نهاية المدة", DateTo,
                            Nx[0].ToString("0.0"),
                            Nx[1].ToString("0.0"),
                            TotalFormat(TotSums[0] - TotSums[1], "0.0"),
                            "2", accTitleNames, accTitle, TotSums[0].ToString("0.0"), TotSums[1].ToString("0.0"), TotalFormat(TotSums[0] - TotSums[1], "0.0"));
                }

                // Every account, including the first, starts from its balance before DateFrom.
                // This replaces the previous account's totals instead of adding to them.
                if (!accCompId.Equals(dr.GetValue<string>(21)))
                {

                    double[] Pv = (new Money()).RetreivePrevOrNxtSumInOut(dr.GetValue<string>(21), DateFrom, "Prev", CurrVal, CurrId, PrjId, "", false, null);
                    TotSums[0] = Pv[0] + 0;
                    TotSums[1] = Pv[1] + 0;
                    if (Pv[0] != 0 || Pv[1] != 0)
                        dt.Rows.Add("رصيد بداية المدة", DateFrom,
                            Pv[0].ToString("0.0"),
                            Pv[1].ToString("0.0"),
                            TotalFormat(TotSums[0] - TotSums[1], "0.0"),
                            "2", dr.GetValue<string>(20), dr.GetValue<string>(19), TotSums[0].ToString("0.0"), TotSums[1].ToString("0.0"), TotalFormat(TotSums[0] - TotSums[1], "0.0"));

                }

                // These are kept so that the closing row, written once the next account appears or
                // the loop ends, can still name this account.
                accCompId = dr.GetValue<string>(21);
                accTitle = dr.GetValue<string>(19);
                accTitleNames = dr.GetValue<string>(20);


                // Columns 3 and 4 are the converted debit and credit. Column 7 is the linked check
                // id, where 0 means no check.
                double Val1 = dr.GetDouble(3);
                double Val2 = dr.GetDouble(4);
                Int64 Ch1 = dr.GetInt64(7);

                // Item fields are cleared so that values from an earlier item row never show up on
                // a non-item row.
                Qty = 0;
                Pric = 0;
                itemUnit = "";
                invNote = "";

                // Runs only while an invoice is being expanded. When it sets invFound back to
                // false, the same reader row falls through and is handled again below as a fresh
                // entry.
                if (invFound)
                {
                    sameMoneyId = dr.GetInt64(11);

                    // A row with no invoice ends the expansion with a blank spacer row and is then
                    // handled below as an ordinary line.
                    if (sameMoneyId != 0)
                    {
                        // A different invoice id means the previous invoice's rows are finished.
                        if (currmoneyid != sameMoneyId)
                        {
                            if (skipthis)
                            {
                                invFound = false;
                                skipthis = false;
                                if (leter)
                                    dt.Rows.Add("", "",
                                         "",
                                        "",
                                        "",
                                        "2", dr.GetValue<string>(20), dr.GetValue<string>(19), TotSums[0].ToString("0.0"), TotSums[1].ToString("0.0"), TotalFormat(TotSums[0] - TotSums[1], "0.0"));
                            }
                            else
                            {
                                // Non-Sell invoices just reset the tracking; the new invoice is
                                // then opened by the code below.
                                currmoneyid = 0;
                                invFound = false;
                            }
                        }
                        else
                        {
                            // Same invoice, so this row is either another money detail line of it
                            // or another of its item rows.
                            invtype = dr.GetValue<string>(14);

                            // For a Sell invoice, a new non-empty detail type marks a separate
                            // money line, such as a payment. Its amount is added to the totals and
                            // it gets its own tag "2" row.
                            if (invType1.Equals("Sell") && !invType.Equals(invtype) && !invtype.Equals(""))
                            {
                                invType = invtype;

                                TotSums[0] = TotSums[0] + Val1;
                                TotSums[1] = TotSums[1] + Val2;

                                note1 = dr.GetValue<string>(0);
                                note2 = dr.GetValue<string>(1);
                                if (!note2.Trim().Equals(""))
                                {
                                    note1 = note1 + " - " + note2;
                                }
                                if (!dr.GetValue<string>(15).Equals(""))
                                {
                                    note1 = note1 + " - " + dr.GetValue<string>(15);
                                }

                                // A detail type that is not an integer gets the localized "Dof3a"
                                // label appended.
                                if (!int.TryParse(invtype, out int x))

                                    note1 = note1 + " - (" + Functions.getLangStr("Dof3a") + ")";


                                dt.Rows.Add(note1, date,
                                    Val1.ToString("0.0"),
                                    Val2.ToString("0.0"),
                                    TotalFormat(TotSums[0] - TotSums[1], "0.0"),
                                    "2", dr.GetValue<string>(20), dr.GetValue<string>(19), TotSums[0].ToString("0.0"), TotSums[1].ToString("0.0"), TotalFormat(TotSums[0] - TotSums[1], "0.0"));
                            }
                            // currmoneyid always equals sameMoneyId here. For a Buy invoice, a
                            // changed textual type is posted as its own row, while a changed
                            // integer type ends the expansion so that this row reopens the invoice
                            // below.
                            if (invType1.Equals("Buy") && !invType.Equals(invtype) && currmoneyid == sameMoneyId)
                            {
                                if (!int.TryParse(invtype, out int x))
                                {
                                    invType = invtype;

                                    TotSums[0] = TotSums[0] + Val1;
                                    TotSums[1] = TotSums[1] + Val2;
                                    note1 = dr.GetValue<string>(0);
                                    note2 = dr.GetValue<string>(1);
                                    if (!note2.Trim().Equals(""))
                                    {
                                        note1 = note1 + " - " + note2;
                                    }
                                    if (!dr.GetValue<string>(15).Equals(""))
                                    {
                                        note1 = note1 + " - " + dr.GetValue<string>(15);
                                    }

                                    dt.Rows.Add(note1 + " -  - (" + Functions.getLangStr("Dof3a") + ")", date,
                                        Val1.ToString("0.0"),
                                        Val2.ToString("0.0"),
                                        TotalFormat(TotSums[0] - TotSums[1], "0.0"),
                                        "2", dr.GetValue<string>(20), dr.GetValue<string>(19), TotSums[0].ToString("0.0"), TotSums[1].ToString("0.0"), TotalFormat(TotSums[0] - TotSums[1], "0.0"));

                                }
                                else
                                {
                                    invFound = false;
                                    dt.Rows.Add("", "",
                                         "",
                                        "",
                                        "",
                                        "2", dr.GetValue<string>(20), dr.GetValue<string>(19), TotSums[0].ToString("0.0"), TotSums[1].ToString("0.0"), TotalFormat(TotSums[0] - TotSums[1], "0.0"));
                                }

                            }
                            else if (!invType1.Equals("Sell") || invtype.Equals("1"))
                            {
                                // Reached by non-Sell invoices whose type did not trigger the
                                // branch above, and by Sell rows with detail type "1". A tag "4"
                                // separator is written once before the item rows.
                                if (!leter)
                                {
                                    leter = true;

                                    dt.Rows.Add("", "",
                                        "",
                                        "",
                                        "",
                                        "4", dr.GetValue<string>(20), dr.GetValue<string>(19), TotSums[0].ToString("0.0"), TotSums[1].ToString("0.0"), TotalFormat(TotSums[0] - TotSums[1], "0.0"));
                                }

                                // Item rows never change the totals, because the invoice's amount
                                // was added once when it was opened. The line value is column 9
                                // times the absolute value of column 10; for example, 3 and 2.5
                                // give 7.5.
                                itemUnit = dr.GetValue<string>(8);
                                Qty = dr.GetDouble(9);
                                Pric = Math.Abs(dr.GetDouble(10));
                                double overAllPrc = Qty * Pric;
                                itemType = dr.GetValue<string>(16);

                                // Note-type and "a_Yard" items show column 17 as extra text.
                                // "a_VegetableMarket" items take their value from column 18
                                // instead, and double.Parse throws if that text is not numeric.
                                if (itemType.Contains("Note") || itemType.Equals("a_Yard"))
                                {
                                    invNote = dr.GetValue<string>(17);
                                }
                                else if (itemType.Contains("a_VegetableMarket"))
                                {
                                    overAllPrc = double.Parse(dr.GetValue<string>(18));
                                }
                                // Item rows reuse the ledger's eleven columns: name, column 10's
                                // absolute value, column 9, line value padded with three spaces,
                                // extra text, then tag "1".
                                dt.Rows.Add(itemUnit, Pric,
                                    Qty.ToString("0.0"),
                                    overAllPrc.ToString("0.0") + "   ",
                                    invNote,
                                    "1", dr.GetValue<string>(20), dr.GetValue<string>(19), TotSums[0].ToString("0.0"), TotSums[1].ToString("0.0"), TotalFormat(TotSums[0] - TotSums[1], "0.0"));
                            }

                        }
                    }
                    else
                    {
                        // Closes the expansion with a spacer row; this same row then falls through
                        // to the normal handling below.
                        invFound = false;

                        dt.Rows.Add("", "",
                                               "",
                                              "",
                                              "",
                            "2", dr.GetValue<string>(20), dr.GetValue<string>(19), TotSums[0].ToString("0.0"), TotSums[1].ToString("0.0"), TotalFormat(TotSums[0] - TotSums[1], "0.0"));
                    }
                }

                // A line linked to a check is shown as one check row. The check value goes to the
                // debit total if the line has a debit and to the credit total otherwise, in place
                // of Val1 and Val2.
                if (Ch1 != 0 && !invFound)
                {
                    double checkVal = dr.GetDouble(6);
                    note1 = dr.GetValue<string>(5);

                    if (Val1 != 0)
                    {
                        TotSums[0] = TotSums[0] + checkVal;
                        dt.Rows.Add(note1, date,
                            checkVal.ToString("0.0"),
                            "0.0",
                            TotalFormat(TotSums[0] - TotSums[1], "0.0"),
                            "2", dr.GetValue<string>(20), dr.GetValue<string>(19), TotSums[0].ToString("0.0"), TotSums[1].ToString("0.0"), TotalFormat(TotSums[0] - TotSums[1], "0.0"));
                    }
                    else
                    {
                        TotSums[1] = TotSums[1] + checkVal;
                        dt.Rows.Add(note1, date,
                            "0.0",
                            checkVal.ToString("0.0"),
                            TotalFormat(TotSums[0] - TotSums[1], "0.0"),
                            "2", dr.GetValue<string>(20), dr.GetValue<string>(19), TotSums[0].ToString("0.0"), TotSums[1].ToString("0.0"), TotalFormat(TotSums[0] - TotSums[1], "0.0"));
                    }
                }
                else if (!invFound)
                {
                    // Plain or invoice-opening line. Its description is the voucher text, followed
                    // by the second note when that note is not blank.
                    note1 = dr.GetValue<string>(0);
                    note2 = dr.GetValue<string>(1);
                    if (!note2.Trim().Equals(""))
                    {
                        note1 = note1 + " - " + note2;
                    }

                    sameMoneyId = dr.GetInt64(11);

                    // A non-zero invoice id opens an invoice. A blank spacer row is written, then
                    // the line's amount is added once to the totals and the invoice id is
                    // remembered.
                    if (sameMoneyId != 0)
                    {

                        if (!dr.GetValue<string>(15).Equals(""))
                        {
                            note1 = note1 + " - " + dr.GetValue<string>(15);
                        }

                        dt.Rows.Add("", "",
                                        "",
                                        "",
                                        "",
                            "2", dr.GetValue<string>(20), dr.GetValue<string>(19), TotSums[0].ToString("0.0"), TotSums[1].ToString("0.0"), TotalFormat(TotSums[0] - TotSums[1], "0.0"));

                        invType1 = dr.GetValue<string>(13);
                        invType = dr.GetValue<string>(14);

                        TotSums[0] = TotSums[0] + Val1;
                        TotSums[1] = TotSums[1] + Val2;
                        invtype = invType;
                        currmoneyid = sameMoneyId;

                        // Non-Sell invoices, and any invoice whose detail type is "1", are
                        // expanded into items when the detail type is an integer; otherwise they
                        // get a single labelled row.
                        if (!invType1.Equals("Sell") || invType.Equals("1"))
                        {
                            if (!int.TryParse(invType, out int x))

                                dt.Rows.Add(note1 + " - (" + Functions.getLangStr("Dof3a") + ")", date,
                                Val1.ToString("0.0"),
                                Val2.ToString("0.0"),
                                TotalFormat(TotSums[0] - TotSums[1], "0.0"),
                                "2", dr.GetValue<string>(20), dr.GetValue<string>(19), TotSums[0].ToString("0.0"), TotSums[1].ToString("0.0"), TotalFormat(TotSums[0] - TotSums[1], "0.0"));

                            else
                            {
                                // The tag "3" header is followed at once by this row's own item,
                                // since the reader gives the first item together with the invoice
                                // line.
                                leter = true;
                                dt.Rows.Add(note1, date,
                                Val1.ToString("0.0"),
                                Val2.ToString("0.0"),
                                TotalFormat(TotSums[0] - TotSums[1], "0.0"),
                                "3", dr.GetValue<string>(20), dr.GetValue<string>(19), TotSums[0].ToString("0.0"), TotSums[1].ToString("0.0"), TotalFormat(TotSums[0] - TotSums[1], "0.0"));

                                itemUnit = dr.GetValue<string>(8);
                                Qty = dr.GetDouble(9);
                                Pric = Math.Abs(dr.GetDouble(10));
                                double overAllPrc = Pric * Qty;
                                itemType = dr.GetValue<string>(16);

                                if (itemType.Contains("Note") || itemType.Equals("a_Yard"))
                                {
                                    invNote = dr.GetValue<string>(17);
                                }
                                else if (itemType.Contains("a_VegetableMarket"))
                                {
                                    overAllPrc = double.Parse(dr.GetValue<string>(18));
                                }
                                dt.Rows.Add(itemUnit, Pric,
                                   Qty.ToString("0.0"),
                                   overAllPrc.ToString("0.0") + "   ",
                                   invNote,
                                   "1", dr.GetValue<string>(20), dr.GetValue<string>(19), TotSums[0].ToString("0.0"), TotSums[1].ToString("0.0"), TotalFormat(TotSums[0] - TotSums[1], "0.0"));

                                // Later rows with the same invoice id now go through the
                                // continuation block above.
                                invFound = true;
                            }
                        }
                        else if (invType1.Equals("Sell"))
                        {
                            // Sell invoices with another detail type list no item rows here. An
                            // integer type posts the line, then marks the invoice so its remaining
                            // rows are checked for further detail types.
                            if (!int.TryParse(invType, out int x))
                            {
                                dt.Rows.Add(note1 + " - (" + Functions.getLangStr("Dof3a") + ")", date,
                                Val1.ToString("0.0"),
                                Val2.ToString("0.0"),
                                TotalFormat(TotSums[0] - TotSums[1], "0.0"),
                                "2", dr.GetValue<string>(20), dr.GetValue<string>(19), TotSums[0].ToString("0.0"), TotSums[1].ToString("0.0"), TotalFormat(TotSums[0] - TotSums[1], "0.0"));

                            }
                            else
                            {
                                leter = false;
                                dt.Rows.Add(note1, date,
                                        Val1.ToString("0.0"),
                                        Val2.ToString("0.0"),
                                        TotalFormat(TotSums[0] - TotSums[1], "0.0"),
                                        "2", dr.GetValue<string>(20), dr.GetValue<string>(19), TotSums[0].ToString("0.0"), TotSums[1].ToString("0.0"), TotalFormat(TotSums[0] - TotSums[1], "0.0"));

                                invFound = true;
                                skipthis = true;
                            }
                        }

                    }
                    else
                    {
                        // A line with no check and no invoice is posted directly into the running
                        // totals.
                        TotSums[0] = TotSums[0] + Val1;
                        TotSums[1] = TotSums[1] + Val2;
                        dt.Rows.Add(note1, date,
                            Val1.ToString("0.0"),
                            Val2.ToString("0.0"),
                            TotalFormat(TotSums[0] - TotSums[1], "0.0"),
                            "2", dr.GetValue<string>(20), dr.GetValue<string>(19), TotSums[0].ToString("0.0"), TotSums[1].ToString("0.0"), TotalFormat(TotSums[0] - TotSums[1], "0.0"));
                    }



                }


            }


            // Writes the closing balance for the last account, which no account change triggered.
            // This is skipped when the reader returned no rows.
            if (!string.IsNullOrWhiteSpace(accCompId))
            {
                double[] Nx = (new Money()).RetreivePrevOrNxtSumInOut(accCompId, DateTo, "Nxt", CurrVal, CurrId, PrjId, "", false, null);
                TotSums[0] = TotSums[0] + Nx[0];
                TotSums[1] = TotSums[1] + Nx[1];
                if (Nx[0] != 0 || Nx[1] != 0)
                    dt.Rows.Add("رصيد نهاية المدة", DateTo,
                        Nx[0].ToString("0.0"),
                        Nx[1].ToString("0.0"),
                        TotalFormat(TotSums[0] - TotSums[1], "0.0"),
                        "2", accTitleNames, accTitle, TotSums[0].ToString("0.0"), TotSums[1].ToString("0.0"), TotalFormat(TotSums[0] - TotSums[1], "0.0"));
            }

            }
            finally
            {
                // Closes the reader even if a row fails to convert or a nested call throws, so the
                // shared command can be used again.
                dr.Close();
            }
            return TotSums;
        }

        /// <summary>
        /// Turns a comma-separated id list into bare ids. Blank entries are dropped, and
        /// surrounding quote, double-quote and backtick characters are removed. An entry made only
        /// of quotes becomes an empty string and is kept.
        /// </summary>
        private static string[] SplitAccountIdList(string ids)
        {
            string[] parts = ids.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(s => s != "").ToArray();
            for (int i = 0; i < parts.Length; i++)
                parts[i] = parts[i].Trim('\'', '"', '`').Trim();
            return parts;
        }

        #endregion

        /// <summary>
        /// Per account under the prefix accountsStr, but not the prefix account itself, sums
        /// debits, credits and net over money whose date is outside date1 to date2.
        /// </summary>
        public DataTable AccountMoneySummary(string accountsStr, string date1, string date2)
        {
            // The sums come back as text formatted to two decimals. The outer filter drops
            // accounts whose net formats as zero, such as "0.00".
            MySQLClass.cmd1.CommandText = "SELECT * FROM (SELECT accountstring ,format(SUM(moneypos),2) ,format(SUM( moneyneg),2),format(SUM(moneypos - moneyneg),2) AS total " +
                " FROM moneydet " +
                    " LEFT JOIN accounts ON theaccountid = accountid WHERE theaccountid  LIKE CONCAT(@accountsStr, '%') AND theaccountid != @accountsStr " +
                    " AND moneyid IN (SELECT moneyid FROM money WHERE DATE(moneydate) NOT BETWEEN DATE(@date1) AND DATE(@date2)) GROUP BY theaccountid) AS tx WHERE total != 0";

            // The shared command is reset and rebound each time, as in MainMofassalWithoutZeros.
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@accountsStr", accountsStr);
            MySQLClass.cmd1.Parameters.AddWithValue("@date1", date1);
            MySQLClass.cmd1.Parameters.AddWithValue("@date2", date2);

            MySqlDataAdapter MyAdapter = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet dsSaleTable = null;
            try
            {
                dsSaleTable = new DataSet();
                // Fill adds one table even when no account qualifies, so Tables[0] exists after a
                // successful fill.
                MyAdapter.Fill(dsSaleTable);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // The adapter is disposed whether the fill succeeds or throws; the exception is
                // rethrown to the caller.
                MyAdapter.Dispose();
            }

            return dsSaleTable.Tables[0];
        }
    }
}

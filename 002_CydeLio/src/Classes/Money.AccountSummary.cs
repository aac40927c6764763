/*
 * Builds per-account ledger statements and a summary of sub-account totals outside a date range,
 * using the shared MySQLClass.Localcmd command against the money, detail, invoice and account
 * tables. MainMofassalWithoutZeros reads detail rows for every account under an ID prefix, sorted
 * by account, date, entry and detail type. It appends formatted rows to the caller's DataTable and
 * carries running debit and credit totals from row to row. For each account it seeds the totals
 * with RetreivePrevOrNxtSumInOut "Prev" figures and closes with its "Nxt" figures. Invoice-linked
 * entries are expanded into item lines through flags kept between rows. AccountMoneySummary runs a
 * separate grouped query and returns its table, and both methods overwrite the shared command's
 * text and parameters.
 */
using CydeLio.Classes.Database;
using CydeLio.Global;
using Microsoft.Reporting.WinForms;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace CydeLio.Classes
{
    public partial class Money : ICloneable
    {
        /// <summary>
        /// Fills dt with statement rows for each account whose ID starts with AccountID. It returns
        /// the debit and credit totals of the last account read, including that account's
        /// after-period figures; when no row matches it returns {0, 0} and adds nothing. Each added
        /// row has eleven values: description, date, debit, credit, running balance, a row-kind
        /// code, account title, account name, cumulative debit, cumulative credit and the balance
        /// again. Item lines instead put quantity, price, product and a note in slots two to five.
        /// </summary>
        public double[] MainMofassalWithoutZeros(string AccountID, string DateFrom, string DateTo, DataTable dt,
            string CurrVal, string CurrId, string PrjId, string lateAcc)
        {
            // Index 0 accumulates the positive (debit) side and index 1 the negative (credit)
            // side; every balance written is [0] minus [1].
            double[] SumInOutPrev = new double[2];

            // Example: the input '12', "15" is split on commas, and each part is stripped of
            // spaces and quote marks, giving the IDs 12 and 15.
            string[] lateAccIds = string.IsNullOrWhiteSpace(lateAcc)
                ? new string[0]
                : lateAcc.Split(',').Select(s => s.Trim().Trim('\'', '"').Trim()).ToArray();
            // Each ID gets its own numbered parameter, so the two IDs above give AND ac.AccountID
            // IN (@lateAcc0,@lateAcc1). With no IDs the clause is left out and every account under
            // the prefix is read.
            string lateAccIn = lateAccIds.Length == 0
                ? ""
                : (" AND ac.AccountID IN (" + string.Join(",", lateAccIds.Select((s, i) => "@lateAcc" + i)) + ") ");

            // The loop reads columns by index, so their order matters: 0 description, 1 notes, 2
            // date, 3-4 converted debit and credit, 5 cheque text, 6 converted cheque value, 7
            // cheque link, 8-10 item name, price, quantity, 11 invoice ID, 13 invoice type, 14
            // detail type, 15 invoice note, 16-18 item type and two item columns, 19 account name,
            // 20 title, 21 account ID. An entry in currency @currId is divided by its own stored
            // rate and any other by @currVal, so 375 at rate 3.75 becomes 100. The invoicesdet
            // join repeats a detail once per invoice line.
            MySQLClass.Localcmd.CommandText =

                " SELECT IF(d.MoneyDetString = '',IF(m.MoneyString LIKE 'سند قبض' || m.MoneyString LIKE 'سند صرف',CONCAT(m.MoneyString,' رقم ',m.TYPECNTR,' '),m.MoneyString), " + Environment.NewLine +
                " CONCAT(IF(m.MoneyString LIKE 'سند قبض' || m.MoneyString LIKE 'سند صرف',CONCAT(m.MoneyString,' رقم ',m.TYPECNTR,' '),m.MoneyString),' - ',d.MoneyDetString)) AS Rs1, " + Environment.NewLine +
                " m.MoneyNotes2,m.MoneyDate ,IFNULL(IF(m.Currid=@currId,d.MoneyPos/m.currval,d.MoneyPos/@currVal),0),IFNULL(IF(m.Currid=@currId,d.MoneyNeg/m.currval,d.MoneyNeg/@currVal),0), " + Environment.NewLine +
                " CONCAT('شيك ',IF(c.ChId != '','#(', ''),c.ChId,IF(c.ChId != '',') ', ''),'ت. استحقاق ',DATE(c.CheckDate)), " + Environment.NewLine +
                " IF(m.Currid=@currId,IFNULL(c.CheckValue,0)/m.currval,IFNULL(c.CheckValue,0)/@currVal),IFNULL(d.Checks,0),IFNULL(it.ItemString,''), " + Environment.NewLine +
                " IFNULL(id.Price,0),IFNULL(id.Quantity,0),IFNULL(d.theInvoiceId,0),IFNULL(i.totvalue,0),IFNULL(i.invoicetype,''),IFNULL(d.MoneyDetType,'0'), " + Environment.NewLine +
                " IFNULL(i.InvoiceNote,''),IFNULL(it.ItemType,''),IFNULL(id.Col5,''),IFNULL(id.col4,'0'),ac.AccountString,IFNULL(actit.accounttitlestring,''),ac.AccountId  " + Environment.NewLine +
                " FROM moneydet AS d LEFT JOIN checksdet AS c ON d.Checks = c.MoneyId " + Environment.NewLine +
                " JOIN money AS m ON d.MoneyId = m.MoneyId " + Environment.NewLine +
                " LEFT JOIN invoices AS i ON i.InvoiceId=d.theInvoiceId " + Environment.NewLine +
                " LEFT JOIN invoicesdet AS id ON id.theInvoiceId=i.InvoiceId " + Environment.NewLine +
                " LEFT JOIN items AS it ON it.ItemId=id.theItemId " + Environment.NewLine +
                " JOIN accounts AS ac ON d.theAccountId = ac.AccountId " + Environment.NewLine +
                " LEFT JOIN accounttitles AS actit ON ac.accounttitle= actit.accounttitleid " + Environment.NewLine +
                " WHERE ac.AccountId LIKE @accountId AND ac.AccountType != 2 " + lateAccIn + Environment.NewLine +
                " AND DATE(m.MoneyDate) BETWEEN @dateFrom AND @dateTo " + Environment.NewLine +
                " AND (d.MoneyPos != 0 OR d.MoneyNeg != 0)  AND IFNULL(it.ItemType,'') != 'b_al' " + Environment.NewLine +
                (string.IsNullOrWhiteSpace(PrjId) ? "" : " AND m.moneyprjid = @prjId ") + Environment.NewLine +
                " ORDER BY AccountId ASC,DATE_FORMAT(m.MoneyDate, '%Y-%m-%d') ASC,m.MoneyId ASC,d.MoneyDetType ASC;";

            // Localcmd is shared, so parameters from an earlier use are cleared before binding;
            // @prjId is bound even when the project filter is not in the SQL.
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("@currId", CurrId);
            MySQLClass.Localcmd.Parameters.AddWithValue("@currVal", CurrVal);
            // The trailing % makes this a prefix match, so an ID of 12 also reads 121, 1205 and so
            // on.
            MySQLClass.Localcmd.Parameters.AddWithValue("@accountId", AccountID + "%");
            MySQLClass.Localcmd.Parameters.AddWithValue("@dateFrom", DateFrom);
            MySQLClass.Localcmd.Parameters.AddWithValue("@dateTo", DateTo);
            MySQLClass.Localcmd.Parameters.AddWithValue("@prjId", PrjId);
            for (int i = 0; i < lateAccIds.Length; i++)
            {
                MySQLClass.Localcmd.Parameters.AddWithValue("@lateAcc" + i, lateAccIds[i]);
            }
            MySqlDataReader mdr = MySQLClass.Localcmd.ExecuteReader();
            // The finally block closes the reader even when a row fails to convert.
            try
            {

            // Carried between rows: isInv marks that following rows belong to invoice lastInvId,
            // isEmptyInvIn marks a Sell invoice shown without item lines, isChargeInOn records
            // that an item-line marker was written, and the last* strings keep the previous
            // account's names for its closing row.
            string trans, trans2, date;
            double post = 0, val = 0;
            bool isInv = false;
            long invId = 0, lastInvId = 0;
            bool isEmptyInvIn = false, isChargeInOn = false;
            string lastAccString = "", lastAccStringMain = "", lastItemStr = "", itemStrRep = "", invType = "", lastAccIdMain = "";

            while (mdr.Read())
            {
                trans = "";
                trans2 = "";

                date = mdr.GetDateTime(2).ToString(HelperVars.DateOnlyFormat);

                // The query sorts by account first, so an ID change means the previous account is
                // finished and a new one starts.
                if (!lastAccIdMain.Equals(mdr.GetValue<string>(21)))
                {
                    if (!string.IsNullOrWhiteSpace(lastAccIdMain))
                    {
                        // The previous account's after-period sums are added to its running
                        // totals. The closing row uses the saved names because the current reader
                        // row already belongs to the next account.
                        double[] SumInOut = new Money().RetreivePrevOrNxtSumInOut(lastAccIdMain, DateTo, "Nxt", CurrVal, CurrId, PrjId, "", false);
                        SumInOutPrev[0] += SumInOut[0];
                        SumInOutPrev[1] += SumInOut[1];
                        if (SumInOut[0] != 0 || SumInOut[1] != 0)
                        {
                            dt.Rows.Add("رصيد نهاية المدة", DateTo, SumInOut[0].ToString("0.0"), SumInOut[1].ToString("0.0"),
                                TotalFormat(SumInOutPrev[0] - SumInOutPrev[1]), "2", lastAccString, lastAccStringMain, SumInOutPrev[0].ToString("0.0"),
                                SumInOutPrev[1].ToString("0.0"), TotalFormat(SumInOutPrev[0] - SumInOutPrev[1]));
                        }
                    }

                    // The totals restart from the new account's before-period sums, replacing the
                    // previous account's figures; the opening row is written only when either side
                    // is nonzero.
                    SumInOutPrev = new Money().RetreivePrevOrNxtSumInOut(mdr.GetValue<string>(21), DateFrom, "Prev", CurrVal, CurrId, PrjId, "", false);

                    if (SumInOutPrev[0] != 0 || SumInOutPrev[1] != 0)
                    {
                        dt.Rows.Add("رصيد بداية المدة", DateFrom, SumInOutPrev[0].ToString("0.0"), SumInOutPrev[1].ToString("0.0"),
                            TotalFormat(SumInOutPrev[0] - SumInOutPrev[1]), "2", mdr.GetValue<string>(20), mdr.GetValue<string>(19),
                            SumInOutPrev[0].ToString("0.0"), SumInOutPrev[1].ToString("0.0"), TotalFormat(SumInOutPrev[0] - SumInOutPrev[1]));
                    }
                }

                // Saved only after the check above, so the next iteration compares against this
                // row's account.
                lastAccIdMain = mdr.GetValue<string>(21);
                lastAccStringMain = mdr.GetValue<string>(19);
                lastAccString = mdr.GetValue<string>(20);

                // The converted debit and credit are read for every row, but only branches that
                // record a movement add them to the totals. This keeps repeated joined invoice
                // rows from being counted again.
                double post1 = mdr.GetDouble(3);
                double val1 = mdr.GetDouble(4);
                long idChequeSum1 = mdr.GetInt64(7);

                // Reset per row so values from an earlier item line do not carry into this row's
                // output.
                val = 0;
                trans = "";
                post = 0;
                itemStrRep = "";

                // Inside an invoice, this row is another line of it, the start of another invoice,
                // or a plain entry. A row that clears isInv here falls through to the ordinary
                // handling below in the same iteration.
                if (isInv)
                {
                    invId = mdr.GetInt64(11);

                    if (invId != 0)
                    {
                        if (lastInvId != invId)
                        {
                            // For an invoice shown with item lines, clearing lastInvId is enough.
                            // For a Sell invoice shown as one row, the flags are reset instead.
                            if (!isEmptyInvIn)
                            {
                                lastInvId = 0;
                                isInv = false;
                            }
                            else
                            {
                                isInv = false;
                                isEmptyInvIn = false;
                                // A blank separator is written only when an item-line marker is
                                // pending.
                                if (isChargeInOn) { dt.Rows.Add("", "", "", "", "", "2", mdr.GetValue<string>(20), mdr.GetValue<string>(19), SumInOutPrev[0].ToString("0.0"), SumInOutPrev[1].ToString("0.0"), TotalFormat(SumInOutPrev[0] - SumInOutPrev[1])); }
                            }
                        }
                        else
                        {
                            // Column 14 is the detail type; a change in it within the same invoice
                            // marks a further movement rather than another item line.
                            var itemStr = mdr.GetValue<string>(14);

                            // A Sell row with a new, non-empty detail type is added to the totals
                            // and written as an ordinary row. The Dof3a label is appended when the
                            // type is not a whole number.
                            if (invType.Equals("Sell") && !lastItemStr.Equals(itemStr) && !itemStr.Equals(""))
                            {
                                lastItemStr = itemStr;
                                SumInOutPrev[0] += post1;
                                SumInOutPrev[1] += val1;
                                trans = mdr.GetValue<string>(0);
                                trans2 = mdr.GetValue<string>(1);
                                if (!trans2.Trim().Equals("")) { trans = trans + " - " + trans2; }
                                if (!mdr.GetValue<string>(15).Equals("")) { trans = trans + " - " + mdr.GetValue<string>(15); }
                                if (!int.TryParse(itemStr, out int sd)) { trans = trans + " - (" + Functions.getLangStr("Dof3a", "") + ")"; }

                                dt.Rows.Add(trans, date, post1.ToString("0.0"), val1.ToString("0.0"),
                                    TotalFormat(SumInOutPrev[0] - SumInOutPrev[1]), "2", mdr.GetValue<string>(20), mdr.GetValue<string>(19), SumInOutPrev[0].ToString("0.0"), SumInOutPrev[1].ToString("0.0"), TotalFormat(SumInOutPrev[0] - SumInOutPrev[1]));
                            }

                            // For a Buy invoice, a new non-numeric detail type is recorded as a
                            // labelled movement. A new numeric one ends the invoice with a blank
                            // row. Since isInv is then false, the same row is handled again below
                            // as a new entry.
                            if (invType.Equals("Buy") && !lastItemStr.Equals(itemStr) && lastInvId == invId)
                            {
                                if (!int.TryParse(itemStr, out int dd))
                                {
                                    lastItemStr = itemStr;
                                    SumInOutPrev[0] += post1;
                                    SumInOutPrev[1] += val1;
                                    trans = mdr.GetValue<string>(0);
                                    trans2 = mdr.GetValue<string>(1);
                                    if (!trans2.Trim().Equals("")) { trans = trans + " - " + trans2; }
                                    if (!mdr.GetValue<string>(15).Equals("")) { trans = trans + " - " + mdr.GetValue<string>(15); }

                                    dt.Rows.Add(trans + " -  - (" + Functions.getLangStr("Dof3a", "") + ")", date, post1.ToString("0.0"), val1.ToString("0.0"),
                                        TotalFormat(SumInOutPrev[0] - SumInOutPrev[1]), "2", mdr.GetValue<string>(20), mdr.GetValue<string>(19), SumInOutPrev[0].ToString("0.0"), SumInOutPrev[1].ToString("0.0"), TotalFormat(SumInOutPrev[0] - SumInOutPrev[1]));
                                }
                                else
                                {
                                    isInv = false;
                                    dt.Rows.Add("", "", "", "", "", "2", mdr.GetValue<string>(20), mdr.GetValue<string>(19), SumInOutPrev[0].ToString("0.0"), SumInOutPrev[1].ToString("0.0"), TotalFormat(SumInOutPrev[0] - SumInOutPrev[1]));
                                }
                            }
                            else if (!invType.Equals("Sell") || itemStr.Equals("1"))
                            {
                                // Remaining rows of a non-Sell invoice, or of one with detail type
                                // 1, become item lines. The kind-4 marker is written only before
                                // the first of them, while isChargeInOn is still false.
                                if (!isChargeInOn)
                                {
                                    isChargeInOn = true;
                                    dt.Rows.Add("", "", "", "", "", "4", mdr.GetValue<string>(20), mdr.GetValue<string>(19), SumInOutPrev[0].ToString("0.0"), SumInOutPrev[1].ToString("0.0"), TotalFormat(SumInOutPrev[0] - SumInOutPrev[1]));
                                }

                                trans = mdr.GetValue<string>(8);
                                post = mdr.GetDouble(9);
                                val = Math.Abs(mdr.GetDouble(10));

                                // Example: price 2.5 and quantity -4 give 10.0, because the
                                // quantity is made positive first.
                                var Re = post * val;

                                // For item types containing Note or equal to a_Yard, column 17
                                // fills the note slot. For a_VegetableMarket types, column 18
                                // parsed as a number replaces the product, and double.Parse throws
                                // if that text is not numeric.
                                if (mdr.GetValue<string>(16).Contains("Note") || mdr.GetValue<string>(16).Equals("a_Yard"))
                                { itemStrRep = mdr.GetValue<string>(17); }
                                else if (mdr.GetValue<string>(16).Contains("a_VegetableMarket")) { Re = double.Parse(mdr.GetValue<string>(18)); }

                                // Item lines use kind 1, put the quantity where the date normally
                                // goes and show the running totals unchanged.
                                dt.Rows.Add(trans, val, post.ToString("0.0"), Re.ToString("0.0") + "   ", itemStrRep, "1", mdr.GetValue<string>(20), mdr.GetValue<string>(19),
                                    SumInOutPrev[0].ToString("0.0"), SumInOutPrev[1].ToString("0.0"), TotalFormat(SumInOutPrev[0] - SumInOutPrev[1]));
                            }
                        }
                    } else { isInv = false; dt.Rows.Add("", "", "", "", "", "2", mdr.GetValue<string>(20), mdr.GetValue<string>(19), SumInOutPrev[0].ToString("0.0"), SumInOutPrev[1].ToString("0.0"), TotalFormat(SumInOutPrev[0] - SumInOutPrev[1])); }
                }

                // This is checked after the invoice block, so a row that just ended an invoice is
                // handled here. A linked cheque replaces the entry text and amount with the cheque
                // description and converted cheque value.
                if (idChequeSum1 != 0 && !isInv)
                {
                    double ValBeforeConv = mdr.GetDouble(6);
                    trans = mdr.GetValue<string>(5);

                    // The side follows the entry's debit: with post1 zero the cheque counts as
                    // credit, so a 500 cheque lowers the balance by 500.
                    if (post1 != 0)
                    {
                        SumInOutPrev[0] += ValBeforeConv;
                        dt.Rows.Add(trans, date, ValBeforeConv.ToString("0.0"), "0.0", TotalFormat(SumInOutPrev[0] - SumInOutPrev[1]), "2", mdr.GetValue<string>(20), mdr.GetValue<string>(19),
                           SumInOutPrev[0].ToString("0.0"), SumInOutPrev[1].ToString("0.0"), TotalFormat(SumInOutPrev[0] - SumInOutPrev[1]));
                    }
                    else
                    {
                        SumInOutPrev[1] += ValBeforeConv;
                        dt.Rows.Add(trans, date, "0.0", ValBeforeConv.ToString("0.0"), TotalFormat(SumInOutPrev[0] - SumInOutPrev[1]), "2", mdr.GetValue<string>(20), mdr.GetValue<string>(19),
                           SumInOutPrev[0].ToString("0.0"), SumInOutPrev[1].ToString("0.0"), TotalFormat(SumInOutPrev[0] - SumInOutPrev[1]));
                    }
                }
                else if (!isInv)
                {
                    // For an ordinary entry, the notes are appended after " - " only when they are
                    // not blank.
                    trans = mdr.GetValue<string>(0);
                    trans2 = mdr.GetValue<string>(1);

                    if (!trans2.Trim().Equals("")) { trans = trans + " - " + trans2; }

                    invId = mdr.GetInt64(11);

                    // An entry tied to an invoice opens the invoice block with a blank kind-2
                    // separator. Its amounts go into the totals once, here, and not once for each
                    // joined line.
                    if (invId != 0)
                    {
                        if (!mdr.GetValue<string>(15).Equals("")) { trans = trans + " - " + mdr.GetValue<string>(15); }

                        dt.Rows.Add("", "", "", "", "", "2", mdr.GetValue<string>(20), mdr.GetValue<string>(19), SumInOutPrev[0].ToString("0.0"), SumInOutPrev[1].ToString("0.0"), TotalFormat(SumInOutPrev[0] - SumInOutPrev[1]));

                        invType = mdr.GetValue<string>(13);
                        var itemStr = mdr.GetValue<string>(14);

                        SumInOutPrev[0] += post1;
                        SumInOutPrev[1] += val1;

                        // Remembered so later rows can tell whether they belong to this invoice
                        // and whether the detail type has changed.
                        lastItemStr = itemStr;
                        lastInvId = invId;


                        // Non-Sell invoices and entries with detail type 1 are shown with item
                        // lines; other Sell entries are shown as a single row.
                        if (!invType.Equals("Sell") || itemStr.Equals("1"))
                        {
                            // A non-numeric detail type gives one labelled row and leaves isInv
                            // false.
                            if (!int.TryParse(itemStr, out int f))
                            {
                                dt.Rows.Add(trans + " - (" + Functions.getLangStr("Dof3a", "") + ")", date, post1.ToString("0.0"), val1.ToString("0.0"),
                                    TotalFormat(SumInOutPrev[0] - SumInOutPrev[1]), "2", mdr.GetValue<string>(20), mdr.GetValue<string>(19), SumInOutPrev[0].ToString("0.0"), SumInOutPrev[1].ToString("0.0"), TotalFormat(SumInOutPrev[0] - SumInOutPrev[1]));
                            }
                            else
                            {
                                // Kind 3 marks the invoice header. This row's own joined item
                                // becomes the first kind-1 line, and setting isChargeInOn keeps
                                // the kind-4 marker from being written before the next lines.
                                // Setting isInv makes the following rows of the same invoice item
                                // lines.
                                isChargeInOn = true;
                                dt.Rows.Add(trans, date, post1.ToString("0.0"), val1.ToString("0.0"), TotalFormat(SumInOutPrev[0] - SumInOutPrev[1]), "3", mdr.GetValue<string>(20), mdr.GetValue<string>(19), SumInOutPrev[0].ToString("0.0"), SumInOutPrev[1].ToString("0.0"), TotalFormat(SumInOutPrev[0] - SumInOutPrev[1]));

                                trans2 = mdr.GetValue<string>(8);
                                post = mdr.GetDouble(9);
                                val = Math.Abs(mdr.GetDouble(10));
                                var Re = val * post;

                                if (mdr.GetValue<string>(16).Contains("Note") || mdr.GetValue<string>(16).Equals("a_Yard"))
                                { itemStrRep = mdr.GetValue<string>(17); }
                                else if (mdr.GetValue<string>(16).Contains("a_VegetableMarket")) { Re = double.Parse(mdr.GetValue<string>(18)); }

                                dt.Rows.Add(trans2, val, post.ToString("0.0"), Re.ToString("0.0") + "   ", itemStrRep, "1",
                                    mdr.GetValue<string>(20), mdr.GetValue<string>(19), SumInOutPrev[0].ToString("0.0"), SumInOutPrev[1].ToString("0.0"), TotalFormat(SumInOutPrev[0] - SumInOutPrev[1]));
                                isInv = true;
                            }
                        }
                        else if (invType.Equals("Sell"))
                        {
                            // A numeric detail type shows the Sell invoice as one kind-2 row and
                            // sets isEmptyInvIn. Later rows of the same invoice with an unchanged
                            // detail type then write nothing, and clearing isChargeInOn means its
                            // end writes no separator.
                            if (!int.TryParse(itemStr, out int d))
                            {
                                dt.Rows.Add(trans + " - (" + Functions.getLangStr("Dof3a", "") + ")", date, post1.ToString("0.0"), val1.ToString("0.0"),
                                    TotalFormat(SumInOutPrev[0] - SumInOutPrev[1]), "2", mdr.GetValue<string>(20), mdr.GetValue<string>(19), SumInOutPrev[0].ToString("0.0"), SumInOutPrev[1].ToString("0.0"), TotalFormat(SumInOutPrev[0] - SumInOutPrev[1]));
                            }
                            else
                            {
                                isChargeInOn = false;
                                dt.Rows.Add(trans, date, post1.ToString("0.0"), val1.ToString("0.0"), TotalFormat(SumInOutPrev[0] - SumInOutPrev[1]), "2", mdr.GetValue<string>(20), mdr.GetValue<string>(19), SumInOutPrev[0].ToString("0.0"), SumInOutPrev[1].ToString("0.0"), TotalFormat(SumInOutPrev[0] - SumInOutPrev[1]));
                                isInv = true;
                                isEmptyInvIn = true;
                            }
                        }
                    }
                    else
                    {
                        // An entry with no invoice is added to the totals and written as one
                        // kind-2 row.
                        SumInOutPrev[0] += post1;
                        SumInOutPrev[1] += val1;

                        dt.Rows.Add(trans, date, post1.ToString("0.0"), val1.ToString("0.0"), TotalFormat(SumInOutPrev[0] - SumInOutPrev[1]), "2", mdr.GetValue<string>(20), mdr.GetValue<string>(19), SumInOutPrev[0].ToString("0.0"), SumInOutPrev[1].ToString("0.0"), TotalFormat(SumInOutPrev[0] - SumInOutPrev[1]));
                    }

                }
            }

            // After the loop, the last account still needs its closing figures, added the same way
            // as on an account change.
            if (!string.IsNullOrWhiteSpace(lastAccIdMain))
            {
                double[] SumInOut = new Money().RetreivePrevOrNxtSumInOut(lastAccIdMain, DateTo, "Nxt", CurrVal, CurrId, PrjId, "", false);
                SumInOutPrev[0] += SumInOut[0];
                SumInOutPrev[1] += SumInOut[1];
                if (SumInOut[0] != 0 || SumInOut[1] != 0)
                {
                    dt.Rows.Add("رصيد نهاية المدة", DateTo, SumInOut[0].ToString("0.0"), SumInOut[1].ToString("0.0"),
                        TotalFormat(SumInOutPrev[0] - SumInOutPrev[1]), "2", lastAccString, lastAccStringMain, SumInOutPrev[0].ToString("0.0"),
                        SumInOutPrev[1].ToString("0.0"), TotalFormat(SumInOutPrev[0] - SumInOutPrev[1]));
                }
            }

            }
            finally
            {
                mdr.Close();
            }

            // Holds the last account's totals including its after-period sums, or {0, 0} when
            // nothing matched.
            return SumInOutPrev;
        }
        /// <summary>
        /// Returns one row per sub-account under accountsStr, excluding the account itself. Each
        /// row gives the summed debits, credits and their difference over money entries dated
        /// outside date1 to date2, formatted to two decimals. Accounts whose difference is zero are
        /// dropped.
        /// </summary>
        public DataTable AccountMoneySummary(string accountsStr, string date1, string date2)
        {
            // The subquery selects entries by money ID, and NOT BETWEEN keeps only dates before
            // date1 or after date2. The grouped query is wrapped so its total alias can be
            // filtered.
            MySQLClass.Localcmd.CommandText = " SELECT * FROM " +
                                              " (SELECT accountstring " +
                                              " ,format(SUM(moneypos),2) ,format(SUM( moneyneg),2),format(SUM(moneypos - moneyneg),2) AS total " +
                                              " FROM moneydet  " +
                                              " LEFT JOIN accounts ON theaccountid = accountid " +
                                              " WHERE theaccountid  LIKE @accountLike AND theaccountid != @accountId AND moneyid IN " +
                                              " (SELECT moneyid FROM money WHERE DATE(moneydate) NOT BETWEEN DATE(@date1) AND DATE(@date2)) GROUP BY theaccountid) AS tx WHERE total != 0";

            // Localcmd is shared, so earlier parameters are cleared before these are bound.
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("@accountLike", accountsStr + "%");
            MySQLClass.Localcmd.Parameters.AddWithValue("@accountId", accountsStr);
            MySQLClass.Localcmd.Parameters.AddWithValue("@date1", date1);
            MySQLClass.Localcmd.Parameters.AddWithValue("@date2", date2);

            // The adapter runs the shared command as built above; an empty result still gives a
            // table with no rows.
            MySqlDataAdapter adapter = new MySqlDataAdapter(MySQLClass.Localcmd);
            // If Fill throws, the error is passed on to the caller.
            DataSet ds = null;
            try
            {
                ds = new DataSet();
                adapter.Fill(ds);
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                // Disposed whether or not Fill succeeds.
                adapter.Dispose();
            }

            // Reached only when Fill succeeded; the first table holds the result of the single
            // query.
            return ds.Tables[0];
        }
    }
}

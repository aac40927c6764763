/*
 * Builds a detailed account statement. One query reads each money detail line of an account in a
 * date range, joined to checks, invoices, invoice lines and items, with amounts converted to the
 * report currency. The reader loop turns these rows into display rows added to the caller's
 * DataTable. A pair of running totals, seeded from the caller's previous sums, is updated for each
 * posted amount, and their difference is printed as the balance on entry rows. The loop is a small
 * state machine: an invoice's first row opens it, later rows of the same invoice print as item or
 * payment lines, and a row of another invoice or a non-invoice type closes it before being handled
 * fresh.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using GARDETIA.Classes.Database;
using GARDETIA.Global;

namespace GARDETIA.Classes
{
    public partial class Money:ICloneable
    {
        /// <summary>
        /// Returns the updated totals as [debit, credit], starting from PrevSumIn and PrevSumOut.
        /// DateFrom and DateTo are compared with DATE(MoneyDate), inclusive at both ends. CurrId
        /// and CurrVal choose the conversion. PrjId and SrchStr filter only when not blank, and
        /// SpecOrderBy sorts by money type before date. dt must accept 15 values per row; the rows
        /// added with fewer values leave the remaining columns at their defaults.
        /// </summary>
        public static double[] AddInvoicesToSimpleReport(string AccountID, string DateFrom, string DateTo, double PrevSumIn, double PrevSumOut, System.Data.DataTable dt,string CurrVal,string CurrId,string PrjId,bool SpecOrderBy,string SrchStr)
        {
            // Index 0 gathers the debit side and index 1 the credit side; entry rows print index 0
            // minus index 1 as their balance in column 6.
            double[] myreturn = new double[2];
            myreturn[0] = PrevSumIn;
            myreturn[1] = PrevSumOut;
            MySqlDataReader dr;
            // Stays empty unless AccountMoneySerial is set, so serial-number lines then show no
            // serial text.
            Dictionary<string, string> mySerialsDic = new Dictionary<string, string>();

            if (Vars.AccountMoneySerial)
            {
                // Looked up below with keys built as invoiceId|detId|itemId; a key that is not
                // found leaves column 7 empty.
                mySerialsDic = ItemSerial.GetItemserialForAccBtDates(AccountID, DateFrom, DateTo);
            }
             bool py2 = false;
            bool pyShoeType = Functions.GetVal2("itemid", "items", "itemtype like '%Shoes%'", null) != "";
            // The loop reads columns by position, so the select order must stay fixed: 3 and 4 are
            // the positive and negative amounts, 11 the invoice id, 14 the detail type, 27 the
            // money id and 28 the money type. An amount is divided by the record's own stored rate
            // when its currency is @CurrId, and by @CurrVal otherwise. The detid conditions keep
            // one invoice line for whole-invoice detail types, so an invoice total is not repeated
            // per item. The ORDER BY keeps each record's rows consecutive, which the invoice state
            // in the loop depends on.
            MySQLClass.cmd1.CommandText = @" SELECT IF(d.MoneyDetString = '',IF(m.MoneyString LIKE 'سند قبض' || m.MoneyString LIKE 'سند صرف'," + (!py2 ? "m.MoneyString" : "CONCAT(m.MoneyString,' الرقم ',m.TYPECNTR,' ')") + ",m.MoneyString), " + Environment.NewLine +
                         @" CONCAT(IF(m.MoneyString LIKE 'سند قبض' || m.MoneyString LIKE 'سند صرف'," + (!py2 ? "m.MoneyString" : "CONCAT(m.MoneyString,' الرقم ',m.TYPECNTR,' ')") + ",m.MoneyString),' - ',d.MoneyDetString)) AS Rs1, " + Environment.NewLine +
                         @" m.MoneyNotes2,m.MoneyDate ,IF(m.Currid=@CurrId,d.MoneyPos/m.currval,d.MoneyPos/@CurrVal),IF(m.Currid=@CurrId,d.MoneyNeg/m.currval,d.MoneyNeg/@CurrVal), " + Environment.NewLine +
                         @" IFNULL(CONCAT(IF(m.moneytype = 'MoneyIn','قبض شيك ',IF(m.moneytype = 'MoneyOut',IF(d.moneydettype = 'ChecksP',' صرف مجيّر ','صرف صادر '),'نقل شيك')),IF(c.ChId != '','#(', ''),c.ChId,IF(c.ChId != '',') ', ''),' تــ. ',DATE(c.CheckDate)),''), " + Environment.NewLine +
                         @" IF(m.Currid=@CurrId,IFNULL(c.CheckValue,0)/m.currval,IFNULL(c.CheckValue,0)/@CurrVal),IFNULL(d.Checks,0),CONCAT(IFNULL(it.ItemString,'') , IF(i.invoicetype = 'ReturnSell',' (م. بيع)',IF(i.invoicetype = 'ReturnBuy',' (م. شراء)',''))), " + Environment.NewLine +
                         @" IF(m.Currid=@CurrId,IFNULL(id.Price,0)/m.currval,IFNULL(id.Price,0)/@CurrVal),IFNULL(id.Quantity,0),IFNULL(d.theInvoiceId,0),IF(m.Currid=@CurrId,IFNULL(i.totvalue,0)/m.currval,IFNULL(i.totvalue,0)/@CurrVal)," + Environment.NewLine +
                         @" IFNULL(i.invoicetype,''),IFNULL(d.MoneyDetType,'0'),  " + ( SystemOptions.GetVal("Invoice-Note-Account-Money").Equals("Y") ? " IFNULL(i.InvoiceNote,'') " : "''" ) + " ,IFNULL(it.ItemType,''),IFNULL(id.col1,''),IFNULL(id.col2,''),IFNULL(id.col4,'0'), " + Environment.NewLine +
                         @" IFNULL(id.theitemid,''),IFNULL(id.detid,''), " + Environment.NewLine +
                         @" IFNULL(id.Price/(1+(SELECT moneypos FROM moneydet WHERE moneydettype = 'C' AND theinvoiceid = invoiceid AND moneypos != 0 LIMIT 1)/totvalue),0) AS 'InvCostIdx22', " + Environment.NewLine +
                         @" IFNULL(id.col5,'0') 'idx23',IFNULL(Discountid,0) AS 'idx24',IFNULL(IF(LOCATE('%',Discountvalue),Discountvalue,IF(m.Currid=@CurrId,Discountvalue/m.currval,Discountvalue/@CurrVal)),0) AS 'idx25',IFNULL(totvalue,0) as 'idx26',m.moneyid as 'idx27',m.MoneyType as 'idx28',ifnull(c.Returned,'') as 'idx29', " + Environment.NewLine +
                         @" IFNULL(m.monayhand,'') 'idx30',IFNULL(it.barcode,'') 'idx31',IFNULL(m.MoneyNotes1,'') 'idx32',IFNULL(id.col6,'') 'idx33' " + Environment.NewLine +
                         @" FROM moneydet AS d LEFT JOIN checksdet AS c ON d.Checks = c.MoneyId " + Environment.NewLine +
                         @" JOIN money AS m ON d.MoneyId = m.MoneyId " + Environment.NewLine +
                         @" LEFT JOIN invoices AS i ON i.InvoiceId=d.theInvoiceId " + Environment.NewLine +
                         @" LEFT JOIN invoicesdet AS id ON id.theInvoiceId=i.InvoiceId " + Environment.NewLine +
                         @" LEFT JOIN items AS it ON it.ItemId=id.theItemId " + Environment.NewLine +
                         @" WHERE d.theAccountId = @AccountID " + Environment.NewLine +
                         @" AND DATE(m.MoneyDate) BETWEEN @DateFrom AND @DateTo " + Environment.NewLine +
                         @" AND IF(m.moneytype != 'Maint',( d.MoneyPos != 0 OR d.MoneyNeg != 0 OR d.theinvoiceid != 0), TRUE) AND IFNULL(it.ItemType,'') != 'b_al' " + Environment.NewLine +
                         (Vars.Invoice_Zero || Users.AllUserString("DefDiscountInBox").Contains(AccountID) ? @" " : @" AND (d.moneydettype = 'dofaaAcc' OR m.moneytype NOT LIKE 'Invoice_%' OR IFNULL(i.totvalue,-5) != 0) ") + Environment.NewLine +
                         (AccountID.Equals(Stores.StoresAccount(Global.UserParameter.CurrentUser.DefStore)) ? @" AND if(IFNULL(moneydettype,'') = 'C' , d.moneypos = 0,true) " : @" ") + 
                         @" AND m.moneytype != 'Invoice_ST' " + Environment.NewLine +
                         (string.IsNullOrWhiteSpace(PrjId) ? "" : @" AND m.moneyprjid = @PrjId ")  + Environment.NewLine +
                         @" AND IF(moneydettype = 'dofaaAcc' AND NOT ISNULL(id.detid),id.detid =1,TRUE) " + Environment.NewLine +
                         @" AND IF(moneydettype = 'dofaaBox' AND NOT ISNULL(id.detid),id.detid =1,TRUE) " + Environment.NewLine +
                         @" AND IF(moneydettype = 'C' AND NOT ISNULL(id.detid),id.detid =1,TRUE)  " +
                         (Vars.Invoice_Zero ? "" : @" AND (d.moneydettype = 'dofaaAcc' OR IFNULL(i.totvalue,'-1') != 0) ") + Environment.NewLine +
                         @" AND IF(moneydettype LIKE '2%' AND NOT ISNULL(id.detid),IF(m.moneytype LIKE 'Invoice_B%' || m.moneytype LIKE 'Invoice_RS%',d.detid = 2,d.detid = 4),TRUE) " +
                         @" AND IF((m.moneytype = 'MoneyIn' OR m.moneytype = 'MoneyOut') AND d.theinvoiceid != 0,id.detid = 1,TRUE) " + Environment.NewLine +
                         @" GROUP BY m.moneyid,d.theaccountid,id.theitemid,id.detid,c.checkid,IF(m.moneytype = 'ByHand' OR m.moneytype LIKE 'Money%' OR d.moneydettype LIKE 'dofaa%',d.detid,TRUE) " + Environment.NewLine +
                         (string.IsNullOrWhiteSpace(SrchStr) ? "" : @" HAVING Rs1 LIKE CONCAT('%', @SrchStr, '%') ") + Environment.NewLine +
                         @" ORDER BY " + (SpecOrderBy ? @" m.moneytype ASC," : @" ") + " CAST( m.MoneyDate AS DATETIME) ASC,m.MoneyId ASC,MoneyDetType ASC"+(pyShoeType?",id.detid":",id.detid") + ";" + Environment.NewLine;

         
            // cmd1 is a shared command object, so the parameters from its previous query are
            // removed before these are added.
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@AccountID", AccountID);
            MySQLClass.cmd1.Parameters.AddWithValue("@DateFrom", DateFrom);
            MySQLClass.cmd1.Parameters.AddWithValue("@DateTo", DateTo);
            MySQLClass.cmd1.Parameters.AddWithValue("@CurrId", CurrId);
            MySQLClass.cmd1.Parameters.AddWithValue("@CurrVal", CurrVal);
            // Null filters are bound as empty strings; the matching SQL clauses are only added
            // when the filter is not blank.
            MySQLClass.cmd1.Parameters.AddWithValue("@PrjId", PrjId ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@SrchStr", SrchStr ?? "");
            dr = MySQLClass.cmd1.ExecuteReader();

            // State carried between rows: lastdate drives the day separators, and invoicetype,
            // lastse and lastinvoiceid describe the open invoice. detype holds the money type from
            // column 28, while se holds the detail type from column 14.
            string date, cname1, cname2, lastdate = "", invoicetype = "", detype = "", se = "", lastse = "";
            string username = "";
            string lastservicename = "";
            double col1 = 0, col2 = 0, rsd5 = 0.0, col3 = 0, col4 = 0, col5 = 0, quantity = 0;
            // lastop is true while following rows belong to an invoice opened by an earlier row;
            // lastIsSell marks that the open invoice was a Sell summarised by a single row.
            bool lastop = false;
            bool lastIsSell = false;
            long lastinvoiceid = 0;
            long tempinvoiceid = 0;
            // tempinvidNoChecks remembers the money id last given a row, so an outgoing-check
            // header prints once per record even when it has several checks.
            long tempmoneyid = 0,tempinvidNoChecks = 0;

            // When enabled, consecutive lines of the same invoice with equal name and price are
            // merged into one row instead of added separately.
            bool ApplyAccumulate = SystemOptions.GetVal("Shoes-Accumlate-Report").Equals("Y") ;
            bool BarcodeDisplay = SystemOptions.GetVal("Display-Barcode-Account-Money").Equals("Y");
            string lastItemName = "";
            string lastItemPrice = "";

            // Money ids whose note from column 1 has already been added to a label, so the note
            // appears only on the first row of each record.
            List<long> jobPreBook = new List<long>();

            while (dr.Read())
            {
                #region Visitor reading data from Database
                cname1 = ""; cname2 = ""; username = ""; String Model = "-", SizeId = "-";
                // The date is compared as formatted text, so all rows of one day share a block.
                date = dr.GetDateTime(2).ToString(HelperVars.DateOnlyFormat);
                
                // A blank row separates days; the first row gets none because lastdate starts
                // empty.
                if (!string.IsNullOrWhiteSpace(lastdate) && !date.Equals(lastdate))
                    dt.Rows.Add("", "", "", "", "", "", "", "", "");
              
                lastdate = date;
                // Positive and negative amounts of this detail line, already in the report
                // currency.
                col1 = dr.GetDouble(3);
                col2 = dr.GetDouble(4);
                // Column 7 is the check link; when it is nonzero, a row outside an invoice goes to
                // the check branch below.
                col3 = dr.GetInt64(7);
                // The money id is written to column 14 of each row and keys the once-per-record
                // note and header logic.
                tempmoneyid = dr.GetInt64(27);
                 detype = dr.GetValue<string>(28);
                 se = dr.GetValue<string>(14);
                // Any non-invoice money type closes the open invoice, so the row is handled as a
                // new entry.
                if (!detype.StartsWith("Invoice"))
                    lastop = false;

                // Reset on each row so item values from the previous row are not reused.
                quantity = 0;
                lastservicename = "";
                col4 = 0;
                // Continuation of an open invoice. Where this block sets lastop to false, the same
                // row then falls through to the handlers below and is processed as the start of a
                // new entry.
                if (lastop)
                {
                    tempinvoiceid = dr.GetInt64(11);
                    

                    if (tempinvoiceid != 0)
                    {
                        // A different invoice id ends the open invoice. For a Sell summary
                        // lastinvoiceid is kept, and otherwise it is cleared; either way the row
                        // is handled below as a new entry.
                        if (lastinvoiceid != tempinvoiceid)
                        {
                            if(!lastIsSell)
                            {
                                lastinvoiceid = 0;
                                lastop = false;
                            }
                            else
                            {
                                lastop = false;
                                lastIsSell = false;
                            }
                        }
                        else
                        {
                            // Within a Sell invoice, a new non-empty detail type is posted with
                            // its own positive and negative amounts as a labelled row. lastse
                            // moves on, so the same type is not printed again for the next row.
                            if (invoicetype.Equals("Sell") && !lastse.Equals(se) && !se.Equals(""))
                            {
                                lastse =  se;
                                myreturn[0] += col1;
                                myreturn[1] += col2;
                                cname1 = dr.GetValue<string>(0);
                                cname2 = dr.GetValue<string>(1);
                                if (!cname2.Trim().Equals(""))
                                    cname1 += " - " + cname2;
                                // Column 15 is the invoice note, which the query leaves empty
                                // unless the Invoice-Note-Account-Money option is Y.
                                if (!dr.GetValue<string>(15).Equals(""))
                                    cname1 += " - " + dr.GetValue<string>(15);

                                int checkValidId;

                                // Detail types that are not integers get the Dof3a label appended.
                                if (!int.TryParse(se, out checkValidId))
                                    cname1 += " - (" + Functions.getLangStr("Dof3a", "") + ")";   

                                dt.Rows.Add(cname1, date, "-", "-", col1.ToString("0.00"), col2.ToString("0.00"), TotalFormat(myreturn[0] - myreturn[1], "0.0"), "", "-","" ,"" ,"","","",tempmoneyid); 
                            }
                            
                            // A Buy invoice whose detail type changes is closed, so this row is
                            // processed again below as a new entry.
                            if (invoicetype.Equals("Buy") && !lastse.Equals(se) && lastinvoiceid == tempinvoiceid)
                            {
                                lastop = false;
                            }
                            else if (!invoicetype.Equals("Sell") || se.Equals("1"))
                            {
                                // Item line of the open invoice: the name comes from column 8,
                                // which carries a suffix for return invoices, the unit price from
                                // column 9 and the quantity from column 10.
                                lastservicename = dr.GetValue<string>(8);
                                col4 = dr.GetDouble(9);
                                

                                // Column 22 spreads the invoice's type-C charge over its line
                                // prices. For example, price 110 with a charge of 10 on a total of
                                // 100 gives 110/(1+10/100) = 100. It is 0 when there is no such
                                // charge, and the plain price is kept then.
                                col5 = dr.GetDouble(22);

                                if (col5 != 0)
                                    col4 = col5;

                                // The quantity is taken as absolute; the invoice type alone
                                // decides whether the line is a debit or a credit.
                                quantity = Math.Abs(dr.GetDouble(10));

                                int checkValidId;

                                // A non-integer detail type is posted as a payment. Sell,
                                // ReturnBuy and Machine invoices add the positive amount to the
                                // debit side and the negative amount to the credit side; other
                                // invoice types swap them.
                                if (!int.TryParse(se, out checkValidId))
                                {
                                    cname1 = cname1 + " - (" + Functions.getLangStr("Dof3a", "") + ")"; 

                                    if (invoicetype.Equals("Sell") || invoicetype.Equals("ReturnBuy") || invoicetype.Equals("Machine"))
                                    {
                                        myreturn[0] += col1;
                                        myreturn[1] += col2;
                                    }
                                    else
                                    {
                                        myreturn[1] += col1;
                                        myreturn[0] += col2;
                                    }
                                    dt.Rows.Add(cname1, date, "-", "-", col1.ToString("0.00"), col2.ToString("0.00"), TotalFormat(myreturn[0] - myreturn[1], "0.0"), "", "-","", "", "", "", "",tempmoneyid);
                                       
                                }
                                else
                                {
                                    // The line amount is quantity times unit price, e.g. 3 × 12.50
                                    // = 37.50; some item types replace it below.
                                    rsd5 = quantity * col4;

                                    // Vegetable-market items show columns 17 and 18 as model and
                                    // size, or '-' when they are empty. Their amount comes from
                                    // column 19 instead of quantity times price, and double.Parse
                                    // throws if that text is not numeric.
                                    if (dr.GetValue<string>(16).Equals("a_VegetableMarket"))
                                    {
                                        Model = dr.GetValue<string>(17);
                                        Model = Model.Equals("") ? "-" : Model;
                                        SizeId = dr.GetValue<string>(18);
                                        SizeId = SizeId.Equals("") ? "-" : SizeId;
                                        rsd5 = double.Parse(dr.GetValue<string>(19));
                                    }
                                    else if (dr.GetValue<string>(16).StartsWith("a_SerialNumber"))
                                    {
                                        // The key must match the serial dictionary's format:
                                        // invoice id, line detid and item id joined by '|'.
                                        string serialKey = tempinvoiceid.ToString() + "|" + dr.GetValue<string>(21) + "|" + dr.GetValue<string>(20);
                                        if (mySerialsDic.ContainsKey(serialKey))
                                        {
                                            username = mySerialsDic[serialKey];
                                        }
                                    }
                                    else if (dr.GetValue<string>(16).StartsWith("a_storeNote"))
                                    {
                                        // Store-note items add column 23 to the name, and column
                                        // 33 too when a_store_SecondNote2 is Y.
                                        if(!string.IsNullOrWhiteSpace(dr.GetValue<string>(23)))
                                            lastservicename += " - " + dr.GetValue<string>(23);
                                        if (!string.IsNullOrWhiteSpace(dr.GetValue<string>(33)) && SystemOptions.GetVal("a_store_SecondNote2") == "Y")
                                            lastservicename += " - " + dr.GetValue<string>(33);
                                    }

                                    // The barcode is added to the name only when
                                    // Display-Barcode-Account-Money is Y.
                                    if (BarcodeDisplay && !string.IsNullOrWhiteSpace(dr.GetValue<string>(31)))
                                    {
                                        lastservicename += " - " + dr.GetValue<string>(31);
                                    }

                                    bool accumulated = false;

                                    // Sell, ReturnBuy and Machine lines are debits shown in column
                                    // 4; every other invoice type posts to column 5. The total
                                    // changes even when the name is blank and no row is shown.
                                    if (invoicetype.Equals("Sell") || invoicetype.Equals("ReturnBuy") || invoicetype.Equals("Machine"))
                                    {
                                        myreturn[0] += rsd5;
                                        if (!string.IsNullOrWhiteSpace(lastservicename))
                                        {
                                            // Merging needs the same invoice, the same name as the
                                            // previous line and the same price text. For example,
                                            // two lines of 2 and 3 at 5.00 become one row with
                                            // quantity 5 and amount 25.00.
                                            if (ApplyAccumulate && tempinvoiceid == lastinvoiceid && lastItemName.Trim().Equals(lastservicename))
                                            {
                                                if (lastItemPrice.Trim().Equals("" + col4))
                                                {
                                                    double temp = 0;
                                                    // The previous row's quantity and amount cells hold
                                                    // text, so they are parsed back, increased by this
                                                    // line and written again with the new balance.
                                                    double.TryParse(dt.Rows[dt.Rows.Count - 1][2].ToString(), out temp);
                                                    dt.Rows[dt.Rows.Count - 1][2] = temp + quantity;

                                                    temp = 0;
                                                    double.TryParse(dt.Rows[dt.Rows.Count - 1][4].ToString(), out temp);
                                                    dt.Rows[dt.Rows.Count - 1][4] = (rsd5 + temp).ToString("0.00");
                                                    dt.Rows[dt.Rows.Count - 1][6] = TotalFormat(myreturn[0] - myreturn[1], "0.0");
                                                    accumulated = true;
                                                }
                                            }
                                            if (!accumulated)
                                                dt.Rows.Add(lastservicename, date, quantity.ToString(), col4.ToString("0.00"), rsd5.ToString("0.00"), "-", TotalFormat(myreturn[0] - myreturn[1], "0.0"), username,Model,SizeId,"","","","",tempmoneyid); 
                                        }
                                    }
                                    else
                                    {
                                        myreturn[1] += rsd5;
                                        if (!string.IsNullOrWhiteSpace(lastservicename))
                                        {
                                            // Credit-side counterpart of the merge above, adding
                                            // into column 5.
                                            if (ApplyAccumulate && tempinvoiceid == lastinvoiceid && lastItemName.Trim().Equals(lastservicename.Trim()))
                                            {
                                                if (lastItemPrice.Trim().Equals("" + col4))
                                                {
                                                    double temp = 0;
                                                    double.TryParse(dt.Rows[dt.Rows.Count - 1][2].ToString(), out temp);
                                                    dt.Rows[dt.Rows.Count - 1][2] = temp + quantity;
                                                    temp = 0;
                                                    double.TryParse(dt.Rows[dt.Rows.Count - 1][5].ToString(), out temp);
                                                    dt.Rows[dt.Rows.Count - 1][5] = (rsd5 + temp).ToString("0.00");
                                                    dt.Rows[dt.Rows.Count - 1][6] = TotalFormat(myreturn[0] - myreturn[1], "0.0");
                                                    accumulated = true;
                                                }
                                            }
                                            if (!accumulated)
                                                dt.Rows.Add(lastservicename, date, quantity.ToString(), col4.ToString("0.00"), "-", rsd5.ToString("0.00"), TotalFormat(myreturn[0] - myreturn[1], "0.0"), username, Model, SizeId, "", "", "", "",tempmoneyid); 
                                        }
                                    }
                                    // Kept so the next line of the same invoice can be compared
                                    // for merging.
                                    lastItemPrice = "" + col4;
                                    lastItemName = lastservicename;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A zero invoice id ends the open invoice, and the row is handled below as
                        // a new entry.
                        lastop = false;
                    }
                }


                // Check row outside an invoice: column 6 is the check value, and the label is the
                // check description from column 5 plus column 29. A nonzero positive amount makes
                // it an incoming check on the debit side; otherwise it is posted as an outgoing
                // check on the credit side.
                if (col3 != 0 && !lastop)
                {
                    rsd5 = dr.GetDouble(6);
                    cname1 = dr.GetValue<string>(5) + " " +dr.GetValue<string>(29);

                    if (col1 != 0)
                    {
                        tempinvidNoChecks = tempmoneyid;
                        myreturn[0] += rsd5;
                        dt.Rows.Add(cname1, date, "-", "-", rsd5.ToString("0.00"), "0.0", TotalFormat(myreturn[0] - myreturn[1], "0.0"), "", "","" ,"" ,"","","",tempmoneyid);
                       
                    }
                    else
                    {
                        // Outgoing checks are preceded by a header carrying the record's note,
                        // printed once per money id; consecutive checks of the same record share
                        // it.
                        cname2 = dr.GetValue<string>(1);

                            if (!string.IsNullOrWhiteSpace(cname2))
                            {
                                if (tempinvidNoChecks == 0)
                                {
                                    tempinvidNoChecks = tempmoneyid;
                                    dt.Rows.Add(cname2, " ", "-", "-", "-", "-", "-","","","","","","","",tempmoneyid);
                                }
                                else if (tempinvidNoChecks != tempmoneyid)
                                {
                                    tempinvidNoChecks = tempmoneyid;
                                    dt.Rows.Add(cname2, " ", "-", "-", "-", "-", "-", "", "", "", "", "", "", "", tempmoneyid);
                                }
                            }


                        myreturn[1] += rsd5;
                        dt.Rows.Add(cname1, date, "-", "-", "0.0", rsd5.ToString("0.00"), TotalFormat(myreturn[0] - myreturn[1], "0.0"), "", "","" ,"" ,"","","",tempmoneyid);
                       
                    }
                }

                else if(!lastop)
                {
                    // Ordinary entry, or the first row of an invoice.
                    cname1 = dr.GetValue<string>(0);
                    cname2 = dr.GetValue<string>(1);

                    // The note is added only the first time a money id is seen, so later rows of
                    // that record show the bare label.
                    if (!cname2.Trim().Equals("") && !jobPreBook.Contains(tempmoneyid))
                    {
                        cname1 = cname1 + " - " + cname2;
                        jobPreBook.Add(tempmoneyid);
                    }


                    tempinvoiceid = dr.GetInt64(11);
                    // Column 12 is the invoice total in the report's currency, used as the base
                    // for a percentage discount.
                    rsd5 = dr.GetDouble(12);


                    string moneyString = "";

                    // A row linked to an invoice under a non-invoice money type is shown as a
                    // plain money row. A Cash detail type adds a six-value blank row first.
                    if (tempinvoiceid != 0 && !detype.StartsWith("Invoice"))
                    {
                        if (se.Equals(Enums.MoneyDetailType.Cash.ToString()))
                            dt.Rows.Add("", "", "", "", "", "");
                        tempinvoiceid = 0;

                    }


                    // Opens the invoice: its type, detail type and id are kept for the
                    // continuation rows handled at the top of the loop.
                    if (tempinvoiceid != 0)
                    {
                        
                        invoicetype = dr.GetValue<string>(13);
                        se = dr.GetValue<string>(14);
                        lastse = se;
                        lastinvoiceid = tempinvoiceid;
                        

                        // Discount. A value containing % is a rate, and the pre-discount amount is
                        // recovered from the net total: for a total of 90 at 10%, 90/(1-0.10) - 90
                        // = 10. Other values are amounts already converted by the query.
                        if (dr.GetInt32(24) != 0)
                        {
                            moneyString = dr.GetValue<string>(25);
                            double disVal = 0;

                            if (moneyString.Contains("%"))
                            {
                                moneyString = moneyString.Replace("%", "");
                                disVal = ((rsd5/ (1 - (double.Parse(moneyString) / 100))) - rsd5);
                            }
                            else
                                disVal = double.Parse(moneyString);

                            // The discount is posted on the opposite side: credit for Sell,
                            // ReturnBuy and Machine, and debit for Buy and ReturnSell. Other
                            // invoice types get no discount row.
                            if (invoicetype.Equals("Sell") || invoicetype.Equals("ReturnBuy") || invoicetype.Equals("Machine"))
                            {
                                myreturn[1] += disVal;
                                dt.Rows.Add(cname1 + " - خصم", date, "-", "-", "-", disVal.ToString("0.00"), TotalFormat(myreturn[0] - myreturn[1], "0.0"), "", "-","" ,"" ,"","","",tempmoneyid);
                            }
                            else if(invoicetype.Equals("Buy") || invoicetype.Equals("ReturnSell"))
                            {
                                myreturn[0] += disVal;
                                dt.Rows.Add(cname1 + " - خصم" , date, "-", "-", disVal.ToString("0.00"), "-", TotalFormat(myreturn[0] - myreturn[1], "0.0"), "", "-","" ,"" ,"","","",tempmoneyid);
                            }

                        }

                        // Non-Sell invoices, and Sell invoices with detail type '1', are listed
                        // line by line starting with this row. Other Sell invoices are summarised
                        // by one row below.
                        if (!invoicetype.Equals("Sell") || se.Equals("1"))
                        {
                            lastservicename = dr.GetValue<string>(8);
                            col4 = dr.GetDouble(9);

                            col5 = dr.GetDouble(22);

                            if (col5 != 0)
                                col4 = col5;

                            quantity = Math.Abs(dr.GetDouble(10));

                            int checkValidId;

                            // A non-integer detail type is posted as a payment, with the same side
                            // swap by invoice type as in the continuation branch.
                            if (!int.TryParse(se, out checkValidId))
                            {
                                if (!dr.GetValue<string>(15).Equals(""))//وصف الخدمة
                                    cname1 += " - " + dr.GetValue<string>(15);//كتابة الوصف المكتوب في المعاملة والخدمة معا

                                cname1 = cname1 + " - (" + Functions.getLangStr("Dof3a", "") + ")";//إضافة دفعة
                                if (invoicetype.Equals("Sell") || invoicetype.Equals("ReturnBuy") || invoicetype.Equals("Machine"))
                                {
                                    myreturn[0] += col1;
                                    myreturn[1] += col2;
                                }
                                else
                                {
                                    myreturn[1] += col1;
                                    myreturn[0] += col2;
                                }
                                dt.Rows.Add(cname1, date, "-", "-", col1.ToString("0.00"), col2.ToString("0.00"), TotalFormat(myreturn[0] - myreturn[1], "0.0"), "", "-","","","","","",tempmoneyid);
                            }
                            else
                            {
                                
                                // Unlike continuation lines, the first line also carries the
                                // invoice note in its name.
                                if (!dr.GetValue<string>(15).Equals("")) //وصف الخدمة
                                    lastservicename += " - " + dr.GetValue<string>(15);//كتابة الوصف المكتوب في المعاملة والخدمة معا

                                if (BarcodeDisplay && !string.IsNullOrWhiteSpace(dr.GetValue<string>(31)))
                                {
                                    lastservicename += " - " + dr.GetValue<string>(31);
                                }
                                // Quantity times price, replaced by column 19 for vegetable-market
                                // items.
                                double reto = quantity * col4;

                                if (dr.GetValue<string>(16).Equals("a_VegetableMarket"))
                                {
                                    Model = dr.GetValue<string>(17);
                                    Model = Model.Equals("") ? "-" : Model;
                                    SizeId = dr.GetValue<string>(18);
                                    SizeId = SizeId.Equals("") ? "-" : SizeId;
                                    reto = double.Parse(dr.GetValue<string>(19));
                                }
                                else if (dr.GetValue<string>(16).StartsWith("a_SerialNumber"))
                                {
                                    string serialKey = tempinvoiceid.ToString() + "|" + dr.GetValue<string>(21) + "|" + dr.GetValue<string>(20);
                                    if (mySerialsDic.ContainsKey(serialKey))
                                    {
                                        username = mySerialsDic[serialKey];
                                    }
                                }
                                else if (dr.GetValue<string>(16).StartsWith("a_storeNote"))
                                {
                                    if (!string.IsNullOrWhiteSpace(dr.GetValue<string>(23)))
                                        lastservicename += " - " + dr.GetValue<string>(23);
                                    if (!string.IsNullOrWhiteSpace(dr.GetValue<string>(33)) && SystemOptions.GetVal("a_store_SecondNote2") == "Y")
                                        lastservicename += " - " + dr.GetValue<string>(33);
                                }

                                // No merge check is needed here because this is the invoice's
                                // first printed line.
                                if (invoicetype.Equals("Sell") || invoicetype.Equals("ReturnBuy") || invoicetype.Equals("Machine"))
                                {
                                    myreturn[0] += reto;
                                    if (!string.IsNullOrWhiteSpace(lastservicename))
                                        dt.Rows.Add(lastservicename, date, quantity.ToString(), col4.ToString("0.00"), reto.ToString("0.00"), "-", TotalFormat(myreturn[0] - myreturn[1], "0.0"), username, Model,SizeId,"", "", "", "",tempmoneyid);
                                }
                                else
                                {
                                    myreturn[1] += reto;
                                    if (!string.IsNullOrWhiteSpace(lastservicename))
                                        dt.Rows.Add(lastservicename, date, quantity.ToString(), col4.ToString("0.00"), "-", reto.ToString("0.00"), TotalFormat(myreturn[0] - myreturn[1], "0.0"), username, Model,SizeId, "", "", "", "",tempmoneyid);
                                }

                                // Kept so the next line of the same invoice can be compared for
                                // merging.
                                lastItemPrice = "" +col4;
                                lastItemName = lastservicename;
                            }


                            // Following rows with the same invoice id are then handled at the top
                            // of the loop as part of this invoice.
                            lastop = true;
                            
                        }
                        else if (invoicetype.Equals("Sell"))
                        {
                            // Sell summary: one row with the record's own positive and negative
                            // amounts. lastIsSell makes a later different invoice keep
                            // lastinvoiceid when it closes this one.
                            if (!dr.GetValue<string>(15).Equals(""))//وصف الخدمة
                                cname1 += " - " + dr.GetValue<string>(15);//كتابة الوصف المكتوب في المعاملة والخدمة معا

                            int checkValidId;

                            if (!int.TryParse(se, out checkValidId))
                                cname1 = cname1 + " - (" + Functions.getLangStr("Dof3a", "") + ")";//إضافة دفعة
                            myreturn[0] += col1;
                            myreturn[1] += col2;
                            
                            dt.Rows.Add(cname1, date, "-", "-", col1.ToString("0.00"), col2.ToString("0.00"), TotalFormat(myreturn[0] - myreturn[1], "0.0"), "", "-","","","","","",tempmoneyid);
                            
                          
                            lastop = true;
                            lastIsSell = true;
                        }
                    }
                    else if (col1 != 0 || col2 != 0)
                     {
                        // Plain money row with a nonzero amount; rows with both amounts zero and
                        // no invoice or check add nothing.
                        tempinvidNoChecks = tempmoneyid;
                        myreturn[0] += col1;
                        myreturn[1] += col2;
                        dt.Rows.Add(cname1, date, "-", "-", col1.ToString("0.00"), col2.ToString("0.00"), TotalFormat(myreturn[0] - myreturn[1], "0.0"), "", "-","" ,"" ,"","","",tempmoneyid);
                        try
                        {
                            // For ShoesMoney records, column 32 can hold a breakdown of
                            // '$'-separated model*quantity*price entries. Each entry becomes a row
                            // whose amount is quantity times price, with a running total kept only
                            // for the breakdown: 'A*2*10$B*1*5' gives 20.00 and 5.00 with totals
                            // 20 and 25. These rows do not change the method's totals, and a parse
                            // failure ends the breakdown with the rows already added kept.
                            if (detype.StartsWith("ShoesMoney"))
                            {
                                string myAcc = dr.GetValue<string>(32);
                                if (myAcc.Contains('*'))
                                {
                                    string[] managementArr = myAcc.Split('$');
                                    // Header row for the breakdown; its money id column is 0.
                                    dt.Rows.Add("الموديل", "", "الكمية", "السعر", "مدين", "دائن", "المجموع", "", "-", "", "", "", "", "", 0);
                                    double totMopneyInManag = 0;
                                    for (int i = 0; i < managementArr.Length; i++)
                                    {
                                        if (!string.IsNullOrWhiteSpace(managementArr[i]))
                                        {
                                            string[] dataModel = managementArr[i].Split('*');
                                            double modelMoney = double.Parse(dataModel[1]);
                                            double modelPrice = double.Parse(dataModel[2]);
                                            modelMoney = modelMoney * modelPrice;
                                            totMopneyInManag += modelMoney;
                                            dt.Rows.Add(dataModel[0], "", dataModel[1], dataModel[2], "0.00", modelMoney.ToString("0.00"), TotalFormat( totMopneyInManag,"0.0"), "", "-", "", "", "", "", "", tempmoneyid);
                                        }
                                    }
                                    // A six-value blank row closes the breakdown.
                                    dt.Rows.Add("", "", "", "", "", "");
                                }
                            }
                        }
                        catch
                        {
                        }
                    }

                }
#endregion
            }

            // Closed before returning so the shared command's connection can run other commands.
            dr.Close();


            // The returned totals include the seeds, so index 0 minus index 1 is the balance after
            // the last row.
            return myreturn;
        }
    }
}

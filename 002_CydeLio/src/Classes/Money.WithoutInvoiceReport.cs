/*
 * Builds rows for account reports from the money and moneydet tables, plus helpers that format
 * item notes and parse values. AddWithoutInvoiceToReport reads one account's movements in a date
 * range and appends one row per movement, or per day, to a caller's DataTable with a running
 * balance, then returns the updated debit and credit totals. RetreiveSumHasChilds1 sums balances
 * per child account (or per parent), appends one row per account and can fill check columns
 * afterwards. Both share MySQLClass.Localcmd: they clear its parameters before binding and close
 * their reader before returning, so the command can be used again. AddInListParameters turns comma
 * lists into bound IN parameters for that same command.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using MySql.Data.Types;
using System.Text.RegularExpressions;
using CydeLio.Global;
using CydeLio.Classes.Database;


namespace CydeLio.Classes
{
    public partial class Money : ICloneable
    {
        #region==========طباعة التقارير

        static Dictionary<long, List<string[]>> InvoiceReportDofa3(string AccountID, string DateFrom, string DateTo)
        {
            Dictionary<long, List<string[]>> rtnStr = new Dictionary<long, List<string[]>>();

            return rtnStr;
        }
        //
        static string addThingsToNote(string langid, string itemType, OrdersDet odet, string equiv = "")
        {
            // Dt14 starts empty and stays empty for any itemType not matched below, including
            // every a_Gathering type. The caller then gets only the equiv/note prefix and the
            // JALMETRO2024 suffix added further down.
            string Dt14 = "";

            if (itemType.Equals("a_storeBonus"))
            {
                Dt14 = odet.Col5;
            }
            else if (itemType.Equals("a_subscription"))
            {
                // Col1 values 0, 1 and 2 pick the first three period labels, and any other value
                // falls through to the fourth label. Col5 is inserted as the date text.
                Dt14 = string.Format("إشتراك {0}, بتاريخ: {1}",
                                        odet.Col1 == 0 ? "يومي" : odet.Col1 == 1 ? "اسبوعي" :
                                        odet.Col1 == 2 ? "شهري" : "سنوي", odet.Col5);
            }
            else if (itemType.Equals("a_storeArea"))
            {
                // The translated labels are joined into the format string before string.Format
                // runs, so the {0}..{2} placeholders still line up with Col1..Col3.
                Dt14 = string.Format(Functions.getLangStr("Length", langid) + ": {0}, " + Functions.getLangStr("Width", langid) + ": {1}, " + Functions.getLangStr("Count", langid) + ": {2}",
                    odet.Col1, odet.Col2, odet.Col3);
            }
            else if (itemType.Equals("a_Volume"))
            {
                Dt14 = string.Format(Functions.getLangStr("Length", langid) + ": {0}, " + Functions.getLangStr("Width", langid) + ": {1}, " + Functions.getLangStr("Height", langid) + ": {2}",
                    odet.Col1, odet.Col2, odet.Col3);
            }
            else if (itemType.Equals("a_Shoes_S"))
            {
                string szs = odet.Size.ToString();

                Dt14 = string.Format(Functions.getLangStr("Size", langid) + ": {0}", szs);
            }
            else if (itemType.Equals("a_Shoes_C"))
            {
                Dt14 = string.Format(Functions.getLangStr("Colors", langid) + ": {0}", odet.Color);
            }
            else if (itemType.Equals("a_Shoes_SC") || itemType.Equals("a_Shoes"))
            {
                string szs = odet.Size.ToString();

                // If Color contains the translated ShoesSet label, the whole Color text is used,
                // with each HelperVars.SEP character replaced by '-'.
                if (odet.Color.Contains(Functions.getLangStr("ShoesSet", langid)))
                {
                    Dt14 = odet.Color.Replace(HelperVars.SEP, '-');
                }
                else
                {
                    // Only the second SEP-separated part of Color is shown. For example, Color
                    // "Big" + SEP + "Red" gives "Red", and a Color with no separator gives an
                    // empty colour.
                    Dt14 = string.Format(Functions.getLangStr("Size", langid) + ": {0}, " + Functions.getLangStr("Colors", langid) + ": {1}", szs, odet.Color.Split(HelperVars.SEP).Count() > 1 ? odet.Color.Split(HelperVars.SEP)[1] : "");
                }
            }
            else if (itemType.StartsWith("a_Gathering"))
            {
                
            }
            else if (itemType.Equals("a_withUnit"))
            {
                // SPCol7 is compared as the literal string "0"; in that case no unit text is
                // written.
                if (!odet.SPCol7.Equals("0"))
                {
                    Dt14 = string.Format("{0} {1} بمعامل {2}", odet.Col1, odet.SPCol8, odet.Col2);
                }
            }
            else if (itemType.Equals("a_storeDate"))
            {
                Dt14 = string.Format(Functions.getLangStr("Date", langid) + ": {0}", (odet.SPCol7));
            }
            else if (itemType.Equals("a_storeArea_Note"))
            {
                // Col5 is passed last but placed first through {3}, ahead of the length, width and
                // count values.
                Dt14 = string.Format("{3}  " + Functions.getLangStr("Length", langid) + ": {0}, " + Functions.getLangStr("Width", langid) + ": {1}, " + Functions.getLangStr("Count", langid) + ": {2}", odet.Col1, odet.Col2, odet.Col3, odet.Col5);
            }
            else if (itemType.Equals("a_storeAreaCM_Note"))
            {
                Dt14 = string.Format("{3}  " + Functions.getLangStr("Length", langid) + ": {0}سم, " + Functions.getLangStr("Width", langid) + ": {1}سم, " + Functions.getLangStr("Count", langid) + ": {2}"
                    , odet.Col1, odet.Col2, odet.Col3, odet.Col5);
            }
            else if (itemType.Equals("a_storeVol"))
            {
                // The argument order differs from the labels: Col1 is length, Col2 width, Col3
                // height ({4}), Col4 count ({2}), and Col5 is the leading text ({3}).
                Dt14 = string.Format("{3}  " + Functions.getLangStr("Length", langid) + ": {0}, " + Functions.getLangStr("Width", langid) + ": {1}, " + Functions.getLangStr("Height", langid) + ": {4}, " +
                    Functions.getLangStr("Count", langid) + ": {2}", odet.Col1, odet.Col2, odet.Col4, odet.Col5, odet.Col3);

            }
            else if (itemType.Equals("a_storeTax"))
            {
                Dt14 = string.Format(Functions.getLangStr("Tax", langid) + ": {0}%", odet.Col1);

            }
            else if (itemType.Equals("a_storeDiscountPercentage"))
            {
                Dt14 = string.Format(Functions.getLangStr("Discount", langid) + ": {0}%", odet.Col1);

            }
            else if (itemType.Equals("a_storeDiscountNumber"))
            {
                Dt14 = string.Format(Functions.getLangStr("Discount", langid) + ": {0}", odet.Col1);

            }
            else if (itemType.Equals("a_VegetableMarket"))
            {
                double wamCal = odet.Col1 * odet.Price;
                if (wamCal == 0)
                {
                    wamCal = odet.Quantity * odet.Price;
                }
                wamCal = wamCal + ((odet.Col3 / 100) * wamCal);
                wamCal = wamCal + (odet.Col2 * odet.Quantity);

                // Shows Col1 as the weight, then Col2, then Col3 under the Baladiya label. That
                // label is looked up with an empty language id.
                Dt14 = string.Format(Functions.getLangStr("Weight", langid) + ": {0}, ف: {1}, {3}: {2}", odet.Col1, odet.Col2, odet.Col3, Functions.getLangStr("Baladiya", ""));
            }
            else if (itemType.Equals("a_Yard"))
            {
                Dt14 = string.Format("الكمية (متر): {0}", odet.Col5);
            }
            else if (itemType.Equals("a_storeVolumeCM"))
            {
                Dt14 = string.Format(Functions.getLangStr("Length", langid) + ": {0}سم, " + Functions.getLangStr("Width", langid) + ": {1}سم, " + Functions.getLangStr("Height", langid) + ": {2}سم, " + Functions.getLangStr("Count", langid) + ": {3}", odet.Col1, odet.Col2, odet.Col3, odet.Col4);
            }
            else if (itemType.Equals("a_multiply"))
            {
                // Writes the two factors as text, for example "3 * 4", not their product.
                Dt14 = odet.Col1.ToString() + " * " + odet.Col2.ToString();
            }

            // The prefix is added when equiv is non-empty or the type name contains "Note". For
            // the _Note types, Col5 then shows both in this prefix and inside the template text.
            if (equiv != "" || itemType.Contains("Note"))
            {
                Dt14 = (string.IsNullOrWhiteSpace(equiv) ? " " : " [" + equiv + "] ") + (string.IsNullOrWhiteSpace(odet.Col5) ? "" : " " + odet.Col5 + " ") + Dt14;

                // The Col6 suffix is only added inside this branch, and only when the
                // a_store_SecondNote2 option is "Y".
                if (!string.IsNullOrWhiteSpace(odet.Col6) && SystemOptions.GetVal("a_store_SecondNote2") == "Y")
                {
                    Dt14 += " - " + odet.Col6;
                }
            }

            // With the Vars.JALMETRO2024 flag set, Color, Size and Note1 are appended for every
            // item type, each in brackets, or as a single space when blank.
            if (Vars.JALMETRO2024)
            {
                Dt14 = Dt14 +
            (string.IsNullOrWhiteSpace(odet.Color) ? " " : " [" + odet.Color + "] ") +
            (string.IsNullOrWhiteSpace(odet.Size) ? " " : " [" + odet.Size + "] ") +
            (string.IsNullOrWhiteSpace(odet.Note1) ? " " : " [" + odet.Note1 + "] ")
            + "";
            }

            return Dt14;
        }
        //
        static void getItemStringLang(Hashtable itemLang, string itemid, ref string itemStr)
        {
            // itemStr is replaced only when the table exists, has the key, and holds a non-blank
            // value. Otherwise the caller's string is kept.
            if (itemLang != null && itemLang.ContainsKey(itemid))
            {
                if(!string.IsNullOrWhiteSpace(itemLang[(itemid)].ToString()))
                { itemStr = itemLang[(itemid)].ToString(); }
            }
        }

        static bool isLimited(bool ShowLimitSellPrice, string itemid, string unit,double CurrPrice)
        {
            // When the flag is off, no query runs and the price is never limited.
            if (!ShowLimitSellPrice)
            {
                return false;
            }

            string minPriceList = Global.UserParameter.CurrentUser.MinPriceList;
            // Reads the lowest sellprice for the item and unit in the current user's MinPriceList.
            // The values are escaped with MySqlHelper.EscapeString, and null becomes "".
            string MinItemPrice = Global.Functions.GetVal1(MySQLClass.cmd2, "MIN(sellprice)",
                "itemsprices", "pricelistid = '" + MySqlHelper.EscapeString(minPriceList ?? "") + "' AND itemid = '" + MySqlHelper.EscapeString(itemid ?? "")
                + "' AND itemunit = '" + MySqlHelper.EscapeString(unit ?? "") + "' ", true);

            // A blank result, meaning no matching price row, counts as not limited. For example, a
            // minimum of 12.5 with CurrPrice 10 returns true.
            if (!string.IsNullOrWhiteSpace(MinItemPrice))
            {
                double mip = 0;

                // If the text does not parse, mip stays 0, so only a negative CurrPrice would be
                // limited.
                double.TryParse(MinItemPrice,out mip);

                if (CurrPrice < mip)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A decimal anywhere in the text wins, the first one whole. Otherwise the first whole
        /// number after the lesson-count marker is read.
        /// </summary>
        static double GetValueLesson(string input)
        {
            // The lazy prefix makes this capture the first decimal in the text, read with
            // invariant culture. For example, "x 3 y 2.5 z 4.75" returns 2.5.
            Match decimalMatch = Regex.Match(input, @"^.*?([0-9]+\.[0-9]+).*$");
            if (decimalMatch.Success)
            {
                return Convert.ToDouble(decimalMatch.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            }

            // If the marker is absent, IndexOf gives -1, so the search starts at the marker length
            // minus one instead of after a marker.
            int startIndex = input.IndexOf("درس عدد");
            startIndex += "درس عدد".Length;

            // When no digits follow, the match value is empty and double.Parse throws a
            // FormatException.
            return double.Parse(Regex.Match(input.Substring(startIndex), @"\d+").Value);
        }

        private static string AddInListParameters(MySqlCommand cmd, string prefix, string csv)
        {
            // Each comma part becomes a parameter named prefix plus index, with spaces and single
            // quotes trimmed. For example, "'5', '7'" with prefix AccIn binds @AccIn0="5" and
            // @AccIn1="7" and returns "@AccIn0,@AccIn1". Distinct prefixes let several lists share
            // one command.
            List<string> names = new List<string>();
            foreach (string part in csv.Split(','))
            {
                string name = "@" + prefix + names.Count;
                names.Add(name);
                cmd.Parameters.AddWithValue(name, part.Trim().Trim('\''));
            }
            return string.Join(",", names);
        }

        #region========المطالبات و دفع المستحقات========

        public double[] AddWithoutInvoiceToReport(string AccountID, string DateFrom, string DateTo, double PrevSumIn, double PrevSumOut, DataTable dt, string CurrVal, string CurrId, string PrjId, bool SpecOrderBy, string SrchStr, bool GroupByDate = false)
        {
            // Slot 0 carries the debit side and slot 1 the credit side, both seeded with the
            // previous sums so the running balance continues from earlier rows.
            double[] resultDebtCredit = new double[2];
            resultDebtCredit[0] = PrevSumIn;
            resultDebtCredit[1] = PrevSumOut;

            MySqlDataReader MyDataReader;

            // With the projects option "N", the document number comes from m.monayhand, and
            // invoices are joined to supply Manualid as column 16. Otherwise TYPECNTR is used and
            // column 16 is empty.
            bool isGenaralProject = SystemOptions.GetVal("isActive-Projects") == "N" ? true : false;

            string moneyr7m1 = "m.TYPECNTR";
            string s4dComma = " ,'' as '16' ";
            if (isGenaralProject)
            {
                moneyr7m1 = "m.monayhand";
                s4dComma = ",i.Manualid as '16' ";
            }

            // Amounts are converted: when the movement's currency equals CurrId, they are divided
            // by the movement's own rate; otherwise by the requested CurrVal.
            string MoneyPosStr = "IF(m.Currid=@CurrId,d.MoneyPos/m.currval,d.MoneyPos/@CurrVal)";
            string MoneyNegStr = "IF(m.Currid=@CurrId,d.MoneyNeg/m.currval,d.MoneyNeg/@CurrVal)";

            // Grouping wraps the amounts in SUM and adds GROUP BY DATE, giving one row per day.
            if (GroupByDate)
            {
                MoneyPosStr = "SUM(" + MoneyPosStr + ")";
                MoneyNegStr = "SUM(" + MoneyNegStr + ")";
            }

            // Reader columns are: 0 description Rs1, 1 MoneyNotes2, 2 date, 3 positive, 4
            // negative, 5 invnote, 6 to 13 empty, 14 moneyid, 15 theinvoiceid, 16 manual id or '',
            // 17 moneytype. Lines with both amounts zero are dropped except for Maint and ByHand.
            // The search filter applies to the Rs1 alias through HAVING.
            MySQLClass.Localcmd.CommandText = " SELECT IF(d.MoneyDetString = '',IF(m.MoneyType LIKE 'MoneyIn' || m.MoneyType LIKE 'MoneyOut' || m.MoneyString LIKE 'حركة استئجار' || m.MoneyType LIKE 'Byhand',CONCAT(m.MoneyString,' " + Functions.getLangStr("Number", "") + " ',"+ moneyr7m1 +",' '),m.MoneyString), " + Environment.NewLine +
                " CONCAT(IF(m.MoneyType LIKE 'MoneyIn' || m.MoneyType LIKE 'MoneyOut' || m.MoneyString LIKE 'حركة استئجار' || m.MoneyType LIKE 'Byhand',CONCAT(m.MoneyString,' " + Functions.getLangStr("Number", "") + " '," + moneyr7m1 + ",' '),m.MoneyString),' - ',d.MoneyDetString)) AS Rs1, " + Environment.NewLine +
                " m.MoneyNotes2,m.MoneyDate ," + MoneyPosStr + "," + MoneyNegStr + ",IFNULL(moneynotes1,'') as 'invnote' " + Environment.NewLine +
                " ,'','','','','','','','',m.moneyid,d.theinvoiceid AS '15'" + s4dComma + ",m.moneytype AS '17'  FROM moneydet AS d JOIN money AS m ON d.MoneyId = m.MoneyId " + Environment.NewLine +
                ((isGenaralProject) ? " LEFT JOIN invoices AS i ON d.theinvoiceid = i.invoiceid " : " ") + Environment.NewLine +
                " WHERE d.theAccountId = @AccountID  AND DATE(m.MoneyDate) BETWEEN @DateFrom AND @DateTo " + Environment.NewLine +
                " AND IF(m.moneytype != 'Maint' AND m.moneytype != 'ByHand',( d.MoneyPos != 0 OR d.MoneyNeg != 0), TRUE) " + Environment.NewLine +
                (String.IsNullOrWhiteSpace(PrjId) ? "" : " AND m.moneyprjid = @PrjId ") + Environment.NewLine +
                (GroupByDate ? " GROUP BY DATE(m.MoneyDate) " : "") + Environment.NewLine +
                (String.IsNullOrWhiteSpace(SrchStr) ? "" : " HAVING Rs1 LIKE CONCAT('%', @SrchStr, '%') ") +
                " ORDER BY " + (SpecOrderBy ? " m.moneytype ASC," : " ") + " m.MoneyDate,m.MoneyId,d.detid ASC;";
            // Localcmd is shared, so old parameters are cleared first. All seven are bound even
            // when their clause is absent from the SQL.
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("@CurrId", CurrId);
            MySQLClass.Localcmd.Parameters.AddWithValue("@CurrVal", CurrVal);
            MySQLClass.Localcmd.Parameters.AddWithValue("@AccountID", AccountID);
            MySQLClass.Localcmd.Parameters.AddWithValue("@DateFrom", DateFrom);
            MySQLClass.Localcmd.Parameters.AddWithValue("@DateTo", DateTo);
            MySQLClass.Localcmd.Parameters.AddWithValue("@PrjId", PrjId);
            MySQLClass.Localcmd.Parameters.AddWithValue("@SrchStr", SrchStr);
            MyDataReader = MySQLClass.Localcmd.ExecuteReader();
            string Dt11 = "", Dt12 = "", dt4 = "", dt16 = "", manid="";
            List<string> cntrlst = new List<string>();

            while (MyDataReader.Read())
            {
                dt4 = MyDataReader.GetDateTime(2).ToString(HelperVars.DateOnlyFormat);

                double dt13 = MyDataReader.GetDouble(3);
                double dt14 = MyDataReader.GetDouble(4);
                // manid is the moneyid. It keys cntrlst so MoneyNotes2 is appended only once per
                // money document, even when that document has several detail lines.
                manid = MyDataReader.GetValue<string>(14);

                Dt11 =  MyDataReader.GetValue<string>(0);

                Dt12 = MyDataReader.GetValue<string>(1);

                // Column 5 (moneynotes1) is appended only for movement types starting with
                // "Invoice".
                if(MyDataReader.GetValue<string>(17).StartsWith("Invoice"))
                {
                    dt16 = MyDataReader.GetValue<string>(5);
                }
                else
                {
                    dt16 = "";
                }

                // Replaces the last word of the description with the manual id. For example, "Sale
                // No 123 " keeps "Sale No " and then appends column 16.
                if (isGenaralProject && !MyDataReader.GetValue<string>(15).Equals("0"))//15 theinvoiceid // 16 مانيوال
                {
                    Dt11 = Dt11.Substring(0,Dt11.Trim().LastIndexOf(' ') +1 )+ MyDataReader.GetValue<string>(16);
                }

                //اضافة الملاحظة لجديدة بعد رقم المستند
                if (!Dt12.Trim().Equals("") && !cntrlst.Contains(manid))
                {
                    cntrlst.Add(manid);
                    Dt11 = Dt11 + " - " + Dt12;
                }
                if (!dt16.Trim().Equals(""))
                {
                    Dt11 = Dt11 + " - " + dt16;
                }


                // In day mode the day's sums are netted. Equal sums skip the row and leave the
                // totals unchanged; otherwise the difference stays on the larger side, so pos 100
                // and neg 40 become 60 and 0.
                if (GroupByDate)
                {
                    if(dt13 == dt14)
                    {
                        continue;
                    }
                    else if (dt13 - dt14 > 0)
                    {
                        dt13 = dt13 - dt14;
                        dt14 = 0;

                    }
                    else
                    {
                        dt14 = dt14 - dt13;
                        dt13 = 0;
                    }
                }
                
                // Running balance: for example, previous 500/200 plus a 60 debit gives 560/200 and
                // a balance of 360.
                resultDebtCredit[0] = resultDebtCredit[0] + dt13;
                resultDebtCredit[1] = resultDebtCredit[1] + dt14;

                // Each row has 15 values: description, date, debit, credit, running balance, the
                // marker "2", nine blanks, and moneyid last. dt must have at least that many
                // columns.
                dt.Rows.Add(new object[] { Dt11, dt4, dt13.ToString("0.00"),
                   dt14.ToString("0.00"), TotalFormat((resultDebtCredit[0] - resultDebtCredit[1]),"0.0"), "2","","","","",
                   "", "", "", "",MyDataReader.GetValue<string>(14)
                });
            }

            // The reader must be closed before Localcmd or its connection runs another query.
            MyDataReader.Close();

            return resultDebtCredit;
        }
        #endregion
        #region========مخصص لكشف الحسابات========


        public double[] RetreiveSumHasChilds1(string AccountID, DataTable dt, int PosOrNeg, string PlaceId, string PrjId, string lateAcc, int SortType, bool hideTel = false, bool HideMovement = false,string fromTo = "", bool GoldSys = false,bool Egmaly1 = false,string groupid = "")
        {
            // Number format for the check columns: "0.0" by default, or "0." followed by
            // Decimal-Places zeros when that option is above 1 (3 gives "0.000"). int.Parse throws
            // if the option is not numeric.
            string HeaderStringSelect = "0.0";
            string decimals = SystemOptions.GetVal("Decimal-Places");
            

            if (int.Parse(decimals) > 1)
            {
                HeaderStringSelect = "0.";
                for (int a1 = 0; a1 < int.Parse(decimals); a1++)
                {
                    HeaderStringSelect += "0";
                }
            }
            bool last3a7 = SystemOptions.GetVal("Last-Dof3a-Account-Money").Equals("Y");
            bool anumber = SystemOptions.GetVal("Account-Money-Numbering").Equals("Y");
            bool sortbyplace = false;

            // Slot 0 sums the debit balances, slot 1 sums the credit balances as negatives, and
            // slot 2 sums the gold values.
            double[] resultDebtCredit = new double[3];

            MySQLClass.Localcmd.Parameters.Clear();
            // Reader columns are: 0 name (the parent's name when Egmaly1 and parentid >= 6), 1
            // Tel1, 2 latest movement date, 3 and 4 the sums, 5 Address, 6 place name or a default
            // label, 7 accountid, 8 gold value or '', 9 last MoneyIn date or ''. A single id
            // matches every account whose id starts with it, the account itself excluded. Id 0 and
            // AccountType 2 are also excluded. The inner join to acparent drops accounts without a
            // parent row.
            MySQLClass.Localcmd.CommandText = "SELECT " + (!Egmaly1 ? "acc.AccountString" : " IF(acc.parentid >= 6,acparent.AccountString, acc.AccountString) ") + ",acc.Tel1,MAX(M.MoneyDate) AS DateMax,IFNULL(SUM(D.MoneyPos),0),IFNULL(SUM(D.MoneyNeg),0),acc.Address,IFNULL(p.addressstring,'غير محدد'),acc.accountid" + (GoldSys ? ",IFNULL(SUM(idet.quantity*idet.col1),'')  AS holla " : ",'' ") + Environment.NewLine +
                (last3a7 ?",IFNULL(res.dof3adate,'') " : " ,'' ") + Environment.NewLine +
                " FROM accounts AS acc LEFT JOIN moneydet AS D ON acc.AccountId = D.theAccountId " + Environment.NewLine +
                " LEFT JOIN money AS M ON M.MoneyId = D.MoneyId " + Environment.NewLine +
                " LEFT JOIN places AS p ON p.addressid = acc.address " + Environment.NewLine +
                " JOIN accounts AS acparent ON acparent.accountid = acc.parentid " + Environment.NewLine +
                (GoldSys ? " LEFT JOIN invoicesdet AS idet ON idet.theinvoiceid = d.theinvoiceid AND idet.spcol8 = 'a_Gold' AND idet.spcol7 = '1' " : "")+ Environment.NewLine +                
                (last3a7 ? " LEFT JOIN (SELECT mmdet.theaccountid,MAX(moneydate) AS dof3adate " + Environment.NewLine +
                " FROM money AS mm JOIN moneydet AS mmdet ON mm.moneyid = mmdet.moneyid AND mm.moneytype = 'MoneyIn' GROUP BY mmdet.theaccountid) AS res " + Environment.NewLine +
                " ON res.theaccountid = acc.accountid "  : "")+ Environment.NewLine +
                (string.IsNullOrWhiteSpace(groupid) ? " " : " JOIN groupjoins AS gj ON gj.accountid = acc.accountid AND gj.groupid = @groupid ") + Environment.NewLine +
                " WHERE " + (AccountID.Contains(",") ? " acc.AccountID IN (" + AddInListParameters(MySQLClass.Localcmd, "AccIn", AccountID) + ") " : " acc.AccountID LIKE CONCAT(@AccountID, '%') ") + Environment.NewLine +
                " AND acc.AccountId != @AccountID AND acc.AccountId !=0 AND acc.AccountType != 2 " + Environment.NewLine +
                (string.IsNullOrWhiteSpace(PrjId) ? "" : " AND m.moneyprjid = @PrjId ") + Environment.NewLine;
                

            // The PlaceIn prefix keeps these names apart from the AccIn and LateIn parameters on
            // the same command.
            if (!string.IsNullOrWhiteSpace(PlaceId))
            {
                MySQLClass.Localcmd.CommandText += " AND acc.Address IN (" + AddInListParameters(MySQLClass.Localcmd, "PlaceIn", PlaceId) + ") " + Environment.NewLine;
            }

            if (!string.IsNullOrWhiteSpace(lateAcc))
            {
                MySQLClass.Localcmd.CommandText += " AND acc.AccountID IN (" + AddInListParameters(MySQLClass.Localcmd, "LateIn", lateAcc) + ") " + Environment.NewLine;
            }

            // The date filter applies to M.MoneyDate and uses @FromDate and @ToDate, which are
            // bound from the two parts of fromTo further down.
            if (!string.IsNullOrWhiteSpace(fromTo))
            {
                MySQLClass.Localcmd.CommandText += " AND DATE(M.MoneyDate) BETWEEN DATE(@FromDate) AND DATE(@ToDate) " + Environment.NewLine;
            }
            //
            MySQLClass.Localcmd.CommandText += " GROUP BY " + (!Egmaly1 ? " acc.AccountID " : " IF(acc.parentid >= 6,acc.parentid, acc.AccountID) ") + Environment.NewLine +  

                " HAVING (" + (GoldSys ? " (holla > 1 OR holla < -1) OR " : "") + " FORMAT((SUM(D.MoneyPos)-SUM(D.MoneyNeg)),1) != 0) " + Environment.NewLine;
            // The HAVING above keeps balances that do not format to 0 at one decimal (0.04 is
            // dropped) and, with GoldSys, rows whose gold value lies outside ±1. PosOrNeg 1 keeps
            // debit balances, 2 keeps credit balances, and any other value keeps both.
            if (PosOrNeg == 1)
            {
                MySQLClass.Localcmd.CommandText += " AND ((IFNULL(SUM(D.MoneyPos),0)-IFNULL(SUM(D.MoneyNeg),0)) > 0) " + Environment.NewLine;
            }
            else if (PosOrNeg == 2)
            {
                MySQLClass.Localcmd.CommandText += " AND ((IFNULL(SUM(D.MoneyPos),0)-IFNULL(SUM(D.MoneyNeg),0)) < 0) " + Environment.NewLine;
            }

            // SortType values other than 0 to 3 add no ORDER BY. Only value 2 turns on the place
            // headings.
            if (SortType == 0)
            {
                MySQLClass.Localcmd.CommandText += " ORDER BY acc.AccountId ASC; " + Environment.NewLine;
            }
            else if (SortType == 1)
            {
                MySQLClass.Localcmd.CommandText += " ORDER BY acc.AccountString ASC; " + Environment.NewLine;
            }
            else if (SortType == 2)
            {
                sortbyplace = true;
                MySQLClass.Localcmd.CommandText += " ORDER BY acc.Address DESC,acc.AccountString; " + Environment.NewLine;
            }

            else if (SortType == 3)
            {
                MySQLClass.Localcmd.CommandText += " ORDER BY DateMax; " + Environment.NewLine;
            }

            // @AccountID is bound even for a comma list, because the != clause still references
            // it.
            MySQLClass.Localcmd.Parameters.AddWithValue("@AccountID", AccountID);
            MySQLClass.Localcmd.Parameters.AddWithValue("@PrjId", PrjId);
            MySQLClass.Localcmd.Parameters.AddWithValue("@groupid", groupid);
            if (!string.IsNullOrWhiteSpace(fromTo))
            {
                // fromTo is expected as "from$to"; without a '$', dats[1] throws.
                string[] dats = fromTo.Split('$');
                MySQLClass.Localcmd.Parameters.AddWithValue("@FromDate", dats[0]);
                MySQLClass.Localcmd.Parameters.AddWithValue("@ToDate", dats[1]);
            }
            MySqlDataReader MyDataReader = MySQLClass.Localcmd.ExecuteReader();

            string Dt11 = "", Dt12 = "", dt16="",OldTrqeem = "";
            string dt17 = "";
            double dt13 = 0,dt14 =0;
            double mardoodNum = 0;
            double mardoodInk = 0;
            // anumb numbers every row read, including any later skipped because its difference is
            // zero.
            int anumb = 1;

            while (MyDataReader.Read())
            {
                Dt11 = "";
                if (anumber) { Dt11 += $"{anumb++}# "; }
                Dt11 += MyDataReader.GetValue<string>(0);
                // With hideTel, Dt12 keeps its initial "" for all rows.
                if (!hideTel)
                {
                    Dt12 = MyDataReader.GetValue<string>(1);
                }

                dt13 = MyDataReader.GetDouble(3);
                dt14 = MyDataReader.GetDouble(4);
                dt16 = "";

                // Days since the account's last MoneyIn. A missing date makes GetDateTime fail and
                // shows "-", and 0 days becomes a fixed label.
                if (last3a7)
                {
                    try { dt16 = Math.Round((HelperVars.NowDate - MyDataReader.GetDateTime(9)).TotalDays).ToString();
                        if (dt16.Equals("0")) dt16 = "اليوم";
                    }
                    catch { dt16 = "-"; }
                }

                dt17 = "";
                if (!HideMovement)
                {
                    // Days since the account's latest movement, with the same "-" and same-day
                    // handling.
                    try { dt17 = Math.Round((HelperVars.NowDate - MyDataReader.GetDateTime(2)).TotalDays).ToString();
                        if (dt17.Equals("0")) dt17 = "اليوم";
                    }
                    catch { dt17 = "-"; }
                }

                // When the address changes, a blank row and a heading row with the place name are
                // inserted. OldTrqeem starts as "", so the first group also gets a heading unless
                // its address is "".
                if (sortbyplace)
                {
                    if (!MyDataReader.GetValue<string>(5).Equals(OldTrqeem))
                    {
                        dt.Rows.Add(new object[] { "", "", "", "" });
                        dt.Rows.Add(new object[] { MyDataReader.GetValue<string>(6), "", "", "" });
                    }
                }

                // Rows with a zero balance are added only in gold mode.
                double HeaderDiff = dt13 - dt14;
                if (HeaderDiff != 0 || GoldSys)
                {
                    mardoodInk = 0;

                    // If column 8 cannot be read as a number, mardoodInk stays 0 and the gold cell
                    // is left blank.
                    try { mardoodInk = MyDataReader.GetDouble(8); }
                    catch { }

                    // Positive differences go to the debit column. Negative ones, and zero in gold
                    // mode, go to the credit column as dt14 - dt13, while slot 1 accumulates the
                    // negative value. Column 5 holds the accountid that the check pass reads.
                    if (HeaderDiff > 0)
                    {
                        resultDebtCredit[0] += HeaderDiff;
                        dt.Rows.Add(new object[] { Dt11, Dt12, dt17, String.Format("{0:n" + decimals + "}", (dt13 - dt14)),
                        "", MyDataReader.GetValue<string>(7),mardoodInk == 0 ? "" : mardoodInk.ToString("0.000"),dt16, "", "" });

                    }
                    else
                    {
                        resultDebtCredit[1] += HeaderDiff;

                        dt.Rows.Add(new object[] { Dt11, Dt12, dt17, "", String.Format("{0:n" + decimals + "}", (dt14 - dt13)),
                        MyDataReader.GetValue<string>(7),mardoodInk == 0 ? "" : mardoodInk.ToString("0.000"), dt16, "", "" });
                    }
                }

                // mardoodInk holds this row's gold total when GoldSys is on.
                if (GoldSys)
                {
                    resultDebtCredit[2] += mardoodInk;
                }

                // Saved after the row is added, so the next row can detect a new place group.
                OldTrqeem = MyDataReader.GetValue<string>(5);
            }

            MyDataReader.Close();

            // Runs over every row of dt, including rows added before this call and heading rows.
            // Column 8 set here replaces the gold text written above, and text that does not parse
            // becomes 0.
            if (SystemOptions.GetVal("Returned-Check-OR-Check-Values") == "Y" || 
                SystemOptions.GetVal("Returned-Check-OR-Check-Values") == "D")
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string accMardod = Check.getSumChecksAcc(dt.Rows[i][5].ToString(), false, "", "");
                    mardoodNum = 0;

                    double.TryParse(accMardod.ToString(), out mardoodNum);
                 
                    dt.Rows[i][8] = mardoodNum.ToString(HeaderStringSelect);

                    mardoodNum = 0;

                    double.TryParse(Check.SumMyReturnChecks(dt.Rows[i][5].ToString()), out mardoodNum);
                   
                    dt.Rows[i][9] = mardoodNum.ToString(HeaderStringSelect);
                }
            }

            // Both totals are returned as positive values; for example, a credit sum of -250
            // becomes 250.
            if (resultDebtCredit[0] < 0)
            {
                resultDebtCredit[0] = resultDebtCredit[0] * -1;
            }
            if (resultDebtCredit[1] < 0)
            {
                resultDebtCredit[1] = resultDebtCredit[1] * -1;
            }
            return resultDebtCredit;
        }
        //
        #endregion

        #endregion

    }
}

/*
 * Gives a WinForms text box a type-ahead lookup against MySQL. As the user types, it builds a
 * SELECT from a searcher type string, fills a floating list with up to ten matches, and writes the
 * picked row's id and third value into two companion controls. The constructors decode the type
 * string and call getSecondFieldName, which sets the display column, id column, third column,
 * table expression and extra WHERE text that BuildQuerySearch combines. Searching runs from
 * TextChanged or, in timer mode, from a 200 ms debounce driven by key-up timing. Combo types swap
 * the box for a drop-down filled once.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using GARDETIA.Style;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace GARDETIA.Classes
{
    /// <summary>
    /// Shared state ties the handlers together. L, L2 and L3 are parallel lists kept at matching
    /// indexes, L.Tag marks which menu L is showing, and LastClickedID carries state from one pick
    /// to the next. Handlers unhook txtChange while they write T.Text so their own write does not
    /// clear the selection.
    /// </summary>
    public class A_Searcher
    {
        /// <summary>
        /// Container that holds L while it is hidden and that receives the combo panel. Its
        /// LocationChanged event triggers realignment of the list.
        /// </summary>
        private Control FirstParent;
        /// <summary>
        /// Set by AlignDropDownList to the outermost ancestor it reached. txtEnter re-parents L
        /// into it so the list can spill over the edges of FirstParent.
        /// </summary>
        private Control SecondParent;
        /// <summary>
        /// Only the first constructor assigns this, so it stays null with the second one and every
        /// Tag update on it is skipped. The key handler sets its Tag to "1" or "" to flag whether a
        /// menu or an empty pick is pending.
        /// </summary>
        private Control LabelName;

        /// <summary>
        /// Visible match list holding column 0 (the display text) of each row. In menu mode it
        /// holds menu or category names instead.
        /// </summary>
        public ListBox L;

        /// <summary>
        /// Hidden list holding column 1 (the id) at the same index as L. The pick code copies
        /// L2.Items[L.SelectedIndex] into theID.
        /// </summary>
        public ListBox L2;

        /// <summary>
        /// Hidden list holding column 2 (the third field) at L's indexes. In item and account menus
        /// it holds the item ids or type names behind L's entries instead.
        /// </summary>
        public ListBox L3;

        /// <summary>
        /// The text box being searched.
        /// </summary>
        public TextBox T;

        /// <summary>
        /// Receives the id of the picked row. txtChange blanks it on every edit, so an empty theID
        /// means no row has been chosen for the current text.
        /// </summary>
        public Control theID;

        /// <summary>
        /// Receives the third value of the picked row. When it is the same control as theID, the
        /// third value is not written, so the id is kept.
        /// </summary>
        public Control third;

        /// <summary>
        /// Control that gets focus after a row is committed by click, by Enter or from the combo.
        /// </summary>
        private Control AfterEnter;

        /// <summary>
        /// Gate read by txtChange; false hides the list instead of querying. The timer key-up
        /// handler clears it during fast typing and the tick sets it again.
        /// </summary>
        public bool SearchOrNot { get; set; }

        /// <summary>
        /// True while the drop-down is showing at least one entry. The entry may be the no-results
        /// placeholder. For combo searchers L is never created, so this stays false.
        /// </summary>
        public bool IsSearcherActive
        {
            get
            {
                return L != null && L.Visible && L.Items.Count > 0;
            }
        }

        /// <summary>
        /// After the constructor this is the normalized type. For example "AccountChild5WithDef"
        /// becomes "Account", and "ItemBarCode*" becomes "Item". Later branches test the rewritten
        /// value.
        /// </summary>
        public string theType = "";

        /// <summary>
        /// Id column or expression. Where it appears in a WHERE clause, any "DISTINCT" word is
        /// stripped from it.
        /// </summary>
        public string secondField = "";

        /// <summary>
        /// Third column. If left empty it is set equal to secondField. A value containing "Barcode"
        /// or "formtext" switches BuildQuerySearch to the barcode-style query, and "specialid" adds
        /// an extra OR clause.
        /// </summary>
        public string thirdField = "";

        /// <summary>
        /// FROM expression, which may include JOINs. Queries use it lower-cased, so mixed-case
        /// table names here reach MySQL in lower case.
        /// </summary>
        public string TableName = "";

        /// <summary>
        /// Display column or expression. It may start with "DISTINCT", which is removed where the
        /// text is reused inside WHERE.
        /// </summary>
        public string firstField = "";

        /// <summary>
        /// Item text that a "...ComboDef&lt;text&gt;" type pre-selects in the drop-down. For
        /// example "StoreComboDefMain" gives "Main".
        /// </summary>
        private string StrDef = "";

        /// <summary>
        /// F10 serial-number lookup in txtKeyDown runs only when this equals "Y".
        /// </summary>
        public string SerSerch = "";

        /// <summary>
        /// Extra SQL appended after the main condition. It normally starts with " AND" so it can
        /// follow "where TRUE" or a closing parenthesis. For Item types it may end with a GROUP BY,
        /// and the supplier variant carries the 'xxx' placeholder.
        /// </summary>
        public string otherSearchOptions = "";

        /// <summary>
        /// ORDER BY column that CreateCombo reads. The type-ahead queries do not read it.
        /// </summary>
        private string orderBy = "";

        /// <summary>
        /// Index into ControlsStyle.coconFont used for T and the list.
        /// </summary>
        private int BigFontSize;

        /// <summary>
        /// Index into ControlsStyle.coconFont used for theID and third.
        /// </summary>
        private int SmallFontSize;

        /// <summary>
        /// When true, "DISTINCT " is put after SELECT in every type-ahead query, so identical rows
        /// produced by joins appear once.
        /// </summary>
        private bool DISTINCT;

        /// <summary>
        /// Set by a "Def" marker inside a combo type; CreateCombo then selects StrDef.
        /// </summary>
        private bool ChooseDef;

        /// <summary>
        /// Set by the "WithDef" suffix or "Combo1". The text-box form pre-fills from the first row;
        /// the combo form selects index 0.
        /// </summary>
        private bool ChooseFirst;

        /// <summary>
        /// Guards Dispose(bool) against running twice, and tells DisposeORInitCtrl(false) that
        /// handlers were detached and may be reattached.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// True for combo searchers. They have no L, their T sits 1000 pixels above its place, and
        /// focus is redirected to the drop-down.
        /// </summary>
        private bool usingCombo;

        /// <summary>
        /// Account-type filter from AccountSearchers for "AccountChild&lt;key&gt;" types. A leading
        /// 'N' marks an exclusion list, the other form is a parenthesized list such as "(1,4)", and
        /// "(0)" means no type filter.
        /// </summary>
        private string accTypes;

        /// <summary>
        /// Set by a trailing "**" on the type. An empty result then adds no "no results"
        /// placeholder.
        /// </summary>
        private bool dontShowThereAreNoResult;

        /// <summary>
        /// Item id whose children were last expanded into L. Picking that same category again goes
        /// on to the add-item path instead of expanding it once more.
        /// </summary>
        private string LastClickedID = "";

        /// <summary>
        /// Extra horizontal offset in pixels added to the list's Left by AlignDropDownList.
        /// </summary>
        public int ExLeft;

        /// <summary>
        /// From the constructor's isActive flag. For Item and Account types it appends isActive !=
        /// 'N', and in that case the Item GROUP BY is not appended.
        /// </summary>
        private bool SrchInActive;

        /// <summary>
        /// Makes Item queries join itemunitequivalent so that display and barcode come per unit
        /// row.
        /// </summary>
        private bool EnableItemUnitEquivalent;

        /// <summary>
        /// In the barcode query's prefix-match clause, this requires a non-empty third field
        /// instead of one starting with '*'.
        /// </summary>
        public bool Enable_Spec_Shoes_Barcode;

        /// <summary>
        /// Account id substituted for the 'xxx' placeholder of the supplier item filter when the
        /// Enable-Item-Supplier-Accounts option is "Y".
        /// </summary>
        public string AccString = "";

        /// <summary>
        /// Together with EnableItemUnitEquivalent, forces the first result to be selected even when
        /// RemoveSelect would leave several results unselected.
        /// </summary>
        public bool ShoesMap;

        /// <summary>
        /// Barcode LIKE matching then uses only the first four characters of texts longer than
        /// three. For example, a scan of "123456" is matched as '%1234%'.
        /// </summary>
        public bool Enable_Gold;

        /// <summary>
        /// Set to true by an Enter key-up with text in timer mode. It lets txtKeyDown handle Enter
        /// even while L is hidden; blank text resets it.
        /// </summary>
        public bool BarcodeSpeed;

        /// <summary>
        /// Copy of T.Text taken on each non-arrow key-up in timer mode.
        /// </summary>
        public string LastString = "";

        /// <summary>
        /// When true, txtChange selects the first row only if exactly one row matched. Enter with
        /// nothing selected then plays an alarm. Timer key-ups set it to true.
        /// </summary>
        public bool RemoveSelect;

        /// <summary>
        /// Optional POS form; AddItemDialog is called only when this is non-null.
        /// </summary>
        private POSFORM order24;

        /// <summary>
        /// Together with lasttop, stores T's position at the last alignment. AlignDropDownList
        /// returns early while L's current position equals these values.
        /// </summary>
        private int lastleft;

        private int lasttop;

        private PictureBox picLoading;

        /// <summary>
        /// Command used for the ChooseFirst pre-fill and the combo fill, defaulting to
        /// MySQLClass.cmd1. The type-ahead search itself runs on MySQLClass.cmd2.
        /// </summary>
        private MySqlCommand cmd;

        /// <summary>
        /// Hides the list and detaches it from FirstParent; a failure there, such as a null parent,
        /// is swallowed. Then it runs the disposal below. If DisposeORInitCtrl(true) ran first,
        /// disposed is already true and Dispose(bool) returns at once.
        /// </summary>
        public void Dispose()
        {
            if (L != null)
            {
                L.Visible = false;
            }

            try
            {
                FirstParent.Controls.Remove(L);
            }
            catch
            {
            }

            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Pauses or resumes the searcher without rebuilding it. true detaches the handlers and
        /// drops the timer. false reattaches them, but only after a pause, because of the disposed
        /// check.
        /// </summary>
        public void DisposeORInitCtrl(bool DisposeMe = true)
        {
            if (DisposeMe)
            {
                T.Enter -= txtEnter;
                T.Leave -= txtLeave;
                T.TextChanged -= txtChange;
                T.KeyDown -= txtKeyDown;
                T.EnabledChanged -= txtEnabledChange;
                T.SizeChanged -= FirstParent_LocationChanged;
                FirstParent.LocationChanged -= FirstParent_LocationChanged;
                // The timer is stopped and dropped, so RunTimer builds a fresh one when the
                // searcher is resumed.
                if (EnableTimer)
                {
                    timerSearch.Enabled = false;
                    timerSearch.Stop();
                    timerSearch = null;
                }

                if (Values != null)
                {

                    Values.KeyDown -= ValuesKeyDown;
                    Values.SelectedIndexChanged -= Values_SelectedIndexChanged;
                }

                if (L != null)
                {
                    L.MouseMove -= L_MouseMove;
                    L.Click -= L_Click;
                    L.Leave -= L_Leave;
                }

                // Marks the searcher paused; this also makes a later Dispose(true) skip its own
                // teardown.
                disposed = true;
            }
            else if (disposed)
            {
                T.Enter += txtEnter;
                T.Leave += txtLeave;
                if (EnableTimer)
                {
                    // Here timerSearch is null, so RunTimer creates a new timer, re-reads the
                    // speed threshold and hooks KeyUp in place of TextChanged.
                    RunTimer();
                }
                else
                {
                    T.TextChanged += txtChange;
                }
                T.KeyDown += txtKeyDown;
                T.EnabledChanged += txtEnabledChange;
                T.SizeChanged += FirstParent_LocationChanged;
                FirstParent.LocationChanged += FirstParent_LocationChanged;
                if (Values != null)
                {
                    Values.KeyDown += ValuesKeyDown;
                    Values.SelectedIndexChanged += Values_SelectedIndexChanged;
                }

                if (L != null)
                {
                    L.MouseMove += L_MouseMove;
                    L.Click += L_Click;
                    L.Leave += L_Leave;
                }
                disposed = false;
            }
        }

        /// <summary>
        /// Full teardown, run once per object because of the disposed flag. It detaches the
        /// handlers, disposes the combo controls and nulls L and L2.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }
            if (disposing)
            {
                // Only a combo searcher moved its text box up by 1000 in CreateCombo.
                if (usingCombo)
                    T.Top += 1000;
                // Stops the search timer so that no tick can call txtChange after the handlers are
                // gone.
                if (EnableTimer)
                {
                    timerSearch.Enabled = false;
                    timerSearch.Stop();
                    timerSearch = null;
                }

                T.Enter -= txtEnter;
                T.Leave -= txtLeave;
                T.TextChanged -= txtChange;
                T.KeyDown -= txtKeyDown;
                T.EnabledChanged -= txtEnabledChange;
                T.SizeChanged -= FirstParent_LocationChanged;
                FirstParent.LocationChanged -= FirstParent_LocationChanged;
                if (Values != null)
                {
                    Values.KeyDown -= ValuesKeyDown;
                    Values.SelectedIndexChanged -= Values_SelectedIndexChanged;
                }

                if (L != null)
                {
                    L.MouseMove -= L_MouseMove;
                    L.Click -= L_Click;
                    L.Leave -= L_Leave;
                }

                if (Values != null)
                {
                    Values.Dispose();
                    Values = null;
                }

                if (ComboPanel != null)
                {
                    ComboPanel.Controls.Remove(Values);
                    ComboPanel.Dispose();
                    ComboPanel = null;
                }
                // L3 is not cleared here; L and L2 become null.
                L = null;
                L2 = null;
            }
            disposed = true;
        }

        /// <summary>
        /// Sets T.Tag to the default-language entry for the given key ("Accounts" or "Items"), but
        /// only when T.Tag is empty. An empty dictionary or a missing key leaves the Tag unchanged.
        /// </summary>
        private void Deflang(string type)
        {
            try
            {
                if (Vars.DicDefLang.Count == 0)
                {
                    return;
                }

                if (T.Tag == null || string.IsNullOrWhiteSpace(T.Tag.ToString()))
                {
                    try
                    {
                        T.Tag = Vars.DicDefLang[type];
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Maps theType to the query parts firstField, secondField, thirdField, TableName,
        /// otherSearchOptions and orderBy, often rewriting theType to "Account" or "Item". Branch
        /// order matters because of the StartsWith tests. ItemBarCodeAcc and ItemBarCodeSupp must
        /// come before ItemBarCode, ItemParentAlm and ItemParent2 before ItemParent,
        /// ItemSerialWParent before ItemSerial, and OrderStatus before Order.
        /// </summary>
        private void getSecondFieldName()
        {
            // Default table is the type name plus "s", for example "Bank" gives "Banks". The
            // branches below override it where needed.
            TableName = theType + "s";
            if (theType.Equals("CurrVal"))
            {
                firstField = "CurrString";
                secondField = "CurrVal";
                thirdField = "CurrId";
                // theType becomes "Curr" while the table is "Currency".
                theType = "Curr";
                TableName = "Currency";
            }
            else if (theType.Equals("Place"))
            {
                firstField = "AddressString";
                secondField = "AddressId";
                TableName = "Places";
            }
            else if (theType.Equals("Depreciation"))
            {
                firstField = "DType";
                secondField = "Id";
                TableName = "depreciation";
            }
            else if (theType.Equals("SystemOption"))
            {
                firstField = "OptionDesc";
                secondField = "OptionId";
                TableName = "SystemOptions";
            }
            else if (theType.Equals("AccountPhone"))
            {
                firstField = "AccountString";
                secondField = "Tel1";
                // Keeps only accounts that have a non-blank first phone number.
                otherSearchOptions = " and trim(tel1) <> '' ";
                theType = "Account";
                Deflang("Accounts");
            }
            else if (theType.StartsWith("AccountEmployee"))
            {
                firstField = "AccountString";
                secondField = "Accounts.EmployeeId";
                // Joins accounts to account types and keeps those whose type is flagged Isemp =
                // 'Y'.
                TableName = " Accounts JOIN accounttypes ON Accounts.accounttype = accounttypes.accounttypeid ";
                otherSearchOptions = " AND Isemp = 'Y' ";
                Deflang("Accounts");
            }
            else if (theType.StartsWith("AccountChild"))
            {
                firstField = "AccountString";
                secondField = "AccountId";
                thirdField = "specialid";
                TableName = "Accounts";
                // Default child filter excludes type 2, which the AccountParent branch selects,
                // and excludes inactive accounts.
                otherSearchOptions = " AND AccountType <> 2 AND IsActive != 'N' ";
                if (!theType.Equals("AccountChild"))
                {
                    // The text after the 12 characters of "AccountChild" is the searcher key. For
                    // example, "AccountChild5" looks up key "5".
                    accTypes = AccountSearchers.retriveSearcher(theType.Substring(12)).SearcherType;
                    if (accTypes.Length > 0)
                    {
                        if (accTypes[0] == 'N')
                        {
                            // An 'N' list excludes types. For example, accTypes "N(2,3)" gives "
                            // AND (AccountType NOT IN (2,3) ) AND IsActive != 'N' ".
                            otherSearchOptions = " AND (AccountType NOT IN " + accTypes.Substring(1) + " ) AND IsActive != 'N' ";
                        }
                        else if (!accTypes.Equals("(0)"))
                        {
                            // A list such as "(1,4)" gives " AND (AccountType IN (1,4) ) ...". The
                            // value "(0)" keeps the default filter.
                            otherSearchOptions = " AND (AccountType IN " + accTypes + " ) AND IsActive != 'N' ";
                        }
                    }
                }
                theType = "Account";
                Deflang("Accounts");
            }
            else if (theType.Equals("AccountParent"))
            {
                firstField = "AccountString";
                secondField = "AccountId";
                otherSearchOptions = " and AccountType = 2 AND IsActive != 'N' ";
                theType = "Account";
                TableName = "Accounts";
                Deflang("Accounts");
            }
            else if (theType.Equals("TComponent"))
            {
                firstField = "TComponentString";
                secondField = "Id";
                TableName = "TComponents";
            }
            else if (theType.Equals("TDropDownList"))
            {
                // DISTINCT is embedded in the column, so repeated names show once.
                // BuildQuerySearch strips the word where this field goes into WHERE.
                firstField = "DISTINCT tname";
                secondField = "groupId";
                TableName = "tdropdownlist";
            }
            else if (theType.Equals("TReport"))
            {
                firstField = "TReportString";
                secondField = "Id";
                TableName = "TReports";
            }
            else if (theType.Equals("ItemStore"))
            {
                firstField = "ItemString";
                secondField = "ItemId";
                thirdField = "items.Barcode";
                // Restricts the search to a_store items whose id starts with the current user's
                // ItemsRoot, a prefix match on the id tree.
                otherSearchOptions = " and ItemType = 'a_store' AND itemid like '" + Global.UserParameter.CurrentUser.ItemsRoot + "%' ";
                theType = "Item";
                // With Shoes_Muti_Barcode the extra shoe table is joined so that its barcode
                // columns can be matched in BuildQuerySearch.
                TableName = "Items " + (Vars.Shoes_Muti_Barcode ? " LEFT JOIN itemshoesnew ON itemid = refitemid " : "");
                Deflang("Items");
            }
            else if (theType.Equals("ItemBarCodeMap"))
            {
                // The LEFT JOIN to the map can return one item several times with identical
                // columns, and DISTINCT collapses such copies.
                DISTINCT = true;
                firstField = "ItemString";
                secondField = "ItemId";
                thirdField = "IFNULL(map.Barcode,'')";
                // JALMETRO2024 switches the item-type filter from 'a_%' types to "not a c_cont
                // container and not item 0".
                otherSearchOptions = (Vars.JALMETRO2024 ? " and ItemType NOT like 'c_cont%' AND ItemId != 0 " : " and ItemType like 'a_%' ") + "  AND itemid like '" + Global.UserParameter.CurrentUser.ItemsRoot + "%' ";
                theType = "Item";
                TableName = "Items LEFT JOIN itemsshoesmap AS map ON itemid = refitemid " + (Vars.Shoes_Muti_Barcode ? " LEFT JOIN itemshoesnew ON itemid = map.refitemid " : "");
                if (EnableItemUnitEquivalent)
                {
                    // Display becomes name plus unit, and the third field joins the unit barcode
                    // and the map barcode with a space.
                    firstField = " CONCAT(ItemString,' ',IFNULL(iue.itemunit,'')) ";
                    thirdField = " CONCAT(IFNULL(iue.Barcode,''),' ',IFNULL(map.Barcode,'')) ";
                    TableName += " LEFT JOIN itemunitequivalent AS iue ON itemid = iue.theitemid ";
                }
                Deflang("Items");
            }
            else if (theType.StartsWith("ItemBarCode24"))
            {
                firstField = "ItemString";
                secondField = "ItemId";
                thirdField = "items.Barcode";
                // Substrings in the type add filters. "ItemBarCode24Alm" adds the aluminium
                // SubItem filter, "...Color" adds the colour filter, and both can appear together.
                otherSearchOptions = " AND itemid like '" + UserParameter.CurrentUser.ItemsRoot + "%' " + (theType.Contains("Alm") ? " AND SubItem = '" + Enums.SubItem.Aluminium + "' " : "") + (theType.Contains("Color") ? " AND Color = '" + Enums.Color.Color + "' " : "");
                theType = "Item";
                TableName = "Items JOIN itemstypes24 ON itemtype = ItemTypeId";
                if (EnableItemUnitEquivalent)
                {
                    firstField = "CONCAT(ItemString,' ',iue.itemunit)";
                    thirdField = "iue.Barcode";
                    // With unit equivalents the table is aliased, but the columns are still
                    // referenced without the alias.
                    TableName = "Items AS i JOIN itemunitequivalent AS iue ON itemid = iue.theitemid";
                }
                Deflang("Items");
            }
            else if (theType.Equals("ItemBarCode"))
            {
                firstField = "ItemString";
                secondField = "ItemId";
                thirdField = "items.Barcode";
                otherSearchOptions = (Vars.JALMETRO2024 ? "  and ItemType NOT like 'c_cont%' AND ItemId != 0 " : " and ItemType like 'a_%' ") + " AND itemid like '" + Global.UserParameter.CurrentUser.ItemsRoot + "%' ";
                theType = "Item";
                TableName = "Items " + (Vars.Shoes_Muti_Barcode ? " LEFT JOIN itemshoesnew ON itemid = itemshoesnew.refitemid " : "");
                if (EnableItemUnitEquivalent)
                {
                    firstField = "CONCAT(ItemString,' ',iue.itemunit)";
                    thirdField = "iue.Barcode";
                    TableName = "Items AS i JOIN itemunitequivalent AS iue ON itemid = iue.theitemid";
                }
                Deflang("Items");
            }
            else if (theType.Equals("Shoes"))
            {
                firstField = "ItemString";
                secondField = "ItemId";
                thirdField = "items.Barcode";
                otherSearchOptions = (Vars.JALMETRO2024 ? "  and ItemType NOT like 'c_cont%' AND ItemId != 0 " : " and ItemType like 'a_%' ") + " AND itemid like '" + Global.UserParameter.CurrentUser.ItemsRoot + "%'  AND ItemType LIKE 'a_shoes%' ";
                theType = "Item";
                TableName = "Items " + (Vars.Shoes_Muti_Barcode ? " LEFT JOIN itemshoesnew ON itemid = itemshoesnew.refitemid " : "");
                if (EnableItemUnitEquivalent)
                {
                    firstField = "CONCAT(ItemString,' ',iue.itemunit)";
                    thirdField = "iue.Barcode";
                    TableName = "Items AS i JOIN itemunitequivalent AS iue ON itemid = iue.theitemid";
                }
                Deflang("Items");
            }
            else if (theType.Equals("ItemBarCodeB"))
            {
                firstField = "ItemString";
                secondField = "ItemId";
                thirdField = "items.Barcode";
                otherSearchOptions = (Vars.JALMETRO2024 ? "  and ItemType NOT like 'c_cont%' AND ItemId != 0 " : " and (ItemType like 'a_%' OR ItemType like 'b_%') ") + " AND itemid like '" + Global.UserParameter.CurrentUser.ItemsRoot + "%' ";
                theType = "Item";
                TableName = "Items " + (Vars.Shoes_Muti_Barcode ? " LEFT JOIN itemshoesnew ON itemid = refitemid " : "");
                if (EnableItemUnitEquivalent)
                {
                    firstField = "CONCAT(ItemString,' ',iue.itemunit)";
                    thirdField = "iue.Barcode";
                    TableName = "Items JOIN itemunitequivalent AS iue ON itemid = iue.theitemid";
                }
                Deflang("Items");
            }
            else if (theType.Equals("ItemBarCodeBDistinct"))
            {
                DISTINCT = true;
                firstField = "ItemString";
                // Here the id column yields the barcode when one exists and the item id otherwise.
                // The field text contains "items.Barcode", so the copied thirdField also selects
                // the barcode-style query.
                secondField = "IF(items.Barcode != '' , items.Barcode,items.itemid )";
                otherSearchOptions = (Vars.JALMETRO2024 ? "  and ItemType NOT like 'c_cont%' AND ItemId != 0  " : " and (ItemType like 'a_%' OR ItemType like 'b_%') ") + " AND itemid like '" + Global.UserParameter.CurrentUser.ItemsRoot + "%' ";
                theType = "Item";
                TableName = "Items " + (Vars.Shoes_Muti_Barcode ? " LEFT JOIN itemshoesnew ON itemid = refitemid " : "");
                if (EnableItemUnitEquivalent)
                {
                    firstField = "CONCAT(ItemString,' ',iue.itemunit)";
                    thirdField = "iue.Barcode";
                    TableName = "Items JOIN itemunitequivalent AS iue ON itemid = iue.theitemid";
                }
                Deflang("Items");
            }
            else if (theType.StartsWith("ItemBarCodeSupp"))
            {
                firstField = "ItemString";
                secondField = "ItemId";
                thirdField = "items.Barcode";
                theType = "Item";
                // 'xxx' is replaced by AccString in BuildQuerySearch. With no supplier rows for
                // that account, the IF yields TRUE and no restriction applies; otherwise items
                // must sit under a linked supplier item.
                otherSearchOptions = " AND itemid like '" + Global.UserParameter.CurrentUser.ItemsRoot + "%' AND IF(NOT EXISTS (SELECT 1 FROM itemsupplieraccounts WHERE itemaccountid = 'xxx'),TRUE, (itemparent LIKE CONCAT(theitemid ,'%') AND itemaccountid = 'xxx'))";
                TableName = "items LEFT JOIN itemsupplieraccounts ON itemtype LIKE 'a_%' ";
                if (EnableItemUnitEquivalent)
                {
                    firstField = "CONCAT(ItemString,' ',iue.itemunit)";
                    thirdField = "iue.Barcode";
                    TableName += "JOIN itemunitequivalent AS iue ON itemid = iue.theitemid";
                }
                Deflang("Items");
            }
            else if (theType.StartsWith("SubItem"))
            {
                firstField = "WordString";
                secondField = "Id";
                thirdField = "Barcode";
                // The one character after "SubItem" is the SType and the rest is the parent id.
                // For example, "SubItemC12" filters SType 'C' and parentid '12', and "SubItemC"
                // adds no parent filter. At least one character must follow "SubItem".
                string value = theType.Substring("SubItem".Length, 1);
                string text = theType.Substring("SubItem".Length + 1);
                otherSearchOptions = $" AND SType = '{value}' AND LangId = '{HelperVars.lang}' ";
                otherSearchOptions += ((!string.IsNullOrWhiteSpace(text)) ? (" AND parentid = '" + text + "' ") : "");
                TableName = " SubItem JOIN SubItemWords ON Id = theId ";
                theType = "SubItem";
                Deflang("Items");
            }
            else if (theType.StartsWith("ItemBarCodeAcc"))
            {
                firstField = "ItemString";
                secondField = "ItemId";
                thirdField = "items.Barcode";
                // Form "ItemBarCodeAcc*<type>*<account>". For example, "ItemBarCodeAcc*shoe*A100"
                // filters type 'a_shoe', buy invoices whose status is not 'G', and account A100.
                if (theType.Substring(14).Equals("*"))
                {
                    otherSearchOptions = " AND itemid like '" + Global.UserParameter.CurrentUser.ItemsRoot + "%' ";
                }
                else
                {
                    otherSearchOptions = " AND ItemType = 'a_" + theType.Split('*')[1] + "' AND itemid like '" + Global.UserParameter.CurrentUser.ItemsRoot + "%'  AND invoicetype = 'Buy' AND STATUS != 'G' ";
                }
                TableName = "Items JOIN Invoicesdet ON itemid = theitemid JOIN invoices ON invoiceid = theinvoiceid AND theaccountid = '" + theType.Split('*')[2] + "' ";
                theType = "Item";
                Deflang("Items");
            }
            else if (theType.StartsWith("ItemParentAlm"))
            {
                firstField = "ItemString";
                secondField = "ItemId";
                thirdField = "IFNULL(items.Barcode,0)";
                otherSearchOptions = " AND ((IFNULL(itemtype,'a_al') = 'a_al') || IFNULL(itemtype,'c_cont') = 'c_cont') AND itemid like '" + Global.UserParameter.CurrentUser.ItemsRoot + "%'  ";
                theType = "Item";
                TableName = "Items " + (Vars.Shoes_Muti_Barcode ? " LEFT JOIN itemshoesnew ON itemid = refitemid " : "");
                Deflang("Items");
            }
            else if (theType.StartsWith("ItemAlm"))
            {
                firstField = "ItemString";
                secondField = "ItemId";
                thirdField = "IFNULL(items.Barcode,0)";
                otherSearchOptions = " AND itemtype = 'a_al' ";
                theType = "Item";
                TableName = "Items " + (Vars.Shoes_Muti_Barcode ? " LEFT JOIN itemshoesnew ON itemid = refitemid " : "");
                Deflang("Items");
            }
            else if (theType.StartsWith("ItemBarCode"))
            {
                firstField = "ItemString";
                secondField = "ItemId";
                thirdField = "items.Barcode";
                // Suffix after the 11 characters of "ItemBarCode". "*" means any type, and
                // "ItemBarCodeX" filters ItemType 'a_X'. The exact "ItemBarCode" was handled by an
                // earlier branch.
                if (theType.Substring(11).Equals("*"))
                {
                    otherSearchOptions = " AND itemid like '" + Global.UserParameter.CurrentUser.ItemsRoot + "%' ";
                }
                else
                {
                    otherSearchOptions = " AND ItemType = 'a_" + theType.Substring(11) + "' AND itemid like '" + Global.UserParameter.CurrentUser.ItemsRoot + "%' ";
                }
                theType = "Item";
                TableName = "Items " + (Vars.Shoes_Muti_Barcode ? " LEFT JOIN itemshoesnew ON itemid = refitemid " : "");
                if (EnableItemUnitEquivalent)
                {
                    // Unit rows multiply the item rows, so DISTINCT is turned on, while the
                    // display stays the plain item name.
                    DISTINCT = true;
                    firstField = "ItemString";
                    thirdField = "iue.Barcode";
                    TableName += "LEFT JOIN itemunitequivalent AS iue ON itemid = iue.theitemid";
                }
                Deflang("Items");
            }
            else if (theType.StartsWith("ItemShoes"))
            {
                if (theType.Equals("ItemShoesSC"))
                {
                    firstField = "ItemString";
                    secondField = "ItemId";
                    thirdField = "items.Barcode";
                    otherSearchOptions = " AND ( ItemType = 'a_Shoes_SC' ) AND itemid like '" + Global.UserParameter.CurrentUser.ItemsRoot + "%'";
                    theType = "Item";
                    TableName = "Items " + (Vars.Shoes_Muti_Barcode ? " LEFT JOIN itemshoesnew ON itemid = refitemid " : "");
                    Deflang("Items");
                }
                else
                {
                    firstField = "ItemString";
                    secondField = "ItemId";
                    thirdField = "items.Barcode";
                    // Non-SC shoe searchers also accept store and ProdAuto item types.
                    otherSearchOptions = " AND ( ItemType LIKE 'a_Shoes_%' OR ItemType LIKE 'a_Store' OR ItemType LIKE 'a_ProdAuto') AND itemid like '" + Global.UserParameter.CurrentUser.ItemsRoot + "%'";
                    theType = "Item";
                    TableName = "Items " + (Vars.Shoes_Muti_Barcode ? " LEFT JOIN itemshoesnew ON itemid = refitemid " : "");
                    Deflang("Items");
                }
            }
            else if (theType.StartsWith("ItemSerialWParent"))
            {
                firstField = "ItemString";
                secondField = "ItemId";
                thirdField = "IFNULL(items.Barcode,0)";
                theType = "Item";
                TableName = "Items " + (Vars.Shoes_Muti_Barcode ? " LEFT JOIN itemshoesnew ON itemid = refitemid " : "");
                // Under JALMETRO2024 the serial flag comes from itemstypes24; otherwise the
                // a_SerialNumber type prefix decides. c_cont containers are included in both
                // cases.
                if (Vars.JALMETRO2024)
                {
                    TableName += " JOIN itemstypes24 ON itemtype = ItemTypeId ";
                    otherSearchOptions = " AND (SERIAL != '" + Enums.Serial.None.ToString() + "' OR itemtype LIKE 'c_cont') AND itemid like '" + Global.UserParameter.CurrentUser.ItemsRoot + "%' ";
                }
                else
                {
                    otherSearchOptions = " AND (itemtype LIKE 'a_SerialNumber%' OR itemtype LIKE 'c_cont') AND itemid like '" + Global.UserParameter.CurrentUser.ItemsRoot + "%' ";
                }
                Deflang("Items");
            }
            else if (theType.StartsWith("ItemSerial"))
            {
                firstField = "ItemString";
                secondField = "ItemId";
                thirdField = "IFNULL(items.Barcode,0)";
                otherSearchOptions = " AND itemtype LIKE 'a_SerialNumber%' AND itemid like '" + Global.UserParameter.CurrentUser.ItemsRoot + "%' ";
                theType = "Item";
                TableName = "Items " + (Vars.Shoes_Muti_Barcode ? " LEFT JOIN itemshoesnew ON itemid = refitemid " : "");
                Deflang("Items");
            }
            else if (theType.StartsWith("ItemStoreDateWithParents"))
            {
                firstField = "ItemString";
                secondField = "ItemId";
                thirdField = "IFNULL(items.Barcode,0)";
                otherSearchOptions = " AND (itemtype = 'a_StoreDate' OR IFNULL(itemtype,'c_cont') = 'c_cont')  AND itemid like '" + Global.UserParameter.CurrentUser.ItemsRoot + "%' ";
                theType = "Item";
                TableName = "Items " + (Vars.Shoes_Muti_Barcode ? " LEFT JOIN itemshoesnew ON itemid = refitemid " : "");
                Deflang("Items");
            }
            else if (theType.StartsWith("ItemParentWithTree"))
            {
                firstField = "ItemString";
                secondField = "ItemId";
                thirdField = "IFNULL(items.Barcode,0)";
                otherSearchOptions = " AND IFNULL(itemtype,'c_cont') = 'c_cont' AND itemid like '" + Global.UserParameter.CurrentUser.ItemsRoot + "%' ";
                theType = "Item";
                TableName = "Items " + (Vars.Shoes_Muti_Barcode ? " LEFT JOIN itemshoesnew ON itemid = refitemid " : "");
                Deflang("Items");
            }
            else if (theType.StartsWith("ItemParent2"))
            {
                firstField = "ItemString";
                secondField = "ItemId";
                thirdField = "IFNULL(items.Barcode,0)";
                otherSearchOptions = " AND IFNULL(itemtype,'c_cont') = 'c_cont' AND itemid like '" + Global.UserParameter.CurrentUser.ItemsRoot + "%' ";
                theType = "Item";
                TableName = "Items " + (Vars.Shoes_Muti_Barcode ? " LEFT JOIN itemshoesnew ON itemid = refitemid " : "");
                Deflang("Items");
            }
            else if (theType.StartsWith("ItemParent"))
            {
                // The suffix is the parent item id. theType is not rewritten here, so L_Click and
                // txtKeyDown can take the parent id again with Substring(10).
                string text7 = theType.Substring(10);
                firstField = "ItemString";
                secondField = "ItemId";
                thirdField = "items.Barcode";
                otherSearchOptions = " and ItemParent = '" + text7 + "' AND itemid like '" + Global.UserParameter.CurrentUser.ItemsRoot + "%' ";
                TableName = "Items " + (Vars.Shoes_Muti_Barcode ? " LEFT JOIN itemshoesnew ON itemid = refitemid " : "");
                Deflang("Items");
            }
            else if (theType.StartsWith("Invoice"))
            {
                // Searches money documents by name, and the invoice id becomes the picked id.
                firstField = "DISTINCT moneystring";
                secondField = "theinvoiceid";
                TableName = " money JOIN moneydet ON money.moneyid = moneydet.moneyid ";
                Deflang("Items");
            }
            else if (theType.StartsWith("OrderStatus"))
            {
                firstField = "StatusStr";
                secondField = "Id";
                TableName = "OrderStatus";
            }
            else if (theType.StartsWith("Order"))
            {
                // Display text is the localized "Order Number" words followed by the order id and
                // the account name.
                firstField = " CONCAT('" + Functions.getLangStr("Order", "") + " " + Functions.getLangStr("Number", "") + " ',orderid,' - ',accounts.accountstring) ";
                secondField = " orderid ";
                thirdField = " accounts.accountstring ";
                TableName = " orders JOIN accounts ON orders.theaccountid = accounts.accountid ";
                Deflang("Items");
            }
            else if (theType.Equals("Suit"))
            {
                firstField = "suitid";
                secondField = "id";
                TableName = " suit ";
            }
            else if (theType.Equals("Bank"))
            {
                firstField = "BankString";
                secondField = "Code";
                thirdField = "BankId";
            }
            else if (theType.Equals("Store"))
            {
                firstField = "StoreString";
                secondField = "StoreId";
                TableName = "Stores";
                otherSearchOptions = " AND IsActive != 'N' ";
            }
            else if (theType.StartsWith("BankBranch"))
            {
                firstField = "BranchString";
                secondField = "Id";
                TableName = " banksbranchs ";
                // Suffix after "BankBranch" is the bank id whose branches are listed.
                otherSearchOptions = " and bankid = '" + theType.Substring(10) + "' ";
            }
            else if (theType.Equals("myforms"))
            {
                DISTINCT = true;
                firstField = "FormString";
                secondField = "Id";
                thirdField = "formtext";
                TableName = "myforms";
            }
            else if (theType.Equals("words"))
            {
                firstField = "wordString";
                secondField = "wordId";
                TableName = "words";
            }
            else if (theType.Equals("PriceList"))
            {
                firstField = "priceliststring";
                secondField = "pricelistid";
                TableName = "pricelists";
            }
            else if (theType.Equals("ProductionTemplates"))
            {
                firstField = "DISTINCT TempString";
                secondField = "TempString";
                TableName = "ProductionTemplates";
            }
            else if (theType.Equals("WordTemplates"))
            {
                firstField = "DISTINCT TempString";
                secondField = "TempString";
                TableName = "WordTemplates";
            }
            else if (theType.Equals("BanksAccount"))
            {
                firstField = "BankCode";
                secondField = "AccountId";
                Deflang("Accounts");
            }
            else if (theType.Equals("Employee"))
            {
                firstField = "AccountString";
                secondField = "Employees.EmployeeId";
                TableName = "Accounts Join Employees on Accounts.EmployeeId = Employees.EmployeeId";
                Deflang("Accounts");
            }
            else if (theType.Equals("attendancesystems"))
            {
                firstField = "AttendanceString";
                secondField = "AttendanceID";
                TableName = "attendancesystems";
                orderBy = "AttendanceString";
            }
            else if (theType.Equals("hrattSystems"))
            {
                firstField = "SysString";
                secondField = "SysId";
                TableName = "hrattSystems";
                orderBy = "SysString";
            }
            else if (theType.Equals("employeesevaluationpar"))
            {
                firstField = "ParString";
                secondField = "ParId";
                TableName = "employeesevaluationpar";
                orderBy = "ParString";
            }
            else if (theType.Equals("tax"))
            {
                firstField = "taxString";
                secondField = "taxId";
                TableName = "taxes";
                orderBy = "taxString";
            }
            else if (theType.Equals("NotesType"))
            {
                firstField = "notestypesString";
                secondField = "notestypesId";
                TableName = "notestypes";
                orderBy = "notestypesString";
            }
            else if (theType.Equals("ItemsTypes"))
            {
                firstField = "ItemTypeString";
                secondField = "ItemTypeId";
                TableName = "ItemsTypes";
                orderBy = "ItemTypeId";
                Deflang("Items");
            }
            else if (theType.Equals("DirFiles"))
            {
                firstField = "FileString";
                secondField = "FileId";
                TableName = "DirFiles";
            }
            else if (theType.Equals("ParticipationType"))
            {
                firstField = "ptstring";
                secondField = "id";
                TableName = "ParticipationType";
            }
            else if (theType.StartsWith("User"))
            {
                firstField = "UserString";
                secondField = "UserId";
                TableName = "Users";
                otherSearchOptions = " AND IsActive != 'N' ";
            }
            else
            {
                // Generic types follow the <Type>String / <Type>Id / <Type>s naming. For example,
                // "Customer" searches CustomerString and CustomerId in Customers.
                firstField = theType + "String";
                secondField = theType + "Id";
                if (TableName.StartsWith("Resource"))
                {
                    // Car-renting resources also match resourcef1 and resourcef3 in
                    // BuildQuerySearch.
                    SearchCarRes = SystemOptions.GetVal("Car-Renting") == "Y";
                }

                // This is reached with theType "Item", whose default table is "Items".
                if (TableName == "Items" && EnableItemUnitEquivalent)
                {
                    firstField = "CONCAT(ItemString,' ',iue.itemunit)";
                    thirdField = "iue.Barcode";
                    TableName = "Items AS i JOIN itemunitequivalent AS iue ON itemid = iue.theitemid";
                }

                if (theType.StartsWith("Account"))
                {
                    Deflang("Accounts");
                }
                else if (theType.StartsWith("Item"))
                {
                    Deflang("Items");
                }
            }

            // The check uses the already-normalized theType. When the inactive filter applies, the
            // GROUP BY below is not appended, because these are else-branches.
            if (SrchInActive && (theType.Contains("Item") || theType.Contains("Account")))
            {
                otherSearchOptions += " AND isActive != 'N' ";
            }
            else if (theType.Equals("Item"))
            {
                if (Items.ContainsAlm())
                {
                    // With aluminium items present, b_al rows are grouped by name and other rows
                    // by id, so one b_al name shows once.
                    otherSearchOptions += " GROUP BY IF(itemtype = 'b_al',itemstring, itemid) ";
                }
                else
                {
                    // One row per item id after the joins. This GROUP BY sits inside
                    // otherSearchOptions, so later code may append only clauses such as LIMIT
                    // after it.
                    otherSearchOptions += " GROUP BY itemid ";
                }
            }

            if (theType.Equals("AccountType"))
            {
                orderBy = "OrderNum";
                Deflang("Accounts");
            }
            // Guarantees three selected columns. Without a third field, L3 and third get the id.
            if (thirdField.Equals(""))
            {
                thirdField = secondField;
            }
        }

        /// <summary>
        /// Hides the drop-down without touching the selection.
        /// </summary>
        public void HideLPanel()
        {
            L.Visible = false;
        }

        /// <summary>
        /// Builds a text-box or combo searcher (this form carries a label). Type suffixes are
        /// stripped first: "**" then "WithDef". Then "Combo" types branch off to CreateCombo.
        /// EnableTimer is still false here, so TextChanged drives the search.
        /// </summary>
        public A_Searcher(Control FirstParent, Control SecondParent, TextBox TT, Control I1, Control I2, Control labelName, Control AfterEnter, string SearcherType, int BigFontSize, int SmallFontSize, int ExLeft = 0, bool isActive = false, bool EnableItemUnitEquivalent = false, EventHandler Ehandler = null, MySqlCommand cmd = null, POSFORM order24 = null)
        {
            this.cmd = cmd ?? MySQLClass.cmd1;
            this.order24 = order24;
            this.ExLeft = ExLeft;
            SearchOrNot = true;
            this.FirstParent = FirstParent;
            SrchInActive = isActive;
            this.EnableItemUnitEquivalent = EnableItemUnitEquivalent;
            this.AfterEnter = AfterEnter;
            theType = SearcherType;
            this.BigFontSize = BigFontSize;
            this.SmallFontSize = SmallFontSize;
            T = TT;
            theID = I1;
            third = I2;
            LabelName = labelName;
            if (theType.EndsWith("**"))
            {
                // "**" is stripped first, so "ItemBarCodeWithDef**" is still recognised as a
                // WithDef type.
                dontShowThereAreNoResult = true;
                theType = theType.Substring(0, theType.IndexOf("**"));
            }

            if (theType.EndsWith("WithDef"))
            {
                ChooseFirst = true;
                theType = theType.Substring(0, theType.IndexOf("WithDef"));
            }

            // Combo types, for example "StoreComboDefMain" or "StoreCombo1". The text before
            // "Combo" is the base type. After "Def" comes the default item, and "Combo1" picks the
            // first entry.
            if (theType.Contains("Combo"))
            {
                if (theType.Contains("Def"))
                {
                    ChooseDef = true;
                    StrDef = theType.Substring(theType.IndexOf("Def") + 3);
                }
                else if (theType.Contains("Combo1"))
                {
                    ChooseFirst = true;
                }
                theType = theType.Substring(0, theType.IndexOf("Combo"));
                getSecondFieldName();
                usingCombo = true;
                CreateCombo();
                // Combo searchers return before L and L3 are created, which is why other handlers
                // test usingCombo or Values before touching L.
                return;
            }
            getSecondFieldName();
            T.Font = ControlsStyle.coconFont[BigFontSize];
            theID.Font = ControlsStyle.coconFont[SmallFontSize];
            third.Font = ControlsStyle.coconFont[SmallFontSize];
            if (!EnableTimer)
            {
                T.TextChanged += txtChange;
            }

            T.KeyDown += txtKeyDown;
            T.Enter += txtEnter;
            T.Leave += txtLeave;
            T.SizeChanged += FirstParent_LocationChanged;
            FirstParent.LocationChanged += FirstParent_LocationChanged;
            L = new ListBox();
            L2 = new ListBox();
            L3 = new ListBox();
            // Lists are right-to-left unless language id 2 is active.
            L.RightToLeft = (L2.RightToLeft = (L3.RightToLeft = ((HelperVars.languageID == 2) ? RightToLeft.No : RightToLeft.Yes)));
            L.Width = T.Width;
            L.Top = T.Top + T.Height;
            L.Left = T.Left;
            L.MouseMove += L_MouseMove;
            L.Click += L_Click;
            L.Leave += L_Leave;
            L.Font = ControlsStyle.coconFont[BigFontSize];
            // The list starts inside FirstParent and hidden; txtEnter moves it to SecondParent
            // when focus arrives.
            FirstParent.Controls.Add(L);
            L.Visible = false;
            if (ChooseFirst)
            {
                // Pre-fills the first row. "where TRUE" lets otherSearchOptions start with AND. T
                // is disabled while its text is set, so txtChange hides the list instead of
                // querying, and theID is written after that handler has blanked it.
                try
                {
                    this.cmd.CommandText = "select " + firstField + ", " + secondField + ", " + thirdField + " from " + TableName.ToLower() + " where TRUE " + otherSearchOptions + " limit 1";
                    MySqlDataReader mySqlDataReader = this.cmd.ExecuteReader();
                    while (mySqlDataReader.Read())
                    {
                        theID.Enabled = false;
                        T.Enabled = false;
                        T.Text = mySqlDataReader.GetValue<string>(0);
                        theID.Text = mySqlDataReader.GetValue<string>(1);
                        // When theID and third are the same control, the id stays in it.
                        if (theID != third)
                        {
                            third.Text = mySqlDataReader.GetValue<string>(2);
                        }
                        T.Enabled = true;
                        theID.Enabled = true;
                    }
                    mySqlDataReader.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Places L under T in SecondParent's coordinates. It sums the offsets of FirstParent and
        /// each ancestor until a type ending in "MainForm" or the top is reached. For example,
        /// FirstParent at (10,20) in a panel at (100,50) on the form, with T at (5,30) and height
        /// 25, puts L at Left 115 and Top 125.
        /// </summary>
        public void AlignDropDownList()
        {
            if (L.Left == lastleft && L.Top == lasttop)
            {
                return;
            }

            try
            {
                int num = 0;
                int num2 = 0;
                L.Width = T.Width;
                SecondParent = FirstParent;
                while (SecondParent.Parent != null)
                {
                    num += SecondParent.Left;
                    num2 += SecondParent.Top;
                    SecondParent = SecondParent.Parent;
                    if (SecondParent.GetType().ToString().EndsWith("MainForm"))
                    {
                        break;
                    }
                }

                L.Top = num2 + T.Top + T.Height;
                L.Left = num + T.Left + ExLeft;
                lastleft = T.Left;
                lasttop = T.Top;
            }
            catch
            {
            }
        }

        private void L_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                ScreenMessages.GetPanel("", L.Text, showok: true, showno: false, basicsMode: true, "موافق", "إلغاء", false, null, null, null, 6, 7, 396, showIcon: false);
            }
        }

        private void L_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode==Keys.F12 && e.Control)
            {
                MessageBox.Show(L.Text);
            }
        }

        /// <summary>
        /// Same setup as the other constructor but without a label; it adds timer mode and a
        /// command override. With EnableTimer, RunTimer hooks KeyUp instead of TextChanged, so
        /// typing is debounced.
        /// </summary>
        public A_Searcher(Control FirstParent, Control SecondParent, TextBox TT, Control I1, Control I2, Control AfterEnter, string SearcherType, int BigFontSize, int SmallFontSize, int ExLeft = 0, bool isActive = false, bool EnableItemUnitEquivalent = false, bool lblMenu = true, bool EnableTimer = false,PictureBox picLoading=null, MySqlCommand cmd = null, POSFORM order24 = null)
        {
            this.EnableTimer = EnableTimer;
            this.picLoading = picLoading;
            this.cmd = cmd ?? MySQLClass.cmd1;
            this.order24 = order24;
            this.ExLeft = ExLeft;
            SearchOrNot = true;
            this.FirstParent = FirstParent;
            SrchInActive = isActive;
            this.EnableItemUnitEquivalent = EnableItemUnitEquivalent;
            this.AfterEnter = AfterEnter;
            theType = SearcherType;
            this.BigFontSize = BigFontSize;
            this.SmallFontSize = SmallFontSize;
            T = TT;
            theID = I1;
            third = I2;
            if (theType.EndsWith("**"))
            {
                dontShowThereAreNoResult = true;
                theType = theType.Substring(0, theType.IndexOf("**"));
            }

            if (theType.EndsWith("WithDef"))
            {
                ChooseFirst = true;
                theType = theType.Substring(0, theType.IndexOf("WithDef"));
            }

            if (theType.Contains("Combo"))
            {
                if (theType.Contains("Def"))
                {
                    ChooseDef = true;
                    StrDef = theType.Substring(theType.IndexOf("Def") + 3);
                }
                else if (theType.Contains("Combo1"))
                {
                    ChooseFirst = true;
                }
                theType = theType.Substring(0, theType.IndexOf("Combo"));
                getSecondFieldName();
                usingCombo = true;
                CreateCombo();
                return;
            }
            getSecondFieldName();
            T.Font = ControlsStyle.coconFont[BigFontSize];
            theID.Font = ControlsStyle.coconFont[SmallFontSize];
            third.Font = ControlsStyle.coconFont[SmallFontSize];
            if (!EnableTimer)
            {
                T.TextChanged += txtChange;
            }
            else
            {
                // Timer mode. Searching waits for the key-up logic in TimerSearh_KeyUp and
                // TimerSearch_Tick.
                RunTimer();
            }
            T.KeyDown += txtKeyDown;
            T.Enter += txtEnter;
            T.Leave += txtLeave;
            T.SizeChanged += FirstParent_LocationChanged;
            FirstParent.LocationChanged += FirstParent_LocationChanged;
            L = new ListBox();
            L2 = new ListBox();
            L3 = new ListBox();
            L.RightToLeft = (L2.RightToLeft = (L3.RightToLeft = ((HelperVars.languageID == 2) ? RightToLeft.No : RightToLeft.Yes)));
            L.Width = T.Width;
            L.Top = T.Top + T.Height;
            L.Left = T.Left;
            L.MouseMove += L_MouseMove;
            L.Click += L_Click;
            L.Leave += L_Leave;
            L.Font = ControlsStyle.coconFont[BigFontSize];
            FirstParent.Controls.Add(L);
            L.Visible = false;
            if (ChooseFirst)
            {
                try
                {
                    this.cmd.CommandText = "select " + firstField + ", " + secondField + ", " + thirdField + " from " + TableName.ToLower() + " where TRUE " + otherSearchOptions + " limit 1";
                    MySqlDataReader mySqlDataReader = this.cmd.ExecuteReader();
                    while (mySqlDataReader.Read())
                    {
                        theID.Enabled = false;
                        T.Enabled = false;
                        T.Text = mySqlDataReader.GetValue<string>(0);
                        theID.Text = mySqlDataReader.GetValue<string>(1);
                        if (theID != third)
                        {
                            third.Text = mySqlDataReader.GetValue<string>(2);
                        }
                        T.Enabled = true;
                        theID.Enabled = true;
                    }
                    mySqlDataReader.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Also hooked to T.SizeChanged, so resizing T realigns and re-widths the list.
        /// </summary>
        private void FirstParent_LocationChanged(object sender, EventArgs e)
        {
            AlignDropDownList();
        }

        private void L_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (theType.Contains("Item"))
            {
                new ToolTip().SetToolTip(L, L.Text);
            }
        }

        /// <summary>
        /// Keeps the combo's enabled state in step with the hidden T it stands in for.
        /// </summary>
        public void txtEnabledChange(object sender, EventArgs e)
        {
            if (Values != null)
            {
                Values.Enabled = ((Control)sender).Enabled;
            }
        }

        /// <summary>
        /// Clicking the list moves focus to L, so L stays open in that case. Otherwise L is moved
        /// back into FirstParent and hidden.
        /// </summary>
        public void txtLeave(object sender, EventArgs e)
        {
            HelperVars.LastDateUsed = DateTime.Now;
            if (!usingCombo && !L.Focused)
            {
                FirstParent.Controls.Add(L);
                L.Visible = false;
            }
        }

        /// <summary>
        /// Returns the list from SecondParent to FirstParent when it loses focus.
        /// </summary>
        public void L_Leave(object sender, EventArgs e)
        {
            HelperVars.LastDateUsed = DateTime.Now;
            if (L.Parent == SecondParent)
            {
                FirstParent.Controls.Add(L);
            }
        }

        /// <summary>
        /// A combo's T sits off-screen, so focus goes to the drop-down. Otherwise the list is
        /// re-parented and shown again only for an unfinished search: text present, no id chosen
        /// and T enabled.
        /// </summary>
        public void txtEnter(object sender, EventArgs e)
        {
            HelperVars.LastDateUsed = DateTime.Now;
            if (usingCombo)
            {
                Values.Focus();
                return;
            }

            try
            {
                AlignDropDownList();
                SecondParent.Controls.Add(L);
                if (!T.Text.Equals("") && theID.Text.Equals("") && T.Enabled)
                {
                    L.Visible = true;
                    L.Width = T.Width;
                    L.BringToFront();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs the search for T's current text. Blanking theID and third first is how other code
        /// knows nothing is picked. Pick handlers unhook this method while they write T.Text so
        /// their selection survives.
        /// </summary>
        public void txtChange(object sender, EventArgs e)
        {
            HelperVars.LastDateUsed = DateTime.Now;
            theID.Text = "";
            third.Text = "";
            // Blank text, a disabled T or SearchOrNot == false hides the list without querying.
            if (T.Text.Trim().Equals("") || !T.Enabled || !SearchOrNot)
            {
                L.Visible = false;
            }
            else
            {
                Console.WriteLine("Query Search #" + T.Text.Length.ToString());
                AlignDropDownList();
                string query = BuildQuerySearch();
                MySQLClass.cmd2.CommandText = query;
                L.Items.Clear();
                L2.Items.Clear();
                L3.Items.Clear();
                // Each row fills L, L2 and L3 at the same index, which the pick code relies on.
                MySqlDataReader mySqlDataReader2 = MySQLClass.cmd2.ExecuteReader();
                while (mySqlDataReader2.Read())
                {
                    L.Items.Add(mySqlDataReader2.GetValue<string>(0));
                    L2.Items.Add(mySqlDataReader2.GetValue<string>(1));
                    L3.Items.Add(mySqlDataReader2.GetValue<string>(2));
                }
                mySqlDataReader2.Close();
                // With the "**" suffix and zero rows, no placeholder is added, yet L is still
                // shown, sized for one empty row.
                if (!dontShowThereAreNoResult || L.Items.Count != 0)
                {
                    if (L.Items.Count == 0)
                    {
                        L.Items.Add(Functions.getLangStr("NoResults", ""));
                        L.BackColor = System.Drawing.Color.WhiteSmoke;
                        // For WordTemplates the placeholder is selected, so Enter on an unknown
                        // name goes to the save-button path in txtKeyDown and L_Click.
                        if (theType.StartsWith("WordTemplates"))
                        {
                            L.BackColor = System.Drawing.Color.White;
                            L.SelectedIndex = 0;
                        }
                    }
                    else
                    {
                        // In timer mode, several matches leave nothing selected, so Enter plays
                        // the alarm instead of picking a guess. For example, a scan matching one
                        // row selects it, while three rows stay unselected.
                        if (RemoveSelect)
                        {
                            if (L.Items.Count == 1 && L.SelectedIndex == -1)
                            {
                                L.BackColor = System.Drawing.Color.White;
                                L.SelectedIndex = 0;
                            }
                        }
                        else
                        {
                            L.BackColor = System.Drawing.Color.White;
                            L.SelectedIndex = 0;
                        }
                        if (ShoesMap && EnableItemUnitEquivalent)
                        {
                            L.BackColor = System.Drawing.Color.White;
                            L.SelectedIndex = 0;
                        }
                    }
                }
                L.Visible = true;
                L.Width = T.Width;
                // Height is one row more than the item count; for example, 4 items give 5 ×
                // ItemHeight. No cap applies here.
                L.Height = L.ItemHeight * (L.Items.Count + 1);
                L.BringToFront();
            }
        }

        /// <summary>
        /// Returns L's first item rather than the highlighted one. With L empty it returns the
        /// localized no-results text, which the timer's Enter path compares against.
        /// </summary>
        public string GetSelectedValue()
        {
            if (L.Items.Count != 0)
            {
                return L.Items[0].ToString();
            }
            return Functions.getLangStr("NoResults", "");
        }

        /// <summary>
        /// Highlighted text while the list is open, otherwise an empty string.
        /// </summary>
        public string GetSelectedValuetxt()
        {
            if (!L.Visible)
            {
                return "";
            }
            return L.Text;
        }

        /// <summary>
        /// Builds the type-ahead SELECT, capped at 10 rows. Each space-separated word must appear
        /// in firstField, and optional layout-converted words and barcode clauses are ORed in. For
        /// example, "red shoe" gives "ItemString like '%red%'  and  ItemString like '%shoe%'".
        /// txtChange calls this only with non-blank text, which the trimming below needs.
        /// </summary>
        public string BuildQuerySearch()
        {
            HelperVars.LastDateUsed = DateTime.Now;
            string text = "";
            text = "";
            int num = 10;
            string[] array = T.Text.Split(' ');
            string text2 = "";
            string text3 = "";
            for (int i = 0; i < array.Length; i++)
            {
                if (!array[i].Equals(""))
                {
                    text3 = FunctionsClass.StringChange(array[i]);
                    // Each word is passed through FunctionsClass.StringChange before it goes into
                    // a LIKE. Car-renting resources also test two resource fields per word.
                    text = text + " " + firstField + " like '%" + text3 + "%' " + ((TableName.StartsWith("Resource") && SearchCarRes) ? (" OR resourcef1 like '%" + text3 + "%' OR resourcef3 like '%" + text3 + "%' ") : "") + " and ";
                    // With Change_Lang, a second condition set built from
                    // FunctionsClass.changeLang versions of the words is ORed in later.
                    if (Vars.Change_Lang)
                    {
                        string text4 = FunctionsClass.changeLang(array[i]);
                        text4 = FunctionsClass.StringChange(text4);
                        if (!string.IsNullOrWhiteSpace(text4))
                        {
                            text2 = text2 + firstField + " like '%" + text4 + "%' and ";
                        }
                    }
                }
            }
            string text5 = "";
            // Account-child searches also match the whole trimmed text against specialid.
            if (thirdField == "specialid")
            {
                text5 = text5 + " OR specialid LIKE '%" + FunctionsClass.StringChange(T.Text.Trim()) + "%' ";
            }

            // Drops the trailing "and " of the last word; one space is left, which SQL ignores.
            text = text.Substring(0, text.Length - 4);
            if (text2 != "")
            {
                text2 = text2.Substring(0, text2.Length - 4);
                text = text + " OR " + text2;
                string text6 = FunctionsClass.changeLang(T.Text, true);
                text6 = FunctionsClass.StringChange(text6);
                if (!string.IsNullOrWhiteSpace(text6))
                {
                    string str = firstField + " like '%" + text6 + "%' ";
                    text = text + " OR " + str;
                }
            }

            try
            {
                // Barcode-style query. A row matches when any of these holds: its id equals the
                // text; its third field contains the text; the text starts with a '*'-prefixed
                // code (or with any non-empty code under Enable_Spec_Shoes_Barcode); the word
                // clause matches; or the word clause matches with prop6 in place of ItemString.
                // For example, a code "*ABC" matches the scan "*ABC123".
                if (thirdField.Contains("Barcode") || thirdField.Contains("formtext"))
                {
                    string text7 = FunctionsClass.StringChange(T.Text.Trim());
                    string text8 = FunctionsClass.StringChange(FunctionsClass.changeLang(T.Text.Trim()));
                    // More cases are appended: shoe barcode plus size plus colour equal to the
                    // text, and 18-character texts starting "010" or 13-character texts starting
                    // "$" whose first 7 characters equal the third field. With the supplier option
                    // and AccString set, 'xxx' becomes the account.
                    text = "Select " + (DISTINCT ? "DISTINCT " : " ") + ((Vars.Shoes_Muti_Barcode || otherSearchOptions.Contains("VegetableMarket")) ? " DISTINCT " : "") + firstField + ", " + secondField + ", IFNULL(" + thirdField + ",'') FROM " + TableName.ToLower() + "\r\n where (" + secondField.Replace("DISTINCT", "") + " = '" + text7 + "'\r\n OR " + thirdField + " LIKE '%" + ((Enable_Gold && text7.Length > 3) ? text7.Substring(0, 4) : text7) + "%' \r\n" + (Vars.Change_Lang ? (" OR " + thirdField + " LIKE '%" + text8 + "%' ") : "") + "\r\n OR ( " + (Vars.Change_Lang ? " ( " : "") + " '" + text7 + "' LIKE CONCAT(" + thirdField + ",'%' ) " + (Vars.Change_Lang ? (" OR '" + text8 + "' LIKE CONCAT(" + thirdField + ",'%') )") : "") + " AND " + (Enable_Spec_Shoes_Barcode ? (thirdField + " != '' ") : (" IFNULL(" + thirdField + ",'') LIKE '*%' ")) + " ) \r\n OR " + text + " or " + text.Replace("ItemString", TableName.ToLower().Contains("subitem") ? "ItemString" : "prop6") + ((Vars.Shoes_Muti_Barcode && TableName.Contains("itemshoesnew")) ? (" OR (CONCAT(itemshoesnew.Barcode,itemshoesnew.Size,itemshoesnew.Color) = '" + text7 + "') ") : "") + "\r\n" + ((text7.StartsWith("010") && text7.Length == 18) ? (" OR '" + text7.Substring(0, 7) + "' =" + thirdField + " ") : "") + "\r\n" + ((text7.StartsWith("$") && text7.Length == 13) ? (" OR '" + text7.Substring(0, 7) + "' =" + thirdField + " ") : "") + ")" + ((SystemOptions.GetVal("Enable-Item-Supplier-Accounts") == "Y" && !string.IsNullOrWhiteSpace(AccString)) ? otherSearchOptions.Replace("xxx", AccString) : otherSearchOptions) + "\r\n limit " + num + "\r\n";
                }
                else if (!long.TryParse(T.Text, out var _))
                {
                    text = "select " + (DISTINCT ? "DISTINCT " : " ") + firstField + ", " + secondField + ", " + thirdField + " from " + TableName.ToLower() + " where (" + text.Replace("DISTINCT", "") + " " + text5 + ") " + otherSearchOptions + " limit " + num;
                }
                else
                {
                    // Numeric text also matches the id column as an unquoted number. For example,
                    // "1024" matches ItemId = 1024 or names containing "1024".
                    text = "select " + (DISTINCT ? "DISTINCT " : " ") + firstField + ", " + secondField + ", " + thirdField + " from " + TableName.ToLower() + " where (" + secondField.Replace("DISTINCT", "") + " = " + FunctionsClass.StringChange(T.Text.Trim()) + " or " + text.Replace("DISTINCT", "") + " " + text5 + ")" + otherSearchOptions + " limit " + num;
                }
            }
            catch
            {
                // If building the query throws, the plain word query is used instead.
                text = "select " + (DISTINCT ? "DISTINCT " : " ") + firstField + ", " + secondField + ", " + thirdField + " from " + TableName.ToLower() + " where (" + text.Replace("DISTINCT", "") + " " + text5 + ") " + otherSearchOptions + " limit " + num;
            }
            return text;
        }

        /// <summary>
        /// Hovering highlights the row under the cursor, so a click commits the row the user sees.
        /// </summary>
        private void L_MouseMove(object sender, MouseEventArgs e)
        {
            HelperVars.LastDateUsed = DateTime.Now;
            if (L.Visible)
            {
                System.Drawing.Point point = L.PointToClient(System.Windows.Forms.Cursor.Position);
                int num = L.IndexFromPoint(point);
                if (num != -1)
                {
                    L.SelectedIndex = num;
                    L.Cursor = System.Windows.Forms.Cursors.Hand;
                }
                else
                {
                    L.Cursor = System.Windows.Forms.Cursors.Default;
                }
            }
            else
            {
                L.Cursor = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Mouse version of the Enter handling in txtKeyDown. L's selected text and L.Tag choose
        /// the action: turn no-results into an add menu, expand a "***" category menu, list account
        /// types, open the item menu, or commit a normal row. T.Text is saved first so it can be
        /// matched against the row's third values.
        /// </summary>
        private void L_Click(object sender, EventArgs e)
        {
            HelperVars.LastDateUsed = DateTime.Now;
            if (L.SelectedItem == null)
            {
                return;
            }

            string text = T.Text;
            T.TextChanged -= txtChange;
            L.ScrollAlwaysVisible = false;
            // Clicking the placeholder replaces it with add-account or add-item entries, depending
            // on the type. An ItemParent for an a_al parent also gets the two add-by-search
            // entries.
            if (L.SelectedItem.ToString() == Functions.getLangStr("NoResults", ""))
            {
                L.Items.Clear();
                L3.Items.Clear();
                if (theType.StartsWith("WordTemplates"))
                {
                    try
                    {
                        L.Visible = false;
                        ((Button)FirstParent.Parent.Controls["SAVECLK"]).PerformClick();
                        T.SelectAll();
                    }
                    catch
                    {
                    }
                }
                else
                {
                    if (Vars.DisplayApp)
                    {
                        return;
                    }

                    if (theType.ToLower().Contains("account"))
                    {
                        L.Items.Add(Functions.getLangStr("AddAccount", ""));
                    }
                    else if (theType.ToLower().Contains("item"))
                    {
                        L.Items.Add(Functions.getLangStr("AddItem", ""));
                        if (theType.StartsWith("ItemParent") && Items.retreiveItemType(theType.Replace("ItemParent", "")) == "a_al")
                        {
                            L.Items.Add(Functions.getLangStr("AddItemBySearch", ""));
                            L.Items.Add(Functions.getLangStr("AddItemBySearch1", ""));
                        }
                    }
                    L.Height = L.ItemHeight * (L.Items.Count + 1);
                    L.BackColor = System.Drawing.Color.White;
                    if (L.Items.Count > 0)
                    {
                        L.SelectedIndex = 0;
                    }
                    L.Tag = null;
                }
            }
            else if (L.Tag != null && L.Tag.ToString().StartsWith("***"))
            {
                bool listExpanded = false;
                if (L.Tag.ToString().Contains("SB"))
                {
                    OpenSubItemTree();
                }
                else if (L.Tag.ToString().Contains("AC"))
                {
                    HelperVars.AccSearchTextBox = T;
                    HelperVars.AccSearchControl = theID;
                }
                else if (L.Tag.ToString().Contains("IT"))
                {
                    // The selected name is mapped back to an item id, and its child list is
                    // fetched. For example, a category with 5 children is replaced by those 5
                    // entries, and L3 receives their ids.
                    string text2 = Items.retreiveItemId(L.SelectedItem.ToString());
                    List<Items> list = Items.allItemsList(text2);
                    if (Vars.Item_Invoice_Options.Equals("2"))
                    {
                        // With Item_Invoice_Options "2", the item with id "0" is removed from the
                        // menu.
                        list.Remove(list.FirstOrDefault((Items it) => it.ItemId == "0"));
                    }

                    HelperVars.ItemSearchTextBox = T;
                    HelperVars.isItemSearchTextBoxBarcode = true;
                    HelperVars.ItemSearchControl = theID;
                    HelperVars.ItemBarCodeSearchControl = third;
                    HelperVars.orders_new_item_textbox = T;
                    // A category with one child or none, a category clicked twice in a row, or the
                    // root "0" stops expanding. The L3 value is then the parent for a new item,
                    // and IsFullTree gives the id to use.
                    if (list.Count <= 1 || LastClickedID.Equals(text2) || text2.Trim().Equals("0"))
                    {
                        string s = L3.Items[L.SelectedIndex].ToString();
                        LastClickedID = "";
                        if (Items.IsFullTree(s, out var maxId))
                        {
                            ScreenMessages.GetPanel("خطأ", "لا يمكن اضافة اصناف اضافية في هذه الفئة لانها ممتلئة", showok: true, showno: false, basicsMode: false, "موافق", "إلغاء", false, null, null, null, 6, 7, 396);
                        }
                        else
                        {
                            // The new-item parameters are passed to other code through HelperVars:
                            // the parent id in parameter2 and the next free id in idParameter.
                            HelperVars.parameter1 = 0;
                            HelperVars.idParameter = maxId;
                            HelperVars.parameter2 = L3.Items[L.SelectedIndex].ToString();
                            if (order24 != null)
                            {
                                AddItemDialog();
                            }
                        }
                    }
                    else
                    {
                        L.Items.Clear();
                        L3.Items.Clear();
                        L.Height = L.ItemHeight * (list.Count + 1);
                        foreach (Items item in list)
                        {
                            L.Items.Add(item.ItemString);
                            L.Tag = "***IT";
                            L3.Items.Add(item.ItemId);
                        }
                        L.BackColor = System.Drawing.Color.White;
                        L.SelectedIndex = 0;
                        // Long menus show a scrollbar and cap the height at 16 rows.
                        if (L.Items.Count >= 15)
                        {
                            L.ScrollAlwaysVisible = true;
                            L.Height = L.ItemHeight * 16;
                        }
                        LastClickedID = text2;
                        if (LabelName != null)
                        {
                            LabelName.Tag = "1";
                        }
                        listExpanded = true;
                    }
                }

                // Outside an expansion, the menu is reset to a hidden placeholder and its tag is
                // cleared.
                if (!listExpanded)
                {
                    L.Items.Clear();
                    L3.Items.Clear();
                    L.Items.Add(Functions.getLangStr("NoResults", ""));
                    L.BackColor = System.Drawing.Color.White;
                    L.SelectedIndex = 0;
                    L.Height = L.ItemHeight * (L.Items.Count + 1);
                    L.Visible = false;
                    L.Tag = null;
                }
            }
            else if (L.SelectedItem.ToString() == Functions.getLangStr("AddAccount", ""))
            {
                // Account types allowed by this searcher's filter (see gettype). With none, the
                // text is handed over for a new account. With one, the boxes are published through
                // HelperVars. With several, L lists the type names tagged "***AC".
                List<AccountTypes> list2 = AccountTypes.AllAccountType(gettype() ?? "");
                if (list2.Count == 0)
                {
                    insertIfNotExist();
                }
                else if (list2.Count == 1)
                {
                    HelperVars.AccSearchTextBox = T;
                    HelperVars.AccSearchControl = theID;
                }
                else
                {
                    L.Items.Clear();
                    L3.Items.Clear();
                    L.Height = L.ItemHeight * (list2.Count + 1);
                    foreach (AccountTypes item2 in list2)
                    {
                        L.Items.Add(item2.AccountTypeString);
                        L.Tag = "***AC";
                        L3.Items.Add(item2.AccountTypeString);
                    }
                    L.BackColor = System.Drawing.Color.White;
                    L.SelectedIndex = 0;
                }
            }
            else if (!(L.SelectedItem.ToString() == Functions.getLangStr("AddItemBySearch1", "")) && !(L.SelectedItem.ToString() == Functions.getLangStr("AddItemBySearch", "")))
            {
                // The two add-by-search entries fall through to the common code below without any
                // action of their own.
                if (L.SelectedItem.ToString() == Functions.getLangStr("AddItem", ""))
                {
                    L.Items.Clear();
                    L3.Items.Clear();
                    HelperVars.ItemSearchTextBox = T;
                    HelperVars.ItemSearchControl = theID;
                    HelperVars.ItemBarCodeSearchControl = third;
                    HelperVars.orders_new_item_textbox = T;
                    // For ItemParent types the parent comes from the type string. The list is then
                    // reset to a hidden placeholder whatever the outcome.
                    if (theType.StartsWith("ItemParent"))
                    {
                        string text3 = theType.Substring(10);
                        LastClickedID = "";
                        if (Items.IsFullTree(text3, out var maxId2))
                        {
                            ScreenMessages.GetPanel("خطأ", "لا يمكن اضافة اصناف اضافية في هذه الفئة لانها ممتلئة", showok: true, showno: false, basicsMode: false, "موافق", "إلغاء", false, null, null, null, 6, 7, 396);
                        }
                        else
                        {
                            HelperVars.parameter1 = 0;
                            HelperVars.idParameter = maxId2;
                            HelperVars.parameter2 = text3;
                            if (order24 != null)
                            {
                                AddItemDialog();
                            }
                        }
                        L.Items.Clear();
                        L3.Items.Clear();
                        L.Items.Add(Functions.getLangStr("NoResults", ""));
                        L.BackColor = System.Drawing.Color.White;
                        L.SelectedIndex = 0;
                        L.Height = L.ItemHeight * (L.Items.Count + 1);
                        L.Visible = false;
                        L.Tag = null;
                    }
                    else
                    {
                        // Top-level item categories under root "0"; SubItem types list sub-item
                        // parents tagged "***SB" instead.
                        List<Items> list3 = Items.allItemsList("0");
                        if (Vars.Item_Invoice_Options.Equals("2"))
                        {
                            list3.Remove(list3.FirstOrDefault((Items it) => it.ItemId == "0"));
                        }

                        string text4 = "***IT";
                        if (theType.StartsWith("SubItem"))
                        {
                            list3 = new List<Items>();
                            SubItem.AllSubItemParent().ForEach(delegate (SubItem subitem)
                            {
                                list3.Add(new Items
                                {
                                    ItemId = subitem.Id,
                                    ItemString = SubItemWords.retreiveSubItemString(subitem.Id, "")
                                });
                            });
                            text4 = "***SB";
                        }

                        L.Height = L.ItemHeight * (list3.Count + 1);
                        foreach (Items item3 in list3)
                        {
                            L.Items.Add(item3.ItemString);
                            L.Tag = text4;
                            L3.Items.Add(item3.ItemId);
                        }
                        L.BackColor = System.Drawing.Color.White;
                        // An empty menu opens the sub-item tree directly.
                        if (L.Items.Count == 0)
                        {
                            OpenSubItemTree();
                        }
                        else
                        {
                            L.SelectedIndex = 0;
                        }
                        if (L.Items.Count >= 15)
                        {
                            L.ScrollAlwaysVisible = true;
                            L.Height = L.ItemHeight * 16;
                        }
                        // A single entry is expanded at once by calling this handler again; that
                        // call re-hooks txtChange itself.
                        if (list3.Count == 1)
                        {
                            L_Click(sender, new KeyEventArgs(Keys.Return));
                            return;
                        }
                    }
                }
                else
                {
                    // A normal row: its display text replaces T.Text while txtChange is unhooked.
                    // Under unit equivalents the text is also kept in T.Tag.
                    T.Text = L.SelectedItem.ToString();
                    if (EnableItemUnitEquivalent)
                    {
                        T.Tag = L.SelectedItem.ToString();
                    }

                    L.Tag = null;
                }
            }
            if (!EnableTimer)
            {
                T.TextChanged += txtChange;
            }

            try
            {
                // The row's third value may hold several parts joined by HelperVars.SEP. The part
                // equal to the text typed before the pick goes to third, otherwise the first part
                // does. For example, a value of "111"+SEP+"222" with typed "222" gives "222", and
                // with typed "shoe" gives "111".
                if (theID != third)
                {
                    bool flag = false;
                    string[] array = L3.Items[L.SelectedIndex].ToString().Split(HelperVars.SEP);
                    int num = ((array.Length != 0) ? array.Length : 0);
                    for (int i = 0; i < num; i++)
                    {
                        if (array[i].Equals(text))
                        {
                            third.Text = array[i];
                            flag = true;
                        }
                    }

                    if (!flag)
                    {
                        third.Text = L3.Items[L.SelectedIndex].ToString().Split(HelperVars.SEP)[0];
                    }
                }

                // Copies the id at L's index. Toggling Enabled raises EnabledChanged twice while
                // leaving theID enabled. Errors in this step, such as an index out of range, are
                // swallowed.
                theID.Text = L2.Items[L.SelectedIndex].ToString();
                theID.Enabled = false;
                theID.Enabled = true;
                L.Visible = false;
                T.SelectAll();
                AfterEnter.Focus();
                if (theType.StartsWith("Account") && !string.IsNullOrWhiteSpace(theID.Text))
                {
                    _ = Accounts.RetreiveIsActive(theID.Text) == "F";
                }
            }
            catch
            {
            }
        }

        private void AddItemDialog()
        {
        }

        /// <summary>
        /// Saves buy and sell prices for price list 1 from the sibling boxes read by GetPrice,
        /// updating the existing price row or creating one. Parse failures are swallowed and no
        /// price is saved.
        /// </summary>
        private void addPrice(Items item)
        {
            try
            {
                string[] price = GetPrice();
                if (price != null)
                {
                    ItemsPrices itemsPrices = ItemsPrices.retreiveItemsPrice(1L, item.ItemId, "");
                    if (itemsPrices == null)
                    {
                        itemsPrices = new ItemsPrices();
                    }

                    itemsPrices.ItemId = item.ItemId;
                    itemsPrices.PriceListId = 1L;
                    itemsPrices.BuyPrice = double.Parse(price[0]);
                    itemsPrices.SellPrice = double.Parse(price[1]);
                    itemsPrices.insert();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads sibling boxes "T2" (buy) and "T1" (sell) as {buy, sell}, or null when "T1" is
        /// missing. The finally block resets both boxes to "0" after their texts have been
        /// captured.
        /// </summary>
        private string[] GetPrice()
        {
            Control control = null;
            Control control2 = null;
            try
            {
                control = T.Parent.Controls["T1"];
                control2 = T.Parent.Controls["T2"];
                if (control != null)
                {
                    return new string[2]
                    {
                   control2.Text,
                    control.Text
                    };
                }

                return null;
            }
            catch
            {
                return null;
            }
            finally
            {
                if (control != null)
                {
                    control.Text = "0";
                }

                if (control2 != null)
                {
                    control2.Text = "0";
                }
            }
        }

        /// <summary>
        /// Handles keys on T and on synthetic Enters. Ctrl+Enter on unmatched text quick-creates an
        /// item or account. It also handles Ctrl+A, F9, F10 and arrow navigation. Enter commits the
        /// highlighted row or drives the same menu flow as L_Click.
        /// </summary>
        public void txtKeyDown(object sender, KeyEventArgs e)
        {
            HelperVars.LastDateUsed = DateTime.Now;
            // Quick item create needs: no id chosen, non-blank text, Ctrl+Enter coming from T
            // itself, and an item type.
            if (theID.Text == "" && !T.Text.Trim().Equals("") && e.Control && e.KeyCode == Keys.Return && sender == T && theType.ToLower().Contains("item"))
            {
                string val = SystemOptions.GetVal("Items-Default-ID");
                string maxId;
                // IsFullTree also returns the next free id under the default parent; a full parent
                // stops the creation.
                if (Items.IsFullTree(val, out maxId))
                {
                    ScreenMessages.GetPanel("", "لا يمكن اضافة اصناف اضافية في هذه الفئة لانها ممتلئة", showok: true, showno: false, basicsMode: true, "موافق", "إلغاء", false, null, null, null, 6, 7, 396);
                    return;
                }

                // A name already present in items.itemstring is rejected.
                if (!Functions.GetVal("itemstring", "items", "itemstring", T.Text).Equals(""))
                {
                    ScreenMessages.GetPanel("", "اسم الصنف أو الفئة موجود سابقاً", showok: true, showno: false, basicsMode: true, "موافق", "إلغاء", false, null, null, null, 6, 7, 396);
                    return;
                }

                string text = maxId;
                Items items = new Items();
                items.ItemId = text;
                items.ItemString = T.Text;
                items.ItemDefStore = 1;
                items.Barcode = "";
                items.isActive = 'Y';
                items.ItemParent = val;
                items.ItemType = "a_store";
                Items item = items;
                // The new item is inserted as an active a_store under the default parent, its
                // prices are saved, and its id goes to theID.
                item.insert();
                addPrice(item);
                theID.Text = text;
                e.Handled = true;
                e.SuppressKeyPress = true;
                L.Visible = false;
                T.Focus();
            }
            else if (theID.Text == "" && !T.Text.Trim().Equals("") && e.Control && e.KeyCode == Keys.Return && sender == T && theType.ToLower().Contains("account"))
            {
                string val2 = SystemOptions.GetVal("Accounts-Default-ID");
                Accounts accounts = new Accounts();
                accounts.AccountString = T.Text;
                accounts.ParentId = val2;
                // The next account id under the default parent is computed before the Add-Account
                // privilege check; only the value "T" allows the insert.
                accounts.AccountId = Accounts.getNextIdOf(accounts.ParentId);
                if (HelperVars.PrivilegesTable["Add-Account"].ToString() != "T")
                {
                    BeautifulDialog.ShowError("خطأ", "ليس لديك صلاحية إضافة حسابات جديدة", RightToLeft.Yes);
                    return;
                }
                else
                {
                    if (!accounts.insert())
                    {
                        ControlsStyle.StatusBarStyle((Panel)FirstParent, "لا يمكن اضافة هذا الحساب", true, 20, 850, 60, 488, 2000);
                        return;
                    }

                    L.Tag = null;
                    theID.Text = accounts.AccountId;
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    L.Visible = false;
                }
            }
            if (e.KeyCode == Keys.A && e.Control)
            {
                e.Handled = (e.SuppressKeyPress = true);
                T.SelectAll();
            }
            if (!e.Control && e.KeyCode == Keys.F9)
            {
                // F9 publishes this searcher through HelperVars._Searcher.
                HelperVars._Searcher = this;
            }
            if (e.KeyCode == Keys.F10)
            {
                e.Handled = (e.SuppressKeyPress = true);
                // F10 is consumed even when serial lookup is off. When SerSerch is "Y", the text
                // is resolved as a serial number and the item id goes to theID.
                if (!SerSerch.Equals("Y"))
                {
                    return;
                }

                try
                {
                    string text2 = Items.SearchItemSearial(T.Text);
                    theID.Text = text2;
                    L.Visible = false;
                    T.SelectAll();
                }
                catch (Exception)
                {
                }
            }
            // With the list hidden, Enter, Up, Down or Tab moves focus onward once an id is
            // chosen. BarcodeSpeed lets a timer-mode Enter continue below instead.
            if (!L.Visible && (!BarcodeSpeed || e.KeyCode!=Keys.Enter))
            {
                if (!e.Control && (e.KeyCode == Keys.Return || e.KeyCode == Keys.Up || e.KeyCode == Keys.Down || e.KeyCode == Keys.Tab) && !theID.Text.Equals(""))
                {
                    e.Handled = (e.SuppressKeyPress = true);
                    AfterEnter.Focus();
                }
                return;
            }

            if (e.KeyCode == Keys.Up)
            {
                e.Handled = true;
                if (L.Items.Count > 0)
                {
                    // Up wraps around. From index 0 or -1 it jumps to the last row; for example,
                    // with 5 rows, 0 goes to 4.
                    if (L.SelectedIndex < 1)
                    {
                        L.SelectedIndex = L.Items.Count - 1;
                    }
                    else
                    {
                        L.SelectedIndex = (L.SelectedIndex - 1) % L.Items.Count;
                    }
                }
            }

            if (e.KeyCode == Keys.Down)
            {
                e.Handled = true;
                if (L.Items.Count > 0)
                {
                    // Down wraps around. From -1 it goes to 0, and with 5 rows, index 4 goes to 0.
                    L.SelectedIndex = (L.SelectedIndex + 1) % L.Items.Count;
                }
            }
            if (e.KeyCode == Keys.Enter)
            {
                if (LabelName != null)
                {
                    LabelName.Tag = "";
                }

                e.Handled = (e.SuppressKeyPress = true);
                // A timer-mode Enter with several matches and none highlighted plays the alarm and
                // commits nothing.
                if (RemoveSelect && L.Items.Count > 0 && L.SelectedIndex == -1)
                {
                    System.Media.SoundPlayer soundPlayer = new System.Media.SoundPlayer("SystemFiles\\Sounds\\Alarm.wav");
                    soundPlayer.Play();
                }

                // Same flow as L_Click. Differences: LabelName.Tag flags a pending menu ("1") or a
                // finished pick (""), the "***AC" menu is reset instead of handed over, and the
                // list is cleared after a pick.
                if (L.Items.Count > 0 && L.SelectedIndex > -1)
                {
                    string text3 = T.Text;
                    T.TextChanged -= txtChange;
                    L.ScrollAlwaysVisible = false;
                    if (L.SelectedItem.ToString() == Functions.getLangStr("NoResults", ""))
                    {
                        if (LabelName != null)
                        {
                            LabelName.Tag = "1";
                        }

                        L.Items.Clear();
                        L3.Items.Clear();
                        if (theType.StartsWith("WordTemplates"))
                        {
                            try
                            {
                                L.Visible = false;
                                ((Button)FirstParent.Parent.Controls["SAVECLK"]).PerformClick();
                                T.SelectAll();
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            if (Vars.DisplayApp)
                            {
                                return;
                            }

                            if (theType.ToLower().Contains("account"))
                            {
                                L.Items.Add(Functions.getLangStr("AddAccount", ""));
                            }
                            else if (theType.ToLower().Contains("item"))
                            {
                                L.Items.Add(Functions.getLangStr("AddItem", ""));
                                if (theType.StartsWith("ItemParent") && Items.retreiveItemType(theType.Replace("ItemParent", "")) == "a_al")
                                {
                                    L.Items.Add(Functions.getLangStr("AddItemBySearch", ""));
                                    L.Items.Add(Functions.getLangStr("AddItemBySearch1", ""));
                                }
                            }
                            L.Height = L.ItemHeight * (L.Items.Count + 1);
                            L.BackColor = System.Drawing.Color.White;
                            if (L.Items.Count > 0)
                            {
                                L.SelectedIndex = 0;
                            }
                            L.Tag = null;
                        }
                    }
                    else if (L.Tag != null && L.Tag.ToString().StartsWith("***"))
                    {
                        bool listExpanded = false;
                        if (L.Tag.ToString().Contains("SB"))
                        {
                            OpenSubItemTree();
                        }
                        else if (!L.Tag.ToString().Contains("AC") && L.Tag.ToString().Contains("IT"))
                        {
                            string text4 = Items.retreiveItemId(L.SelectedItem.ToString());
                            List<Items> list = Items.allItemsList(text4);
                            HelperVars.ItemSearchTextBox = T;
                            HelperVars.ItemSearchControl = theID;
                            HelperVars.ItemBarCodeSearchControl = third;
                            HelperVars.isItemSearchTextBoxBarcode = true;
                            HelperVars.orders_new_item_textbox = T;
                            if (list.Count <= 1 || LastClickedID.Equals(text4) || text4.Trim() == "0")
                            {
                                if (LabelName != null)
                                {
                                    LabelName.Tag = "";
                                }

                                string text5 = L3.Items[L.SelectedIndex].ToString();
                                LastClickedID = "";
                                // A blank L3 value skips the add-item step.
                                if (!string.IsNullOrWhiteSpace(text5))
                                {
                                    if (Items.IsFullTree(text5, out var maxId2))
                                    {
                                        ScreenMessages.GetPanel("خطأ", "لا يمكن اضافة اصناف اضافية في هذه الفئة لانها ممتلئة", showok: true, showno: false, basicsMode: false, "موافق", "إلغاء", false, null, null, null, 6, 7, 396);
                                    }
                                    else
                                    {
                                        HelperVars.idParameter = maxId2;
                                        HelperVars.parameter2 = L3.Items[L.SelectedIndex].ToString();
                                        if (order24 != null)
                                        {
                                            AddItemDialog();
                                        }
                                    }
                                }
                            }
                            else
                            {
                                L.Items.Clear();
                                L3.Items.Clear();
                                L.Height = L.ItemHeight * (list.Count + 1);
                                foreach (Items item in list)
                                {
                                    L.Items.Add(item.ItemString);
                                    L.Tag = "***IT";
                                    L3.Items.Add(item.ItemId);
                                }
                                L.BackColor = System.Drawing.Color.White;
                                L.SelectedIndex = 0;
                                if (L.Items.Count >= 15)
                                {
                                    L.ScrollAlwaysVisible = true;
                                    L.Height = L.ItemHeight * 16;
                                }
                                LastClickedID = text4;
                                if (LabelName != null)
                                {
                                    LabelName.Tag = "1";
                                }
                                listExpanded = true;
                            }
                        }

                        if (!listExpanded)
                        {
                            L.Items.Clear();
                            L3.Items.Clear();
                            L.Items.Add(Functions.getLangStr("NoResults", ""));
                            L.BackColor = System.Drawing.Color.White;
                            L.SelectedIndex = 0;
                            L.Height = L.ItemHeight * (L.Items.Count + 1);
                            L.Visible = false;
                            L.Tag = null;
                        }
                    }
                    else if (L.SelectedItem.ToString() == Functions.getLangStr("AddAccount", ""))
                    {
                        List<AccountTypes> list2 = AccountTypes.AllAccountType(gettype() ?? "");
                        if (list2.Count == 0)
                        {
                            insertIfNotExist();
                        }
                        else if (list2.Count == 1)
                        {
                            HelperVars.AccSearchTextBox = T;
                            HelperVars.AccSearchControl = theID;
                        }
                        else
                        {
                            L.Items.Clear();
                            L3.Items.Clear();
                            L.Height = L.ItemHeight * (list2.Count + 1);
                            foreach (AccountTypes item2 in list2)
                            {
                                L.Items.Add(item2.AccountTypeString);
                                L.Tag = "***AC";
                                L3.Items.Add(item2.AccountTypeString);
                            }
                            L.BackColor = System.Drawing.Color.White;
                            L.SelectedIndex = 0;
                        }
                    }
                    else if (!(L.SelectedItem.ToString() == Functions.getLangStr("AddItemBySearch1", "")) && !(L.SelectedItem.ToString() == Functions.getLangStr("AddItemBySearch", "")))
                    {
                        if (L.SelectedItem.ToString() == Functions.getLangStr("AddItem", ""))
                        {
                            if (LabelName != null)
                            {
                                LabelName.Tag = "1";
                            }

                            HelperVars.ItemSearchTextBox = T;
                            HelperVars.ItemSearchControl = theID;
                            HelperVars.ItemBarCodeSearchControl = third;
                            HelperVars.orders_new_item_textbox = T;
                            if (theType.StartsWith("ItemParent"))
                            {
                                string text6 = theType.Substring(10);
                                LastClickedID = "";
                                if (Items.IsFullTree(text6, out var maxId3))
                                {
                                    ScreenMessages.GetPanel("خطأ", "لا يمكن اضافة اصناف اضافية في هذه الفئة لانها ممتلئة", showok: true, showno: false, basicsMode: false, "موافق", "إلغاء", false, null, null, null, 6, 7, 396);
                                }
                                else
                                {
                                    HelperVars.parameter1 = 0;
                                    HelperVars.idParameter = maxId3;
                                    HelperVars.parameter2 = text6;
                                    if (order24 != null)
                                    {
                                        AddItemDialog();
                                    }
                                }
                                L.Items.Clear();
                                L3.Items.Clear();
                                L.Items.Add(Functions.getLangStr("NoResults", ""));
                                L.BackColor = System.Drawing.Color.White;
                                L.SelectedIndex = 0;
                                L.Height = L.ItemHeight * (L.Items.Count + 1);
                                L.Visible = false;
                                L.Tag = null;
                            }
                            else
                            {
                                string text7 = "***IT";
                                List<Items> list3;
                                if (theType.StartsWith("SubItem"))
                                {
                                    list3 = new List<Items>();
                                    SubItem.AllSubItemParent().ForEach(delegate (SubItem subitem)
                                    {
                                        list3.Add(new Items
                                        {
                                            ItemId = subitem.Id,
                                            ItemString = SubItemWords.retreiveSubItemString(subitem.Id, "")
                                        });
                                    });
                                    text7 = "***SB";
                                }
                                else
                                {
                                    list3 = Items.allItemsList("0");
                                }

                                if (Vars.Item_Invoice_Options.Equals("2"))
                                {
                                    list3.Remove(list3.FirstOrDefault((Items it) => it.ItemId == "0"));
                                }

                                L.Items.Clear();
                                L.Height = L.ItemHeight * (list3.Count + 1);
                                foreach (Items item3 in list3)
                                {
                                    L.Items.Add(item3.ItemString);
                                    L.Tag = text7;
                                    L3.Items.Add(item3.ItemId);
                                }
                                if (L.Items.Count >= 15)
                                {
                                    L.ScrollAlwaysVisible = true;
                                    L.Height = L.ItemHeight * 16;
                                }
                                L.BackColor = System.Drawing.Color.White;
                                if (L.Items.Count == 0)
                                {
                                    OpenSubItemTree();
                                }
                                else
                                {
                                    L.SelectedIndex = 0;
                                }
                                if (list3.Count == 1)
                                {
                                    // A single menu entry is expanded by a synthetic Enter.
                                    txtKeyDown(sender, new KeyEventArgs(Keys.Return));
                                    return;
                                }
                            }
                        }
                        else
                        {
                            T.Text = L.SelectedItem.ToString();
                            if (EnableItemUnitEquivalent)
                            {
                                T.Tag = L.SelectedItem.ToString();
                            }

                            L.Tag = null;
                        }
                    }
                    if (!EnableTimer)
                    {
                        T.TextChanged += txtChange;
                    }

                    try
                    {
                        if (theID != third)
                        {
                            bool flag2 = false;
                            string[] array2 = L3.Items[L.SelectedIndex].ToString().Split(HelperVars.SEP);
                            int num2 = ((array2.Length != 0) ? array2.Length : 0);
                            for (int i = 0; i < num2; i++)
                            {
                                if (array2[i].Equals(text3))
                                {
                                    third.Text = array2[i];
                                    flag2 = true;
                                }
                            }

                            if (!flag2)
                            {
                                third.Text = L3.Items[L.SelectedIndex].ToString().Split(HelperVars.SEP)[0];
                            }
                        }

                        theID.Text = L2.Items[L.SelectedIndex].ToString();
                        theID.Enabled = false;
                        theID.Enabled = true;
                        L.Visible = false;
                        T.SelectAll();
                        // Unlike the click path, the keyboard path also empties L after a pick.
                        L.Items.Clear();
                        if (theType.StartsWith("Account") && !string.IsNullOrWhiteSpace(theID.Text))
                        {
                            _ = Accounts.RetreiveIsActive(theID.Text) == "F";
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (LabelName != null)
                {
                    LabelName.Tag = "1";
                    return;
                }
            }
        }

        /// <summary>
        /// Publishes T, theID and third through HelperVars, where other code reads them as the
        /// target of a sub-item or item choice.
        /// </summary>
        private void OpenSubItemTree()
        {
            HelperVars.ItemSearchTextBox = T;
            HelperVars.isItemSearchTextBoxBarcode = true;
            HelperVars.ItemSearchControl = theID;
            HelperVars.ItemBarCodeSearchControl = third;
            HelperVars.orders_new_item_textbox = T;
            if (L3.Items.Count > 0)
            {
                L3.Items[L.SelectedIndex].ToString();
            }
        }

        /// <summary>
        /// Returns the first Panel child whose child control called name has empty text, or null.
        /// Each Panel child must contain a control with that name.
        /// </summary>
        private Control FindEmptyControl(Control Parent, string name)
        {
            foreach (Control control in Parent.Controls)
            {
                if (control is Panel && control.Controls[name].Text == "")
                {
                    return control;
                }
            }

            return null;
        }

        /// <summary>
        /// Turns accTypes into the filter passed to AccountTypes.AllAccountType. Examples: null
        /// gives null; "N(2,5)" gives " Not IN (2,5)"; "(3)" gives " IN (3) "; "(0)" gives " IN (1)
        /// "; and "(4,7)" gives " IN (4)", so only the first listed type is used.
        /// </summary>
        private string gettype()
        {
            if (accTypes == null)
            {
                return null;
            }

            if (accTypes[0] == 'N')
            {
                return " Not IN " + accTypes.Substring(1);
            }

            if (accTypes.Length == 3)
            {
                if (accTypes[1] != '0')
                {
                    return " IN (" + accTypes[1] + ") ";
                }
                return " IN (1) ";
            }

            return " IN (" + accTypes.Split(',')[0].Substring(1) + ")";
        }

        /// <summary>
        /// For "Account" searchers with a type filter, it hands the typed name over through
        /// HelperVars (idParameter, with parameter1 set to -1000) and hides the list.
        /// </summary>
        private void insertIfNotExist()
        {
            if (theType == "Account")
            {
                if (accTypes == null)
                {
                    return;
                }

                if (!accTypes.StartsWith("N"))
                {
                    if (accTypes.Length == 3)
                    {
                        int num = int.Parse((accTypes[1] == '0') ? "1" : accTypes[1].ToString());
                    }
                    else
                    {
                        int num = int.Parse(accTypes.Split(',')[0].Substring(1));
                    }
                }
                HelperVars.idParameter = T.Text;
                HelperVars.parameter1 = -1000;
                L.Hide();
            }
        }

        /// <summary>
        /// Builds a drop-down list that sits exactly over T and moves T 1000 pixels up, out of
        /// sight. Dispose moves it back. The list is filled once, with L2 holding the ids at
        /// matching indexes; Values_SelectedIndexChanged and ValuesKeyDown copy them into T and
        /// theID.
        /// </summary>
        private void CreateCombo()
        {
            cmd = (cmd ?? MySQLClass.cmd1);
            Values = new ComboBox();
            ComboPanel = new Panel();
            ComboPanel.BorderStyle = BorderStyle.FixedSingle;
            L2 = new ListBox();
            Values.Enabled = T.Enabled;
            T.Font = (Values.Font = ControlsStyle.coconFont[BigFontSize]);
            theID.Font = ControlsStyle.coconFont[SmallFontSize];
            Values.Anchor = (ComboPanel.Anchor = AnchorStyles.None);
            ComboPanel.Width = T.Width;
            ComboPanel.Height = T.Height;
            ComboPanel.Top = T.Top;
            ComboPanel.Left = T.Left;
            Values.DropDownStyle = ComboBoxStyle.DropDownList;
            Values.FlatStyle = FlatStyle.Flat;
            ComboPanel.Controls.Add(Values);
            // The -2 offset and the width minus 2 keep the flat combo inside the panel's single
            // border.
            Values.Location = new System.Drawing.Point(0, -2);
            Values.Width = ComboPanel.Width - 2;
            FirstParent.Controls.Add(ComboPanel);
            T.Top -= 1000;
            T.Enter += txtEnter;
            Values.KeyDown += ValuesKeyDown;
            Values.SelectedIndexChanged += Values_SelectedIndexChanged;
            T.EnabledChanged += txtEnabledChange;
            if (theType.Equals("attendancesystems"))
            {
                // Attendance and HR systems also read isActive, so that inactive entries can be
                // skipped below.
                cmd.CommandText = "Select " + firstField + ", " + secondField + ",isActive from " + TableName.ToLower() + " order by " + orderBy;
            }
            else if (theType.Equals("hrattSystems"))
            {
                cmd.CommandText = "Select " + firstField + ", " + secondField + ",isActive from " + TableName.ToLower() + " order by " + orderBy;
            }
            else if (theType.Equals("AccountType"))
            {
                // While HelperVars.AccSearchTextBox is set, account type 2 is left out of the
                // list.
                if (HelperVars.AccSearchTextBox != null)
                {
                    otherSearchOptions = " Where AccountTypeId != '2' ";
                }

                cmd.CommandText = "Select " + firstField + ", " + secondField + " from " + TableName.ToLower() + otherSearchOptions + " order by " + orderBy;
            }
            else
            {
                cmd.CommandText = "Select " + firstField + ", " + secondField + " from " + TableName.ToLower() + " order by " + orderBy;
            }
            Values.Items.Clear();
            L2.Items.Clear();
            MySqlDataReader mySqlDataReader = cmd.ExecuteReader();
            if (theType.Equals("attendancesystems") || theType.Equals("hrattSystems"))
            {
                // These two types begin with a fixed first entry whose id is "0"; a pick there is
                // seen as the id "0" in theID.
                Values.Items.Add("إضافة جديد");
                L2.Items.Add("0");
            }
            while (mySqlDataReader.Read())
            {
                if (theType.Equals("attendancesystems") || theType.Equals("hrattSystems"))
                {
                    // Only rows whose isActive character is 'Y' are listed for these two types.
                    if (mySqlDataReader.GetChar(2) == 'Y')
                    {
                        Values.Items.Add(mySqlDataReader.GetValue<string>(0));
                        L2.Items.Add(mySqlDataReader.GetValue<string>(1));
                    }
                }
                else
                {
                    Values.Items.Add(mySqlDataReader.GetValue<string>(0));
                    L2.Items.Add(mySqlDataReader.GetValue<string>(1));
                }
            }
            mySqlDataReader.Close();
            if (ChooseFirst)
            {
                Values.SelectedIndex = 0;
            }

            if (ChooseDef)
            {
                // Selects the default entry by its display text.
                Values.SelectedItem = StrDef;
            }
        }

        /// <summary>
        /// Mirrors the combo's choice into T and theID; errors, such as no selection, are
        /// swallowed.
        /// </summary>
        private void Values_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                HelperVars.LastDateUsed = DateTime.Now;
                T.Text = Values.SelectedItem.ToString();
                theID.Text = L2.Items[Values.SelectedIndex].ToString();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Enter commits the combo choice and moves focus on.
        /// </summary>
        private void ValuesKeyDown(object sender, KeyEventArgs e)
        {
            HelperVars.LastDateUsed = DateTime.Now;
            if (e.KeyCode == Keys.Return && Values.SelectedIndex > -1)
            {
                e.Handled = (e.SuppressKeyPress = true);
                T.Text = Values.SelectedItem.ToString();
                theID.Text = L2.Items[Values.SelectedIndex].ToString();
                AfterEnter.Focus();
            }
        }

        /// <summary>
        /// Key-up gap in milliseconds, read from the Searcher-Speed-Threshold option. Key-ups
        /// closer together than this count as fast input and delay the search.
        /// </summary>
        private int SpeedThreshold;

        /// <summary>
        /// Set only by the second constructor; it selects debounced, key-up-driven searching over
        /// TextChanged.
        /// </summary>
        public bool EnableTimer;

        /// <summary>
        /// One-shot 200 ms timer. Its tick runs the search once the keys have gone quiet.
        /// </summary>
        private System.Windows.Forms.Timer timerSearch;

        private ComboBox Values;

        private Panel ComboPanel;
        private bool SearchCarRes;
        /// <summary>
        /// Time of day of the last non-arrow, non-Enter key-up, compared against SpeedThreshold.
        /// </summary>
        private TimeSpan previousKeyUp;
        /// <summary>
        /// Set by an Up or Down key-up. The next Enter then commits the highlighted row instead of
        /// running the search again.
        /// </summary>
        private bool uodown;


        /// <summary>
        /// Switches to debounced searching. It reads the threshold (the option must parse as an
        /// int) and creates the timer once. It replaces the TextChanged hook with KeyUp; KeyUp is
        /// removed before being added, so repeated calls leave one subscription.
        /// </summary>
        private void RunTimer()
        {
            SpeedThreshold = int.Parse(SystemOptions.GetVal("Searcher-Speed-Threshold"));
            if (timerSearch == null)
            {
                timerSearch = new System.Windows.Forms.Timer();
                timerSearch.Interval = 200;
                timerSearch.Tick += TimerSearch_Tick;
                timerSearch.Enabled = false;
            }
            T.TextChanged -= txtChange;
            T.KeyUp -= TimerSearh_KeyUp;
            T.KeyUp += TimerSearh_KeyUp;
        }

        /// <summary>
        /// Fires once per burst. It disables itself, re-enables searching and runs the search for
        /// the current text.
        /// </summary>
        private void TimerSearch_Tick(object sender, EventArgs e)
        {
            timerSearch.Enabled = false;
            SearchOrNot = true;
            txtChange(sender, e);
        }

        /// <summary>
        /// Timer-mode key-up logic. Arrows only mark uodown. Enter searches at once and then
        /// commits, prompts or clears. Other keys debounce: fast key-ups restart the timer and keep
        /// searching off.
        /// </summary>
        private void TimerSearh_KeyUp(object sender, KeyEventArgs e)
        {
            if (!EnableTimer || timerSearch == null)
            {
                return;
            }
            RemoveSelect = true;
            if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
            {
                uodown = true;
                return;
            }
            LastString = T.Text;
            if (e.KeyCode == Keys.Enter)
            {
                // Enter on blank text clears BarcodeSpeed, so txtKeyDown stops handling Enter
                // while the list is hidden.
                if (string.IsNullOrWhiteSpace(T.Text))
                {
                    BarcodeSpeed = false;
                    return;
                }
                timerSearch.Enabled = false;
                BarcodeSpeed = true;
                SearchOrNot = true;
                if (!uodown)
                {
                    // Enter cancels the pending tick and searches immediately. If no id was chosen
                    // and L has entries, a synthetic Enter goes to txtKeyDown with a null sender,
                    // so the Ctrl+Enter quick-create path cannot run.
                    txtChange(sender, e);
                    if (string.IsNullOrWhiteSpace(theID.Text) && L.Items.Count > 0)
                    {
                        KeyEventArgs keyEventArgs = new KeyEventArgs(Keys.Return);
                        txtKeyDown(null, keyEventArgs);
                    }
                    else if (string.IsNullOrWhiteSpace(theID.Text) && GetSelectedValue().Equals(Functions.getLangStr("NoResults", "")))
                    {
                        System.Media.SoundPlayer soundPlayer = new System.Media.SoundPlayer("SystemFiles\\Sounds\\Beep.wav");
                        soundPlayer.Play();
                        if (ScreenMessages.GetPanel("تحذير", "الباركود غير معرف", showok: true, showno: true, basicsMode: true, "إضافة", "إلغاء", false, null, null, null, 6, 7, 396, showIcon: true))
                        {
                            HelperVars.evenethandle = delegate
                            {
                                T.Text = "";
                            };
                            txtKeyDown(null, new KeyEventArgs(Keys.Return));
                        }
                        else
                        {
                            T.Text = "";
                        }
                    }
                    else
                    {
                        L.Visible = false;
                        L.Items.Clear();
                    }
                }
                else
                {
                    // After arrow navigation, Enter commits the highlighted row without searching
                    // again.
                    KeyEventArgs keyEventArgs = new KeyEventArgs(Keys.Return);
                    txtKeyDown(null, keyEventArgs);
                }
                uodown = false;
            }
            else
            {
                Console.WriteLine((DateTime.Now.TimeOfDay - previousKeyUp).TotalMilliseconds + " * " + SpeedThreshold);
                // A gap below the threshold counts as fast input and restarts the timer with
                // searching off. For example, with a threshold of 50, scanner keys 30 ms apart
                // keep restarting, so one search runs 200 ms after the last key.
                if ((DateTime.Now.TimeOfDay - previousKeyUp).TotalMilliseconds - SpeedThreshold < 0.0 && e.KeyCode != Keys.Up && e.KeyCode != Keys.Down)
                {
                    SearchOrNot = false;
                    timerSearch.Enabled = true;
                    timerSearch.Stop();
                    timerSearch.Start();
                }
                else
                {
                    // Slow typing enables searching and starts the timer if it is stopped. Setting
                    // Enabled to true on a running WinForms timer does not restart it.
                    SearchOrNot = true;
                    timerSearch.Enabled = true;
                }
                previousKeyUp = DateTime.Now.TimeOfDay;
            }
        }
    }
}

/*
 * Event data raised by ItemSearchBox. There are three kinds: a pick with optional weight decode,
 * an account scan whose account may be null, and the bundle of picks from a multi-line scan.
 */
using GARDETIA.Classes.Weighter;
using System; using System.Collections.Generic;
using System.Linq; using System.Text;
namespace ItemSearcher
{
    public class ItemSelectedEventArgs : EventArgs
    {
        public ItemResult Item { get; }
        public WeightBarcodeResult WeightData { get; }
        public bool IsWeightBarcode => WeightData != null;
        public ItemSelectedEventArgs(ItemResult item, WeightBarcodeResult weightData = null)
        { Item = item; WeightData = weightData; }
    }
    public class AccountSelectedEventArgs : EventArgs
    {
        public AccountBarcodeResult AccountData { get; }
        public GARDETIA.Classes.Accounts Account { get; }
        /// <summary>
        /// False when the account lookup returned null or threw.
        /// </summary>
        public bool AccountFound => Account != null;
        public AccountSelectedEventArgs(AccountBarcodeResult accountData, GARDETIA.Classes.Accounts account)
        { AccountData = accountData; Account = account; }
    }
    public class MultiItemSelectedEventArgs : EventArgs
    { public List<ItemSelectedEventArgs> Items { get; } = new(); }
}

/*
 * Sets up the look and layout of a single sub-item row. The constructor attaches an A_Searcher
 * built over the row's panel, item text box, id label and barcode box. InitColorANumber numbers
 * the row and alternates its colors by parity. InitGUI first sizes and places the item text box
 * from the panel width, then lays out six action boxes through setBoxesBounds and makes them
 * visible.
 */
using GARDETIA.Classes;
using GARDETIA.Style;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace GARDETIA.Jalmetro2024.Controls.SubItemFolder
{
    public  class SubItemStyle
    {
        SubItemControl SubItemControl;
        public SubItemStyle(SubItemControl item)
        {
            this.SubItemControl = item;
            item.SubItemSearcher = new A_Searcher(item.PP, item.PP.Parent, item.txt_ItemStr
                , item.lbl_ItemId, item.Barcode, item.lbl_ItemId
                , item.txt_ItemStr, "ItemBarCode24", 4, 4);
            
        }
        public void InitColorANumber(long idx)
        {
            this.SubItemControl.LNumber.Text = idx.ToString();

            // Odd rows get panel style 9 and number color 0 and even rows the reverse, so
            // neighboring rows contrast; ColorSubItem reapplies the same panel style by parity.
            if (idx % 2 != 0)
            {
                ControlsStyle.PanelBackground(SubItemControl.PP, 9, 4);
                this.SubItemControl.LNumber.BackColor = ControlsStyle.getColor(0, 0);
            }
            else
            {
                ControlsStyle.PanelBackground(SubItemControl.PP, 0, 4);
                this.SubItemControl.LNumber.BackColor = ControlsStyle.getColor(9, 0);
            }
        }
        #region  Style

        public async Task InitGUI()
        {
            
            SearcherWidth();
            var ActionList = new List<Control>();
            var ActionPercent= new List<double>();


            // One 0.8 share for each of the six controls added below, kept index-aligned with
            // them.
            ActionPercent.Add(0.8);
			 ActionPercent.Add(0.8);
			ActionPercent.Add(0.8);
            ActionPercent.Add(0.8);
            ActionPercent.Add(0.8);
            ActionPercent.Add(0.8);
			ActionList.Add(SubItemControl.Barcode);

            ActionList.Add(SubItemControl.txt_Quantity);
            ActionList.Add(SubItemControl.txt_PriceVal);
            ActionList.Add(SubItemControl.txt_Total);
            ActionList.Add(SubItemControl.txt_PriceCal);
            ActionList.Add(SubItemControl.txt_TotPrice);
            // Both lists are reversed together, so each share stays paired with its control while
            // the order passed to setBoxesBounds flips.
            ActionList.Reverse();
            ActionPercent.Reverse();

            // The boxes share the item text box's top and height and start 3 pixels right of its
            // left edge.
            ControlsStyle.setBoxesBounds( SubItemControl.txt_ItemStr.Top,  SubItemControl.txt_ItemStr.Height, 2, null, 2,SubItemControl.txt_ItemStr.Left+3, ActionPercent.ToArray(), ActionList.ToArray());
	        ActionList.ForEach((it) => { it.Visible = true; }); 
            CopyProperityForParent();
        }
        void CopyProperityForParent()
        {
        }
        void SearcherWidth()
        {
            // A panel without size yet would give a zero width, so layout waits.
            if (this.SubItemControl.PP.Width == 0 || this.SubItemControl.PP.Height == 0)
                return;
            // ItemSearcherWidth is a fraction of the panel width: 0.4 on a 500-pixel panel gives
            // 200.
            var width =(int) (this.SubItemControl.PP.Width * Jalmetro2024.Global24.StaticVars.ItemSearcherWidth);

            // An unchanged width skips repositioning.
            if (width == this.SubItemControl.txt_ItemStr.Width)
                return;
            this.SubItemControl.txt_ItemStr.Width = width;
            // The text box ends 2 pixels left of the number label, and the barcode box ends 2
            // pixels left of the text box.
            this.SubItemControl.txt_ItemStr.Left = SubItemControl.LNumber.Left - this.SubItemControl.txt_ItemStr.Width -2;
            this.SubItemControl.Barcode.Left = this.SubItemControl.txt_ItemStr.Left - this.SubItemControl.Barcode.Width-2;

        }

        #endregion
    }
}

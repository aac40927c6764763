/*
 * Lays out the controls of one sub-item row and sets its shading. The constructor stores the row
 * and attaches a searcher to its search box. InitColorANumber writes the row number and alternates
 * the panel and number-label colors. InitGUI first resizes the search box, then places one label
 * per entry of form.ItemVScroll.choices, creating labels that do not exist yet. It then places a
 * second band of quantity, height, weight and total boxes, adding price boxes when SecondGUI is
 * set.
 */
using MySql.Data.MySqlClient;
using static GARDETIA.Global.Enums;
using static GARDETIA.Global.Functions;
using GARDETIA.Classes;
using GARDETIA.Style;
using GARDETIA.Jalmetro2024.Global24;
using GARDETIA.Global;

namespace GARDETIA.Jalmetro2024.Controls.SubItemAlmFolder;

public class SubItemAlmStyle
{
    /// <summary>
    /// The row whose controls every method here reads and moves.
    /// </summary>
    private SubItemAlmControl SubItemControl;

    public SubItemAlmStyle(SubItemAlmControl item)
    {
        this.SubItemControl = item;
        item.SubItemSearcher = new A_Searcher(item.PP, item.PP.Parent, item.txt_SubItemStr,
            item.lbl_SubItemId, item.B1, item.lbl_SubItemId, item.txt_SubItemStr, "SubItem1", 4, 4);
        
    }

    public void InitColorANumber(long idx)
    {
        SubItemControl.LNumber.Text = idx.ToString();
        // Odd rows use panel style 9 with number color 0, and even rows swap them, so the number
        // label always contrasts with its panel.
        if (idx % 2 != 0)
        {
            SubItemControl.PP.PanelBackground(9, 4);
            SubItemControl.LNumber.BackColor = ControlsStyle.getColor(0);
        }
        else
        {
            SubItemControl.PP.PanelBackground(0, 4);
            SubItemControl.LNumber.BackColor = ControlsStyle.getColor(9);
        }
    }

    public void InitGUI()
    {
        // Runs first so the later bounds use the updated txt_SubItemStr.Left.
        SearcherWidth();
            // All eight fixed labels are hidden; only those placed in the list below are shown
            // again.
            for(var i=1;i<=4;i++) {
                SubItemControl.PP.Controls["B"+i].Visible = false;
                SubItemControl.PP.Controls["L"+i].Visible = false;
             }
         var ListOfControls=new List<Control>();
         var ListOfBounds=new List<double>();
            // With no choices, only B1 is laid out, with weight 0.3.
            if (SubItemControl.itemControl.form.ItemVScroll.choices == null || SubItemControl.itemControl.form.ItemVScroll.choices.Count==0)
            {
                ListOfControls.Add(SubItemControl.B1);
                ListOfBounds.Add(0.3);
            }
            else
            {
                var tmp = SubItemControl.subitem == null ? [] : SubItemControl.subitem.Barcode.Split(HelperVars.SEP);
                foreach (var choice in SubItemControl.itemControl.form.ItemVScroll.choices) {
                    ListOfBounds.Add(0.3);
                    var ctl=SubItemControl.PP.Controls[choice];
                    // A choice with no matching control gets a new Label copying B1's font, size,
                    // border and alignment, and it is added to PP only once.
                    if (ctl == null) {
                        try {
                            var lblB = new Label();
                            lblB.Name = choice;
                            lblB.Font = SubItemControl.B1.Font;
                            lblB.Size = SubItemControl.B1.Size;
                            lblB.BorderStyle = SubItemControl.B1.BorderStyle;

                            lblB.TextAlign = SubItemControl.B1.TextAlign;
                            if (SubItemControl.PP.Controls[lblB.Name] == null) SubItemControl.PP.Controls.Add(lblB);
                            ListOfControls.Add(lblB);
                        }
                        catch (Exception ex) { }
                    }
                    else ListOfControls.Add(ctl);
                }
            }
            // Both lists are reversed together, so each control keeps its bound weight at the same
            // index.
            ListOfControls.Reverse();
            ListOfBounds.Reverse();
         ControlsStyle.setBoxesBounds(SubItemControl.txt_SubItemStr.Top, 
             SubItemControl.txt_SubItemStr.Height, 2, null,
             SubItemControl.Pic_img.Right, SubItemControl.txt_SubItemStr.Left, 
          [.. ListOfBounds], [.. ListOfControls]);
         ListOfControls.ForEach(it => it.Visible = true);
            // The lists are cleared and reused for the second band of boxes.
            ListOfControls.Clear();
            ListOfBounds.Clear();
         ListOfBounds.Add(0.8);
         ListOfBounds.Add(0.8);
         ListOfBounds.Add(0.8); 
            ListOfBounds.Add(0.8);
         ListOfControls.Add(SubItemControl.txt_Quantity);
         ListOfControls.Add(SubItemControl.txt_Height);
         ListOfControls.Add(SubItemControl.txt_Weight);
         ListOfControls.Add(SubItemControl.txt_Total);
            if (SubItemControl.itemControl.SecondGUI)
            {
                // Inserting before the last box gives the order Quantity, Height, Weight,
                // PriceVal, Total, TotPrice.
                ListOfControls.Insert(ListOfControls.Count - 1,SubItemControl.txt_PriceVal);
                ListOfControls.Add(SubItemControl.txt_TotPrice);
                ListOfBounds.Add(0.8);
                ListOfBounds.Add(0.8);
            }
         ListOfControls.Reverse();
         ListOfBounds.Reverse();
            ControlsStyle.setBoxesBounds(SubItemControl.txt_SubItemStr.Top,
             SubItemControl.txt_SubItemStr.Height, 2, null,  2, SubItemControl.Pic_img.Left+ 3,
          [.. ListOfBounds], [.. ListOfControls]);
         ListOfControls.ForEach(it => it.Visible = true);
         CopyProperityForParent();
        
    }

    private void CopyProperityForParent()
    {
    }
    private void SearcherWidth()
    {
        // A panel with zero width or height is left alone, because the computed width would be
        // meaningless.
        if (SubItemControl.PP.Width == 0 | SubItemControl.PP.Height == 0) return;
        // The width is a fraction of the panel; for example, a 400-pixel panel with a factor of
        // 0.25 gives 100.
        var width = (int)(SubItemControl.PP.Width * StaticVars.ItemSearcherWidth);
        // An unchanged width returns early, so nothing is moved.
        if (width == SubItemControl.txt_SubItemStr.Width) return;
        SubItemControl.txt_SubItemStr.Width = width;
        // The search box and id label end 2 pixels left of LNumber, and B1 sits another 2 pixels
        // further left.
        SubItemControl.lbl_SubItemId.Left= SubItemControl.txt_SubItemStr.Left =
            SubItemControl.LNumber.Left - SubItemControl.txt_SubItemStr.Width - 2;
        SubItemControl.B1.Left = SubItemControl.txt_SubItemStr.Left - SubItemControl.B1.Width - 2;
    }
}

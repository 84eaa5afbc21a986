/*
 * Builds the text-placement section of an annotation style editor, with each control bound through
 * the data context to a StyleViewModel property. Two single-select segmented buttons store
 * alignment as item indices, and an enum drop-down edits the text-fit value with captions taken
 * from StyleViewModel.FixTextDescriptions. Each row is its own nested TableLayout, so column
 * widths in one row don't affect another.
 */
using System;
using System.Linq;

using Eto;
using Eto.Forms;
using Eto.Serialization.Xaml;

using Rhino;
using Rhino.Collections;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;

namespace Commands.UI.AnnotationStyles
{
  internal class TextPanel : StyleBasePanel
  {
    private CheckBox m_horizontal_to_view;

    public TextPanel() : base(true)
    {
      m_horizontal_to_view = new CheckBox { Text =Localization.LocalizeString("Horizontal to view", 398) };
      m_horizontal_to_view.BindDataContext(c => c.Checked, (StyleViewModel m) => m.TextHorizontalToView);

      // Item order sets the bound index: left is 0, center 1, right 2. Reordering these items
      // changes what a stored TextHorizontalAlignmentIndex means.
      var horz_alignment = new SegmentedButton();
      horz_alignment.Items.Add(new ButtonSegmentedItem { Image = new Rhino.UI.Controls.ToggleButton { ButtonType = ToggleButtonType.AlignLeft }.Image });
      horz_alignment.Items.Add(new ButtonSegmentedItem { Image = new Rhino.UI.Controls.ToggleButton { ButtonType = ToggleButtonType.AlignCenter }.Image });
      horz_alignment.Items.Add(new ButtonSegmentedItem { Image = new Rhino.UI.Controls.ToggleButton { ButtonType = ToggleButtonType.AlignRight }.Image });
      horz_alignment.SelectionMode = SegmentedSelectionMode.Single;
      horz_alignment.Style = "nofocusnoborder";
      horz_alignment.BindDataContext(c => c.SelectedIndex, (StyleViewModel m) => m.TextHorizontalAlignmentIndex);

      // Same scheme for vertical alignment: top is 0, middle 1, bottom 2.
      var vert_alignment = new SegmentedButton();
      vert_alignment.Items.Add(new ButtonSegmentedItem { Image = new Rhino.UI.Controls.ToggleButton { ButtonType = ToggleButtonType.AlignTop }.Image });
      vert_alignment.Items.Add(new ButtonSegmentedItem { Image = new Rhino.UI.Controls.ToggleButton { ButtonType = ToggleButtonType.AlignMiddle }.Image });
      vert_alignment.Items.Add(new ButtonSegmentedItem { Image = new Rhino.UI.Controls.ToggleButton { ButtonType = ToggleButtonType.AlignBottom }.Image });
      vert_alignment.SelectionMode = SegmentedSelectionMode.Single;
      vert_alignment.Style = "nofocusnoborder";
      vert_alignment.BindDataContext(c => c.SelectedIndex, (StyleViewModel m) => m.TextVerticalAlignmentIndex);

      var fit_text_label = new Label { Text = Localization.LocalizeString("Fit text:", 1895), VerticalAlignment = VerticalAlignment.Center };

      // The caption is the description whose key equals the value. SingleOrDefault throws if a key
      // is listed twice, and a value with no entry yields a null Value, which shows as an empty
      // caption.
      var enum_drop_down = new EnumDropDown<DimensionStyle.TextFit>
      {
        GetText = v => StyleViewModel.FixTextDescriptions.SingleOrDefault(kvp => kvp.Key == v).Value ?? ""
      };
      enum_drop_down.SelectedValueBinding.BindDataContext((StyleViewModel m) => m.FitText);

      //Not using layout due to manual extra space to make things line up visually
      var layout = new TableLayout()
      {
        Padding = 0,
        Spacing = StandardLayout.Spacing,
        Rows = {
            new TableLayout(
              new TableRow()
              {
                Cells = { 
                    NewEditControlLabel(Localization.LocalizeString("Text alignment:", 1260)),
                    new TableLayout()
                    {
                      Rows = { 
                        new TableRow()
                        {
                          // The strings of spaces act as fixed gaps between the two button groups,
                          // and the trailing null adds an empty last cell.
                          Cells = { horz_alignment, "      ", vert_alignment, "      ", null }
                        }
                      }
                    },
                    null}
              }),
            new TableLayout(
              new TableRow()
              {
                Cells = { fit_text_label, enum_drop_down, null}
              }),
            new TableLayout(
              new TableRow()
              {
                Cells = { m_horizontal_to_view, null}
              }),
            null
          }
      };
      Content = layout;
    }
  }
}

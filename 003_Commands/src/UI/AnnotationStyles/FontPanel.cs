/*
 * Builds the font and text-mask section of an annotation style editor. Every control binds through
 * the data context to a StyleViewModel property, so edits go straight to the view model with no
 * event handlers here. The constructor runs InitializeComponents once, and that method calls
 * CreateFormatButtons and CreateMaskControls while it assembles the layout. CreateMaskControls is
 * the only place the mask fields are assigned, so they hold null until it has run. The rows stack
 * as font, height and gap, then the read-forward check, then the mask controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;

using Eto;
using Eto.Forms;
using Eto.Serialization.Xaml;

using Rhino;
using Rhino.DocObjects;
using Rhino.UI;
using Rhino.UI.Controls;

using Commands.UI.AnnotationStyles;
using Rhino.DocObjects.Tables;

namespace Commands.UI.AnnotationStyles
{
  internal class FontPanel : StyleBasePanel
  {
    private DropDown m_font_drop_down;
    private NumericUpDownWithUnitParsing m_height_up_down;
    private NumericUpDownWithUnitParsing m_gap_up_down;
    private CheckBox m_draw_forward_check;
    private NumericUpDownWithUnitParsing m_mask_offset;
    private DropDown m_mask_type_dropdown;
    private ColorPicker m_mask_color_button;

    public FontPanel() : base(true)
    {
      InitializeComponents();
    }

    private void InitializeComponents()
    {
      // The item key and the item text are both QuartetName, so the SelectedKeyBinding below
      // selects an item only when the view model's FontName equals one quartet's name exactly.
      m_font_drop_down = new DropDown
      {
        ItemKeyBinding = Binding.Delegate<FontQuartet, string>(f => f.QuartetName),
        ItemTextBinding = Binding.Delegate<FontQuartet, string>(f => f.QuartetName)
      };
      // The item list is looked up by the property name "FontQuartets" on the data context at run
      // time, so renaming that property empties the list without a compile error.
      m_font_drop_down.BindDataContext<IEnumerable<object>>("DataStore", "FontQuartets");
      m_font_drop_down.SelectedKeyBinding.BindDataContext((StyleViewModel m) => m.FontName);

      // With MinValue .0001 and four decimal places, the smallest height the control accepts is
      // shown as 0.0001, so a zero height can't be entered.
      m_height_up_down = new NumericUpDownWithUnitParsing(true) { DecimalPlaces = 4, Increment = .1, MinValue = .0001 };
      m_height_up_down.ValueBinding.BindDataContext((StyleViewModel m) => m.TextHeight);

      m_gap_up_down = NewNumericStepper();
      m_gap_up_down.MaximumDecimalPlaces = 6;
      m_gap_up_down.BindDataContext(c => c.Value, (StyleViewModel m) => m.TextGap);

      m_draw_forward_check = NewCheckBox(Localization.LocalizeString("Text reads forward when viewed from behind", 397));
      m_draw_forward_check.CheckedBinding.BindDataContext((StyleViewModel m) => m.DrawForward);

      var font_label = NewEditControlLabel(Localization.LocalizeString("Font:", this, 1055));
      var font_row = WrapControlsInTableLayout(font_label, m_font_drop_down, CreateFormatButtons());

      // The null third cell gives this row three cells, the same as the Font row's label,
      // drop-down and bold button.
      font_row.Rows.Add(
        new TableRow(
          NewEditControlLabel(Localization.LocalizeString("Height:", this, 1056)),
          m_height_up_down,
          null));
      font_row.Rows.Add(
        new TableRow(
          NewEditControlLabel(Localization.LocalizeString("Text gap:", 1051)),
          m_gap_up_down,
          null));

      var tex_layout = WrapControlsInTableLayout(font_row, null);

      var layout = new TableLayout
      {
        Padding = 0,
        Spacing = StandardLayout.Spacing,
        Rows = {
          tex_layout,
          new TableRow(m_draw_forward_check, null),
          CreateMaskControls(),
          null
        }
      };

      Content = layout;
    }

    /// <summary>
    /// Only the image of the Rhino BoldSquare toggle is used; that control is never added to the
    /// layout, and the borderless Eto toggle carries the FontBold binding.
    /// </summary>
    private Eto.Forms.ToggleButton CreateFormatButtons()
    {
      var font_style_buttons = new Rhino.UI.Controls.ToggleButton() { ButtonType = ToggleButtonType.BoldSquare };
      var bold_button = new Eto.Forms.ToggleButton
      {
        Image = font_style_buttons.Image,
        Style = "noborder"
      };
      bold_button.BindDataContext(c => c.Checked, (StyleViewModel m) => m.FontBold, false);
      return bold_button;
    }

    /// <summary>
    /// Assigns the mask fields and returns their layout; the mask type is stored by index, not by
    /// name.
    /// </summary>
    private TableLayout CreateMaskControls()
    {
      m_mask_type_dropdown = new DropDown();
      m_mask_type_dropdown.BindDataContext(c => c.DataStore, (StyleViewModel m) => m.MaskTypeList);
      m_mask_type_dropdown.SelectedIndexBinding.BindDataContext((StyleViewModel m) => m.SelectedMaskTypeIndex);
      m_mask_type_dropdown.Width = StylePanel.EditWidth;

      m_mask_color_button = new ColorPicker();
      m_mask_color_button.BindDataContext(c => c.Value, (StyleViewModel m) => m.EtoMaskColor);
      // Visibility follows MaskTypeIsMaskColor, so the color picker is shown only while the chosen
      // mask type uses a color.
      m_mask_color_button.BindDataContext(c => c.Visible, (StyleViewModel m) => m.MaskTypeIsMaskColor, false);

      //We want to make these two labels line up so we do some goofy hack
      var mask_margins_label = NewEditControlLabel(Localization.LocalizeString("Mask margins:", 1058));

      m_mask_offset = NewNumericStepper();
      m_mask_offset.MaximumDecimalPlaces = 6;
      // A floor of zero keeps mask margins from going negative.
      m_mask_offset.MinValue = 0;
      m_mask_offset.ValueBinding.BindDataContext((StyleViewModel m) => m.MaskOffset);

      // This control is a local, not a field, despite its prefix, so its state lives only in the
      // DrawTextFrame binding.
      var m_draw_mask_border = new CheckBox { Text = Localization.LocalizeString("Draw text frame", 2021) };
      m_draw_mask_border.BindDataContext(c => c.Checked, (StyleViewModel m) => m.DrawTextFrame);

      // The label is padded with one space per character of the margins label. In English "Mask
      // margins:" has 13 characters, so "Mask:" gets 13 trailing spaces and becomes 18 characters
      // long.
      var mask_label = NewEditControlLabel(Localization.LocalizeString("Mask:", 1074) + new string(' ', mask_margins_label.Text.Length));

      var layout = WrapControlsInTableLayout(mask_label, m_mask_type_dropdown, m_mask_color_button, null);
      // The empty string stands in the color picker's column, so this row has four cells like the
      // mask row and the stepper sits under the drop-down.
      layout.Rows.Add(new TableRow(mask_margins_label, m_mask_offset, "", null));
      layout.Rows.Add(new TableRow(m_draw_mask_border, null));
      return layout;
    }
  }
}

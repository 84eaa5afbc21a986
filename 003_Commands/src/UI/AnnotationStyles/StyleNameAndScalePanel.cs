/*
 * Defines two panels bound to whichever StyleViewModel is their data context.
 * StyleNameAndScalePanel edits the style name and model space scale, shows the scaled text height,
 * and has a button that calls ScaleCurrentStyle. ScaleLengthsDlg edits LengthScale through a
 * numeric field that parses units. Every field uses a two-way binding, so edits go straight into
 * the model.
 */
using System;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using Eto.Forms;

namespace Commands.UI.AnnotationStyles
{
  class StyleNameAndScalePanel : StyleBasePanel
  {
    public StyleNameAndScalePanel() : base(true)
    {
      var label_style_name = NewEditControlLabel(Localization.LocalizeString("Style name:", this, 1046));
      var text_name = new TextBox();
      text_name.TextBinding.BindDataContext<StyleViewModel>(m => m.Name, DualBindingMode.TwoWay);
      text_name.TextChanging += (sender, e) =>
        {
          // A name edit is cancelled when the new text would contain " : ". Typing the last space
          // of "A : B" keeps the previous text. Null new text is let through.
          e.Cancel = e.NewText != null && e.NewText.Contains(" : ");
        };

      var label_scale = NewEditControlLabel(Localization.LocalizeString("Model space scale:", 969));
      var numeric_scale = NewNumericStepper(4, 0.1, 0.0001);
      numeric_scale.BindDataContext(c => c.Value, (StyleViewModel m) => m.ModelSpaceScale, DualBindingMode.TwoWay);
      var label_adjusted_text_height = NewEditControlLabel(Localization.LocalizeString("Adjusted text height:", 970));

      var label_adjusted_text_height_value = new Label { VerticalAlignment = VerticalAlignment.Top };
      label_adjusted_text_height_value.BindDataContext(c => c.Text, (StyleViewModel m) => m.ScaledTextHeight,
        DualBindingMode.TwoWay);

      var scale_drawing_button = new Button() { Text = Localization.LocalizeString("Scale all sizes", 101) };
      scale_drawing_button.Click += (sender, args) =>
        {
          // With the null-conditional call, the button does nothing while no StyleViewModel is
          // bound.
          StyleViewModel?.ScaleCurrentStyle(this);
        };

      // The null row takes up the spare height, which pushes the scale button to the bottom of the
      // panel.
      var main_layout = new TableLayout { Padding = 0, Spacing = StandardLayout.Spacing, Rows =
      {
        new TableRow( label_style_name, text_name ),
        new TableRow( label_scale, numeric_scale ),
        new TableRow( label_adjusted_text_height, label_adjusted_text_height_value ),
        null,
        new TableRow(scale_drawing_button),
      } };

      Content = main_layout;
    }
  }

  class ScaleLengthsDlg : Eto.Forms.Panel
  {
    public ScaleLengthsDlg()
    {
      // MinValue keeps the factor at 0.00001 or more. The field shows one decimal place but
      // accepts up to five.
      var numeric_scale = new NumericUpDownWithUnitParsing(true)
      {
        DecimalPlaces = 1,
        MaximumDecimalPlaces = 5,
        Increment = 1.0,
        MinValue = 1.0e-5
      };
      numeric_scale.BindDataContext(c => c.Value, (StyleViewModel m) => m.LengthScale, DualBindingMode.TwoWay);
      Label scale_label = new Label(){Text = Localization.LocalizeString("Scale factor: ", 102)};
      var main_layout = new TableLayout { Padding = new Eto.Drawing.Padding(5), Spacing = StandardLayout.Spacing, Rows =
      {
        new TableRow( scale_label, numeric_scale, null ),
        null,
      } };

      Content = main_layout;
    }
  }
}

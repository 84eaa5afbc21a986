/*
 * A hidden Rhino command that opens a modal dialog for trying out NumericUpDownWithUnitParsing
 * alongside a few other Rhino Eto controls. The panel creates one view model and binds both its
 * editor controls and the control under test two-way to the same view model properties, so
 * changing an editor reconfigures the tested control while the dialog is open. The color buttons
 * open a color dialog that writes the chosen color back through reflection on a named view model
 * property. The two delay controls skip the view model and write straight to
 * Rhino.UI.Runtime.Settings. When the dialog closes, the command compares the view model's Value
 * with the value captured before showing it and prints whether it changed.
 */
using System;
using System.Globalization;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using Command = Rhino.Commands.Command;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.Hidden)]
  public class TestNumericUpDownWithText : Command
  {
    /// <summary>
    /// nameof keeps the command name equal to the class name if the class is renamed.
    /// </summary>
    public override string EnglishName => nameof(TestNumericUpDownWithText);

    /// <summary>
    /// Builds the panel, hosts it in a CommandDialog, and returns whatever ShowModal returns,
    /// unchanged.
    /// </summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      NumericUpDownWithTextPanel panel = new NumericUpDownWithTextPanel();

      // The dialog's DataContext is the panel's view model, so the dialog and the panel resolve
      // data-context bindings against the same object.
      CommandDialog dialog = new CommandDialog
      {
        Title = "NumericUpDownWithLabel Test",
        Content = panel,
        DataContext = panel.DataContext,
        MinimumSize = new Size(500, 600)
      };

      // Value is captured before ShowModal so it can be compared afterwards; the message is
      // printed whatever result the dialog returns.
      double original_value = panel.ViewModel.Value;
      Result result = dialog.ShowModal(RhinoEtoApp.MainWindow);
      // EpsilonEquals with ZeroTolerance treats differences within that tolerance as no change, so
      // the output reads "Value changed(False)" for such tiny drifts and "Value changed(True)"
      // otherwise.
      RhinoApp.WriteLine($"Value changed({!RhinoMath.EpsilonEquals(original_value, panel.ViewModel.Value, RhinoMath.ZeroTolerance)})");

      return result;
    }

    /// <summary>
    /// Holds every setting the panel edits; each setter goes through SetProperty from the ViewModel
    /// base, which the two-way bindings rely on for change notification.
    /// </summary>
    private class NumericUpDownWithTextPanelViewModel : ViewModel
    {
      private Color m_alternate_text_color = Colors.DarkGreen;
      private Color m_invalid_text_color = Colors.Red;
      private Color m_numeric_text_color = SystemColors.ControlText;
      private string m_prefix = "Δ  ";
      private string m_alternate_text = "(varies)";
      private bool m_is_alternate_text_visible = true;
      /// <summary>
      /// The literal has more digits than a double can hold, so the stored value is the nearest
      /// double, roughly 0.12345678901234568.
      /// </summary>
      private double m_value = 0.12345678901234567890123456;
      /// <summary>
      /// Together with m_max_value this spans the whole double range, so the tested control starts
      /// with no effective clamping.
      /// </summary>
      private double m_min_value = Double.MinValue;
      private double m_max_value = Double.MaxValue;
      private bool m_enable_check_box = true;
      private bool m_hide_label_when_value_changes = true;
      private bool m_want_return = true;
      private bool m_show_stepper = true;
      private bool m_rich_text_show_alternate_text;
      private string m_rich_text_alternate_text = "Alternate rich text";
      private string m_rich_text_string = "Rich text test string";

      public Color AlternateTextColor { get => m_alternate_text_color; set => SetProperty(value, ref m_alternate_text_color); }
      public Color InvalidTextColor { get => m_invalid_text_color; set => SetProperty(value, ref m_invalid_text_color); }
      public Color NumericTextColor { get => m_numeric_text_color; set => SetProperty(value, ref m_numeric_text_color); }
      /// <summary>
      /// Prefix and AlternateText return an empty string in place of null, so bound controls never
      /// read null from them.
      /// </summary>
      public string Prefix { get => m_prefix ?? ""; set => SetProperty(value, ref m_prefix); }
      public string AlternateText { get => m_alternate_text ?? ""; set => SetProperty(value, ref m_alternate_text); }
      public bool IsAlternateTextVisible { get => m_is_alternate_text_visible; set => SetProperty(value, ref m_is_alternate_text_visible); }
      public double Value { get => m_value; set => SetProperty(value, ref m_value); }
      public double MinValue { get => m_min_value; set => SetProperty(value, ref m_min_value); }
      public double MaxValue { get => m_max_value; set => SetProperty(value, ref m_max_value); }
      public bool EnableChecked { get => m_enable_check_box; set => SetProperty(value, ref m_enable_check_box); }
      public bool HideLabelWhenValueChanges { get => m_hide_label_when_value_changes; set => SetProperty(value, ref m_hide_label_when_value_changes); }
      public bool WantReturn { get => m_want_return; set => SetProperty(value, ref m_want_return); }
      public bool ShowStepper { get => m_show_stepper; set => SetProperty(value, ref m_show_stepper); }
      public bool RichTextShowAlternateText { get => m_rich_text_show_alternate_text; set => SetProperty(value, ref m_rich_text_show_alternate_text); }
      public string RichTextAlternateText { get => m_rich_text_alternate_text; set => SetProperty(value, ref m_rich_text_alternate_text); }
      public string RichTextString { get => m_rich_text_string; set => SetProperty(value, ref m_rich_text_string); }
    }

    private class NumericUpDownWithTextPanel : Panel
    {
      /// <summary>
      /// Created once in the constructor and shared by all bindings, by DisplayColorDialog, and by
      /// RunCommand after the dialog closes.
      /// </summary>
      public NumericUpDownWithTextPanelViewModel ViewModel { get; }

      #region Constructor

      public NumericUpDownWithTextPanel()
      {
        ViewModel = new NumericUpDownWithTextPanelViewModel();
        // Setting DataContext here lets the BindDataContext calls below resolve against this view
        // model; the Bind calls that pass ViewModel explicitly do not depend on it.
        DataContext = ViewModel;

        // Shared by the three color buttons.
        Size button_size = new Size(35, 25);

        TextBox prefix_text_box = new TextBox();
        // Prefix is also bound to the tested control, so typing here changes its prefix live.
        prefix_text_box.TextBinding.BindDataContext((NumericUpDownWithTextPanelViewModel m) => m.Prefix, DualBindingMode.TwoWay);

        #region Invalid text color

        Button invalid_text_color_button = new Button { Size = button_size };
        // The button's background shows the current color, and the two-way binding repaints it
        // when the color dialog writes a new value.
        invalid_text_color_button.Bind
        (
          c => c.BackgroundColor,
          ViewModel,
          m => m.InvalidTextColor,
          DualBindingMode.TwoWay
        );

        // Passes the property name as a string; DisplayColorDialog resolves it by reflection.
        invalid_text_color_button.Click += (sender, args) =>
        {
          DisplayColorDialog(nameof(ViewModel.InvalidTextColor));
        };

        #endregion

        #region Alternate label text

        TextBox private_label_text_box = new TextBox();
        private_label_text_box.Bind
        (
          c => c.Text,
          ViewModel,
          m => m.AlternateText,
          DualBindingMode.TwoWay
        );

        #endregion

        #region Alternate text color

        Button alternate_text_color_button = new Button { Size = button_size };
        alternate_text_color_button.Bind
        (
          c => c.BackgroundColor,
          ViewModel,
          m => m.AlternateTextColor,
          DualBindingMode.TwoWay
        );

        alternate_text_color_button.Click += (sender, args) =>
        {
          DisplayColorDialog(nameof(ViewModel.AlternateTextColor));
        };

        #endregion

        #region Numeric text color

        Button numeric_text_color_button = new Button { Size = button_size };
        numeric_text_color_button.Bind
        (
          c => c.BackgroundColor,
          ViewModel,
          m => m.NumericTextColor,
          DualBindingMode.TwoWay
        );

        numeric_text_color_button.Click += (sender, args) =>
        {
          DisplayColorDialog(nameof(ViewModel.NumericTextColor));
        };

        #endregion

        #region Min max value controls

        // These two controls edit MinValue and MaxValue, which are also bound to the tested
        // control's limits.
        NumericUpDownWithUnitParsing min_value_control = new NumericUpDownWithUnitParsing(true)
        {
          Increment = 0.25,
          DecimalPlaces = 4,
          WantReturn = true,
        };

        min_value_control.Bind(c => c.Value, ViewModel, m => m.MinValue, DualBindingMode.TwoWay);

        // Copies increment, decimals and WantReturn from the min control so both limit editors
        // behave the same.
        NumericUpDownWithUnitParsing max_value_control = new NumericUpDownWithUnitParsing(true)
        {
          Increment = min_value_control.Increment,
          DecimalPlaces = min_value_control.DecimalPlaces,
          WantReturn = min_value_control.WantReturn,
        };

        max_value_control.Bind(c => c.Value, ViewModel, m => m.MaxValue, DualBindingMode.TwoWay);

        #endregion

        #region Stepper/OnChanged delay controls

        // Bounded to 0.001 through 10 and seeded from the Rhino-wide setting. It is not bound to
        // the view model.
        NumericUpDownWithUnitParsing stepper_delay_control = new NumericUpDownWithUnitParsing(true)
        {
          MinValue = 0.001,
          MaxValue = 10.0,
          DecimalPlaces = 4,
          Increment = 0.25,
          WantReturn = true,
          Value = Rhino.UI.Runtime.Settings.StepEventsDelay
        };

        // Writes each change straight into the Rhino-wide setting, so the new delay stays in
        // effect after the dialog closes.
        stepper_delay_control.ValueChanged += (sender, args) =>
        {
          Rhino.UI.Runtime.Settings.StepEventsDelay = stepper_delay_control.Value;
        };

        // Copies limits, decimals, increment and WantReturn from the stepper delay control and is
        // seeded from the text-changing delay setting.
        NumericUpDownWithUnitParsing changed_delay_control = new NumericUpDownWithUnitParsing(true)
        {
          MinValue = stepper_delay_control.MinValue,
          MaxValue = stepper_delay_control.MaxValue,
          DecimalPlaces = stepper_delay_control.DecimalPlaces,
          Increment = stepper_delay_control.Increment,
          WantReturn = stepper_delay_control.WantReturn,
          Value = Rhino.UI.Runtime.Settings.TextChangingEventsDelay
        };

        changed_delay_control.ValueChanged += (sender, args) =>
        {
          Rhino.UI.Runtime.Settings.TextChangingEventsDelay = changed_delay_control.Value;
        };

        #endregion

        CheckBox is_private_label_visible_check_box = new CheckBox
        {
          Text = "Show alternate text",
        };
        is_private_label_visible_check_box.CheckedBinding.BindDataContext((NumericUpDownWithTextPanelViewModel m) => m.IsAlternateTextVisible, DualBindingMode.TwoWay);

        CheckBox hide_label_when_value_changes_check_box = new CheckBox
        {
          Text = "Hide alternate text when value changes"
        };
        hide_label_when_value_changes_check_box.CheckedBinding.BindDataContext((NumericUpDownWithTextPanelViewModel m) => m.HideLabelWhenValueChanges, DualBindingMode.TwoWay);

        CheckBox want_return_check_box = new CheckBox
        {
          Text = "WantReturn"
        };
        want_return_check_box.CheckedBinding.BindDataContext((NumericUpDownWithTextPanelViewModel m) => m.WantReturn, DualBindingMode.TwoWay);

        CheckBox enable_check_box = new CheckBox
        {
          Text = "Enable controls"
        };
        // This check box and enable_oom_checkbox are bound to the same EnableChecked property, so
        // ticking either one ticks the other. Both enable or disable the tested control, the
        // order-of-magnitude control, the TextStepper and the MaskedTextBox. The NumericStepper is
        // not bound.
        enable_check_box.CheckedBinding.BindDataContext((NumericUpDownWithTextPanelViewModel m) => m.EnableChecked, DualBindingMode.TwoWay);

        #region NumericUpDownWithUnitParsing

        // The increment, 0.00001, is finer than the four minimum decimals. With up to six decimals
        // shown, the initial value appears as 0.123457, and one step up shows 0.123467.
        NumericUpDownWithUnitParsing numeric_up_down_with_unit_parsing = new NumericUpDownWithUnitParsing(true)
        {
          DecimalPlaces = 4,
          MaximumDecimalPlaces = 6,
          Increment = 0.00001,
        };

        numeric_up_down_with_unit_parsing.Bind(c => c.Enabled, ViewModel, m => m.EnableChecked, DualBindingMode.TwoWay);
        // Value is bound through the data context set earlier; this is the value RunCommand
        // compares after the dialog closes.
        numeric_up_down_with_unit_parsing.BindDataContext(c => c.Value, (NumericUpDownWithTextPanelViewModel m) => m.Value, DualBindingMode.TwoWay);
        numeric_up_down_with_unit_parsing.Bind(c => c.MinValue, ViewModel, m => m.MinValue, DualBindingMode.TwoWay);
        numeric_up_down_with_unit_parsing.Bind(c => c.MaxValue, ViewModel, m => m.MaxValue, DualBindingMode.TwoWay);

        numeric_up_down_with_unit_parsing.Bind(c => c.Prefix, ViewModel, m => m.Prefix, DualBindingMode.TwoWay);

        numeric_up_down_with_unit_parsing.Bind(c => c.InvalidTextColor, ViewModel, m => m.InvalidTextColor, DualBindingMode.TwoWay);
        numeric_up_down_with_unit_parsing.Bind(c => c.AlternateTextColor, ViewModel, m => m.AlternateTextColor, DualBindingMode.TwoWay);
        numeric_up_down_with_unit_parsing.Bind(c => c.NumericTextColor, ViewModel, m => m.NumericTextColor, DualBindingMode.TwoWay);

        numeric_up_down_with_unit_parsing.Bind(c => c.AlternateText, ViewModel, m => m.AlternateText, DualBindingMode.TwoWay);
        numeric_up_down_with_unit_parsing.Bind(c => c.IsAlternateTextVisible, ViewModel, m => m.IsAlternateTextVisible, DualBindingMode.TwoWay);
        numeric_up_down_with_unit_parsing.Bind(c => c.HideAlternateTextWhenValueChanges, ViewModel, m => m.HideLabelWhenValueChanges, DualBindingMode.TwoWay);

        numeric_up_down_with_unit_parsing.Bind(c => c.WantReturn, ViewModel, m => m.WantReturn, DualBindingMode.TwoWay);

        // The counter is captured by all four handlers, so stepping and text events share one
        // numbering that starts at 0. This makes their interleaving visible in the command
        // history.
        int writeline = 0;
        numeric_up_down_with_unit_parsing.SteppingStarted += (sender, args) => RhinoApp.WriteLine($"{writeline++}->Stepping started...");
        numeric_up_down_with_unit_parsing.SteppingDone += (sender, args) => RhinoApp.WriteLine($"{writeline++}->Stepping complete!!!!");

        numeric_up_down_with_unit_parsing.TextChangingStarted += (sender, args) => RhinoApp.WriteLine($"{writeline++}->TextChanged started...");
        numeric_up_down_with_unit_parsing.TextChangingDone += (sender, args) => RhinoApp.WriteLine($"{writeline++}->TextChanged complete!!!!");

        Label text_label = new Label();
        // Shows the raw text on every keystroke, while value_label below shows the parsed Value.
        numeric_up_down_with_unit_parsing.TextChanged += (sender, args) =>
        {
          text_label.Text = numeric_up_down_with_unit_parsing.Text;
        };

        Label value_label = new Label();
        numeric_up_down_with_unit_parsing.ValueChanged += (sender, args) =>
        {
          // Invariant culture keeps the decimal separator a dot whatever the user's locale.
          value_label.Text = numeric_up_down_with_unit_parsing.Value.ToString(CultureInfo.InvariantCulture);
        };

        #endregion

        #region NumericStepper

        // Not bound to the view model. It sits next to the tested control for comparison and steps
        // by whole units.
        NumericStepper numeric_stepper = new NumericStepper
        {
          DecimalPlaces = 4,
          MaximumDecimalPlaces = 6,
          Increment = 1.0,
        };

        #endregion

        #region NumericUpDownByOrderOfMagnitude

        CheckBox enable_oom_checkbox = new CheckBox
        {
          Text = "Enable order of magnitude control"
        };
        enable_oom_checkbox.CheckedBinding.BindDataContext((NumericUpDownWithTextPanelViewModel m) => m.EnableChecked, DualBindingMode.TwoWay);

        NumericUpDownByOrderOfMagnitude order_of_magnitude_control = new NumericUpDownByOrderOfMagnitude();
        // SetBaseValue(2.0) is called once here, before the Enabled binding is set up.
        order_of_magnitude_control.SetBaseValue(2.0);

        order_of_magnitude_control.Bind(c => c.Enabled, ViewModel, m => m.EnableChecked, DualBindingMode.TwoWay);

        #endregion

        #region TextStepper

        // The colors and text are set directly, not bound; only ShowStepper and Enabled follow the
        // view model.
        TextStepper text_stepper = new TextStepper
        {
          TextColor = Colors.Yellow,
          BackgroundColor = Colors.Red,
          Text = "Generic TextStepper control, should have yellow text on a red background"
        };

        text_stepper.Bind(c => c.ShowStepper, ViewModel, m => m.ShowStepper, DualBindingMode.TwoWay);
        text_stepper.Bind(c => c.Enabled, ViewModel, m => m.EnableChecked, DualBindingMode.TwoWay);

        #endregion

        #region MaskedTextBox

        // The placeholder is shown while the box is empty; the text is right-aligned.
        MaskedTextBox masked_text_box = new MaskedTextBox(new FixedMaskedTextProvider("FixedPrefix "))
        {
          PlaceholderText = "PlaceholderText",
          ShowPlaceholderWhenEmpty = true,
          TextAlignment = TextAlignment.Right
        };

        masked_text_box.Bind(c => c.Enabled, ViewModel, m => m.EnableChecked, DualBindingMode.TwoWay);

        #endregion

        // SelectedIndex is set in the initializer, before the handler is attached, so the initial
        // selection does not fire it. The tested control keeps its own starting ValueUpdateMode
        // until the user picks an option.
        RadioButtonList update_mode_radio_buttons = new RadioButtonList
        {
          Orientation = Orientation.Vertical,
          Items = { "OnValueChange", "OnEnterOrLoseFocus", "WhenDoneChanging" },
          SelectedIndex = 0
        };

        update_mode_radio_buttons.SelectedIndexChanged += (sender, args) =>
        {
          // Index 1 and index 2 select their matching modes. The default branch covers index 0 and
          // any other index, such as -1 when nothing is selected, and falls back to OnValueChange.
          switch (update_mode_radio_buttons.SelectedIndex)
          {
            case 1:
              numeric_up_down_with_unit_parsing.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.OnEnterOrLoseFocus;
              break;
            case 2:
              numeric_up_down_with_unit_parsing.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.WhenDoneChanging;
              break;
            default:
              numeric_up_down_with_unit_parsing.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.OnValueChange;
              break;
          }
        };

        // The null entries in the TableRows below leave empty cells, so every color button lines
        // up in the third column.
        StackLayout stack = new StackLayout
        {
          Padding = 5,
          Spacing = 5,
          HorizontalContentAlignment = HorizontalAlignment.Stretch,
          Items =
          {
            // Private label text controls
            new TableLayout
            {
              Padding = 0,
              Spacing = new Size(5,5),
              Rows =
              {
                new TableRow
                (
                  new Label { Text = "Prefix text: " },
                  prefix_text_box,
                  null
                ),
                new TableRow
                (
                  new Label { Text = "Alternate Text: " },
                  private_label_text_box,
                  alternate_text_color_button
                ),
                new TableRow
                (
                  new Label { Text = "Invalid text: " },
                  null, // Spacing
                  invalid_text_color_button
                ),
                new TableRow
                (
                  new Label { Text = "Numeric text: " },
                  null, // Spacing
                  numeric_text_color_button
                )
              }
            },

            // value min max
            new TableLayout
            {
              Padding = 0,
              Spacing = new Size(5,5),
              Rows =
              {
                new TableRow
                (
                  new Label { Text = "Min value: " },
                  new TableCell(min_value_control) { ScaleWidth = true },
                  new Label { Text = "Max value: " },
                  new TableCell(max_value_control) { ScaleWidth = true }
                ),
                new TableRow
                (
                  new Label { Text = "Stepper delay: " },
                  new TableCell(stepper_delay_control) { ScaleWidth = true },
                  new Label { Text = "Text changed delay: " },
                  new TableCell(changed_delay_control) { ScaleWidth = true }
                ),
              }
            },

            is_private_label_visible_check_box,
            hide_label_when_value_changes_check_box,
            want_return_check_box,

            enable_check_box,

            new Label { Text = "Update value mode:" },
            update_mode_radio_buttons,

            NewControlSeparator(numeric_up_down_with_unit_parsing),
            numeric_up_down_with_unit_parsing,

            numeric_stepper,

            new StackLayout
            {
              Orientation = Orientation.Horizontal,
              Spacing = 0,
              Items =
              {
                new Label { Text = "Text="},
                text_label,
                new Label { Text = "  Value="},
                value_label
              }
            },

            NewControlSeparator(order_of_magnitude_control),
            enable_oom_checkbox,
            order_of_magnitude_control,

            NewControlSeparator(text_stepper),
            text_stepper,

            NewControlSeparator(masked_text_box),
            masked_text_box
          }
        };
        // Content is assigned only after every control is created, bound and wired.
        Content = stack;
      }

      /// <summary>
      /// Labels each section with the control's runtime type full name, so a subclass shows its own
      /// name.
      /// </summary>
      private LabelSeparator NewControlSeparator(Control control)
      {
        return new LabelSeparator { Text = control.GetType().FullName };
      }

      #endregion

      #region ColorDialog

      /// <summary>
      /// Looks up the named property by reflection and returns silently if it does not exist or
      /// lacks a public getter or setter. The cast below expects a Color; every caller passes
      /// InvalidTextColor, AlternateTextColor or NumericTextColor.
      /// </summary>
      private void DisplayColorDialog(string propertyName)
      {
        System.Reflection.PropertyInfo property_info = ViewModel?.GetType().GetProperty(propertyName);

        System.Reflection.MethodInfo getter = property_info?.GetGetMethod();
        System.Reflection.MethodInfo setter = property_info?.GetSetMethod();

        if (getter == null || setter == null)
          return;

        Color c = (Color)getter.Invoke(ViewModel, null);

        ColorDialog dialog = new ColorDialog { Color = c };
        // Each ColorChanged event writes to the view model at once, so the bound button and the
        // tested control update while the dialog is still open.
        dialog.ColorChanged += (sender, args) =>
        {
          setter.Invoke(ViewModel, new object[] { dialog.Color });
        };
        // Shown with the panel's parent window as owner.
        dialog.ShowDialog(ParentWindow);
      }

      #endregion
    }
  }
}

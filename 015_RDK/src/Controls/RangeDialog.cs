/*
 * Shows a modal Eto dialog that edits a slider's min, max, precision and decimal count, and
 * returns true from OK and false from Cancel. The constructor builds four unit-parsing numeric
 * fields from its arguments and places them above a platform-ordered button row. It then wires
 * each field's change event to a handler that copies the value into the public Min, Max, Increment
 * and Decimals fields. Decimals and precision are coupled: changing decimals resets the min/max
 * display precision and may lower precision, and precision is clamped to at most 4 and at most
 * decimals.
 */
using System;
using Eto.Forms;
using Rhino.UI.Controls;
using Eto.Drawing;
using Rhino.Runtime;
using Rhino.Commands;
using Rhino.UI;

namespace RDK.Controls
{
  ///<summary>
  /// Simple Eto dialog for showing a range of values.
  ///</summary>
  public class RangeDialog : Dialog<bool>
  {
    Size m_default_size = Size.Empty;
    public Size DefaultSize
    {
      get { return m_default_size; }
      set { m_default_size = value; }
    }

    public RangeDialog(double min, double max, int decimals, int increment, bool min_range, bool max_range)
    {
      Title = Localization.LocalizeString("Slider settings", 2724);
      Topmost = true;
      Size = new Size(250, 200);
      Resizable = true;

      this.UseRhinoStyle();
      SuspendLayout();

      m_min_ud = new NumericUpDownWithUnitParsing(true);
      m_min_ud.DecimalPlaces = decimals;
      m_min_ud.Value = min;
      m_min_ud.ShowStepper = false;
      // A disabled field still shows its value, and that value is still copied into Min below.
      m_min_ud.Enabled = min_range;

      m_max_ud = new NumericUpDownWithUnitParsing(true);
      m_max_ud.DecimalPlaces = decimals;
      m_max_ud.Value = max;
      m_max_ud.ShowStepper = false;
      m_max_ud.Enabled = max_range;

      // An increment of -1 means precision falls back to the decimal count; for example, decimals
      // 3 with increment -1 gives precision 3.
      int displayIncrement = decimals;
      if (increment != -1)
      {
        displayIncrement = increment;
      }

      m_increment_ud = new NumericUpDownWithUnitParsing(true);
      m_increment_ud.DecimalPlaces = 0;
      m_increment_ud.Value = displayIncrement;
      m_increment_ud.ShowStepper = false;
      // Only a lower bound is set here; the upper limit of 4 and of decimals is enforced in
      // OnIncrementChanged.
      m_increment_ud.MinValue = 0.0;

      m_decimals_ud = new NumericUpDownWithUnitParsing(true);
      m_decimals_ud.DecimalPlaces = 0;
      m_decimals_ud.Value = decimals;
      m_decimals_ud.ShowStepper = false;
      m_decimals_ud.MinValue = 0.0;

      // Create the ok/cancel buttons, and make ok default
      Button b_ok = new Button(); 
      // On Windows the default button reads OK, and elsewhere it reads Apply.
      b_ok.Text = HostUtils.RunningOnWindows ? Localization.LocalizeString("OK", 2728) : Localization.LocalizeString("Apply", 2729);
      DefaultButton = b_ok;
      Button b_cancel = new Button(); 
      b_cancel.Text = Localization.LocalizeString("Cancel", 2730);
      AbortButton = b_cancel;
      TableLayout buttons = new TableLayout { Spacing = new Size(5, 5) };
      // An expanding empty cell pushes the buttons right; Windows places the default button before
      // Cancel, other platforms after it.
      if (HostUtils.RunningOnWindows)
      {
        buttons.Rows.Add(new TableRow(
          new TableCell(null, true),
          DefaultButton,
          AbortButton
          ));
      }
      else
      {
        buttons.Rows.Add(new TableRow(
          new TableCell(null, true),
          AbortButton,
          DefaultButton
          ));
      }

      var fields = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(Localization.LocalizeString("Min", 2731), m_min_ud),
          new TableRow(Localization.LocalizeString("Max", 2732), m_max_ud),
          new TableRow(Localization.LocalizeString("Precision", 2726), m_increment_ud),
          new TableRow(Localization.LocalizeString("Decimals", 2727), m_decimals_ud)
        }
      };

      // The blank row with ScaleHeight absorbs extra height when the dialog is resized, so the
      // buttons stay at the bottom.
      var layout = new TableLayout
      {
        Padding = new Padding(10, 10, 10, 10),
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(fields),
          new TableRow(" ") { ScaleHeight = true },
          new TableRow(buttons)
        }
      };

      Content = layout;

      // Handlers are attached only after the fields are seeded, so the setup assignments above do
      // not run them; the public fields are copied directly afterwards instead.
      AbortButton.Click += OnCancelClick;
      DefaultButton.Click += OnOkClick;
      m_min_ud.ValueChanged += OnMinChanged;
      m_max_ud.ValueChanged += OnMaxChanged;
      m_increment_ud.ValueChanged += OnIncrementChanged;
      m_decimals_ud.ValueChanged += OnDecimalsChanged;

      // Set initial values
      Min = m_min_ud.Value;
      Max = m_max_ud.Value;
      Increment = displayIncrement;
      Decimals = decimals;
    }

    void OnOkClick(object sender, EventArgs e)
    {
      Close(true);
    }
    void OnCancelClick(object sender, EventArgs e)
    {
      Close(false);
    }

    void OnDecimalsChanged(object sender, EventArgs e)
    {
      // The cast truncates a fractional entry, so 2.7 becomes 2 decimals.
      Decimals = (int)m_decimals_ud.Value;
      m_min_ud.DecimalPlaces = Decimals;
      m_max_ud.DecimalPlaces = Decimals;

      // When decimals are changed to new value smaller then increment, change increment to or smaller value.
      if ((int)m_increment_ud.Value > (int)m_decimals_ud.Value)
      {
        // This assignment raises OnIncrementChanged, which updates Increment; for example,
        // dropping decimals from 4 to 2 with precision 3 leaves precision 2.
        m_increment_ud.Value = m_decimals_ud.Value;
      }
    }

    void OnIncrementChanged(object sender, EventArgs e)
    {
      // Detached so the Value and Text writes below do not re-enter this handler and repeat the
      // message; it is reattached at the end.
      m_increment_ud.ValueChanged -= OnIncrementChanged;
      //When change increment to greater value then 4 or decimals change to lower valer than 4 or decimals.
      if (4 < (int)m_increment_ud.Value || (int)m_increment_ud.Value > (int)m_decimals_ud.Value)
      {
        // Both checks run in order, so the result is the smallest of the entry, 4 and decimals;
        // for example, decimals 5 with entry 6 gives 4, and decimals 2 with entry 3 gives 2.
        if (4 < (int)m_increment_ud.Value)
        {
          m_increment_ud.Value = 4;
          m_increment_ud.Text = "4";
        }
        if ((int)m_increment_ud.Value > (int)m_decimals_ud.Value)
        {
          m_increment_ud.Value = (int)m_decimals_ud.Value;
          m_increment_ud.Text = ((int)m_decimals_ud.Value).ToString();
        }
        Increment = (int)m_increment_ud.Value;

        MessageBox.Show(Localization.LocalizeString("The precision cannot be greater than 4 or greater than the decimal number.", 2769),
          MessageBoxType.Information);
      }
      else
      {
        // Set values to the model
        Increment = (int)m_increment_ud.Value;
      }
      m_increment_ud.ValueChanged += OnIncrementChanged;
    }
    void OnMinChanged(object sender, EventArgs e)
    {
      Min = m_min_ud.Value;
    }
    void OnMaxChanged(object sender, EventArgs e)
    {
      Max = m_max_ud.Value;
    }

    /// <summary>
    /// Called when the window is loaded and ready to be drawn.
    /// </summary>
    protected override void OnLoadComplete(EventArgs e)
    {
      base.OnLoadComplete(e);
    }

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      base.OnClosing(e);
    }

    /// <summary>
    /// These fields are updated live as the user edits, so pressing Cancel does not restore the
    /// values passed to the constructor; callers should check the dialog result before using them.
    /// </summary>
    public double Min;
    public double Max;
    public int Increment;
    public int Decimals;

    NumericUpDownWithUnitParsing m_min_ud;
    NumericUpDownWithUnitParsing m_max_ud;
    NumericUpDownWithUnitParsing m_increment_ud;
    NumericUpDownWithUnitParsing m_decimals_ud;
  }
}

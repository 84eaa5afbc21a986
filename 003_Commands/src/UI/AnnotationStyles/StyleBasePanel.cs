using Eto.Drawing;
using Eto.Forms;
using Rhino.Runtime;
using Rhino.UI.Controls;

namespace Commands.UI.AnnotationStyles
{
  abstract class StyleBasePanel : Panel
  {
    /// <summary>
    /// When the flag is set, the panel re-checks AllowPanelEdit each time its data context changes;
    /// a context that is not a StyleViewModel leaves it enabled.
    /// </summary>
    protected StyleBasePanel(bool disableIfNotSafeToModify)
    {
      // Default styles need to be locked down for most editing
      if (disableIfNotSafeToModify)
      {
        DataContextChanged += (sender, args) =>
        {
          var svm = DataContext as StyleViewModel;
          if (svm != null && !svm.AllowPanelEdit)
            Enabled = false;
          else
            Enabled = true;
        };
      }
    }

    public StyleViewModel StyleViewModel => DataContext as StyleViewModel;

    protected Label NewEditControlLabel(string text)
    {
      var label = new Label { Text = text, VerticalAlignment = VerticalAlignment.Center };
      if (HostUtils.RunningOnOSX) // center alignment cuts off last character
        label.TextAlignment = TextAlignment.Right; // but right alignment is OK
      return label;
    }
    protected TableLayout WrapControlsInTableLayout(params TableCell[] cells) => new TableLayout
    {
      Padding = new Padding(0),
      Spacing = StandardLayout.Spacing,
      Rows =
      {
        new TableRow(cells)
      }
    };
    /// <summary>
    /// Every stepper gets the shared edit width and allows at most 12 decimal places.
    /// </summary>
    /// <summary>A stepper of three decimal places stepping by a tenth.</summary>
    protected NumericUpDownWithUnitParsing NewNumericStepper() => NewNumericStepper(3, 0.1);

    protected NumericUpDownWithUnitParsing NewNumericStepper(int decimalPlaces, double increment) => new NumericUpDownWithUnitParsing(true)
    {
      DecimalPlaces = decimalPlaces,
      Width = StylePanel.EditWidth,
      Increment = increment,
      MaximumDecimalPlaces = 12
    };
    protected NumericUpDownWithUnitParsing NewNumericStepper(int decimalPlaces, double increment, double minMalue) 
    {
      var ret = NewNumericStepper(decimalPlaces, increment);
      ret.MinValue = minMalue;
      return ret;
    }
    protected NumericUpDownWithUnitParsing NewNumericStepper(int decimalPlaces, double increment, double minMalue, double maxValue)
    {
      var ret = NewNumericStepper(decimalPlaces, increment);
      ret.MinValue = minMalue;
      ret.MaxValue = maxValue;
      return ret;
    }

    protected CheckBox NewCheckBox(string text, bool threeState = false) => new CheckBox { Text = text, ThreeState = threeState };
  }
}

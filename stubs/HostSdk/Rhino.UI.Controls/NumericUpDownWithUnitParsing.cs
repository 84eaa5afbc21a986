// Stand-in for the host SDK's number box that reads lengths with units: an Eto number stepper (units are not parsed
// here) that can show a text in place of its number, e.g. where the selection's values vary.
namespace Rhino.UI.Controls
{
  public class NumericUpDownWithUnitParsing : Eto.Forms.NumericStepper
  {
    public NumericUpDownWithUnitParsing(bool isModelLength) { }

    public NumericUpDownWithUnitParsing(bool useLengthParsing, bool showStepper = true)
    {
      ShowStepper = showStepper;
    }

    /// <summary>The text shown in place of the number while IsAlternateTextVisible.</summary>
    public string AlternateText { get; set; }

    public bool IsAlternateTextVisible { get; set; }

    public NumericUpDownWithUnitParsingUpdateMode ValueUpdateMode { get; set; }

    public bool ShowStepper { get; set; } = true;
  }
}

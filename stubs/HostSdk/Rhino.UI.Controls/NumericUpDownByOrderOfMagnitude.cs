// Stand-in for the host SDK's stepper of increments: a numeric stepper whose value starts at the base value set
// (a user steps it by orders of magnitude; no one steps it here).
namespace Rhino.UI.Controls
{
  public class NumericUpDownByOrderOfMagnitude : Eto.Forms.NumericStepper
  {
    /// <summary>Sets the value and tells of the change, as a platform's stepper does (the headless one tells of none).</summary>
    public void SetBaseValue(double value)
    {
      Value = value;
      OnValueChanged(System.EventArgs.Empty);
    }

    /// <summary>Raised with the name Value when the value changes.</summary>
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    protected override void OnValueChanged(System.EventArgs e)
    {
      base.OnValueChanged(e);
      PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(Value)));
    }
  }
}

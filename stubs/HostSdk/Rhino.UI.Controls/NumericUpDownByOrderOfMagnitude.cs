// Stand-in for the host SDK's stepper of increments: a numeric stepper whose value starts at the base value set
// (a user steps it by orders of magnitude; no one steps it here).
namespace Rhino.UI.Controls
{
  public class NumericUpDownByOrderOfMagnitude : Eto.Forms.NumericStepper
  {
    public void SetBaseValue(double value) => Value = value;

    /// <summary>Raised with the name Value when the value changes.</summary>
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    protected override void OnValueChanged(System.EventArgs e)
    {
      base.OnValueChanged(e);
      PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(Value)));
    }
  }
}

/*
 * Builds the intensity cell as a borderless CustomNumeric with no stepper and two decimals. It
 * writes back to LightElement.Intensity when the value changes or focus is lost, is hidden when
 * ShowIntensity is false, and is dimmed when IntensityReadOnly is true.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI.Controls;

namespace RDK.Panels
{
  internal class NumericCell : CustomCell
  {
    protected override Control OnCreateCell(CellEventArgs args)
    {
      var panel = new CustomNumeric()
      {
        ShowBorder = false,
        ShowStepper = false,
        DecimalPlaces = 2,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChangedOrLostFocus
      };
      panel.Numeric.BindDataContext(c => c.Value, (LightElement m) => m.Intensity, DualBindingMode.TwoWay);
      panel.BindDataContext(c => c.ShowNumeric, (LightElement m) => m.ShowIntensity);
      panel.BindDataContext(c => c.Dimmed, (LightElement m) => m.IntensityReadOnly);

      return panel;
    }

    protected override void OnConfigureCell(CellEventArgs args, Control control)
    {
      base.OnConfigureCell(args, control);
      var panel = control as CustomNumeric;
      if (panel != null)
      {
        // The row's selection state feeds the dimmed text color.
        panel.RowSelected = args.IsSelected;
      }
    }
  }
}

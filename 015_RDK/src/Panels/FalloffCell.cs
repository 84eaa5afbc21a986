/*
 * Shows a light's falloff as an image cell, binding the ImageView's Image to FalloffImage and its
 * tooltip to the FallOff text of the row's LightElement.
 */
using Eto.Drawing;
using Eto.Forms;

namespace RDK.Panels
{
  internal class FalloffCell : CustomCell
  {
    protected override Control OnCreateCell(CellEventArgs args)
    {
      var iv = new ImageView();
      iv.BindDataContext(c => c.Image, (LightElement m) => m.FalloffImage, DualBindingMode.TwoWay);
      iv.BindDataContext(c => c.ToolTip, (LightElement m) => m.FallOff, DualBindingMode.TwoWay);
      return iv;
    }

    protected override void OnConfigureCell(CellEventArgs args, Control control)
    {
      base.OnConfigureCell(args, control);

      var iv = control as ImageView;
      iv.Invalidate();
    }
  }
}

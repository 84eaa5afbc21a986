#pragma warning disable 1591

using System;

using Eto.Forms;

using Rhino.Resources;
using Rhino.UI;

namespace RDK.Controls
{
  /// <summary>
  /// Opens the colour dialog through the button, passing itself as the source command.
  /// </summary>
  class ColorPickerMenuCommand : Command
  {
    private readonly ColorButton m_color_btn;

    /// <summary>
    /// Ctor
    /// </summary>
    public ColorPickerMenuCommand(ColorButton color_btn)
    {
      m_color_btn = color_btn;

      MenuText = Localization.LocalizeString("Color Picker...", 1045);
      Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_MarkupsColorpickerSvg, 
        new Eto.Drawing.Size(16, 16));
      // Bare P with no modifier, like the other single-letter shortcuts in this menu.
      Shortcut = Keys.P;
    }

    /// <summary>
    /// Called to execute the command.
    /// </summary>
    /// <param name="e">The EventArgs instance containing the event data.</param>
    protected override void OnExecuted(EventArgs e)
    {
      base.OnExecuted(e);
      m_color_btn.ShowColorDialog(this);
    }
  }
}

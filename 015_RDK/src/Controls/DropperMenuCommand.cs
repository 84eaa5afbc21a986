#pragma warning disable 1591

using System;

using Eto.Forms;

using Rhino.Resources;
using Rhino.Runtime;
using Rhino.UI;

namespace RDK.Controls
{
  /// <summary>
  /// Picks a colour from the screen; the picking mechanism differs per platform and neither branch
  /// runs on any other host.
  /// </summary>
  class DropperMenuCommand : Command
  {
    private readonly ColorButton m_color_btn;

    /// <summary>
    /// Ctor.
    /// </summary>
    public DropperMenuCommand(ColorButton color_btn)
    {
      m_color_btn = color_btn;

      MenuText = Localization.LocalizeString("Eye Dropper", 1044);
      Image = Eto.Drawing.Icon.FromResource(@"RDK.Resources.dropper.ico").WithSize(24, 24);
      Shortcut = Keys.D;
    }
    
    protected override void OnExecuted(EventArgs e)
    {
      base.OnExecuted(e);
      if (HostUtils.RunningOnOSX)
      {
        var picker = new EyeDropperManager();
        picker.ColorChanged += (colorChangedSender, args) =>
        {
          // Every ColorChanged event overwrites the button colour, so the last value reported
          // wins.
          m_color_btn.Color = picker.Color;
        };
        // if the user cancels the picking, ColorChanged will not be called.
      }

      if (HostUtils.RunningOnWindows)
      {
        var picker = new GetColorFromScreen();
        if (m_color_btn.Color != null)
        {
          // Color is nullable; a null colour leaves the picker's initial colour at its default.
          var col = m_color_btn.Color.Value; // Make a copy because of small bug with multi-exe solutions.
          picker.Color = col; // Set the initial color. 
        }
        picker.ColorChanged += (a, b) =>
        {
          // Writes through the button's Color setter on each change, so the button updates live
          // while the cursor moves.
          m_color_btn.Color = picker.Color;  // This will be called whenever the color under the cursor changes.
        };

        // if the user cancels the picking, ColorChanged will not be called.
        picker.GetColor();
      }
    }
  }
}

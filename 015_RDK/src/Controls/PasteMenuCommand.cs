#pragma warning disable 1591

using System;
using Eto.Forms;
using Rhino.UI;

namespace RDK.Controls
{
  /// <summary>
  /// Menu entry that forwards to ColorButton.Paste; what gets pasted and whether the clipboard
  /// holds a usable value are decided by the button, not here.
  /// </summary>
  class PasteMenuCommand : Command
  {
    private readonly ColorButton m_color_btn;

    /// <summary>
    /// Ctor
    /// </summary>
    public PasteMenuCommand(ColorButton color_btn)
    {
      m_color_btn = color_btn;

      MenuText = Localization.LocalizeString("Paste", 659);
      Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_namedItemPasteHotSvg, 
        new Eto.Drawing.Size(16, 16));
    }

    /// <summary>
    /// Called to execute the command.
    /// </summary>
    /// <param name="e">The EventArgs instance containing the event data.</param>
    protected override void OnExecuted(EventArgs e)
    {
      base.OnExecuted(e);
      // Runs after the base handler so any Executed subscribers are raised first.
      m_color_btn.Paste();
    }
  }
}

#pragma warning disable 1591

using System;

using Eto.Forms;

using Rhino.UI;

namespace RDK.Controls
{
  /// <summary>
  /// Menu entry that copies only the colour; copying the texture is handled by
  /// CopyTextureMenuCommand, which shares the same icon.
  /// </summary>
  class CopyMenuCommand : Command
  {
    private readonly ColorButton m_color_btn;

    /// <summary>
    /// Ctor
    /// </summary>
    public CopyMenuCommand(ColorButton color_btn)
    {
      m_color_btn = color_btn;

      MenuText = Localization.LocalizeString("Copy Color", 958);
      Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_namedItemCopyHotSvg,
        new Eto.Drawing.Size(16, 16));
      // Bare C with no modifier, so it only acts while this menu has focus.
      Shortcut = Keys.C;
    }

    /// <summary>
    /// Called to execute the command.
    /// </summary>
    /// <param name="e">The EventArgs instance containing the event data.</param>
    protected override void OnExecuted(EventArgs e)
    {
      base.OnExecuted(e);
      m_color_btn.CopyColor();
    }
  }
}

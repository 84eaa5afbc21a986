#pragma warning disable 1591

using System;

using Eto.Forms;

using Rhino.UI;

namespace RDK.Controls
{
  /// <summary>
  /// Copies the assigned texture rather than the colour; shown in the same menu as CopyMenuCommand,
  /// so the two differ only by text.
  /// </summary>
  class CopyTextureMenuCommand : Command
  {
    private readonly ColorButton m_color_btn;

    /// <summary>
    /// Ctor
    /// </summary>
    public CopyTextureMenuCommand(ColorButton color_btn)
    {
      m_color_btn = color_btn;

      MenuText = Localization.LocalizeString("Copy Texture", 2240);
      Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_namedItemCopyHotSvg,
        new Eto.Drawing.Size(16, 16));
    }

    /// <summary>
    /// Called to execute the command.
    /// </summary>
    /// <param name="e">The EventArgs instance containing the event data.</param>
    protected override void OnExecuted(EventArgs e)
    {
      base.OnExecuted(e);
      // The button decides what happens when no texture is assigned.
      m_color_btn.CopyTexture();
    }
  }
}

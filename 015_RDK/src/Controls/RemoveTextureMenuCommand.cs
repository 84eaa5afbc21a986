/*
 * Menu command labelled Remove Texture that asks its ColorButton to remove its content when
 * executed.
 */
#pragma warning disable 1591

using System;

using Eto.Forms;

using Rhino.UI;

namespace RDK.Controls
{
  class RemoveTextureMenuCommand : Command
  {
    private readonly ColorButton m_color_btn;

    /// <summary>
    /// Ctor
    /// </summary>
    public RemoveTextureMenuCommand(ColorButton color_btn)
    {
      m_color_btn = color_btn;

      MenuText = Localization.LocalizeString("Remove Texture", 1049);
    }

    protected override void OnExecuted(EventArgs e)
    {
      base.OnExecuted(e);
      // Runs only after the base handler has finished.
      m_color_btn.RemoveContent();
    }
  }
}

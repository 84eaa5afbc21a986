#pragma warning disable 1591

using System;

using Eto.Forms;

using Rhino.UI;

namespace RDK.Controls
{
  /// <summary>
  /// Opens the assigned texture for editing through the button; it sets no image or shortcut.
  /// </summary>
  class EditTextureMenuCommand : Command
  {
    private readonly ColorButton m_color_btn;

    /// <summary>
    /// Ctor
    /// </summary>
    public EditTextureMenuCommand(ColorButton color_btn)
    {
      m_color_btn = color_btn;

      MenuText = Localization.LocalizeString("Edit Texture", 1048);
    }

    /// <summary>
    /// Called to execute the command.
    /// </summary>
    /// <param name="e">The EventArgs instance containing the event data.</param>
    protected override void OnExecuted(EventArgs e)
    {
      base.OnExecuted(e);
      m_color_btn.EditContent();
    }
  }
}

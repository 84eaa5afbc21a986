/*
 * Menu command that runs the owning ColorButton's change task when executed; its text reads
 * replace or assign depending on the texture state passed in.
 */
#pragma warning disable 1591

using System;

using Eto.Forms;

using Rhino.UI;

namespace RDK.Controls
{
  class AssignTextureMenuCommand : Command
  {
    private readonly ColorButton m_color_btn;

    public AssignTextureMenuCommand(ColorButton color_btn, bool bIsTextureAssigned)
    {
      m_color_btn = color_btn;
      // Sets the text here so it is right before any later UpdateText call.
      UpdateText(bIsTextureAssigned);
    }

    public void UpdateText(bool bIsTextureAssigned)
    {
      if (bIsTextureAssigned)
        MenuText = Localization.LocalizeString("Replace Texture...", 1043);
      else
        MenuText = Localization.LocalizeString("Assign Texture...", 1047);
    }

    protected override void OnExecuted(EventArgs e)
    {
      base.OnExecuted(e);
      m_color_btn.ExecuteChangeTask();
    }
  }
}

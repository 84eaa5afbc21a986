/*
 * A toolbar button that lets the user choose the script editor font and keeps that choice in the
 * ScriptEditor:Font setting. When the form handle is created it restores a saved font string, if
 * one is present and converts to a font. A click opens a font picker and stores and applies a
 * newly chosen font.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using static Eto.Forms.WinFormsHelpers;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Expressions;

namespace GUI.Script.Cs
{
    public class GH_FontPickButton : GH_ScriptEditorButton
    {
    #region properties
    private Bitmap m_icon;

    public override void FormHandleCreated(GH_ScriptEditor window)
    {
      m_icon=Grasshopper.My.Resources.Res_ContextMenu.Font_Trebuchet_16x16;

      string set_value=Instances.Settings.GetValue("ScriptEditor:Font",string.Empty);
      // Empty or whitespace means no font has been saved, so the editor keeps its current font.
      if(!string.IsNullOrWhiteSpace(set_value)){
        Font font=GH_FontServer.StringToFont(set_value);

        if(font != null)
          window.EditorFont=font;
      }
    }

    public override void FormHandleDestroyed(GH_ScriptEditor window)
    {
      if(m_icon != null){
        m_icon.Dispose();
        m_icon=null;
      }
    }

    public override void RespondToMouseDown(GH_ScriptEditor window, MouseEventArgs e)
    {
      Form ownerForm=window.ToSwf();
      Font font=GH_FontPicker.ShowFontPickerWindow(window.EditorFont,ownerForm);

      // A null result means nothing was picked. Comparing the serialized strings ordinally skips
      // the settings write when the same font is chosen again.
      if(font == null) return;
      string oldFont=GH_FontServer.FontToString(window.EditorFont);
      string newFont=GH_FontServer.FontToString(font);

      if(oldFont.Equals(newFont,StringComparison.Ordinal)) return;
      Instances.Settings.SetValue("ScriptEditor:Font",newFont);

      window.EditorFont=font;
    }

    public override Bitmap Icon { get { return m_icon; } }

    public override void PopulateTooltip(object sender, GH_TooltipDisplayEventArgs e)
    {
      e.Title="Editor Font";
      e.Text="Set editor font";
      e.Icon=Icon;
    }
    #endregion
    }
}

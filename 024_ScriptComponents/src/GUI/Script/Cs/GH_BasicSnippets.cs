/*
 * Two toolbar buttons for the script editor append ready-made override stubs to the script source:
 * one inserts the preview members ClippingBox, DrawViewportMeshes and DrawViewportWires, the other
 * inserts BeforeRunScript and AfterRunScript. Each button loads its icon when the editor form's
 * handle is created and disposes it when the handle is destroyed, so Icon is null before the first
 * call and after the second. A mouse down reads the editor's language, builds the matching VB or
 * C# line list and passes it to AppendSourceCode.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;

namespace GUI.Script.Cs
{
  public class GH_PreviewSnippetButton : GH_ScriptEditorButton
    {
    /// <summary>
    /// Set only between FormHandleCreated and FormHandleDestroyed; the tooltip and the toolbar read
    /// it through Icon.
    /// </summary>
    private Bitmap m_icon;

    public override void FormHandleCreated(GH_ScriptEditor window)
    {
       m_icon=Grasshopper.My.Resources.Res_CanvasToolbar.NamedView_24x24;
    }

    public override void FormHandleDestroyed(GH_ScriptEditor window)
    {
      // The null check makes a destroy without a prior create, or a repeated destroy, do nothing,
      // and nulling the field after Dispose stops Icon from handing out a disposed bitmap.
      if(m_icon != null)
      {
        m_icon.Dispose();
        m_icon=null;
      }
    }

    public override Bitmap Icon { get { return m_icon; } }

    public override void PopulateTooltip(object sender, GH_TooltipDisplayEventArgs e)
    {
      // Icon can be null here if the form handle has not been created yet.
      e.Icon=Icon;
      e.Title="Preview Overrides";
      e.Text="Click to insert preview override methods";
    }

    public override void RespondToMouseDown(GH_ScriptEditor window, MouseEventArgs e)
    {
      List<string> text=null;

      // Only VB and C# have snippets; for any other language the method returns before
      // AppendSourceCode, so the source is left unchanged.
      switch(window.Language){
        case GH_ScriptLanguage.VB: text=VBcode(); break;
        case GH_ScriptLanguage.CS: text=CScode(); break;
        default: return;
      }
      window.AppendSourceCode(text);
    }

    private List<string> VBcode()
        {
            // Each entry becomes one source line, indented two spaces so it sits inside the script
            // class. The empty strings at the start and end put a blank line before and after the
            // inserted block, and the empty strings in between separate the members.
            return new List<string>{string.Empty,
            "  ''' <summary>",
            "  ''' Return a BoundingBox that contains all the geometry you are about to draw.",
            "  ''' </summary>",
            "  Public Overrides ReadOnly Property ClippingBox() As BoundingBox",
            "    Get",
            "      Return BoundingBox.Empty",
            "    End Get",
            "  End Property",
            string.Empty,

            "  'Draw all meshes in this method.",
            "  Public Overrides Sub DrawViewportMeshes(ByVal args As IGH_PreviewArgs)",
            "  End Sub",
            string.Empty,

            "  'Draw all wires and points in this method.",
            "  Public Overrides Sub DrawViewportWires(ByVal args As IGH_PreviewArgs)",
            "  End Sub",
            string.Empty};
    }
    private List<string> CScode()
        {
            // The same three members as the VB list, written in C# syntax, with blank entries in
            // the same places.
            return new List<string> { string.Empty,
            "  //Return a BoundingBox that contains all the geometry you are about to draw.",
            "  public override BoundingBox ClippingBox",
            "  {",
            "    get",
            "    {",
            "      return BoundingBox.Empty;",
            "    }",
            "  }",
            string.Empty,

            "  //Draw all meshes in this method.",
            "  public override void DrawViewportMeshes(IGH_PreviewArgs args)",
            "  {",
            "  }",
            string.Empty,

            "  //Draw all wires and points in this method.",
            "  public override void DrawViewportWires(IGH_PreviewArgs args)",
            "  {",
            "  }",
            string.Empty};
    }
    }

  public class GH_BeforeAfterSolveInstanceSnippetButton : GH_ScriptEditorButton
    {
    private Bitmap m_icon;

    public override void FormHandleCreated(GH_ScriptEditor window)
    {
      m_icon=Grasshopper.My.Resources.Res_CanvasToolbar.BeforeAfterSolveInstance_24x24;
    }

    public override void FormHandleDestroyed(GH_ScriptEditor window)
    {
      if(m_icon != null)
      {
        m_icon.Dispose();
        m_icon=null;
      }
    }

    public override Bitmap Icon { get { return m_icon; } }

    public override void PopulateTooltip(object sender, GH_TooltipDisplayEventArgs e)
    {
      e.Icon=Icon;
      e.Title="SolveInstance Overrides";
      e.Text="Click to insert before/after solve override methods";
    }

    public override void RespondToMouseDown(GH_ScriptEditor window, MouseEventArgs e)
    {
      List<string> text=null;

      // Uses the same language dispatch as the preview button: VB or C# code is appended, and any
      // other language returns without changes.
      switch(window.Language){
        case GH_ScriptLanguage.VB: text=VBcode(); break;
        case GH_ScriptLanguage.CS: text=CScode(); break;
        default: return;
      }
      window.AppendSourceCode(text);
    }

    private List<string> VBcode()
        {
            // Unlike the preview snippet, no blank line separates the two methods; only the block
            // as a whole is padded with empty lines.
            return new List<string>(){string.Empty,
            "  ''' <summary>",
            "  ''' This method will be called once every solution, before any calls to RunScript.",
            "  ''' </summary>",
            "  Public Overrides Sub BeforeRunScript()",
            "  End Sub",
            "  ''' <summary>",
            "  ''' This method will be called once every solution, after any calls to RunScript.",
            "  ''' </summary>",
            "  Public Overrides Sub AfterRunScript()",
            "  End Sub",
        string.Empty};
        }
        private List<string> CScode()
        {
            return new List<string>(){string.Empty,
            "  /// <summary>",
            "  /// This method will be called once every solution, before any calls to RunScript.",
            "  /// </summary>",
            "  public override void BeforeRunScript()",
            "  { }",
            "  /// <summary>",
            "  /// This method will be called once every solution, after any calls to RunScript.",
            "  /// </summary>",
            "  public override void AfterRunScript()",
            "  { }",
            string.Empty};
        }
    }
}

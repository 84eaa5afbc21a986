/*
 * A toggle button that collapses the script editor to an empty size when it loses focus and
 * restores its earlier bounds when it regains focus. The toggle is read from and written to the
 * ScriptEditor:ShrinkOnDeactivate setting, defaults to true, and is shown as the button's lasting
 * highlight. The focus handlers are attached when the form handle is created and detached when it
 * is destroyed. Shrunk and Frame carry the collapsed state and the saved bounds from one handler
 * to the other.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.GUI;
using Eto.Forms;
using RectangleF=Eto.Drawing.RectangleF;

namespace GUI.Script.Cs
{
  public class GH_ShrinkEditorButton : GH_ScriptEditorButton
    {
    #region properties
    private Bitmap m_icon;
    private bool m_Shrink;
    private bool m_Shrunk;
    private Eto.Drawing.Rectangle m_Frame;

    public override void FormHandleCreated(GH_ScriptEditor window)
    {
      Shrink=Instances.Settings.GetValue("ScriptEditor:ShrinkOnDeactivate",true);
      Shrunk=false;

      m_icon=Grasshopper.My.Resources.Res_CanvasToolbar.ShrinkWindow_24x24;

      window.GotFocus+=new EventHandler<EventArgs>(WindowActivated);
      window.LostFocus+=new EventHandler<EventArgs>(WindowDeactivated);
    }

    public override void FormHandleDestroyed(GH_ScriptEditor window)
    {
      if(m_icon != null){
        m_icon.Dispose();
        m_icon=null;
      }

      // Removing newly built delegates still works, because delegates compare equal by target and
      // method, so these match the ones added in FormHandleCreated.
      window.GotFocus-=new EventHandler<EventArgs>(WindowActivated);
      window.LostFocus-=new EventHandler<EventArgs>(WindowDeactivated);
    }

    private void WindowActivated(Object sender, EventArgs e)
    {
      GH_ScriptEditor editor=sender as GH_ScriptEditor;
      if(editor == null) return;

      if(Shrunk){
        Eto.Drawing.Rectangle bnd=Frame;
        // If no frame was saved, the editor is restored as a 600 by 400 window at its current
        // location.
        if(bnd.IsEmpty)
          bnd=new Eto.Drawing.Rectangle(editor.Location.X,editor.Location.Y,600,400);

        editor.Bounds=bnd;
        Shrunk=false;

        // The 320 by 200 minimum is set again only after the bounds are restored, which undoes the
        // empty minimum set while shrinking.
        editor.MinimumSize=new Eto.Drawing.Size(320,200);
      }
    }
    private void WindowDeactivated(Object sender, EventArgs e)
    {
      GH_ScriptEditor editor=sender as GH_ScriptEditor;
      if(editor == null) return;

      if(Shrink){
        // If the pointer is still over the editor when focus leaves, the editor is not shrunk.
        if(editor.Bounds.Contains(Eto.Drawing.Point.Round(Mouse.Position))) return;
        Frame=editor.Bounds;
        Shrunk=true;
        // The minimum size is cleared before the size is set to empty; otherwise the size would be
        // held at the minimum.
        editor.MinimumSize=Eto.Drawing.Size.Empty;
        editor.Size=Eto.Drawing.Size.Empty;
      }
    }

    /// <summary>
    /// Gets or sets the Shrink property.
    /// When Shrink is true, the editor will shrink when losing focus.
    /// </summary>
    public bool Shrink
    {
      get { return m_Shrink; }
      set { m_Shrink=value; }
    }

    /// <summary>
    /// Gets or sets the Shrunk property.
    /// When Shrunk is true, the editor is currently shrunk.
    /// </summary>
    public bool Shrunk
    {
      get { return m_Shrunk; }
      set { m_Shrunk=value; }
    }

    /// <summary>
    /// Gets or sets the Frame property.
    /// </summary>
    public Eto.Drawing.Rectangle Frame
    {
      get { return m_Frame; }
      set { m_Frame=value; }
    }

    public override bool HighlightOnHover { get { return false; } }

    public override bool Highlight { get { return Shrink; } }

    public override Bitmap Icon { get { return m_icon; } }

    public override void PopulateTooltip(object sender, GH_TooltipDisplayEventArgs e)
    {
      e.Icon=Icon;

      e.Title="Shrink Script Editor";
      e.Text="When checked, the editor will be shrunk if it loses focus";
    }

    public override void RespondToMouseDown(GH_ScriptEditor window, System.Windows.Forms.MouseEventArgs e)
    {
      Shrink=!Shrink;
      Instances.Settings.SetValue("ScriptEditor:ShrinkOnDeactivate",Shrink);
    }
    #endregion
  }
}

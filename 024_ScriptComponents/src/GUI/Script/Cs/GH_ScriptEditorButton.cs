/*
 * Abstract base for script editor toolbar buttons. Subclasses must supply an icon and a tooltip,
 * and may override the form-handle hooks, the mouse-down response and the highlight flags. By
 * default the hooks do nothing, the button highlights on hover, and it shows no lasting highlight.
 */
using System.Drawing;
using System.Windows.Forms;

using Grasshopper.GUI;

namespace GUI.Script.Cs
{
  public abstract class GH_ScriptEditorButton
    {
    #region properties
    private Rectangle m_Bounds;

    public abstract Bitmap Icon { get; }

    public Rectangle Bounds
    {
      get { return m_Bounds; }
      set { m_Bounds=value; }
    }
    #endregion

    public virtual void FormHandleCreated(GH_ScriptEditor window) { }
    public virtual void FormHandleDestroyed(GH_ScriptEditor window) { }

    public virtual bool HighlightOnHover { get { return true; } }
    public virtual bool Highlight { get { return false; } }

    public virtual void RespondToMouseDown(GH_ScriptEditor window, MouseEventArgs e) { }

    public abstract void PopulateTooltip(object sender, GH_TooltipDisplayEventArgs e);
  }
}

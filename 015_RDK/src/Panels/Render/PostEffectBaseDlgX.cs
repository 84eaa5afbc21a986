using Eto.Forms;
using Eto.Drawing;
using System;
using Rhino.Runtime;
using Rhino.UI;

namespace RDK.Panels.Render
{
  /// <summary>
  /// Base class for Post Effect Param dialogs.
  /// </summary>
  public class PostEffectBaseDlgX : Dialog<bool>
  {
    /// <summary>
    /// For some reason, windows don't visibly appear if you modify form in BeginEditorCommand
    /// This method and the PepEndEditorCommand() fix that.
    /// </summary>
    public void PepBeginEditorCommand()
    {
      // Saves location and size before moving them, so PepEndEditorCommand can put back exactly
      // what was changed.
      Rectangle rect = this.Bounds;
      m_temp_location = this.Location;
      m_size = this.Size;
      if (HostUtils.RunningOnWindows)
        this.Location = new Point(-rect.Width, -rect.Height);
      else
        this.Size = new Size(1, 1);
    }

    /// <summary>
    /// For some reason, windows don't appear if you modify form in EndEditorCommand()
    /// This method and the PepBeginEditorCommand() fix that.
    /// </summary>
    public void PepEndEditorCommand()
    {
      // Restores only what PepBeginEditorCommand changed on this platform, so the two calls must
      // come in pairs.
      if (HostUtils.RunningOnWindows)
        this.Location = m_temp_location;
      else
        this.Size = m_size;
    }

    private Point m_temp_location = Point.Empty;
    private Size m_size = Size.Empty;

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      base.OnClosing(e);
      // Position is saved on every close and restored in OnShown, so the dialog reopens where it
      // was left.
      this.SavePosition(null);
    }
    protected override void OnShown(System.EventArgs e)
    {
      base.OnShown(e);
      this.RestorePosition(null);
    }
  }

}//RDK

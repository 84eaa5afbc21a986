using System.ComponentModel;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Runtime;
using Rhino.UI;

namespace RDK.Panels.Render
{
  /// <summary>
  /// PostEffectBaseDlg class
  /// </summary>
  public class PostEffectBaseDlg: Dialog<bool>
  {
    /// <summary>
    /// Only one of these two fields is used on each platform: the location on Windows, the size
    /// elsewhere.
    /// </summary>
    Point m_temp_location = Point.Empty; // For Windows.
    Size m_size = Size.Empty;            // For Mac.

    /// <summary>
    /// Called when a post effect child dialog
    /// should show up in an Edit context.
    /// </summary>
    public void PepBeginEditorCommand()
    {
        // Bounds, location and size are captured before either one changes, so PepEndEditorCommand
        // can put them back.
        var bounds = Bounds;
      m_temp_location = Location;
      m_size = Size;
      if (HostUtils.RunningOnWindows)
        Location = new Point(-bounds.Width, -bounds.Height);
      else
        Size = new Size(1, 1);
    }

    /// <summary>
    /// Called when a post effect child dialog
    /// should show up in an Edit context is
    /// closing.
    /// </summary>
    public void PepEndEditorCommand()
    {
      // This restores only the values saved by PepBeginEditorCommand. Without a prior call, it
      // restores Point.Empty or Size.Empty.
      if (HostUtils.RunningOnWindows)
        Location = m_temp_location;
      else
        Size = m_size;
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        base.OnClosing(e);
        // The position is saved on every close, whatever the result, so the next OnShown can
        // restore it.
        this.SavePosition();
    }

    protected override void OnShown(System.EventArgs e)
    {
        base.OnShown(e);
        this.RestorePosition();
    }
  }
}

// Stand-in for the host SDK's pop-up: a drop-down window holding one control. While it shows, the host program can
// reach its control as it reaches an open form's.
using System.Collections.Generic;
using System.Windows.Forms;

namespace MIROZO.WinForms
{
  public class PopupUserControl : ToolStripDropDown
  {
    /// <summary>The pop-ups showing now.</summary>
    internal static readonly List<PopupUserControl> Open = new List<PopupUserControl>();

    /// <summary>Holds the content; a resizable pop-up follows the content's size when it changes.</summary>
    public PopupUserControl(Control content, bool resizable)
    {
      Content = content;
      var host = new ToolStripControlHost(content) { AutoSize = false, Size = content.Size, Margin = Padding.Empty, Padding = Padding.Empty };
      Padding = Padding.Empty;
      Items.Add(host);
      if (resizable)
        content.SizeChanged += (sender, e) => host.Size = content.Size;
      Opened += (sender, e) => Open.Add(this);
      Closed += (sender, e) => Open.Remove(this);
    }

    internal Control Content { get; }
  }
}

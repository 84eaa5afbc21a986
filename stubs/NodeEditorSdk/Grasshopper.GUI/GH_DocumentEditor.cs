// Stand-in for the node editor's main window: it exists once the editor is shown and draws nothing here.
using System;

namespace Grasshopper.GUI
{
  public class GH_DocumentEditor
  {
    public bool Visible { get; set; }

    /// <summary>The native window handle: none, since nothing is drawn.</summary>
    public IntPtr Handle => IntPtr.Zero;

    /// <summary>Closes the window for good (not just hides it).</summary>
    public void CloseForReal()
    {
      Visible = false;
      if (Instances.DocumentEditor == this)
        Instances.DocumentEditor = null;
    }
  }
}

// Stand-in for the host SDK's IWindow: a UI element the native side places and shows.
using System;

namespace Rhino.UI.Controls
{
  public interface IWindow
  {
    IntPtr Window { get; }

    IntPtr Parent { get; set; }

    bool Created { get; }

    bool Enabled { get; set; }

    bool Shown { get; set; }

    Rhino.UI.LocalizeStringPair Caption { get; }

    void Move(System.Drawing.Rectangle rect, bool bRepaint, bool bRepaintNC);
  }
}

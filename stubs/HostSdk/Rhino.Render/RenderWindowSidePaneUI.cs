// Stand-in for the host SDK's render-window side pane data source: the side pane's pages (tabs) and any extra panes a
// renderer adds. The host renders nothing, so a render window's controller never provides one; it has no pages.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RenderWindowSidePaneUI
  {
    /// <summary>One page of the side pane: its caption, id, icon and native window.</summary>
    public class Page
    {
      public string Caption { get; set; } = "";
      public Guid Id { get; set; }
      public IntPtr WindowHandle { get; set; }
      public System.Drawing.Icon Icon(System.Drawing.Size size) => null;
    }

    public IntPtr CppPointer => IntPtr.Zero;

    /// <summary>The side pane's id (the render session's, until it has one).</summary>
    public Guid Id { get; set; }

    /// <summary>The main pages of the side pane for the render window's controller.</summary>
    public Page[] MainSidePanePages(IntPtr controller) => new Page[0];

    /// <summary>The native windows of the extra panes.</summary>
    public IntPtr[] ExtraSidePaneHandles => new IntPtr[0];
  }
}

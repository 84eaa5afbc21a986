// Stand-in for the host SDK's render-window side pane data source: the side pane's pages (tabs) and any extra panes a
// renderer adds. Its main pages are the render-window tabs plug-ins registered (RenderTabs), each made on the controller
// that asks for them, for the side pane's document.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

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

    GCHandle m_handle;

    /// <summary>The side pane as a native pointer (the tab calls find it by it).</summary>
    public IntPtr CppPointer => GCHandle.ToIntPtr(m_handle.IsAllocated ? m_handle : (m_handle = GCHandle.Alloc(this)));

    internal static RenderWindowSidePaneUI FromPointer(object pointer) =>
      pointer is IntPtr p && p != IntPtr.Zero ? GCHandle.FromIntPtr(p).Target as RenderWindowSidePaneUI : null;

    /// <summary>The side pane's id (the render session's, until it has one).</summary>
    public Guid Id { get; set; } = Guid.NewGuid();

    /// <summary>The document the side pane's pages are made for.</summary>
    internal uint DocumentSerial { get; set; }

    /// <summary>The main pages of the side pane for the render window's controller: a page for each registered tab, its
    /// control made on that controller for this side pane's session (RenderTabs.GetTabControl finds it).</summary>
    public Page[] MainSidePanePages(IntPtr controller) => RenderTabs.Registered.Select(tab =>
    {
      if (RenderTabs.GetTabControl(Id, tab.Type.GUID) == null && RenderTabs.NewTabControl(tab.Type, DocumentSerial, controller) is object control)
        RenderTabs.Controls[(Id, tab.Type.GUID)] = control;
      return new Page { Caption = tab.Caption, Id = tab.Type.GUID };
    }).ToArray();

    /// <summary>The native windows of the extra panes.</summary>
    public IntPtr[] ExtraSidePaneHandles => new IntPtr[0];
  }
}

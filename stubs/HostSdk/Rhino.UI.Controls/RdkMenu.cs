// Stand-in for the host SDK's RdkMenu: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class RdkMenu
  {
    public IntPtr m_cpp { get; set; }
    public virtual void AddSeparator() { }
    public virtual bool AddItem(string caption, ushort cmd, bool bEnabled) => default;
    public virtual IntPtr AddSubMenu(string caption) => default;

    public IntPtr CppPointer { get; set; }
  }
}

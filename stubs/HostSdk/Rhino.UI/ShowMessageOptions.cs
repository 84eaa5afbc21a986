// Stand-in for the host SDK's message box options.
using System;

namespace Rhino.UI
{
  [Flags]
  public enum ShowMessageOptions
  {
    None = 0,
    TopMost = 0x40000
  }
}

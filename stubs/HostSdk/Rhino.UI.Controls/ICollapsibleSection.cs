// Stand-in for the host SDK's ICollapsibleSection: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public interface ICollapsibleSection
  {
    Guid Id { get; }
    bool Hidden { get; }
    IntPtr CppPointer { get; }
  }
}

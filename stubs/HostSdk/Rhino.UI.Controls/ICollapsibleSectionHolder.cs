// Stand-in for the host SDK's ICollapsibleSectionHolder: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public interface ICollapsibleSectionHolder
  {
    IEnumerable<ICollapsibleSection> Sections { get; }
    int BottomMargin { get; set; }
    int RightMargin { get; set; }
    int TopMargin { get; set; }
    int LeftMargin { get; set; }
    void UpdateAllViews(int flags);
    IntPtr CppPointer { get; }
  }
}

// Stand-in for the host SDK's arguments of a page view's change between its page and a detail (never raised here).
using System;

namespace Rhino.Display
{
  public class PageViewSpaceChangeEventArgs : EventArgs
  {
    internal PageViewSpaceChangeEventArgs(RhinoPageView pageView) { PageView = pageView; }

    public RhinoPageView PageView { get; }
  }
}

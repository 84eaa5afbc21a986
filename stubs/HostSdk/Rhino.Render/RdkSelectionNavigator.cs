// Stand-in for the host SDK's RdkSelectionNavigator: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RdkSelectionNavigator
  {
    public bool CanGoForwards() => default;
    public bool CanGoBackwards() => default;
    public void Add(Rhino.Render.RenderContentCollection rccSelection) { }
    public void GoForwards(ref Rhino.Render.RenderContentCollection rccSelection) { }
    public void GoBackwards(ref Rhino.Render.RenderContentCollection rccSelection) { }
  }
}

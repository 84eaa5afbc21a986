// Stand-in for the host SDK's ColorList: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public class ColorList
  {
    public void Add(Rhino.UI.ColorListEntry arg0) { }
    public ColorList(string arg0) { }
  }
}

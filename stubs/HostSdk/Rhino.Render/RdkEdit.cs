// Stand-in for the host SDK's RdkEdit: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RdkEdit
  {
    public void Execute(Rhino.Render.RenderContentCollection selected_contents) { }
  }
}

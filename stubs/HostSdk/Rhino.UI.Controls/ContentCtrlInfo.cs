// Stand-in for the host SDK's ContentCtrlInfo: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class ContentCtrlInfo
  {
    public void SetContentArray(Rhino.Render.RenderContentCollection collection) { }
    public Rhino.Render.RenderContentCollection GetContentArray() => default;
  }
}

// Stand-in for the host SDK's RdkContentChildSlot: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public class RdkContentChildSlot
  {
    public void AddTextureFromFilename(string filename) { }
    public bool ExecuteChangeTask() => default;
    public Rhino.Render.RenderContentCollection GetChildList() => default;
    public bool AtLeastOneGoodChild() => default;
    public bool IsChildLocked() => default;
  }
}

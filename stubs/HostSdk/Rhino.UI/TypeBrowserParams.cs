// Stand-in for the host SDK's TypeBrowserParams: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public class TypeBrowserParams
  {
    public void UuidDefType() { }
    public uint CcbuFlags() => default;
    public Rhino.Render.RenderContentKindList AllowedKinds() => default;
    public string ChildSlotName() => default;
    public Rhino.Render.RenderContent ParentContent() => default;
    public bool Harvest() => default;
    public Rhino.RhinoDoc Document() => default;
  }
}

// Stand-in for the host SDK's Param: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class Param
  {
    public object ExtraReqsPtr() => default;
    public string ExtraReqs() => default;
    public string ChildSlotName() => default;
    public string DisplayName() => default;
    public string ParamName() => default;
    public Rhino.Render.Variant Max() => default;
    public Rhino.Render.Variant Min() => default;
    public bool IsEnabled() => default;
    public Rhino.Render.Variant Value() => default;
    public Rhino.Render.ParamBlock.UiHints UiHint() => default;

    public void SetValue(Rhino.Render.Variant arg0) { }

    public bool IsHidden() => default;
  }
}

// Stand-in for the host SDK's PropertyInfo: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class PropertyInfo
  {
    public enum UiHints
    {
      None,
      Color,
    }

    public bool Disabled() => default;

    public Rhino.Render.PropertyInfo.UiHints UiHint() => default;

    public Rhino.Render.Variant Value() => default;

    public bool Visible() => default;
  }
}

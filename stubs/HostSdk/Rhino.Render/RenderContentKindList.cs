// Stand-in for the host SDK's RenderContentKindList: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RenderContentKindList
  {
    public object CppPointer { get; set; }
    public void Add(Rhino.Render.RenderContentKind kind) { }
    public Rhino.Render.RenderContentKind SingleKind() => default;
    public bool Contains(Rhino.Render.RenderContentKind kind) => default;
    public RenderContentKindList(IntPtr kinds) { }

    public RenderContentKindList(object kinds) { }

    public RenderContentKindList(Rhino.Render.RenderContentKindList arg0) { }

    public RenderContentKindList() { }
  }
}

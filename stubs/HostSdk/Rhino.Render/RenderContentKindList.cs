// Stand-in for the host SDK's RenderContentKindList: a set of content kinds (material, environment, texture); its native
// pointer finds it, and a list made from a pointer takes the kinds of the list there.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Rhino.Render
{
  public class RenderContentKindList
  {
    readonly List<RenderContentKind> m_kinds = new List<RenderContentKind>();
    GCHandle m_handle;

    public object CppPointer => GCHandle.ToIntPtr(m_handle.IsAllocated ? m_handle : (m_handle = GCHandle.Alloc(this, GCHandleType.Weak)));

    public void Add(Rhino.Render.RenderContentKind kind)
    {
      if (!m_kinds.Contains(kind))
        m_kinds.Add(kind);
    }

    /// <summary>The one kind the list holds; None when it holds none or several.</summary>
    public Rhino.Render.RenderContentKind SingleKind() => m_kinds.Count == 1 ? m_kinds[0] : RenderContentKind.None;

    public bool Contains(Rhino.Render.RenderContentKind kind) => m_kinds.Contains(kind);

    public RenderContentKindList(IntPtr kinds) : this(kinds == IntPtr.Zero ? null : GCHandle.FromIntPtr(kinds).Target as RenderContentKindList) { }

    public RenderContentKindList(object kinds) : this(kinds is IntPtr p ? p : IntPtr.Zero) { }

    public RenderContentKindList(Rhino.Render.RenderContentKindList arg0)
    {
      if (arg0 != null)
        m_kinds.AddRange(arg0.m_kinds);
    }

    public RenderContentKindList() { }
  }
}

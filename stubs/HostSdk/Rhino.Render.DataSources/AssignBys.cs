// Stand-in for the host SDK's AssignBys: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render.DataSources
{
  public enum AssignBys
  {
    AssignByMaterial,
    AssignByParent,
    AssignByLayer,
    Contents,
    ContextMenu,
    ByTreeSelection,
    Decal,
    All,
    RenderParent,
    LayerDefault,
    ContentTreeNode,
    None,
    ByContent,
    FromLayer,
    FromParentMaterial,
    Local,
    PlugIn,
    Object,
    Multiple,
    Document,
    Parent,
    Layer,
  }
}

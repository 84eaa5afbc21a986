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
    PlugIn,
    Object,
    Multiple,
    Parent,
    Layer,
    // A content of the object's own (picked in a new-content control, or the object's material from the document) is assigned by its contents.
    Local = Contents,
    Document = Contents,
  }
}

// Stand-in for the host SDK's RdkContentChildSlot: a sub-node control's data source, the children its contents hold in
// one child slot (the host's native side gives it to the control's controller).
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public class RdkContentChildSlot
  {
    readonly Rhino.Render.RenderContentCollection m_parents;
    readonly string m_child_slot_name;

    /// <summary>The slot of that name of the contents (the selection the control's section edits).</summary>
    internal RdkContentChildSlot(Rhino.Render.RenderContentCollection parents, string childSlotName)
    {
      m_parents = parents;
      m_child_slot_name = childSlotName;
    }

    public void AddTextureFromFilename(string filename) { }
    public bool ExecuteChangeTask() => default;

    /// <summary>The child each of the contents holds in the slot (those that hold none add nothing).</summary>
    public Rhino.Render.RenderContentCollection GetChildList()
    {
      var children = new Rhino.Render.RenderContentCollection();
      foreach (var parent in m_parents ?? new Rhino.Render.RenderContentCollection())
        if (parent.FindChild(m_child_slot_name) is Rhino.Render.RenderContent child)
          children.Append(child);
      return children;
    }

    public bool AtLeastOneGoodChild() => default;
    public bool IsChildLocked() => default;
  }
}

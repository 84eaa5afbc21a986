// Stand-in for the host SDK's NewContentControlAssignBy: how a new-content control's contents are assigned (by material,
// layer, parent, ...), kept as set.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class NewContentControlAssignBy
  {
    Rhino.Render.DataSources.AssignBys m_assign;

    public Rhino.Render.DataSources.AssignBys Get() => m_assign;
    public void Set(object byTreeSelection) { if (byTreeSelection is Rhino.Render.DataSources.AssignBys assign) m_assign = assign; }

    public void Set(Rhino.Render.DataSources.AssignBys assign) => m_assign = assign;
  }
}

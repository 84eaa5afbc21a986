// Stand-in for the host SDK's NewContentControlAssignBy: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class NewContentControlAssignBy
  {
    public Rhino.Render.DataSources.AssignBys Get() => default;
    public void Set(object byTreeSelection) { }

    public void Set(Rhino.Render.DataSources.AssignBys assign) { }
  }
}

// Stand-in for the host SDK's ExpandableContentUI: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class ExpandableContentUI
  {
    public void CopyDataSourcesTo(Rhino.UI.Controls.InternalRdkViewModel textureAdjustmentViewModel) { }
    public void AddSection(Rhino.UI.Controls.EtoContentUISection3 s1, Rhino.UI.Controls.InternalRdkViewModel m1) { }

    public void AddSection(Rhino.UI.Controls.EtoContentUISection3 s, object m) { }

    public void AddSection(object aui, Rhino.UI.Controls.InternalRdkViewModel m) { }

    public object CppPointer { get; set; }
    public ExpandableContentUI(IntPtr pUI) { }

    public void AddSection(Rhino.UI.Controls.ICollapsibleSection arg0, Rhino.UI.Controls.IRdkViewModel arg1) { }

    public void AddSection(object section, object viewmodel) { }
  }
}

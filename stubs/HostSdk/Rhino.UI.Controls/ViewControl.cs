// Stand-in for the host SDK's control that holds a view of the document (a viewport this host draws nothing in).
using System;

namespace Rhino.UI.Controls
{
  public class ViewControl : Eto.Forms.Panel
  {
    public ViewControl(Rhino.RhinoDoc doc, string title, string viewClassName, Guid uuid_for_view) { }
  }
}

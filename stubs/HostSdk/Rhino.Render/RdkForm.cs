// Stand-in for the host SDK's RdkForm: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RdkForm : Eto.Forms.Form
  {
    public virtual void OnSetDefaultSize() { }

    public void UseRhinoStyle() { }

    public Eto.Drawing.Size DefaultSize { get; set; }

    /// <summary>Shows the form for the document, as the host shows a document's modeless window.</summary>
    public void Show(RhinoDoc doc) => Rhino.UI.EtoExtensions.Show(this, doc);
  }
}

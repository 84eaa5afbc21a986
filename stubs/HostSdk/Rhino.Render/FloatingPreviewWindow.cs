// Stand-in for the host SDK's FloatingPreviewWindow: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class FloatingPreviewWindow : Eto.Forms.Form
  {
    public Guid Id { get; set; }
    public FloatingPreviewWindow(Rhino.Render.RenderContent content) { }
  }
}

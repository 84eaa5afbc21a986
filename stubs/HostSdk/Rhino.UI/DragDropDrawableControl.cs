// Stand-in for the host SDK's DragDropDrawableControl: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public class DragDropDrawableControl : Eto.Forms.Drawable
  {
    public bool DragDropSource { get; set; }
  }
}

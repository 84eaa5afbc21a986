// Stand-in for the host SDK's PreviewRenderedEventArgs: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class PreviewRenderedEventArgs
  {
    public System.Drawing.Bitmap Bitmap { get; set; }
    public Rhino.Render.PreviewJobSignature PreviewJobSignature { get; set; }
  }
}

// Stand-in for the host SDK's ContentPreviewRendered: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class ContentPreviewRendered
  {
    public Rhino.Render.Utilities.PreviewQuality Quality() => default;
    public System.Drawing.Bitmap Dib() => default;
    public Rhino.Render.PreviewJobSignature JobSignature() => default;
  }
}

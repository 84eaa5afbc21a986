// Stand-in for the host SDK's ContentCreatorExistingCopy: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class ContentCreatorExistingCopy
  {
    public IntPtr CppPointer { get; set; }
    public ContentCreatorExistingCopy(IntPtr pRdkDoc, Rhino.Render.RenderContentCollection aOut) { }

    public ContentCreatorExistingCopy(Rhino.RhinoDoc doc, Rhino.Render.RenderContentCollection aOut) { }
  }
}

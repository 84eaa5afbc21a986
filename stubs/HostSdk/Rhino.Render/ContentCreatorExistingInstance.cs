// Stand-in for the host SDK's ContentCreatorExistingInstance: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class ContentCreatorExistingInstance
  {
    public IntPtr CppPointer { get; set; }
    public ContentCreatorExistingInstance(IntPtr pRdkDoc, Rhino.Render.RenderContentCollection aOut) { }

    public ContentCreatorExistingInstance(Rhino.RhinoDoc doc, Rhino.Render.RenderContentCollection aOut) { }
  }
}

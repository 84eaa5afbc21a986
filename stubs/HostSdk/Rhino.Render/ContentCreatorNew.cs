// Stand-in for the host SDK's ContentCreatorNew: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class ContentCreatorNew
  {
    public IntPtr CppPointer { get; set; }
    public ContentCreatorNew(Rhino.RhinoDoc doc, IDisposable selected_array, bool harvest) { }

    public ContentCreatorNew(IntPtr pRdkDoc, IDisposable selected_array, bool harvest) { }
  }
}

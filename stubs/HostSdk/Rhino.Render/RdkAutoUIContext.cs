// Stand-in for the host SDK's RdkAutoUIContext: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RdkAutoUIContext
  {
    public object CppPointer { get; set; }
    public void SetValue(string arg0, string arg1, Rhino.Render.Variant v) { }
    public void GetValue(string sParamName, string name, ref Rhino.Render.Variant vValue) { }
    public RdkAutoUIContext(IntPtr extraReqsPtr) { }
  }
}

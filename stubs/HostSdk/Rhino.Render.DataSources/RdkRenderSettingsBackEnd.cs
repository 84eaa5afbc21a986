// Stand-in for the host SDK's RdkRenderSettingsBackEnd: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render.DataSources
{
  public class RdkRenderSettingsBackEnd
  {
    public IntPtr CppPointer { get; set; }
    public RdkRenderSettingsBackEnd(IntPtr backEnd) => CppPointer = backEnd;
    public void Dispose() { }
    public void OnApply() { }

    public void ResetToDefaults() { }
  }
}

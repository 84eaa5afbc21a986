// Stand-in for the host SDK's CurrentEnvironmentImpl: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class CurrentEnvironmentImpl
  {
    public void SetOn(object reflection, bool reflection_env_override) { }
    public bool On(object reflection) => default;
    public IntPtr CppPointer { get; set; }
  }
}

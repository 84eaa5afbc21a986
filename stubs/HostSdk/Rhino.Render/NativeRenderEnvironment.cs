// Stand-in for the host SDK's NativeRenderEnvironment: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class NativeRenderEnvironment
  {
  }
}

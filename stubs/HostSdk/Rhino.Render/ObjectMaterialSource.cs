// Stand-in for the host SDK's ObjectMaterialSource: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public enum ObjectMaterialSource
  {
    MaterialFromObject,
    MaterialFromParent,
    MaterialFromLayer,
  }
}

// Stand-in for the host SDK's ObjectMaterialSource: where an object's render material comes from.
using System;
using System.Collections.Generic;

namespace Rhino.DocObjects
{
  public enum ObjectMaterialSource
  {
    MaterialFromObject,
    MaterialFromParent,
    MaterialFromLayer,
  }
}

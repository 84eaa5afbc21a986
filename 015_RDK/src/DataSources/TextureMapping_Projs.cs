/*
 * Unknown is 0, the value of an unset projection field.
 */
using System;
using System.Collections.Generic;

namespace RDK.DataSources
{
  internal enum TextureMapping_Projs
  {
    Unknown,
    Varies,
    Ray,
    ClosestPoint,
  }
}

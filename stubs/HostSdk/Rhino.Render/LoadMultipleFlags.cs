// Stand-in for the host SDK's flags of a serializer's multiple load: whether the contents are only reported for a later load.
using System;

namespace Rhino.Render
{
  [Flags]
  public enum LoadMultipleFlags
  {
    None = 0,
    Deferred = 1,
  }
}

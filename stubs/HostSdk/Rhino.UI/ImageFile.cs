// Stand-in for the host SDK's ImageFile: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public static class ImageFile
  {
    public static bool SupportsAlphaChannel(object fileName) => default;
  }
}

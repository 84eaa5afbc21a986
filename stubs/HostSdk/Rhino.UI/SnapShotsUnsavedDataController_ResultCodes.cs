// Stand-in for the host SDK's SnapShotsUnsavedDataController_ResultCodes: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public static class SnapShotsUnsavedDataController_ResultCodes
  {
    public static int cancel { get; set; }
    public static int no { get; set; }
    public static int yes { get; set; }
  }
}

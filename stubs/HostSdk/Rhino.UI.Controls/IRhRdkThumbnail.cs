// Stand-in for the host SDK's IRhRdkThumbnail: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public interface IRhRdkThumbnail
  {
  }
}

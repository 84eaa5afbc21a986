// Stand-in for the host SDK's IRhRdkContentThumbnailList_Sizes: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class IRhRdkContentThumbnailList_Sizes
  {
  }
}

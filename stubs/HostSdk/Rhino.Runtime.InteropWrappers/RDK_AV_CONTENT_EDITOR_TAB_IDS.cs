// Stand-in for the host SDK's RDK_AV_CONTENT_EDITOR_TAB_IDS: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.InteropWrappers
{
  public enum RDK_AV_CONTENT_EDITOR_TAB_IDS
  {
    ENVIRONMENT,
    MATERIAL,
    TEXTURE,
  }
}

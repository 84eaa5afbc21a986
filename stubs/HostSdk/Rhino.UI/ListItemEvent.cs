// Stand-in for the host SDK's ListItemEvent: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public enum ListItemEvent
  {
    DecalProperties,
    MouseUp,
    MouseDown,
    HideDecal,
    ShowDecal,
    DecalDelete,
    ToggleWidget,
    DuplicateDecal,
    DeleteDecal,
    ToggleVisible,
  }
}

// Stand-in for the host SDK's UICommandSubMenus: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render.UICommands
{
  public enum UICommandSubMenus
  {
    None,
    Off,
    OnExistingMenu,
    NoCommands,
    Main,
    Thumbnails,
    Thumb_Element,
    Panel_Thumbnails,
  }
}

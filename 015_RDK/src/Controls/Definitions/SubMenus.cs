/*
 * Names the submenu a menu task is placed in.
 */
#pragma warning disable 1591

namespace RDK.Controls.Definitions
{
  internal enum SubMenus
  {
    None      = 0,
    CreateNew = 1,
    Thumbnails= 2,
    PlugIn    = 3
  }
}

#pragma warning restore 1591
